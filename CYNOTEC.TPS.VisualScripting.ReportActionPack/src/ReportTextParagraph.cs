namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Text paragraph with a header that can be used with ToReport element.
  /// </summary>
  public class ReportTextParagraph : IReportSectionItem
  {
    /// <summary>
    /// Header shown above the paragraph text.
    /// </summary>
    public string Header { get; set; }

    public string Text { get; set; }
  }
}
