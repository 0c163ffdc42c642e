/*
 * Code-behind for a capture panel. The constructor stores two callbacks and then builds the XAML
 * controls, the button handlers forward clicks to those callbacks, and the properties read and
 * write the named controls for caption, button texts and Done-button enablement.
 */
using System.Windows;
using System.Windows.Controls;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  public partial class TakeScreenshotWindow : UserControl
  {
    private OnCaptureClick m_captureClickCallback;
    private OnDoneClick m_doneClickCallback;

    public TakeScreenshotWindow(OnCaptureClick captureClickCallback, OnDoneClick doneClickCalback)
    {
      this.m_captureClickCallback = captureClickCallback;
      this.m_doneClickCallback = doneClickCalback;
      // Creates m_caption, m_captureButton and m_doneButton, which every property below uses.
      InitializeComponent();
    }

    private void OnCaptureButton_Click(object sender, RoutedEventArgs e)
    {
      // Invoke throws if a null callback was passed to the constructor, so callers must supply
      // both callbacks.
      m_captureClickCallback.Invoke();
    }

    private void OnDoneButton_Click(object sender, RoutedEventArgs e)
    {
      m_doneClickCallback.Invoke();
    }

    public string Caption
    {
      // Returns null when Content holds something other than a string.
      get { return m_caption.Content as string; }
      set { m_caption.Content = value; }
    }

    public bool IsDoneButtonEnabled
    {
      get { return m_doneButton.IsEnabled; }
      set { m_doneButton.IsEnabled = value; }
    }

    public string CaptureButtonText
    {
      get { return m_captureButton.Content as string; }
      set { m_captureButton.Content = value; }
    }

    public string DoneButtonText
    {
      get { return m_doneButton.Content as string; }
      set { m_doneButton.Content = value; }
    }
  }
}
