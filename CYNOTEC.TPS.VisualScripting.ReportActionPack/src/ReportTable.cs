/*
 * Stores a table's cells in one flat list, filled row by row with AppendCell, and exposes rows by
 * slicing that list by ColumnCount. RowCount and ColumnCount must be set before appending, because
 * together they fix how many cells fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// System.Linq.IEnumerable expanded with functionality to handle tables. Used by ToFile and ToReport elements.
  /// </summary>
  public class ReportTable : IReportSectionItem
  {
    private const int MaxColumnCount = 99;
    private const int MaxRowCount = 999;
    private int m_columnCount;
    private int m_rowCount;

    public int ColumnCount
    {
      get { return m_columnCount; }
      set
      {
        // Only an upper bound is checked; any value up to 99 is accepted.
        if (value > MaxColumnCount)
        {
          throw new ApplicationException("Maximum column count of a table exceeded (" + MaxColumnCount + ")");
        }
        m_columnCount = value;
      }
    }

    public int RowCount
    {
      get { return m_rowCount; }
      set
      {
        // Same check as for columns, with a limit of 999 rows.
        if (value > MaxRowCount)
        {
          throw new ApplicationException("Maximum row count of a table exceeded (" + MaxRowCount + ")");
        }
        m_rowCount = value;
      }
    }

    public string Caption { get; set; }

    public bool HasHeaderRow { get; set; }

    public IEnumerable<ReportTableCell> Cells { get { return m_cells; } }

    public IEnumerable<ReportTableRow> Rows
    {
      get
      {
        for (var row = 0; row < RowCount; row++)
        {
          // Row r takes cells r*ColumnCount through r*ColumnCount+ColumnCount-1, so row 1 of a
          // 2-column table gets cells 2 and 3; the slice is deferred, so it also sees cells
          // appended later.
          yield return new ReportTableRow(row, Cells.Skip(row * ColumnCount).Take(ColumnCount));
        }
      }
    }

    public void AppendCell(ReportTableCell newCell)
    {
      // With 3 rows and 2 columns the capacity is 6, so the seventh call throws; with either count
      // left at 0, every call throws.
      if (m_cells.Count() >= RowCount * ColumnCount)
      {
        throw new ApplicationException("AppendCell() called when ReportTable is already full");
      }
      m_cells.Add(newCell);
    }
    readonly List<ReportTableCell> m_cells = new List<ReportTableCell>();
  }
}
