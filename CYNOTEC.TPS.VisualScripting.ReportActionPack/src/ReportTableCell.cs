/*
 * Holds one table cell's text with optional WPF background and foreground colors; null means no
 * color was given.
 */
using System.Windows.Media;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Used in ReportTable
  /// </summary>
  public class ReportTableCell
  {
    public string Text { get; set; }

    public Color? BackgroundColor { get; set; }

    public Color? ForegroundColor { get; set; }
  }
}
