// Stand-in for ScottPlot 4's heatmap, colormap and font (see Plot.cs): handed on to ScottPlot 5's heatmap.
extern alias ScottPlot5;
using System.Linq;
using S5 = ScottPlot5::ScottPlot;

namespace ScottPlot.Plottable
{
  public class Heatmap
  {
    private readonly S5.Plottables.Heatmap heatmap;
    private double? xMin, xMax, yMin, yMax;

    internal Heatmap(S5.Plot plot, double[,] intensities, Drawing.Colormap colormap)
    {
      heatmap = plot.Add.Heatmap(intensities);
      heatmap.Colormap = (colormap ?? Drawing.Colormap.Viridis).ToScottPlot5();
    }

    internal static double[,] WithNaN(double?[,] values)
    {
      var result = new double[values.GetLength(0), values.GetLength(1)];
      for (int i = 0; i < values.GetLength(0); i++)
        for (int j = 0; j < values.GetLength(1); j++)
          result[i, j] = values[i, j] ?? double.NaN;
      return result;
    }

    public double? XMin { get => xMin; set { xMin = value; SetExtent(); } }
    public double? XMax { get => xMax; set { xMax = value; SetExtent(); } }
    public double? YMin { get => yMin; set { yMin = value; SetExtent(); } }
    public double? YMax { get => yMax; set { yMax = value; SetExtent(); } }
    public bool FlipVertically { get => heatmap.FlipVertically; set => heatmap.FlipVertically = value; }
    public bool FlipHorizontally { get => heatmap.FlipHorizontally; set => heatmap.FlipHorizontally = value; }
    public bool Smooth { get => heatmap.Smooth; set => heatmap.Smooth = value; }
    public double Opacity { get => heatmap.Opacity; set => heatmap.Opacity = value; }

    private void SetExtent()
    {
      if (xMin.HasValue && xMax.HasValue && yMin.HasValue && yMax.HasValue)
        heatmap.Extent = new S5.CoordinateRect(xMin.Value, xMax.Value, yMin.Value, yMax.Value);
    }

    /// <summary>New intensities; a null colormap keeps the current one, min and max fix the colour scale, opacity (0-1) is per cell.</summary>
    public void Update(double?[,] intensities, Drawing.Colormap cmap = null, double? min = null, double? max = null, double?[,] opacity = null) =>
      Update(WithNaN(intensities), cmap, min, max, opacity);

    public void Update(double[,] intensities, Drawing.Colormap cmap = null, double? min = null, double? max = null, double?[,] opacity = null)
    {
      heatmap.Intensities = intensities;
      if (cmap != null) heatmap.Colormap = cmap.ToScottPlot5();
      if (min.HasValue || max.HasValue)
      {
        var values = intensities.Cast<double>().Where(v => !double.IsNaN(v)).DefaultIfEmpty(0).ToList();
        heatmap.ManualRange = new S5.Range(min ?? values.Min(), max ?? values.Max());
      }
      if (opacity != null)
      {
        var alpha = new byte[opacity.GetLength(0), opacity.GetLength(1)];
        for (int i = 0; i < opacity.GetLength(0); i++)
          for (int j = 0; j < opacity.GetLength(1); j++)
            alpha[i, j] = (byte)(255 * (opacity[i, j] ?? 0));
        heatmap.AlphaMap = alpha;
      }
      heatmap.Update();
    }
  }
}

namespace ScottPlot.Drawing
{
  /// <summary>A colormap of evenly spaced colours across the colour scale.</summary>
  public class Colormap
  {
    private readonly System.Drawing.Color[] colors;
    private readonly S5.IColormap builtIn;

    public Colormap(System.Drawing.Color[] colors) { this.colors = colors; }
    private Colormap(S5.IColormap builtIn) { this.builtIn = builtIn; }

    public static Colormap Grayscale => new Colormap(new S5.Colormaps.Grayscale());
    public static Colormap Viridis => new Colormap(new S5.Colormaps.Viridis());

    internal S5.IColormap ToScottPlot5() => builtIn ?? new S5.Colormaps.Custom(colors.Select(Plot.ToColor).ToArray(), false);
  }

  public class Font
  {
    public string Name { get; set; }
    public float Size { get; set; } = 12;
    public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
    public bool Bold { get; set; }
  }
}
