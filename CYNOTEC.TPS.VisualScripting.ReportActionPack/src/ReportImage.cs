/*
 * Carries one image for a report section: PNG file path, caption, width, height and a flag for
 * placing it in the header.
 */
namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Pass images to ToReport element.
  /// </summary>
  public class ReportImage : IReportSectionItem
  {
    public string Caption { get; set; }

    public string PngFilepath { get; set; }

    public bool InsertToHeader { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }
  }
}
