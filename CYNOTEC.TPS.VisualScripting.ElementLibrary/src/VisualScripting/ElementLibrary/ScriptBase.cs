/*
 * Runtime host for a visual script. ExecuteBase stores the context, replaces the given window's
 * content with a tab control, optionally starts a console window on its own STA thread, and loads
 * structure name mappings from an XML file. Elements then call GetViewForElement to get one tab
 * per view id, so ExecuteBase must run first with a non-null window. Closing the script window,
 * CloseConsoleWindow and Dispose all ask the console to close through its own dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

// ReSharper disable once CheckNamespace
namespace CYNOTEC.TPS.VisualScripting.ElementLibrary
{
  public class ScriptBase : IVisualScriptElementRuntimeHost, IDisposable
  {
    #region members
    /// <summary>
    /// Maps each view identifier to the tab created for it, so repeated requests return the same
    /// tab.
    /// </summary>
    private readonly Dictionary<int, TabItem> m_itemsForElements = new Dictionary<int, TabItem>();
    private ConsoleWindow m_consoleWindow;
    private TabControl m_tabControl;
    //ReSharper disable UnusedAutoPropertyAccessor.Global
    public int ReportTableCount { get;  set; }
    public List<StructureNameDictionary<string, List<string>>> StructureNameDictionary { get; set; }
    public ScriptContext Context { get; set; }
    public string ScriptName { get; set; }
    public string Username { get; set; }
    // ReSharper restore UnusedAutoPropertyAccessor.Global
    #endregion

    public void ExecuteBase(ScriptContext context,Window window,bool showConsoleWindow,string pathToStructureDictionaryFile,string scriptName)
    {
      // Store context
      Context = context;

      #region Script execution window setup
      // Without a window no tab control is created, and GetViewForElement cannot be used.
      if (window!=null)
      {
          window.Width = 640;
          window.Height = 350;
          window.Content = new TextBlock
          {
              Text = "Your Visual Script has been started ...."
          };

          // Closing the script window also closes the console window.
          window.Closed += OnScriptWindowClosed;

          // Setup tab control for later usage
          m_tabControl = new TabControl();
          // Replaces the start-up text set just above with the tab control.
          window.Content = m_tabControl;
      }
      #endregion

      #region Execution console setup
      if (showConsoleWindow)
      {
        // Console window has to be in a separate thread
        var showConsoleThread = new Thread(
          () =>
          {
            // The field is assigned on the new thread, so close requests made before that thread
            // runs find it null and do nothing.
            m_consoleWindow = new ConsoleWindow();
            m_consoleWindow.Show();
            // Runs the console's message loop until its Closed handler shuts the dispatcher down.
            System.Windows.Threading.Dispatcher.Run();
          });
        // WPF windows need a single-threaded apartment thread.
        showConsoleThread.SetApartmentState(ApartmentState.STA);
        // A background thread does not keep the process alive if the console is still open at
        // exit.
        showConsoleThread.IsBackground = true;
        showConsoleThread.Start();
      }
      #endregion

      // Runs after the window and console setup, so an exception while reading the file leaves
      // both already in place.
      SetupStructureNameDictionary(pathToStructureDictionaryFile);
      ScriptName = scriptName;
    }

    private void SetupStructureNameDictionary(string pathToStructureDictionaryFile)
    {
      // A missing file leaves StructureNameDictionary as it was.
      if (!File.Exists(pathToStructureDictionaryFile))
        return;

      var deserializer = new XmlSerializer(typeof(List<StructureNameDictionary<string,List<string>>>));
      using (var reader = new StreamReader(new FileStream(pathToStructureDictionaryFile, FileMode.Open)))
      {
        // Reads the underlying stream directly; the reader is there only so the using block
        // disposes it. The "as" cast gives null if the XML root is a different type.
        StructureNameDictionary = deserializer.Deserialize(reader.BaseStream) as List<StructureNameDictionary<string, List<string>>>;
      }
    }

    /// <summary>
    /// Method to close the console window
    /// </summary>
    public void CloseConsoleWindow()
    {
      if (m_consoleWindow != null)
        m_consoleWindow.CloseWindowFromAnotherThread();
    }
        
    #region Implementation of IDisposable

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    ///   Closes the console window.
    /// </summary>
    /// <param name="deepClean"></param>
    protected virtual void Dispose(bool deepClean)
    {
      // Both branches call Close, so deepClean does not change what happens.
      if (deepClean)
      {
        Close();
        return;
      }

      Close();
    }
    #endregion

    #region Visual Script Element runtime host interface functionality
    /// <summary>
    /// Returns the existing tab for a known id and ignores the new header.
    /// </summary>
    public ContentControl GetViewForElement(int viewIdentifier, string viewHeader)
    {
      // If the view for element is already present then return it
      if (m_itemsForElements.ContainsKey(viewIdentifier))
        return m_itemsForElements[viewIdentifier];

      // Otherwise we'll have to add a new tab item
      var tabItem = new TabItem {Header = viewHeader};
      // Needs the tab control that ExecuteBase created from a non-null window.
      m_tabControl.Items.Add(tabItem);

      // Register the item
      m_itemsForElements.Add(viewIdentifier, tabItem);

      return tabItem;
    }
    #endregion

    #region Private helper methods
    private void OnScriptWindowClosed(object sender, EventArgs e)
    {
      // Close by default the console window
      if (m_consoleWindow != null)
        m_consoleWindow.CloseWindowFromAnotherThread();
    }

    /// <summary>
    /// Clears the field after the close request, so later calls here or elsewhere skip the console.
    /// </summary>
    private void Close()
    {
      if (m_consoleWindow != null)
      {
        m_consoleWindow.CloseWindowFromAnotherThread();
        m_consoleWindow = null;
      }
    }
    #endregion
  }
}
