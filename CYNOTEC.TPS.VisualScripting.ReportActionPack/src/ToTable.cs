/*
 * Builds ReportTables from input objects by reading the property paths chosen in the details view.
 * CreateTable puts a collection, or any input when the single-table option is set, into one table
 * with a numbered row per object and a column per property; a lone object otherwise gets a
 * two-column property/value table. Calls that build tables are counted on the ScriptBase host and
 * limited to 25. The selected paths, caption mode and custom caption live in ToTableDetailsData,
 * copied to and from a lazily created view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CYNOTEC.TPS.VisualScripting.ElementLibrary;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Creates report tables from the selected properties of the input objects.
  /// </summary>
  public sealed class ToTable : VisualScriptElement, IDesignTimeDetails
  {
    const int MaxReportTables = 25;
    ToTableDetailsData m_detailsData;
    ToTableDetailsView m_view;
    /// <summary>
    /// Set only by the host constructor; CreateTable reads the table counter from it, so it needs
    /// an instance built with a host.
    /// </summary>
    ScriptBase m_scriptBase;
    Type m_incomingType;
    public ToTable()
    {
      Description = new ElementDescription 
                      { ElementFunction = StringResources.ToTableDescription,
                        Inputs = StringResources.PossibleConnections,
                        Output = StringResources.PossibleConnections};
      CategorizationTag = "Reporting";
      m_detailsData = new ToTableDetailsData();
    }
    public ToTable(IVisualScriptElementRuntimeHost host)
    {
      // The cast throws InvalidCastException unless the host is a ScriptBase.
      m_scriptBase = (ScriptBase)host;
      m_detailsData = new ToTableDetailsData();
    }

    [ActionPackExecuteMethod]
    public List<ReportTable> CreateTable(object input)
    {
      List<ReportTable> tables = new List<ReportTable>();

      if (input == null)
        return tables;

      IEnumerable<PropertyPathWithDisplayName> properties = m_detailsData.Rows;

      if (!properties.Any())
        return tables;

      List<object> inputObjectList = new List<object>();
      // Any IEnumerable counts as a collection, strings included, whose characters would each
      // become a row.
      var isEnumerable = typeof(System.Collections.IEnumerable).IsAssignableFrom(input.GetType());
      if (isEnumerable)
        inputObjectList.AddRange(((System.Collections.IEnumerable)input).Cast<object>());
      else
        inputObjectList.Add(input);
      if (!inputObjectList.Any())
        return tables;

      // Calls that return early for null input, no selected properties or an empty collection
      // are not counted.
      if (m_scriptBase.ReportTableCount >= MaxReportTables)
        throw new ApplicationException("Maximum number of tables exceeded (" + MaxReportTables + ")");
      m_scriptBase.ReportTableCount++;

      // A non-enumerable input is a list of one object here, so the two-column path returns
      // exactly one table.
      if (isEnumerable || m_detailsData.IsSingleTableSelected)
      {
        return new List<ReportTable>() { CreateSingleMultiColumnTable(inputObjectList, properties) };
      }

      return CreateMultipleTwoColumnTables(inputObjectList, properties);
    }

    List<ReportTable> CreateMultipleTwoColumnTables(IEnumerable<object> inputObjectList, IEnumerable<PropertyPathWithDisplayName> properties)
    {
      var tables = new List<ReportTable>();
      foreach (var inputObject in inputObjectList)
      {
        // One header row plus one row per property: 3 properties give 4 rows and 8 cells, filled
        // exactly by the header pair and three name/value pairs.
        ReportTable table = new ReportTable { ColumnCount = 2, RowCount = properties.Count() + 1 };
        table.Caption = "Properties";
        table.HasHeaderRow = true;
        table.AppendCell(new ReportTableCell { Text = "Property" });
        table.AppendCell(new ReportTableCell { Text = "Value" });

        // Custom uses the custom text and Default uses the Id of an ApiDataObject; any other mode,
        // or Default with another kind of object, keeps "Properties".
        if (m_detailsData.CaptionMode == CaptionModeEnum.Custom)
        {
          table.Caption = m_detailsData.CaptionCustomText;
        }
        else if (m_detailsData.CaptionMode == CaptionModeEnum.Default)
        {
          // If the inputObject contains the 'Id' property, then use it as a table caption, because it can contain e.g. "Technique" or "DicomPlanLabel" strings
          if (inputObject is ApiDataObject)
          {
            ApiDataObject inputObjectWithId = inputObject as ApiDataObject;
            Debug.Assert(inputObjectWithId != null, "inputObjectWithId is not found to be not null");
            table.Caption = inputObjectWithId.Id;
          }
        }

        tables.Add(table);
        foreach (var prop in properties)
        {
          var value = prop.PropertyPath.GetFormattedValue(inputObject);
          // A unit is appended in brackets to the property name, so display name Dose with unit Gy
          // gives "Dose [Gy]"; an empty unit adds nothing.
          var unit = string.IsNullOrEmpty(value.Unit) ? String.Empty : " [" + value.Unit + "]";
          table.AppendCell(new ReportTableCell { Text = prop.DisplayName + unit });
          table.AppendCell(new ReportTableCell { Text = value.Value });
        }
      }

      return tables;
    }

    ReportTable CreateSingleMultiColumnTable(IEnumerable<object> inputObjectList, IEnumerable<PropertyPathWithDisplayName> properties)
    {
      // One column for the row number plus one per property, and one header row plus one per
      // object: 2 objects and 3 properties give 3 rows by 4 columns. More than 98 properties or
      // 998 objects exceeds ReportTable's limits and throws.
      ReportTable table = new ReportTable { ColumnCount = properties.Count() + 1, RowCount = inputObjectList.Count() + 1 };

      table.Caption = "Properties";

      // Only Custom changes the caption here; Default keeps "Properties".
      if (m_detailsData.CaptionMode == CaptionModeEnum.Custom)
      {
        table.Caption = m_detailsData.CaptionCustomText;
      }

      table.HasHeaderRow = true;
      // Row with headers
      table.AppendCell(new ReportTableCell() { Text = "#" });
      foreach (var prop in properties)
      {
        ReportTableCell headerCell = new ReportTableCell();
        headerCell.Text = prop.DisplayName;
        table.AppendCell(headerCell);
      }
      // Row with values

      int number = 0;
      // Taken after the header cells are appended; the row's slice is deferred, so its indexer
      // reaches those header cells.
      ReportTableRow firstRow = table.Rows.First();
      foreach (var inputObject in inputObjectList)
      {
        table.AppendCell(new ReportTableCell() { Text = (number + 1).ToString() });

        int i = 0;
        foreach (var prop in properties)
        {
          var value = prop.PropertyPath.GetFormattedValue(inputObject);

          // Units come from the first object only and go onto the header cells; i+1 skips the "#"
          // column, and i advances only during this first pass.
          if (number == 0)
          {
            var unit = string.IsNullOrEmpty(value.Unit) ? String.Empty : " [" + value.Unit + "]";
            firstRow[i+1].Text += unit;
            ++i;
          }

          table.AppendCell(new ReportTableCell { Text = value.Value });
        }
        ++number;
      }

      return table;
    }

    static ReportSection AddNewReportSection(ReportData report)
    {
      // Appends a new empty section to the report's document and returns it for filling.
      ReportSection section = new ReportSection();

      report.ReportDocument.Sections.Add(section);
      return section;
    }

    /// <summary>
    /// Returns the details view of element if it can.
    /// </summary>
    public override IDesignTimeDetails DesignTimeDetails
    {
      get { return this; }
    }

    /// <summary>
    /// Defines the display name for element.
    /// </summary>
    public override string DisplayName
    {
      get { return "To Table"; }
    }

    /// <summary>
    /// Defines whether the element requires a detailed view, which can be opened by clicking the details view button of element.
    /// </summary>
    public override bool RequiresDetailedView
    {
      get { return true; }
    }

    #region IDesignTimeDetails interface implementation

    System.Windows.Controls.UserControl IDesignTimeDetails.View
    {
      get
      {
        if (m_view == null)
        {
          m_view = new ToTableDetailsView();
          SetDataToView();
        }

        // The root type is pushed on every access, not only at creation, so the view follows the
        // latest IncomingType.
        m_view.SetRootType(m_incomingType);
        return m_view;
      }
    }
    void SetDataToView()
    {
      if (m_detailsData == null || m_view == null)
        return;

      m_view.SetPropertyList(m_detailsData.Rows);
      m_view.IsSingleTableSelected = m_detailsData.IsSingleTableSelected;
      m_view.CaptionMode = m_detailsData.CaptionMode;
      m_view.CustomCaptionText = m_detailsData.CaptionCustomText;
    }

    void GetDataFromView()
    {
      if (m_detailsData == null || m_view == null)
        return;

      m_detailsData.IsSingleTableSelected = m_view.IsSingleTableSelected;
      m_detailsData.CaptionCustomText = m_view.CustomCaptionText;
      m_detailsData.CaptionMode = m_view.CaptionMode;
      // The stored list is cleared and refilled in place, in the view's order, so the same list
      // object is kept.
      m_detailsData.Rows.Clear();
      foreach (var row in m_view.GetPropertyList())
      {
        m_detailsData.Rows.Add(row);
      }
    }

    object IDesignTimeDetails.Data
    {
      get
      {
        // Reading Data first pulls the view's edits into the details data.
        GetDataFromView();
        return m_detailsData;
      }
      set
      {
        // A value of another type leaves the details null, and SetDataToView then skips.
        m_detailsData = value as ToTableDetailsData;
        SetDataToView();
      }
    }

    Type IDesignTimeDetails.DataType
    {
      get
      {
        return typeof(ToTableDetailsData);
      }
    }

    System.Type[] IDesignTimeDetails.IncomingType
    {
      get { return new[] { m_incomingType }; }
      set
      {
        // Null or an empty array falls back to object; only the first type is used.
        m_incomingType = typeof(object);
        if (value != null && value.Length > 0)
        {
          m_incomingType = value[0];
        }

        if (m_view != null)
        {
          m_view.SetRootType(m_incomingType);
        }
      }
    }
    #endregion // IDesignTimeDetails

    /// <summary>
    /// EclipseDoseUnit 
    /// </summary>
    public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

    /// <summary>
    /// This returns that the data provided using DesignTimeDetails is allways valid. Can be used to validate data when needed.
    /// </summary>
    /// <returns>Always true.</returns>
    public bool IsContentValid
    {
      get { return true; }
    }

    /// <summary>
    /// Nothing to do here: edits reach the details data through the Data getter, which calls
    /// GetDataFromView.
    /// </summary>
    public void SaveChanges()
    {
    }

    public void DiscardChanges()
    {
    }
  }
}
