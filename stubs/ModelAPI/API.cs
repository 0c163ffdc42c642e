// Stand-in for the treatment-planning system's model API (CYNOTEC.TPS.Common.Model.API), which cannot be had here:
// plain data classes holding real data, with the calculations the parts call (DVH, dose at volume, volume at dose)
// computed from the stand-in's own dose grid and structure shapes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CYNOTEC.TPS.Common.Model.Types;

namespace CYNOTEC.TPS.Common.Model.API
{
  public abstract class ApiDataObject
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public override string ToString() => Id;
  }

  public class User : ApiDataObject { }

  public class Patient : ApiDataObject
  {
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public List<Course> Courses { get; } = new List<Course>();
    public List<StructureSet> StructureSets { get; } = new List<StructureSet>();
  }

  public class Course : ApiDataObject
  {
    public Patient Patient { get; set; }
    public List<PlanSetup> PlanSetups { get; } = new List<PlanSetup>();
    public List<PlanSum> PlanSums { get; } = new List<PlanSum>();
  }

  /// <summary>A regular grid: Size voxels along each axis, Res millimetres apart, voxel (0,0,0) centred at Origin.</summary>
  public abstract class GridObject : ApiDataObject
  {
    public int XSize { get; set; }
    public int YSize { get; set; }
    public int ZSize { get; set; }
    public double XRes { get; set; }
    public double YRes { get; set; }
    public double ZRes { get; set; }
    public VVector Origin { get; set; }
    public VVector XDirection { get; set; } = new VVector(1, 0, 0);
    public VVector YDirection { get; set; } = new VVector(0, 1, 0);
    public VVector ZDirection { get; set; } = new VVector(0, 0, 1);

    public VVector VoxelCenter(int x, int y, int z) =>
      new VVector(Origin.x + x * XRes, Origin.y + y * YRes, Origin.z + z * ZRes);
  }

  public class Image : GridObject
  {
    /// <summary>Voxel values, indexed [x, y, z].</summary>
    public int[,,] Voxels { get; set; }
    public VVector UserOrigin { get; set; }
    public string Comment { get; set; }
    public DateTime? CreationDateTime { get; set; }
    public PatientOrientation ImagingOrientation { get; set; }
    public Series Series { get; set; }
    public int Level { get; set; }
    public int Window { get; set; }

    /// <summary>Copies plane z of the voxels into buffer[x, y].</summary>
    public void GetVoxels(int z, int[,] buffer)
    {
      for (int x = 0; x < XSize; x++)
        for (int y = 0; y < YSize; y++)
          buffer[x, y] = Voxels[x, y, z];
    }

    public VVector DicomToUser(VVector dicom, PlanSetup plan) =>
      new VVector(dicom.x - UserOrigin.x, dicom.y - UserOrigin.y, dicom.z - UserOrigin.z);
  }

  /// <summary>The images of one acquisition: the 3D image and its 2D slices.</summary>
  public class Series : ApiDataObject
  {
    public SeriesModality Modality { get; set; }
    public string ImagingDeviceId { get; set; }
    public List<Image> Images { get; } = new List<Image>();
  }

  public class Dose : GridObject
  {
    /// <summary>Dose in Gy, indexed [x, y, z].</summary>
    public double[,,] Values { get; set; }
    /// <summary>The plan whose prescription and dose presentation DoseMax3D follows.</summary>
    internal PlanningItem Plan { get; set; }
    public List<Isodose> Isodoses { get; } = new List<Isodose>();

    private (int x, int y, int z) MaxVoxel()
    {
      var max = (x: 0, y: 0, z: 0);
      for (int z = 0; z < ZSize; z++)
        for (int y = 0; y < YSize; y++)
          for (int x = 0; x < XSize; x++)
            if (Values[x, y, z] > Values[max.x, max.y, max.z]) max = (x, y, z);
      return max;
    }

    /// <summary>The highest dose, in percent of the prescription unless the plan shows absolute doses.</summary>
    public DoseValue DoseMax3D
    {
      get
      {
        var (x, y, z) = MaxVoxel();
        return Plan.DoseValuePresentation == DoseValuePresentation.Absolute
          ? new DoseValue(Values[x, y, z], DoseValue.DoseUnit.Gy)
          : new DoseValue(100.0 * Values[x, y, z] / Plan.TotalDose.Dose, DoseValue.DoseUnit.Percent);
      }
    }

    public VVector DoseMax3DLocation
    {
      get { var (x, y, z) = MaxVoxel(); return VoxelCenter(x, y, z); }
    }

    /// <summary>Stored voxel values of plane z into buffer[x, y], in mGy.</summary>
    public void GetVoxels(int z, int[,] buffer)
    {
      for (int x = 0; x < XSize; x++)
        for (int y = 0; y < YSize; y++)
          buffer[x, y] = (int)Math.Round(Values[x, y, z] * 1000);
    }

    /// <summary>Dose of the voxel nearest the point; NaN outside the grid.</summary>
    public DoseValue GetDoseToPoint(VVector p)
    {
      int x = (int)Math.Round((p.x - Origin.x) / XRes), y = (int)Math.Round((p.y - Origin.y) / YRes), z = (int)Math.Round((p.z - Origin.z) / ZRes);
      bool inside = x >= 0 && x < XSize && y >= 0 && y < YSize && z >= 0 && z < ZSize;
      return new DoseValue(inside ? Values[x, y, z] : double.NaN, DoseValue.DoseUnit.Gy);
    }
  }

  public class StructureSet : ApiDataObject
  {
    public Image Image { get; set; }
    public Patient Patient { get; set; }
    public List<Structure> Structures { get; } = new List<Structure>();
  }

  /// <summary>A structure shaped as an ellipsoid: Center and the semi-axes Radii, in millimetres.</summary>
  public class Structure : ApiDataObject
  {
    public string DicomType { get; set; }
    public VVector Center { get; set; }
    public VVector Radii { get; set; }
    public bool IsHighResolution { get; set; }
    public List<StructureCodeInfo> StructureCodeInfos { get; } = new List<StructureCodeInfo>();
    /// <summary>Display colour as 0xAARRGGBB; Color shows it as the WPF colour.</summary>
    public uint ColorArgb { get; set; } = 0xFFFF0000;
    public System.Windows.Media.Color Color => ColorOf(ColorArgb);
    /// <summary>Image the structure was drawn on; its planes are the contour planes.</summary>
    internal Image Image { get; set; }

    internal static System.Windows.Media.Color ColorOf(uint argb) =>
      System.Windows.Media.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);

    /// <summary>Triangle mesh of the ellipsoid surface: 16 latitude bands of 32 points each; null when empty.</summary>
    public System.Windows.Media.Media3D.MeshGeometry3D MeshGeometry
    {
      get
      {
        if (IsEmpty) return null;
        var mesh = new System.Windows.Media.Media3D.MeshGeometry3D();
        const int bands = 16, segments = 32;
        for (int i = 0; i <= bands; i++)
          for (int j = 0; j < segments; j++)
          {
            double theta = Math.PI * i / bands, phi = 2 * Math.PI * j / segments;
            mesh.Positions.Add(new System.Windows.Media.Media3D.Point3D(Center.x + Radii.x * Math.Sin(theta) * Math.Cos(phi),
              Center.y + Radii.y * Math.Sin(theta) * Math.Sin(phi), Center.z + Radii.z * Math.Cos(theta)));
          }
        for (int i = 0; i < bands; i++)
          for (int j = 0; j < segments; j++)
          {
            int a = i * segments + j, b = i * segments + (j + 1) % segments, c = a + segments, d = b + segments;
            foreach (var index in new[] { a, c, b, b, c, d }) mesh.TriangleIndices.Add(index);
          }
        return mesh;
      }
    }

    /// <summary>The outline where image plane z cuts the ellipsoid, 32 points in DICOM coordinates; none when it misses.</summary>
    public VVector[][] GetContoursOnImagePlane(int z)
    {
      double planeZ = Image.Origin.z + z * Image.ZRes, dz = (planeZ - Center.z) / Radii.z;
      if (IsEmpty || Math.Abs(dz) >= 1) return new VVector[0][];
      double scale = Math.Sqrt(1 - dz * dz);
      return new[] { Enumerable.Range(0, 32).Select(j => new VVector(Center.x + scale * Radii.x * Math.Cos(Math.PI * j / 16),
        Center.y + scale * Radii.y * Math.Sin(Math.PI * j / 16), planeZ)).ToArray() };
    }

    /// <summary>Volume in cm3.</summary>
    public double Volume => 4.0 / 3.0 * Math.PI * Radii.x * Radii.y * Radii.z / 1000.0;

    public bool IsEmpty => Radii.x <= 0 || Radii.y <= 0 || Radii.z <= 0;

    public bool IsPointInsideSegment(VVector p)
    {
      if (IsEmpty) return false;
      double dx = (p.x - Center.x) / Radii.x, dy = (p.y - Center.y) / Radii.y, dz = (p.z - Center.z) / Radii.z;
      return dx * dx + dy * dy + dz * dz <= 1.0;
    }
  }

  public class DVHData
  {
    public DVHPoint[] CurveData { get; set; }
    public DoseValue MinDose { get; set; }
    public DoseValue MaxDose { get; set; }
    public DoseValue MeanDose { get; set; }
    public double Volume { get; set; }
    public double Coverage { get; set; }
    public double SamplingCoverage { get; set; }
  }

  public class ClinicalGoal
  {
    public int Priority { get; set; }
    public string StructureId { get; set; }
    public string ObjectiveAsString { get; set; }
    public string VariationAcceptableAsString { get; set; }
    public string ActualValueAsString { get; set; }
    public GoalEvaluationResult EvaluationResult { get; set; }
  }

  public abstract class PlanningItem : ApiDataObject
  {
    public Course Course { get; set; }
    public StructureSet StructureSet { get; set; }
    public Dose Dose { get; set; }
    /// <summary>The prescribed dose that relative doses refer to.</summary>
    public DoseValue TotalDose { get; set; } = new DoseValue(0, DoseValue.DoseUnit.Gy);
    public DoseValuePresentation DoseValuePresentation { get; set; }
    public List<ClinicalGoal> ClinicalGoals { get; } = new List<ClinicalGoal>();
    public List<Structure> StructuresSelectedForDvh { get; } = new List<Structure>();

    public List<ClinicalGoal> GetClinicalGoals() => ClinicalGoals;

    /// <summary>Doses (Gy) of the dose-grid voxels whose centres lie inside the structure.</summary>
    private List<double> DosesInside(Structure structure)
    {
      var doses = new List<double>();
      if (Dose?.Values == null || structure == null) return doses;
      for (int z = 0; z < Dose.ZSize; z++)
        for (int y = 0; y < Dose.YSize; y++)
          for (int x = 0; x < Dose.XSize; x++)
            if (structure.IsPointInsideSegment(Dose.VoxelCenter(x, y, z)))
              doses.Add(Dose.Values[x, y, z]);
      return doses;
    }

    private DoseValue ToPresentation(double gy, DoseValuePresentation presentation) =>
      presentation == DoseValuePresentation.Relative
        ? new DoseValue(TotalDose.Dose > 0 ? 100.0 * gy / TotalDose.Dose : 0, DoseValue.DoseUnit.Percent)
        : new DoseValue(gy, DoseValue.DoseUnit.Gy);

    private double ToGy(DoseValue dose)
    {
      switch (dose.Unit)
      {
        case DoseValue.DoseUnit.cGy: return dose.Dose / 100.0;
        case DoseValue.DoseUnit.Percent: return dose.Dose * TotalDose.Dose / 100.0;
        default: return dose.Dose;
      }
    }

    /// <summary>Cumulative DVH sampled every binWidth (in the presentation's dose unit); null when no dose voxel lies in the structure.</summary>
    public DVHData GetDVHCumulativeData(Structure structure, DoseValuePresentation dosePresentation, VolumePresentation volumePresentation, double binWidth)
    {
      var doses = DosesInside(structure);
      if (doses.Count == 0) return null;
      double voxelCc = Dose.XRes * Dose.YRes * Dose.ZRes / 1000.0;
      double sampledCc = doses.Count * voxelCc;
      var max = ToPresentation(doses.Max(), dosePresentation);
      var curve = new List<DVHPoint>();
      for (double d = 0; d <= max.Dose + binWidth; d += binWidth)
      {
        int n = doses.Count(g => ToPresentation(g, dosePresentation).Dose >= d);
        double volume = volumePresentation == VolumePresentation.Relative ? 100.0 * n / doses.Count : n * voxelCc;
        curve.Add(new DVHPoint(new DoseValue(d, max.Unit), volume, volumePresentation == VolumePresentation.Relative ? "%" : "cm3"));
      }
      return new DVHData
      {
        CurveData = curve.ToArray(),
        MinDose = ToPresentation(doses.Min(), dosePresentation),
        MaxDose = max,
        MeanDose = ToPresentation(doses.Average(), dosePresentation),
        Volume = structure.Volume,
        Coverage = Math.Min(1.0, sampledCc / structure.Volume),
        SamplingCoverage = Math.Min(1.0, sampledCc / structure.Volume)
      };
    }

    /// <summary>The highest dose that at least the given volume of the structure receives.</summary>
    public DoseValue GetDoseAtVolume(Structure structure, double volume, VolumePresentation volumePresentation, DoseValuePresentation requestedDosePresentation)
    {
      var doses = DosesInside(structure).OrderByDescending(d => d).ToList();
      if (doses.Count == 0) return ToPresentation(double.NaN, requestedDosePresentation);
      double voxelCc = Dose.XRes * Dose.YRes * Dose.ZRes / 1000.0;
      double voxels = volumePresentation == VolumePresentation.Relative ? volume / 100.0 * doses.Count : volume / voxelCc;
      int index = Math.Max(0, Math.Min(doses.Count - 1, (int)Math.Ceiling(voxels) - 1));
      return ToPresentation(doses[index], requestedDosePresentation);
    }

    /// <summary>The volume of the structure that receives at least the given dose.</summary>
    public double GetVolumeAtDose(Structure structure, DoseValue dose, VolumePresentation requestedVolumePresentation)
    {
      var doses = DosesInside(structure);
      if (doses.Count == 0) return double.NaN;
      double gy = ToGy(dose);
      int n = doses.Count(d => d >= gy);
      return requestedVolumePresentation == VolumePresentation.Relative
        ? 100.0 * n / doses.Count
        : n * Dose.XRes * Dose.YRes * Dose.ZRes / 1000.0;
    }
  }

  public class PlanSetup : PlanningItem
  {
    internal List<Beam> BeamList { get; } = new List<Beam>();
    public IEnumerable<Beam> Beams => BeamList;
    public DoseValue DosePerFraction { get; set; }
    public int? NumberOfFractions { get; set; }
    public double TreatmentPercentage { get; set; }
    public ReferencePoint PrimaryReferencePoint { get; set; }
    public string PlanNormalizationMethod { get; set; }
    public double PlanNormalizationValue { get; set; }
    public PatientOrientation TreatmentOrientation { get; set; }
    public string TargetVolumeID { get; set; }
  }

  /// <summary>An isodose level and its colour (0xAARRGGBB; Color shows it as the WPF colour).</summary>
  public class Isodose
  {
    public Isodose(DoseValue level, uint colorArgb) { Level = level; ColorArgb = colorArgb; }
    public DoseValue Level { get; }
    public uint ColorArgb { get; }
    public System.Windows.Media.Color Color => Structure.ColorOf(ColorArgb);
  }

  public class ExternalPlanSetup : PlanSetup
  {
    public List<ReferencePoint> ReferencePoints { get; } = new List<ReferencePoint>();
  }

  public class ReferencePoint : ApiDataObject
  {
    public DoseValue SessionDoseLimit { get; set; }
    public DoseValue DailyDoseLimit { get; set; }
    public DoseValue TotalDoseLimit { get; set; }
    /// <summary>DICOM position of the point; null when it has none.</summary>
    public VVector? Location { get; set; }

    public bool HasLocation(PlanSetup plan) => Location.HasValue;
    public VVector GetReferencePointLocation(PlanSetup plan) => Location.Value;
  }

  public class Technique : ApiDataObject { }

  public class Wedge : ApiDataObject { }

  public class PlanSum : PlanningItem
  {
    public List<PlanSetup> PlanSetups { get; } = new List<PlanSetup>();
  }

  public class TreatmentUnitOperatingLimit
  {
    public int? Precision { get; set; }
    public string UnitString { get; set; }
  }

  public class TreatmentUnitOperatingLimits
  {
    public TreatmentUnitOperatingLimit MU { get; set; }
    public TreatmentUnitOperatingLimit GantryAngle { get; set; }
    public TreatmentUnitOperatingLimit CollimatorAngle { get; set; }
    public TreatmentUnitOperatingLimit PatientSupportAngle { get; set; }
  }

  public class TreatmentUnit : ApiDataObject
  {
    public TreatmentUnitOperatingLimits OperatingLimits { get; set; } = new TreatmentUnitOperatingLimits();
    public string MachineScaleDisplayName { get; set; }
  }

  public class Beam : ApiDataObject
  {
    public PlanSetup Plan { get; set; }
    public TreatmentUnit TreatmentUnit { get; set; }
    public MetersetValue Meterset { get; set; }
    public Technique Technique { get; set; }
    public string EnergyModeDisplayName { get; set; }
    public string MLCPlanType { get; set; }
    public int BeamNumber { get; set; }
    public bool IsSetupField { get; set; }
    public double WeightFactor { get; set; }
    public List<Wedge> Wedges { get; } = new List<Wedge>();
    public VVector IsocenterPosition { get; set; }
    public double SSD { get; set; }
    public int DoseRate { get; set; }
    public List<ControlPoint> ControlPoints { get; } = new List<ControlPoint>();
    private Image referenceImage;

    /// <summary>In-plane axes of the beam's eye view at the isocentre (u across, v = head) and the beam direction d.</summary>
    private (VVector u, VVector d) BeamAxes()
    {
      double g = ControlPoints[0].GantryAngle * Math.PI / 180;
      return (new VVector(Math.Cos(g), Math.Sin(g), 0), new VVector(-Math.Sin(g), Math.Cos(g), 0));
    }

    /// <summary>
    /// The DRR of the plan's CT: 64 x 64 pixels of 4 mm at the isocentre plane, each the sum of the CT values
    /// sampled every 2 mm along the beam direction through that pixel.
    /// </summary>
    public Image ReferenceImage
    {
      get
      {
        if (referenceImage != null || Plan?.StructureSet?.Image == null) return referenceImage;
        var ct = Plan.StructureSet.Image;
        var (u, d) = BeamAxes();
        const int size = 64;
        const double res = 4;
        referenceImage = new Image { Id = Id + " DRR", XSize = size, YSize = size, ZSize = 1, XRes = res, YRes = res, ZRes = 1, Voxels = new int[size, size, 1] };
        double reach = Math.Max(ct.XSize * ct.XRes, ct.YSize * ct.YRes);
        for (int px = 0; px < size; px++)
          for (int py = 0; py < size; py++)
          {
            double a = (px - size / 2) * res, sum = 0;
            // The beam runs in the transverse plane, so each ray stays on one CT plane.
            int z = (int)Math.Round((IsocenterPosition.z + (size / 2 - py) * res - ct.Origin.z) / ct.ZRes);
            for (double t = -reach; z >= 0 && z < ct.ZSize && t <= reach; t += 2)
            {
              int x = (int)Math.Round((IsocenterPosition.x + a * u.x + t * d.x - ct.Origin.x) / ct.XRes);
              int y = (int)Math.Round((IsocenterPosition.y + a * u.y + t * d.y - ct.Origin.y) / ct.YRes);
              if (x >= 0 && x < ct.XSize && y >= 0 && y < ct.YSize) sum += ct.Voxels[x, y, z];
            }
            referenceImage.Voxels[px, py, 0] = (int)sum;
          }
        return referenceImage;
      }
    }

    /// <summary>
    /// The structure's outline projected along the beam onto the isocentre plane: 32 points in mm from the
    /// central axis, x across and y towards the feet as in the reference image.
    /// </summary>
    public System.Windows.Point[][] GetStructureOutlines(Structure structure, bool inBEV)
    {
      if (structure.IsEmpty) return new System.Windows.Point[0][];
      var (u, _) = BeamAxes();
      double cu = (structure.Center.x - IsocenterPosition.x) * u.x + (structure.Center.y - IsocenterPosition.y) * u.y;
      double cv = structure.Center.z - IsocenterPosition.z;
      double ru = Math.Sqrt(Math.Pow(structure.Radii.x * u.x, 2) + Math.Pow(structure.Radii.y * u.y, 2));
      return new[] { Enumerable.Range(0, 32).Select(j => new System.Windows.Point(cu + ru * Math.Cos(Math.PI * j / 16),
        -(cv + structure.Radii.z * Math.Sin(Math.PI * j / 16)))).ToArray() };
    }

    /// <summary>Angles are stored in the machine scale, which this stand-in shows unchanged.</summary>
    public double GantryAngleToUser(double value) => value;
    public double CollimatorAngleToUser(double value) => value;
    public double PatientSupportAngleToUser(double value) => value;

    /// <summary>Jaw positions, given in mm, shown in cm.</summary>
    public string JawPositionsToUserString(VRect<double> jaws) =>
      string.Format(CultureInfo.CurrentCulture, "X1: {0:F1} Y1: {1:F1} X2: {2:F1} Y2: {3:F1}", jaws.X1 / 10, jaws.Y1 / 10, jaws.X2 / 10, jaws.Y2 / 10);
  }

  public class ControlPoint
  {
    public Beam Beam { get; set; }
    public double GantryAngle { get; set; }
    public double CollimatorAngle { get; set; }
    public double PatientSupportAngle { get; set; }
    public VRect<double> JawPositions { get; set; }
    public float[,] LeafPositions { get; set; }
    public double MetersetWeight { get; set; }
  }

  public class BeamIonControlPoint : ControlPoint { }

  public class Association : ApiDataObject { }

  /// <summary>The patient, plan and user a script runs for.</summary>
  public class ScriptContext
  {
    public Patient Patient { get; set; }
    public PlanSetup PlanSetup { get; set; }
    public PlanSum PlanSum { get; set; }
    public User CurrentUser { get; set; }
  }
}
