/*
 * Checks the orthogonal-view image code: turning plan dose into a 3D array and slicing it, route
 * ordering and annealing in Utilities, the design-time model's change notices, and cutting a mesh
 * triangle with a plane. The cases run on the sample patient or on small hand-made inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using RaltaTor;
using Xunit;

namespace ReportTests
{
  public class ImagePartTests
  {
    [Fact]
    public void OrthogonalView_TransverseDoseSliceAtTheIsocentreIsScaledToPercentOfPrescription()
    {
      var plan = SamplePatient.Create().Courses[0].PlanSetups[0];
      var dose = plan.Dose;
      // DoseTo3D returns the largest raw voxel value, the volume as a 3D array, and the list of
      // slice indices, which for this dose is every z index from 0 up.
      var (maxRaw, doseArray, slices) = ConvertESAPIObjects.DoseTo3D(dose);
      var zAxis = Utilities.RangeDouble(dose.Origin.z + dose.ZRes * (dose.ZSize - 1), dose.Origin.z, dose.ZRes);
      // k is the index of the isocentre's z on that sorted axis; the assertion below reads the raw
      // voxel at the same k, so slice k of the array and of dose.Values are expected to hold the
      // same plane.
      int k = Utilities.IndexOf1DSorted(zAxis, plan.Beams.First().IsocenterPosition.z);
      // Dividing DoseMax3D by the raw maximum gives the factor that maps the largest raw value
      // onto DoseMax3D. The test expects the scaled voxel at [19, 19] to equal 100 times its raw
      // value over the prescription dose, checked to two decimal places.
      var transverse = Utilities.Scale2D(Utilities.SliceOf3DArray(doseArray, 2, k), dose.DoseMax3D.Dose / maxRaw);

      Assert.Equal(Enumerable.Range(0, dose.ZSize), slices);
      Assert.Equal((dose.XSize, dose.YSize), (transverse.GetLength(0), transverse.GetLength(1)));
      Assert.Equal(100.0 * dose.Values[19, 19, k] / plan.TotalDose.Dose, transverse[19, 19], 2);
      // The isocentre slice of the sample dose holds the volume maximum, so the largest scaled
      // value equals DoseMax3D.
      Assert.Equal(dose.DoseMax3D.Dose, Utilities.MaximumOf2D(transverse), 2);
    }

    [Fact]
    public void OrthogonalView_AxesThatPointNegativeAreReversedInTheVolume()
    {
      var dose = SamplePatient.Create().Courses[0].PlanSetups[0].Dose;
      dose.Values[0, 1, 2] = 70;
      dose.XDirection = new VVector(-1, 0, 0);
      dose.ZDirection = new VVector(0, 0, -1);
      var (_, doseArray, _) = ConvertESAPIObjects.DoseTo3D(dose);
      // Both reversed axes are counted from their far end: x index 0 becomes XSize - 1, y stays 1,
      // and z index 2 becomes ZSize - 1 - 2 = ZSize - 3. The stored 70 reads back as 70000 there.
      Assert.Equal(70000, doseArray[dose.XSize - 1, 1, dose.ZSize - 3]);

      dose.XDirection = new VVector(0.4, 0.9, 0);
      // A direction that is not along a coordinate axis fills nothing: the raw maximum keeps its
      // start value double.MinValue and every voxel stays 0.
      var (maxRaw, oblique, _) = ConvertESAPIObjects.DoseTo3D(dose);
      Assert.Equal(double.MinValue, maxRaw);
      Assert.Equal(0, oblique.Cast<double>().Max());
    }

    [Fact]
    public void OrthogonalView_DesignModelTellsBoundViewsOfEachChange()
    {
      var changed = new List<string>();
      var model = new IxlaTro_DesignTimeModel();
      ((INotifyPropertyChanged)model).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
      model.bIsDoseMax = true;
      Assert.Equal(new[] { "bIsDoseMax" }, changed);
    }

    [Fact]
    public void OrthogonalView_RoutesKeepEveryPointAndAnnealingReportsTheLengthOfTheTourItReturns()
    {
      // The six points must each appear once in every route; comparing sorted coordinate lists
      // checks this without depending on the order chosen.
      double[] xs = { 0, 10, 0, 10, 5, 2 }, ys = { 0, 10, 10, 0, 5, 7 };
      var (tx, ty) = Utilities.furthestTSP(xs, ys);
      Assert.Equal(xs.OrderBy(x => x), tx.OrderBy(x => x));
      Assert.Equal(ys.OrderBy(y => y), ty.OrderBy(y => y));
      // For a single point (3, 4) seen from (0, 0), the furthest is index 0 at distance 5, the
      // square root of 9 plus 16.
      Assert.Equal((0, 5.0), Utilities.furthestIndex(new[] { 3.0 }, new[] { 4.0 }, 0, 0));

      // Console output is redirected so that the last "final path length" the annealer prints can
      // be read back; the finally block restores the real writer even when an assertion fails.
      var console = Console.Out;
      try
      {
        foreach (var anneal in new Func<double[], double[], double[], (double[] xs, double[] ys)>[] { Utilities.myanneal, Utilities.myanneal2 })
        {
          var log = new StringWriter();
          Console.SetOut(log);
          // Clones give each annealer its own copy, so nothing one run does to its arrays reaches
          // the next.
          var (ax, ay) = anneal((double[])xs.Clone(), (double[])ys.Clone(), null);
          // The last printed length must match the length Utilities.path computes for the returned
          // tour, to six decimal places.
          var reported = Regex.Matches(log.ToString(), @"final path length (\S+)").Cast<Match>().Last().Groups[1].Value;
          Assert.Equal(Utilities.path(ax, ay), double.Parse(reported), 6);
        }
      }
      finally
      {
        Console.SetOut(console);
      }
    }

    [Fact]
    public void OrthogonalView_MeshTrianglesCutByThePlaneGiveOneOutlineSegment()
    {
      VVector p1 = new VVector(), p2 = new VVector();
      var plane = new VVector(5, 0, 0);
      var normal = new VVector(1, 0, 0);
      // The plane x = 5 crosses the edge from (0,0) to (10,0) at (5,0) and the edge from (10,10)
      // back to (0,0) at (5,5), but not the edge at x = 10. Two points are therefore found: p1 =
      // (5,5) and p2 = (5,0).
      int cut = PlotUtilities.ContourFace(new VVector(0, 0, 0), new VVector(10, 0, 0), new VVector(10, 10, 0), plane, normal, ref p1, ref p2);
      Assert.Equal(2, cut);
      Assert.Equal(new[] { 5.0, 5.0, 5.0, 0.0 }, new[] { p1.x, p2.x, p1.y, p2.y });
      // A triangle lying wholly at x > 5 does not meet the plane and gives 0.
      Assert.Equal(0, PlotUtilities.ContourFace(new VVector(6, 0, 0), new VVector(7, 0, 0), new VVector(8, 1, 0), plane, normal, ref p1, ref p2));
    }
  }
}
