/*
 * Pairs one cell's text with the width given to its column.
 */
namespace TableToFlowAP.Models
{
  public class CellModel
  {
    public string Content { get; set; }
    public double StandardWidth { get; set; }
  }
}
