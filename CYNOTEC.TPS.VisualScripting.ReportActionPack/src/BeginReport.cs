/*
 * Starts a report run. The runtime instance asks for a destination folder and builds a
 * ReportDocument with one empty section. It wraps that document in a ReportData for the host's
 * current patient with PDF rendering, then copies the embedded style sheet and footer into the
 * folder. Both copied files are registered in FilesToDelete. The parameterless constructor only
 * fills the description shown in the editor; the patient is read through m_runtimeHost, which only
 * the host constructor sets.
 */
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Represents the BeginReport visual script element.  
  /// Creates a folder and produces a ReportData.
  /// </summary>
  public class BeginReport : VisualScriptElement
  {
    public BeginReport()
    {
      ElementDescription descr = new ElementDescription();
      descr.ElementFunction = StringResources.BeginReportDescription;
      descr.Inputs = StringResources.NoConnector;
      descr.Output = StringResources.BeginReportOutput;
      this.Description = descr;
      this.CategorizationTag = "Reporting";
    }

    public BeginReport(IVisualScriptElementRuntimeHost host)
    {
      m_runtimeHost = host;
    }

    [ActionPackExecuteMethodAttribute]
    public ReportData StartReport()
    {
      // Don't allow on-going report to be overridden
      if (EndReport.IsEndActionThreadRunning)
      {
        // The check comes before the folder dialog, so nothing is written while EndReport still
        // reports its thread as running.
        throw new ApplicationException("A new report script cannot be started while a previous one is still running.");
      }

      // Create and place the report in the destDir
      string destDir = GetDestinationDir();

      ReportDocument reportDocument = new ReportDocument();
      reportDocument.Title = "Report";

      // Add a default section
      ReportSection beginSection = new ReportSection();
      reportDocument.Sections.Add(beginSection);
      ReportData reportData =
        new ReportData(reportDocument, m_runtimeHost.Context.Patient, ReportData.ReportRendering.Pdf, destDir);

      // Place CSS style file into destDir
      string cSsFilename = destDir + "\\" + ReportStyleCssFileName;
      WriteResourceToFile(m_reportStyleCssResourceName, cSsFilename);

      // Place Footer html file into destDir
      string footerFilename = destDir + "\\" + ReportFooterHtmlFileName;
      WriteResourceToFile(m_reportFooterHtmlResourceName, footerFilename);

      reportData.FilesToDelete.Add(cSsFilename);
      reportData.FilesToDelete.Add(footerFilename);
      return reportData;
    }

    private static string GetDestinationDir()
    {
      // The folder is static and shared by every instance; the first call starts in the user's
      // documents folder, and later calls start where the last one ended.
      if(sm_previousFolder == null)
        sm_previousFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

      var folderBrowserDialog = new FolderBrowserDialog
      {
        SelectedPath = sm_previousFolder,
        Description = "Select the destination folder for your report."
      };

      // The dialog result is not checked: on cancel, SelectedPath still holds the folder the
      // dialog opened with, so that folder is used and remembered.
      folderBrowserDialog.ShowDialog();

      sm_previousFolder = folderBrowserDialog.SelectedPath;
      string result = folderBrowserDialog.SelectedPath;
      folderBrowserDialog.Dispose();

      return result;
    }

    private static void WriteResourceToFile(string resourceName, string fileName)
    {
      // Write the embedded resource to a file.
      using (Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
      {
        using (Stream output = new FileStream(fileName, FileMode.Create, FileAccess.Write))
        {
          // When the resource is not embedded, GetManifestResourceStream returns null and the
          // output file is still created, empty.
          input?.CopyTo(output);
        }
      }
    }

    public override string DisplayName => "Begin Report";

    public override bool RequiresDetailedView => false;

    private const string ReportStyleCssFileName = "reportstyle.css";
    private const string ReportFooterHtmlFileName = "footer.html";
    private const string ReportHeaderHtmlFileName = "header.html";

    private readonly IVisualScriptElementRuntimeHost m_runtimeHost;
    private static string sm_previousFolder;

    /// <summary>
    /// For example, the style sheet is looked up as
    /// CYNOTEC.TPS.VisualScripting.ReportActionPack.ReportHtmlUtil.reportstyle.css.
    /// </summary>
    private readonly string m_reportStyleCssResourceName = typeof(BeginReport).Namespace + ".ReportHtmlUtil." + ReportStyleCssFileName;
    private readonly string m_reportFooterHtmlResourceName = typeof(BeginReport).Namespace + ".ReportHtmlUtil." + ReportFooterHtmlFileName;
  }
}
