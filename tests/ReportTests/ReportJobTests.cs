/*
 * Checks the report action pack: DVH calculation for a plan's structures, parsing of DVH metric
 * and limit text, and formatting of beam values through property paths. Each case uses the first
 * plan of the sample patient or plain objects built in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CYNOTEC.TPS.VisualScripting.ElementLibrary;
using CYNOTEC.TPS.VisualScripting.ReportActionPack;
using CYNOTEC.TPS.VisualScripting.ReportActionPack.DvhMetrics;
using Xunit;

namespace ReportTests
{
  public class ReportJobTests
  {
    private static PlanSetup SamplePlan() => SamplePatient.Create().Courses[0].PlanSetups[0];

    [Fact]
    public void CalculateDvh_GivesOneDvhPerStructureWithDoseAndRecordsItsOrigin()
    {
      var plan = SamplePlan();
      // The sample plan yields four DVHs, and the second belongs to PTV.
      var dvhs = new CalculateDvh().ExecuteCalculateDvh(plan, plan.StructureSet).ToList();

      Assert.Equal(4, dvhs.Count);
      var ptv = dvhs[1];
      // The details give the course, plan and structure Ids joined by backslashes.
      Assert.Equal(@"C1\P1\PTV", CalculateDvh.GetDvhDetails(ptv));
      Assert.True(ptv.MinDose.Dose < ptv.MeanDose.Dose && ptv.MeanDose.Dose < ptv.MaxDose.Dose);
      // The cumulative curve starts at 100 percent of the volume.
      Assert.Equal(100.0, ptv.CurveData[0].Volume, 6);
      // A DVH not made by CalculateDvh has no details and gives an empty string.
      Assert.Equal(string.Empty, CalculateDvh.GetDvhDetails(new DVHData()));
    }

    [Fact]
    public void CalculateDvh_MatchesStructuresOfAnotherSetByIdAndSkipsUnknownOnes()
    {
      var plan = SamplePlan();
      var others = new[] { new Structure { Id = "Rectum" }, new Structure { Id = "Lens" } };
      // Structures of another set are matched to the plan's structures by Id: Rectum is found,
      // while Lens is not and is dropped.
      var dvhs = new CalculateDvh().ExecuteCalculateDvh(new[] { plan }, others).ToList();

      Assert.Single(dvhs);
      Assert.Equal(@"C1\P1\Rectum", CalculateDvh.GetDvhDetails(dvhs[0]));
      // A null structure set gives an empty result rather than an error.
      Assert.Empty(new CalculateDvh().ExecuteCalculateDvh(plan, (StructureSet)null));
    }

    [Fact]
    public void InputValidator_ParsesObjectivesAndLimitsAndRejectsTheRest()
    {
      var validator = new InputValidator(DoseValue.DoseUnit.Gy);

      // "D95%[Gy]" reads as the dose at the 95 percent point, output in Gy. A dose metric asking
      // for cc gives null, and so does the name Median.
      var dose = validator.GetDvhMetric("D95%[Gy]").Value;
      Assert.Equal(OperationWithEvaluationPoint.Dose, dose.OperationWithEvaluationPoint);
      Assert.Equal(95, dose.EvaluationPoint);
      Assert.Equal(CYNOTEC.TPS.VisualScripting.ReportActionPack.DvhMetrics.Unit.Percentage, dose.PointUnit);
      Assert.Equal(CYNOTEC.TPS.VisualScripting.ReportActionPack.DvhMetrics.Unit.Gy, dose.OutputUnit);
      Assert.Equal(OperationWithoutEvaluationLimit.MeanDose, validator.GetDvhMetricWithoutEvalPoint("Mean[Gy]").Value.Operation);
      Assert.Null(validator.GetDvhMetric("D95%[cc]"));
      Assert.Null(validator.GetDvhMetricWithoutEvalPoint("Median[Gy]"));

      // "<=45.5" gives less-or-equal with 45.5; a bare "=" and ">123456789" both give null.
      var limit = validator.GetDvhLimit("<=45.5").Value;
      Assert.Equal(CYNOTEC.TPS.VisualScripting.ReportActionPack.DvhMetrics.Operator.LessOrEqual, limit.ComparisonOperator);
      Assert.Equal(45.5, limit.Value);
      Assert.Null(validator.GetDvhLimit("=45"));
      Assert.Null(validator.GetDvhLimit(">123456789"));
    }

    [Fact]
    public void PropertyPath_FormatsBeamValuesWithTheTreatmentUnitsPrecision()
    {
      var beam = SamplePlan().Beams.First();

      // Meterset keeps its unit inside Value, as "112.3 MU", while SSD gives "90.0" with "cm" in
      // Unit.
      var meterset = new PropertyPath(typeof(Beam), "Meterset").GetFormattedValue(beam);
      var ssd = new PropertyPath(typeof(Beam), "SSD").GetFormattedValue(beam);

      Assert.Equal("112.3 MU", meterset.Value);
      Assert.Equal("90.0", ssd.Value);
      Assert.Equal("cm", ssd.Unit);
      // A path that runs through a missing PrimaryReferencePoint gives an empty Value rather than
      // throwing.
      Assert.Equal(string.Empty, new PropertyPath(typeof(Beam), "Plan.PrimaryReferencePoint.Id").GetFormattedValue(new Beam { Plan = new PlanSetup() }).Value);
    }

  }
}
