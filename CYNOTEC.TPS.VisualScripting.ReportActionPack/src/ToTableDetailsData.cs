using System.Collections.Generic;
using System.Xml.Serialization;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Details data for element 'ToTable'.
  /// </summary>
  [System.Serializable]
  [XmlRoot("DetailsData")]
  public class ToTableDetailsData
  {
    /// <summary>
    /// The selected properties in the order they are shown, one row or column for each.
    /// </summary>
    public List<PropertyPathWithDisplayName> Rows = new List<PropertyPathWithDisplayName>();

    public bool IsSingleTableSelected { get; set; }

    public CaptionModeEnum CaptionMode { get; set; }

    /// <summary>
    /// Used only when CaptionMode is Custom.
    /// </summary>
    public string CaptionCustomText { get; set; }
  }

  /// <summary>
  /// Information about the property of the structure and its appearance in the report
  /// </summary>
  [System.Serializable]
  public class PropertyPathWithDisplayName
  {
    /// <summary>
    /// Text shown in the report in place of the property path.
    /// </summary>
    public string DisplayName { get; set; }

    public PropertyPath PropertyPath { get; set; }
  }
}
