/*
 * Groups report items under one header; Items starts as an empty list, so items can be added right
 * away.
 */
using System.Collections.Generic;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  public class ReportSection
  {
    public ReportSection()
    {
      Items = new List<IReportSectionItem>();
    }

    public List<IReportSectionItem> Items { get; set; }

    public string Header { get; set; }
  }
}
