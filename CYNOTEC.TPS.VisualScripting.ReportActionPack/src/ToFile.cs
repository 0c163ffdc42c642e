/*
 * Writes report tables, or DVH data first turned into a table, to a new CSV file. Execute builds
 * the text table by table and hands it to WriteToCsvFile, which picks an unused name from the
 * prefix and a random postfix and writes it as UTF-8. Folder path and prefix live in
 * ToFileDetailsData, copied into a lazily created view and back when the designer reads Data or
 * saves. I/O errors and a missing file name are shown in a message box rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Saves tables or DVH data to a CSV file on hard drive. The name of the file is defined from the Prefix name and a random postfix.
  /// </summary>
  public sealed class ToFile : VisualScriptElement, IDesignTimeDetails
  {
    /// <summary>
    /// Constructor of element 'ToFile'.
    /// </summary>
    public ToFile()
    {
      Description = new ElementDescription 
                      { ElementFunction = StringResources.ToFileDescription, 
                        Inputs = StringResources.ToViewInputs, 
                        Output = StringResources.NoConnector,
                      };
      CategorizationTag = "Reporting";
      // Starts with empty details, so a run without ever opening the view writes into the default
      // folder with the default prefix.
      m_detailsData = new ToFileDetailsData();
    }
    /// <summary>
    /// Constructor of element 'ToFile'.
    /// </summary>
    public ToFile(IVisualScriptElementRuntimeHost host)
    {
      // make sure this doesn't break if the view is never visited
      m_detailsData = new ToFileDetailsData();
    }

    /// <summary>
    /// Saving of the resulted DVH data to csv text file.
    /// </summary>
    [ActionPackExecuteMethod]
    public void ExecuteForDvh(IEnumerable<DVHData> resultOfCalculateDvh)
    {
      ValidateDetailsData();
      // Converts the input to a list only when it is not one already, so the sequence is
      // enumerated once; an empty input returns before any file is created.
      var dvhs = resultOfCalculateDvh as IList<DVHData> ?? resultOfCalculateDvh.ToList(); // cast or to list
      if (!dvhs.Any()) return;
      var tables = new List<ReportTable>();
      var table = ToReport.CreateTableForDvhs(dvhs);
      table.HasHeaderRow = false;
      tables.Add(table);
      Execute(tables);
    }

    /// <summary>
    /// Saving of the resulted table data to csv text file.
    /// </summary>
    [ActionPackExecuteMethod]
    public void Execute(List<ReportTable> tables)
    {
      ValidateDetailsData();
      var csvText = CreateCsvText(tables);
      WriteToCsvFile(csvText);
    }

    private void ValidateDetailsData()
    {
      if (m_detailsData == null)
      {
        // Only informs the user; the caller carries on, and WriteToCsvFile then returns without
        // writing because the details are null.
        ShowMessageBox(ElementDetailsDataIsNotSetCannotPerformTheOperationMessage);
      }
    }

    /// <summary>
    /// Each table becomes its caption line (empty when the caption is null), its rows, then two
    /// empty lines, which separate the tables in one file.
    /// </summary>
    private static string CreateCsvText(IEnumerable<ReportTable> tables)
    {
      var csvText = "";
      foreach (var table in tables)
      {
        csvText += table.Caption;
        csvText += Environment.NewLine;
        csvText += GetTableContentAsCsvText(table);
        csvText += Environment.NewLine;
        csvText += Environment.NewLine;
      }

      return csvText;
    }

    private static string GetTableContentAsCsvText(ReportTable table)
    {
      var csvText = "";
      // Reads exactly RowCount*ColumnCount cells by position, so the table is expected to be full;
      // fewer appended cells make ElementAt throw.
      for (var i = 0; i < table.RowCount * table.ColumnCount; i++)
      {
        csvText += GetFormattedCsvCellString(table.Cells.ElementAt(i).Text);
        csvText = AddCsvSeparator(table, i, csvText);
      }

      return csvText;
    }

    private static string AddCsvSeparator(ReportTable table, int i, string csvText)
    {
      // Ends a line after the last cell of each row, for example at i = 2 and i = 5 in a 3-column
      // table.
      if ((i + 1) % table.ColumnCount == 0)
      {
        csvText += Environment.NewLine;
      }
      else
      {
        // The separator follows the current culture, for example ';' under German settings, so the
        // same table can produce different files on differently configured machines.
        csvText += CultureInfo.CurrentCulture.TextInfo.ListSeparator;
      }

      return csvText;
    }

    private void WriteToCsvFile(string csvText)
    {
      var details = m_detailsData;
      if (details == null)
      {
        return;
      }

      // A null path means no unused name was found after the retries in GetFilePath.
      var saveFilePath = GetFilePath(details.FileNamePrefix, details.FolderPath);
      if (saveFilePath != null)
      {
        WriteAllText(saveFilePath, csvText);
      }
      else
      {
        ShowMessageBox(CouldNotFindSuitableFileNameMessage + " " + details.FolderPath);
      }
    }

    private static string GetFormattedCsvCellString(string text)
    {
      // Quoting follows the usual CSV rule: quote cells that contain a quote, comma, the culture's
      // list separator or a line break, and double any inner quotes.
      if (text.IndexOfAny(("\",\n\r" + CultureInfo.CurrentCulture.TextInfo.ListSeparator).ToCharArray()) > -1)
      {
        // For example, say "hi" becomes "say ""hi""". A null cell text throws in IndexOfAny, so
        // every cell needs text.
        text = "\"" + text.Replace("\"", "\"\"") + "\"";
      }
      return text;
    }

    /// <summary>
    /// Only I/O and access errors are caught and shown; any other exception from File.WriteAllText
    /// reaches the caller.
    /// </summary>
    private void WriteAllText(string saveFilePath, string text)
    {
      try
      {
        File.WriteAllText(saveFilePath, text, Encoding.UTF8);
      }
      catch (IOException e)
      {
        ShowMessageBox(e.Message);
      }
      catch (UnauthorizedAccessException e)
      {
        ShowMessageBox(e.Message);
      }
    }

    private void ShowMessageBox(string message)
    {
      System.Windows.MessageBox.Show(message, DisplayName);
    }

    /// <summary>
    /// Names are the sanitized prefix, an underscore, the 8-character random part of
    /// GetRandomFileName and .csv, so prefix "My Plan" gives My_Plan_ plus 8 random characters plus
    /// .csv. A blank prefix becomes "ToFile", and a blank folder becomes the user's Personal
    /// (Documents) folder.
    /// </summary>
    private static string GetFilePath(string fileNamePrefix, string folderPath)
    {
      if (string.IsNullOrWhiteSpace(fileNamePrefix))
      {
        fileNamePrefix = DefaultPrefix;
      }

      var filenamePrefix = MakeFilenameValid(fileNamePrefix) + "_";
      var file = GetFileName(filenamePrefix, GetPostfix(), CsvExtension);
      if (string.IsNullOrWhiteSpace(folderPath))
      {
        folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      }
      var saveFilePath = Path.Combine(folderPath, file);

      // Checks the first name and then at most 20 regenerated ones, 21 candidates in all; returns
      // null only if the last candidate is taken too.
      for (var i = 0; i < MaxWriteTries; i++)
      {
        if (!File.Exists(saveFilePath))
        {
          break;
        }

        file = GetFileName(filenamePrefix, GetPostfix(), CsvExtension);
        saveFilePath = Path.Combine(folderPath, file);
      }

      return File.Exists(saveFilePath) ? null : saveFilePath;
    }

    private static string GetPostfix()
    {
      return Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
    }

    private static string GetFileName(string fileNamePrefix, string fileNamePostfix, string fileEnding)
    {
      return fileNamePrefix + fileNamePostfix + fileEnding;
    }

    /// <summary>
    /// Besides the platform's invalid file name characters, space, '&amp;' and '+' also become '_',
    /// so "A&amp;B C" gives "A_B_C".
    /// </summary>
    private static string MakeFilenameValid(string s)
    {
      foreach (var character in Path.GetInvalidFileNameChars())
      {
        s = s.Replace(character, '_');
      }
      s = s.Replace(' ', '_');
      s = s.Replace('&', '_');
      s = s.Replace('+', '_');
      return s;
    }
    /// <summary>
    /// Copies the stored settings into the view and does nothing until both exist, which is why
    /// both the View getter and the Data setter call it.
    /// </summary>
    private void SetDataToView()
    {
      var details = m_detailsData;
      if (details == null || m_view == null)
      {
        return;
      }
      m_view.FolderPath = details.FolderPath;
      m_view.FileNamePrefix = details.FileNamePrefix;
    }

    /// <summary>
    /// Copies the view's fields back into the details data; SaveChanges and every read of Data call
    /// it, so reading Data commits unsaved view edits.
    /// </summary>
    private void GetDataFromView()
    {
      var detailsData = m_detailsData;
      var designView = m_view;
      if (detailsData == null || designView == null)
      {
        return;
      }

      detailsData.FolderPath = designView.FolderPath;
      detailsData.FileNamePrefix = designView.FileNamePrefix;
    }

    public void SaveChanges()
    {
      GetDataFromView();
    }

    public void DiscardChanges()
    {
      // Expects both details data and view to be set. Restores the view from the stored values and
      // clears any null or invalid stored value to an empty string in both, which GetFilePath
      // later replaces with the default.
      if (m_detailsData.FolderPath != null && IsFolderPathNameValid(m_detailsData.FolderPath))
      {
        m_view.FolderPath = m_detailsData.FolderPath;
      }
      else
      {
        m_detailsData.FolderPath = "";
        m_view.FolderPath = "";
      }

      if (m_detailsData.FileNamePrefix != null && IsFileNameValid(m_detailsData.FileNamePrefix))
      {
        m_view.FileNamePrefix = m_detailsData.FileNamePrefix;
      }
      else
      {
        m_detailsData.FileNamePrefix = "";
        m_view.FileNamePrefix = "";
      }
    }

    private static bool IsFileNameValid(string filename)
    {
      // True when none of the platform's invalid file name characters occur; an empty string
      // counts as valid.
      return Path.GetInvalidFileNameChars().All(a => !filename.Contains(a));
    }

    private static bool IsFolderPathNameValid(string path)
    {
      return Path.GetInvalidPathChars().All(a => !path.Contains(a));
    }

    #region IDesignTimeDetails interface

    UserControl IDesignTimeDetails.View
    {
      get
      {
        // The view is created once and filled from the details data only on first access.
        if (m_view != null)
        {
          return m_view;
        }
        m_view = new ToFileDetailsView();
        SetDataToView();
        return m_view;
      }
    }

    object IDesignTimeDetails.Data
    {
      get
      {
        GetDataFromView();
        return m_detailsData;
      }
      set
      {
        // A value of any other type yields null details, after which Execute shows the not-set
        // message and writes nothing.
        m_detailsData = value as ToFileDetailsData;
        SetDataToView();
      }
    }

    Type IDesignTimeDetails.DataType
    {
      get { return typeof(ToFileDetailsData); }
    }

    public override string DisplayName
    {
      get { return "To File"; }
    }

    public override bool RequiresDetailedView
    {
      get { return true; }
    }
    
    public override IDesignTimeDetails DesignTimeDetails
    {
      get { return this; }
    }
    #endregion

    /// <summary>
    /// EclipseDoseUnit 
    /// </summary>
    public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

    #region Properties

    public bool IsContentValid
    {
      get
      {
        // A null folder or prefix in the view counts as valid; otherwise both must be free of
        // invalid characters. Reads the view directly, so the View getter must have run first.
        return m_view.FolderPath == null || m_view.FileNamePrefix == null ||
               (IsFolderPathNameValid(m_view.FolderPath) && IsFileNameValid(m_view.FileNamePrefix));
      }
    }
    Type[] IDesignTimeDetails.IncomingType { get; set; }
    #endregion

    #region Private variables and constants

    private ToFileDetailsView m_view;
    private ToFileDetailsData m_detailsData;
    private const string CsvExtension = ".csv";
    private const string DefaultPrefix = "ToFile";
    private const int MaxWriteTries = 20;
    private const string ElementDetailsDataIsNotSetCannotPerformTheOperationMessage = "Element details data is not set. Cannot perform the operation.";
    private const string CouldNotFindSuitableFileNameMessage = "Could not find suitable name for a file from path ";
    #endregion
  }
}
