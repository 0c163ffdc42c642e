using System.Collections.Generic;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Data class of the report which will be rendered to a pdf file.
  /// </summary>
  public class ReportDocument
  {
    public ReportDocument()
    {
      // Starts with an empty section list so callers can add sections at once.
      Sections = new List<ReportSection>();
    }

    public List<ReportSection> Sections { get; set; }

    public string Title { get; set; }
  }
}
