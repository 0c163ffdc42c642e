/*
 * Wraps one row's slice of a table's cells with the row number it was given, zero-based from
 * ReportTable.Rows; the slice is deferred, and indexing walks it with ElementAt.
 */
using System.Collections.Generic;
using System.Linq;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Used in ReportTable
  /// </summary>
  public class ReportTableRow
  {
    readonly IEnumerable<ReportTableCell> m_cells;
    public ReportTableRow(int rowNumber, IEnumerable<ReportTableCell> cells)
    {
      RowNumber = rowNumber;
      m_cells = cells;
    }

    public ReportTableCell this[int index]
    {
      // An index past the row's cells throws ArgumentOutOfRangeException.
      get { return m_cells.ElementAt(index); }
    }

    public int RowNumber { get; private set; }

    public IEnumerable<ReportTableCell> Cells { get { return m_cells; } }
  }
}
