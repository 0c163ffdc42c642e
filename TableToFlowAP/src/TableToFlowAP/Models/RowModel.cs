/*
 * Holds one table row's cells, starting as an empty list.
 */
using System.Collections.Generic;

namespace TableToFlowAP.Models
{
  public class RowModel
  {
    public List<CellModel> Cells { get; set; }
    public RowModel()
    {
      Cells = new List<CellModel>();
    }
  }
}
