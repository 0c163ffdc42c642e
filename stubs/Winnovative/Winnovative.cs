// Stand-in for the Winnovative HTML-to-PDF converter, which cannot be had here: only the members EndReport calls.
// The conversion is handed on to HtmlRenderer.PdfSharp; headers, footers and lines are drawn on every page,
// and end documents are appended with PDFsharp. The licence key is kept and not read.
using System.Collections.Generic;
using System.IO;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using TheArtOfDev.HtmlRenderer.PdfSharp;

namespace Winnovative
{
  public class PdfPageSize
  {
    public static readonly PdfPageSize A4 = new PdfPageSize(PageSize.A4, 595, 842);
    public static readonly PdfPageSize Letter = new PdfPageSize(PageSize.Letter, 612, 792);
    private PdfPageSize(PageSize size, float width, float height) { Size = size; Width = width; Height = height; }
    internal PageSize Size { get; }
    public float Width { get; }
    public float Height { get; }
  }

  public class PdfColor
  {
    public PdfColor(byte r, byte g, byte b) { Color = XColor.FromArgb(r, g, b); }
    internal XColor Color { get; }
  }

  public abstract class PageElement
  {
    internal abstract void Draw(XGraphics gfx, XRect area);
  }

  /// <summary>HTML read from a file, laid out in the header or footer area.</summary>
  public class HtmlToPdfElement : PageElement
  {
    /// <summary>
    /// The url is read as a local file path in this stub, unlike Winnovative, which also converts
    /// pages fetched from web addresses.
    /// </summary>
    public HtmlToPdfElement(string url) { Html = File.ReadAllText(url); BaseDir = Path.GetDirectoryName(url); }
    protected HtmlToPdfElement(string html, string baseUrl) { Html = html; BaseDir = Path.GetDirectoryName(baseUrl); }
    internal string Html { get; }
    internal string BaseDir { get; }

    internal override void Draw(XGraphics gfx, XRect area)
    {
      using (var container = new HtmlContainer())
      {
        container.Location = new XPoint(area.X, area.Y);
        container.MaxSize = new XSize(area.Width, area.Height);
        container.SetHtml(Html);
        container.ImageLoad += (s, e) => HtmlToPdfConverter.LoadImage(BaseDir, e);
        container.PerformLayout(gfx);
        container.PerformPaint(gfx);
      }
    }
  }

  /// <summary>HTML given as text; relative links resolve against baseUrl's folder.</summary>
  public class HtmlToPdfVariableElement : HtmlToPdfElement
  {
    public HtmlToPdfVariableElement(string html, string baseUrl) : base(html, baseUrl) { }
  }

  public class LineElement : PageElement
  {
    private readonly float m_x1, m_y1, m_x2, m_y2;
    public LineElement(float x1, float y1, float x2, float y2) { m_x1 = x1; m_y1 = y1; m_x2 = x2; m_y2 = y2; }
    public PdfColor ForeColor { get; set; } = new PdfColor(0, 0, 0);

    internal override void Draw(XGraphics gfx, XRect area) =>
      gfx.DrawLine(new XPen(ForeColor.Color), area.X + m_x1, area.Y + m_y1, area.X + m_x2, area.Y + m_y2);
  }

  public class PdfDocumentOptions
  {
    internal readonly List<string> EndDocuments = new List<string>();
    public float LeftMargin { get; set; } = 5;
    public float RightMargin { get; set; } = 5;
    public PdfPageSize PdfPageSize { get; set; } = PdfPageSize.A4;
    public bool ShowHeader { get; set; }
    public bool ShowFooter { get; set; }

    /// <summary>
    /// The three flags are ignored in this stub, and end documents are appended after headers and
    /// footers are drawn, so their pages get neither; in Winnovative these flags can put the header
    /// and footer on the appended pages.
    /// </summary>
    public void AddEndDocument(string pdfFile, bool a, bool b, bool c) => EndDocuments.Add(pdfFile);
  }

  public class PdfHeaderOptions
  {
    internal readonly List<PageElement> Elements = new List<PageElement>();
    public float HeaderHeight { get; set; }
    public void AddElement(PageElement element) => Elements.Add(element);
  }

  public class PdfFooterOptions
  {
    internal readonly List<PageElement> Elements = new List<PageElement>();
    public float FooterHeight { get; set; }
    public void AddElement(PageElement element) => Elements.Add(element);
  }

  public class HtmlToPdfConverter
  {
    public string LicenseKey { get; set; }
    public PdfDocumentOptions PdfDocumentOptions { get; } = new PdfDocumentOptions();
    public PdfHeaderOptions PdfHeaderOptions { get; } = new PdfHeaderOptions();
    public PdfFooterOptions PdfFooterOptions { get; } = new PdfFooterOptions();

    internal static void LoadImage(string baseDir, TheArtOfDev.HtmlRenderer.Core.Entities.HtmlImageLoadEventArgs e)
    {
      var path = Path.Combine(baseDir, e.Src);
      if (File.Exists(path)) e.Callback(XImage.FromFile(path));
    }

    public void ConvertHtmlFileToFile(string htmlFile, string pdfFile)
    {
      var options = PdfDocumentOptions;
      var baseDir = Path.GetDirectoryName(Path.GetFullPath(htmlFile));
      float header = options.ShowHeader ? PdfHeaderOptions.HeaderHeight : 0;
      float footer = options.ShowFooter ? PdfFooterOptions.FooterHeight : 0;
      var config = new PdfGenerateConfig { PageSize = options.PdfPageSize.Size };
      config.MarginLeft = (int)options.LeftMargin;
      config.MarginRight = (int)options.RightMargin;
      config.MarginTop = (int)header + 10;
      config.MarginBottom = (int)footer + 10;

      var document = PdfGenerator.GeneratePdf(File.ReadAllText(htmlFile), config, null,
        (s, e) => { var css = Path.Combine(baseDir, e.Src); if (File.Exists(css)) e.SetStyleSheet = File.ReadAllText(css); },
        (s, e) => LoadImage(baseDir, e));

      foreach (PdfPage page in document.Pages)
      {
        using (var gfx = XGraphics.FromPdfPage(page))
        {
          double width = page.Width.Point - options.LeftMargin - options.RightMargin;
          if (options.ShowHeader)
            foreach (var element in PdfHeaderOptions.Elements)
              element.Draw(gfx, new XRect(options.LeftMargin, 0, width, header));
          if (options.ShowFooter)
            foreach (var element in PdfFooterOptions.Elements)
              element.Draw(gfx, new XRect(options.LeftMargin, page.Height.Point - footer, width, footer));
        }
      }

      foreach (var endDocument in options.EndDocuments)
      {
        using (var appended = PdfReader.Open(endDocument, PdfDocumentOpenMode.Import))
        {
          foreach (PdfPage page in appended.Pages)
            document.AddPage(page);
        }
      }

      document.Save(pdfFile);
    }
  }
}
