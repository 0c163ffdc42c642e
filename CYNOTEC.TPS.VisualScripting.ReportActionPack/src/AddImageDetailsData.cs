using System;
using System.Xml.Serialization;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// A class that stores the data from the AddImage Design time user interface.
  /// </summary>
  [Serializable, XmlRoot("DetailsData")]
  public class AddImageDetailsData
  {
    public AddImageDetailsData()
    {
    }

    /// <summary>
    /// Path of the source file, kept so the dialog can show it again after reloading.
    /// </summary>
    public string ImagePath { get; set; }

    /// <summary>
    /// PNG-encoded bytes of the image as read when Data was last taken.
    /// </summary>
    public byte[] ImageInBytes { get; set; }

    public bool InsertImageToHeader { get; set; }

    public string Caption { get; set; }
  }
}
