// Stand-in for the ScottPlot 4 plotting surface that the orthogonal view (002) calls; ScottPlot 4 is not served
// here. Only the called members, each handing the drawing on to ScottPlot 5 (the real package, aliased
// ScottPlot5) and returning System.Drawing bitmaps as ScottPlot 4 did.
extern alias ScottPlot5;
using System;
using System.Drawing;
using System.IO;
using S5 = ScottPlot5::ScottPlot;

namespace ScottPlot
{
  public enum Alignment { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

  public struct AxisLimits
  {
    public AxisLimits(double xMin, double xMax, double yMin, double yMax) { XMin = xMin; XMax = xMax; YMin = yMin; YMax = yMax; }
    public double XMin { get; }
    public double XMax { get; }
    public double YMin { get; }
    public double YMax { get; }
  }

  public class Plot
  {
    private readonly S5.Plot plot = new S5.Plot();
    private readonly int width, height;
    private int nextColor;

    public Plot(int width = 800, int height = 600)
    {
      this.width = width;
      this.height = height;
      plot.Layout.Frameless();
    }

    internal static S5.Color ToColor(Color c) => new S5.Color(c.R, c.G, c.B, c.A);

    public void Grid(bool enable = true)
    {
      if (enable) plot.ShowGrid(); else plot.HideGrid();
    }

    public void Margins(double x = 0.05, double y = 0.1) => plot.Axes.Margins(x, y);

    public void SetAxisLimits(double xMin, double xMax, double yMin, double yMax) => plot.Axes.SetLimits(xMin, xMax, yMin, yMax);

    public AxisLimits GetAxisLimits()
    {
      var limits = plot.Axes.GetLimits();
      return new AxisLimits(limits.Left, limits.Right, limits.Bottom, limits.Top);
    }

    /// <summary>Rows run from the top down; the colour scale spans the data unless Update sets it.</summary>
    public Plottable.Heatmap AddHeatmap(double[,] intensities, Drawing.Colormap colormap = null, bool lockScales = true)
    {
      if (lockScales) plot.Axes.SquareUnits();
      return new Plottable.Heatmap(plot, intensities, colormap);
    }

    /// <summary>Null cells are left transparent.</summary>
    public Plottable.Heatmap AddHeatmap(double?[,] intensities, Drawing.Colormap colormap = null, bool lockScales = true) =>
      AddHeatmap(Plottable.Heatmap.WithNaN(intensities), colormap, lockScales);

    public Color GetNextColor()
    {
      var c = new S5.Palettes.Category10().GetColor(nextColor++);
      return Color.FromArgb(c.A, c.R, c.G, c.B);
    }

    public object AddPolygon(double[] xs, double[] ys, Color? color = null, double lineWidth = 0, Color? fillColor = null)
    {
      var coordinates = new S5.Coordinates[xs.Length];
      for (int i = 0; i < xs.Length; i++) coordinates[i] = new S5.Coordinates(xs[i], ys[i]);
      var polygon = plot.Add.Polygon(coordinates);
      polygon.LineWidth = (float)lineWidth;
      polygon.LineColor = ToColor(color ?? GetNextColor());
      polygon.FillColor = ToColor(fillColor ?? Color.Transparent);
      return polygon;
    }

    public void AddScatterLines(double[] xs, double[] ys, Color? color = null, float lineWidth = 1) =>
      plot.Add.ScatterLine(xs, ys, ToColor(color ?? GetNextColor())).LineWidth = lineWidth;

    /// <summary>The text hangs below and to the right of (x, y).</summary>
    public object AddText(string label, double x, double y, Drawing.Font font)
    {
      var text = plot.Add.Text(label, x, y);
      text.LabelAlignment = S5.Alignment.UpperLeft;
      text.LabelFontName = font.Name;
      text.LabelFontSize = font.Size;
      text.LabelFontColor = ToColor(font.Color);
      text.LabelBold = font.Bold;
      return text;
    }

    /// <summary>
    /// Places the bitmap at (x, y), anchored by the given corner, drawn at scale times its pixel size on the
    /// plot's own render size. Rotation is not supported beyond 0.
    /// </summary>
    public void AddImage(Bitmap bitmap, double x, double y, double rotation = 0, double scale = 1, Alignment anchor = Alignment.UpperLeft)
    {
      var limits = GetAxisLimits();
      double w = bitmap.Width * scale * (limits.XMax - limits.XMin) / width;
      double h = bitmap.Height * scale * (limits.YMax - limits.YMin) / height;
      string name = anchor.ToString();
      double left = name.EndsWith("Left") ? x : name.EndsWith("Right") ? x - w : x - w / 2;
      double bottom = name.StartsWith("Lower") ? y : name.StartsWith("Upper") ? y - h : y - h / 2;
      using (var stream = new MemoryStream())
      {
        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        plot.Add.ImageRect(new S5.Image(stream.ToArray()), new S5.CoordinateRect(left, left + w, bottom, bottom + h));
      }
    }

    public void Style(Color? figureBackground = null, Color? dataBackground = null)
    {
      if (figureBackground.HasValue) plot.FigureBackground.Color = ToColor(figureBackground.Value);
      if (dataBackground.HasValue) plot.DataBackground.Color = ToColor(dataBackground.Value);
    }

    public Bitmap Render(int width, int height) =>
      new Bitmap(new MemoryStream(plot.GetImageBytes(width, height, S5.ImageFormat.Png)));

    public Bitmap GetBitmap(bool renderFirst = true, double scale = 1) => Render((int)(width * scale), (int)(height * scale));
  }
}
