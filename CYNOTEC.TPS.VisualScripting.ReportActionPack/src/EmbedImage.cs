using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Represents the EmbedImage visual script element.  
  /// Consumes a ReportData to which a ReportSection with a ReportImage will be added, if the user selects an image file.
  /// Outputs the same ReportData.
  /// </summary>
  public class EmbedImage : VisualScriptElement
  {
    public EmbedImage()
    {
      ElementDescription descr = new ElementDescription();
      descr.ElementFunction = StringResources.EmbedImageDescription;
      descr.Inputs = StringResources.EmbedScreenshotInputs;
      descr.Output = StringResources.EmbedScreenshotOutputs;
      this.Description = descr;
      this.CategorizationTag = "Reporting";
    }

    public EmbedImage(IVisualScriptElementRuntimeHost host)
    {
    }

    [ActionPackExecuteMethodAttribute]

    public ReportData Execute(ReportData reportData)
    {
      if (reportData == null)
      {
        throw new ArgumentNullException("reportData");
      }

      // Copy the incoming image to the report folder.
      Image image;
      // The image comes from the bytes stored at design time, not from the chosen file, so the
      // source file need not still exist when the script runs. The stream stays open as long as
      // the image, as GDI+ requires.
      MemoryStream ms = new MemoryStream(((AddImageDetailsData)m_designTimeDetails.Data).ImageInBytes);
      image = Image.FromStream(ms);

      // Inputted image path is replaced with a new file path
      string imagePath = reportData.Path + "\\image_" + sm_imageCounter + ".jpg";
      sm_imageCounter++; 
      try
      {
        // The bytes were stored as PNG but are written here as JPEG, so transparency is not kept
        // in the report file.
        image.Save(imagePath, ImageFormat.Jpeg);
      }
      finally
      {
        // Disposed in finally so the bitmap and its stream are released even when saving fails.
        image.Dispose();
        ms.Dispose();
      }

      // Create ReportImage for ReportData.
      ReportImage addedImage = new ReportImage();
      addedImage.Caption = ((AddImageDetailsData)m_designTimeDetails.Data).Caption;
      addedImage.PngFilepath = imagePath;
      addedImage.InsertToHeader = ((AddImageDetailsData)m_designTimeDetails.Data).InsertImageToHeader;

      // Add image to the report.
      ReportSection imageSection = new ReportSection();
      imageSection.Items.Add(addedImage);
      reportData.ReportDocument.Sections.Add(imageSection);

      return reportData;
    }
    public override IDesignTimeDetails DesignTimeDetails => m_designTimeDetails;

    public override string DisplayName => "Embed Image";

    public override bool RequiresDetailedView => true;
    
    private readonly AddImageDesignTimeDetails m_designTimeDetails = new AddImageDesignTimeDetails();

    private static int sm_imageCounter = 0;
  }
}
