/*
 * A WPF console that shows text written through ILogger and, through a trace listener registered
 * in the constructor, all Trace output. Writes may come from any thread and are posted to the
 * window's dispatcher with BeginInvoke. Closing the window unregisters the listener and shuts down
 * its dispatcher, ending the message loop of the thread that hosts it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CYNOTEC.TPS.VisualScripting.ElementLibrary
{
  public sealed class ConsoleWindow : Window, ILogger, IDisposable
  {
    private readonly TextBox m_textBox;
    private readonly ScrollViewer m_scrollViewer;

    private CustomTraceListener m_traceListener;

    /// <summary>
    /// Delegate type that BeginInvoke needs in order to carry the message argument to the owner
    /// thread.
    /// </summary>
    private delegate void VoidWithStringArgument(string arg);

    public ConsoleWindow()
    {
      Title = "Console Window";
      Width = 340;
      Height = 480;

      m_textBox = new TextBox();
      m_textBox.FontFamily = new FontFamily("Consolas");
      m_textBox.FontSize = 10;
      m_textBox.Background = Brushes.Black;
      m_textBox.Foreground = Brushes.Yellow;

      m_scrollViewer = new ScrollViewer();
      m_scrollViewer.Content = m_textBox;
      Content = m_scrollViewer;

      m_traceListener = new CustomTraceListener(this);
      // From here on, every Trace write in the process is routed into this window.
      Trace.Listeners.Add(m_traceListener);

      Closed += OnWindowClosed;
    }

    public void WriteLine(string message)
    {
      Write(message + "\n");
    }

    public void Write(string message)
    {
      // BeginInvoke queues the append and returns at once, so writers on other threads never touch
      // the TextBox directly and never wait for the UI.
      Dispatcher.BeginInvoke(new VoidWithStringArgument(AddLineOnOwnerThread), message);
    }
        
    public void CloseWindowFromAnotherThread()
    {
      // Close must run on the thread that owns the window, so it is queued onto that dispatcher.
      Dispatcher.BeginInvoke(new Action(CloseOnOwnerThread),null);
    }

    public void Dispose()
    {
      if (m_traceListener != null)
      {
        m_traceListener.Dispose();
        m_traceListener = null;
      }
    }

    private void OnWindowClosed(object sender, EventArgs e)
    {
      Trace.Listeners.Remove(m_traceListener);
      // Stops the dispatcher loop once queued work has run, letting the thread that called
      // Dispatcher.Run return.
      Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
    }

    private void CloseOnOwnerThread()
    {
      Close();
    }

    private void AddLineOnOwnerThread(string message)
    {
      // Text is appended as given. Only WriteLine adds "\n", so Write calls join onto the current
      // line.
      m_textBox.Text += message;
      m_scrollViewer.ScrollToBottom();
    }
  }
}
