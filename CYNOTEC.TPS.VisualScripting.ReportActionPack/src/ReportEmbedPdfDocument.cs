namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Contains embed pdf document data that can be used with ToReport element.
  /// </summary>
  public class ReportEmbedPdfDocument : IReportSectionItem
  {
    /// <summary>
    /// Path of the PDF file to embed.
    /// </summary>
    public string Path { get; set; }
  }
}
