using System.Xml.Serialization;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Details data for element 'ToFile'.
  /// </summary>
  [System.Serializable]
  [XmlRoot("DetailsData")]
  public class ToFileDetailsData
  {
    /// <summary>
    /// Empty or null means the user's Documents folder.
    /// </summary>
    public string FolderPath { get; set; }
    /// <summary>
    /// Empty or null means the "ToFile" prefix.
    /// </summary>
    public string FileNamePrefix { get; set; }
  }
}
