// Sample input of the stand-in model API: one patient with a course, a plan of two beams, a CT image,
// a dose grid and a structure set of four structures, for the example host and the tests.
using System;
using CYNOTEC.TPS.Common.Model.Types;

namespace CYNOTEC.TPS.Common.Model.API
{
  public static class SamplePatient
  {
    public static Patient Create()
    {
      var patient = new Patient { Id = "SAMPLE01", FirstName = "Jane", LastName = "Doe", DateOfBirth = new DateTime(1960, 5, 17) };
      var image = new Image { Id = "CT1", Name = "Pelvis", Comment = "Planning CT", ImagingOrientation = PatientOrientation.HeadFirstSupine, Level = 500, Window = 600, XSize = 40, YSize = 40, ZSize = 20, XRes = 5, YRes = 5, ZRes = 5, Origin = new VVector(-97.5, -97.5, -47.5) };
      var dose = new Dose { Id = "Dose", XSize = 40, YSize = 40, ZSize = 20, XRes = 5, YRes = 5, ZRes = 5, Origin = image.Origin };
      image.Voxels = new int[40, 40, 20];
      image.Series = new Series { Id = "CT series 1", Modality = SeriesModality.CT, ImagingDeviceId = "CT scanner" };
      image.Series.Images.Add(image);
      image.Series.Images.Add(new Image { Id = "CT1_1", ZSize = 1, CreationDateTime = new DateTime(2026, 3, 2, 9, 30, 0), Series = image.Series });
      dose.Values = new double[40, 40, 20];
      var structureSet = new StructureSet { Id = "CT1", Image = image, Patient = patient };
      structureSet.Structures.Add(new Structure { Id = "BODY", DicomType = "EXTERNAL", Radii = new VVector(90, 90, 45) });
      structureSet.Structures.Add(new Structure { Id = "PTV", DicomType = "PTV", IsHighResolution = true, Radii = new VVector(25, 25, 20) });
      structureSet.Structures.Add(new Structure { Id = "Rectum", DicomType = "ORGAN", Center = new VVector(0, 45, 0), Radii = new VVector(12, 12, 30) });
      structureSet.Structures.Add(new Structure { Id = "Bladder", DicomType = "ORGAN", Center = new VVector(0, -50, 0), Radii = new VVector(20, 20, 15) });
      structureSet.Structures[2].StructureCodeInfos.Add(new StructureCodeInfo("FMA", "14544"));
      uint[] colors = { 0xFF00FF00, 0xFFFF0000, 0xFFA52A2A, 0xFFFFFF00 };
      for (int i = 0; i < 4; i++)
      {
        structureSet.Structures[i].ColorArgb = colors[i];
        structureSet.Structures[i].Image = image;
      }
      var body = structureSet.Structures[0];
      for (int z = 0; z < 20; z++)
        for (int y = 0; y < 40; y++)
          for (int x = 0; x < 40; x++)
          {
            var p = image.VoxelCenter(x, y, z);
            image.Voxels[x, y, z] = body.IsPointInsideSegment(p) ? 1000 : 0;
            double r2 = p.x * p.x + p.y * p.y + p.z * p.z;
            dose.Values[x, y, z] = body.IsPointInsideSegment(p) ? 62.0 * Math.Exp(-r2 / (2 * 40.0 * 40.0)) : 0;
          }

      var course = new Course { Id = "C1", Patient = patient };
      var plan = new ExternalPlanSetup
      {
        Id = "P1", Course = course, StructureSet = structureSet, Dose = dose,
        TotalDose = new DoseValue(60, DoseValue.DoseUnit.Gy), DosePerFraction = new DoseValue(2, DoseValue.DoseUnit.Gy),
        NumberOfFractions = 30, TreatmentPercentage = 1.0, PlanNormalizationMethod = "100% covers 50% of target",
        PlanNormalizationValue = 100, PrimaryReferencePoint = new ReferencePoint
        {
          Id = "PTV", Location = new VVector(0, 0, 0), SessionDoseLimit = new DoseValue(2.2, DoseValue.DoseUnit.Gy),
          DailyDoseLimit = new DoseValue(2.2, DoseValue.DoseUnit.Gy), TotalDoseLimit = new DoseValue(66, DoseValue.DoseUnit.Gy)
        }
      };
      plan.ReferencePoints.Add(plan.PrimaryReferencePoint);
      plan.TreatmentOrientation = PatientOrientation.HeadFirstSupine;
      plan.TargetVolumeID = "PTV";
      dose.Plan = plan;
      foreach (var (percent, color) in new[] { (30.0, 0xFF0000FFu), (50.0, 0xFF00FFFFu), (80.0, 0xFF00FF00u), (95.0, 0xFFFFFF00u), (100.0, 0xFFFF8000u), (103.0, 0xFFFF0000u) })
        dose.Isodoses.Add(new Isodose(new DoseValue(percent, DoseValue.DoseUnit.Percent), color));
      var unit = new TreatmentUnit { Id = "LINAC1", MachineScaleDisplayName = "IEC61217" };
      unit.OperatingLimits.MU = new TreatmentUnitOperatingLimit { Precision = 1, UnitString = "MU" };
      unit.OperatingLimits.GantryAngle = new TreatmentUnitOperatingLimit { Precision = 1, UnitString = "deg" };
      unit.OperatingLimits.CollimatorAngle = new TreatmentUnitOperatingLimit { Precision = 1, UnitString = "deg" };
      unit.OperatingLimits.PatientSupportAngle = new TreatmentUnitOperatingLimit { Precision = 1, UnitString = "deg" };
      foreach (var gantry in new[] { 0.0, 180.0 })
      {
        var beam = new Beam
        {
          Id = "G" + gantry, BeamNumber = plan.BeamList.Count + 1, Plan = plan, TreatmentUnit = unit, Meterset = new MetersetValue(112.34, "MU"),
          Technique = new Technique { Id = "STATIC" }, EnergyModeDisplayName = "6X", MLCPlanType = "Static",
          WeightFactor = 0.5, SSD = 900, DoseRate = 600
        };
        beam.ControlPoints.Add(new ControlPoint { Beam = beam, GantryAngle = gantry, JawPositions = new VRect<double>(-50, -50, 50, 50), LeafPositions = new float[2, 2] { { -50, -50 }, { 50, 50 } } });
        plan.BeamList.Add(beam);
      }
      plan.ClinicalGoals.Add(new ClinicalGoal { Priority = 1, StructureId = "PTV", ObjectiveAsString = "V57Gy >= 95%", VariationAcceptableAsString = "90%", ActualValueAsString = plan.GetVolumeAtDose(structureSet.Structures[1], new DoseValue(57, DoseValue.DoseUnit.Gy), VolumePresentation.Relative).ToString("F1"), EvaluationResult = GoalEvaluationResult.Passed });
      course.PlanSetups.Add(plan);
      patient.Courses.Add(course);
      patient.StructureSets.Add(structureSet);
      return patient;
    }
  }
}
