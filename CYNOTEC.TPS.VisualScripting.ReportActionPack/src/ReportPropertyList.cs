using System.Collections.Generic;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Property list, which can be used as an input for ToReport action.
  /// </summary>
  public class ReportPropertyList : IReportSectionItem
  {
    public ReportPropertyList()
    {
      Items = new List<KeyValuePair<string, string>>();
    }

    /// <summary>
    /// Key and value pairs shown in list order; duplicate keys are kept.
    /// </summary>
    public List<KeyValuePair<string, string>> Items;

    public string Caption { get; set; }
  }
}
