/*
 * Checks the design and row view models of the CT table, field summary, reference point and
 * structure detail parts. Rows are built from the first plan of the sample patient, and structure
 * rows take a selection made by the Selection helper below.
 */
using System.Collections.Generic;
using System.Linq;
using CTTableAP.ViewModels;
using CYNOTEC.TPS.Common.Model.API;
using FieldSummaryAP.Models;
using ReferencePointTableAP.ViewModels;
using StructureDetailAP;
using Xunit;

namespace ReportTests
{
  public class PlanDetailTests
  {
    private static PlanSetup SamplePlan() => SamplePatient.Create().Courses[0].PlanSetups[0];

    [Fact]
    public void CTTable_DefaultsPickHorizontalLayoutAndLayoutChoicesExcludeEachOther()
    {
      var design = new CTDesignViewModel.CTViewModel();
      design.SetDefaults();
      // SetDefaults turns on id, acquisition time and orientation, leaves slice size and imaging
      // device off, and picks horizontal.
      Assert.True(design.bShowId && design.bShowAcquisitionDateTime && design.bPatientOrientation);
      Assert.False(design.bShowSliceSize || design.bImagingDevice);
      Assert.True(design.bHorizontal);
      // Choosing vertical clears horizontal, but clearing vertical does not bring horizontal back,
      // so both can end off.
      design.bVertical = true;
      Assert.False(design.bHorizontal);
      design.bVertical = false;
      Assert.False(design.bVertical || design.bHorizontal);

      var changed = new List<string>();
      design.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
      design.bPatientOrientation = false;
      design.bImagingDevice = true;
      Assert.Equal(new[] { "bPatientOrientation", "bImagingDevice" }, changed);
    }

    [Fact]
    public void FieldSummary_RowHoldsTheBeamValuesInColumnOrder()
    {
      var beam = SamplePlan().Beams.Last();
      // Values follow the column order, and "Unknown" names no column, so it gives "-". The
      // expected numbers are formatted with F1 in the current culture, so 112.34 appears as 112.3
      // with the local decimal sign.
      var row = new FieldDisplayModel(beam, new List<string> { "Field ID", "MU", "Gantry", "Machine", "Unknown" });
      Assert.Equal(new[] { "G180", 112.34.ToString("F1"), 180.0.ToString("F1"), "LINAC1", "-" }, row.Values);
    }

    [Fact]
    public void ReferencePoints_DefaultsShowIdLimitsAndLocationButKeepDoseColumns()
    {
      // bTotalDose is set before SetDefaults and must still be on afterwards, so the defaults do
      // not reset it.
      var design = new ReferencePointDesignViewModel.ReferencePointViewModel { bTotalDose = true };
      design.SetDefaults();
      Assert.True(design.bShowId && design.bFractionDoseLimit && design.bShowDailyDoseLimit && design.bTotalDoseLimit && design.bShowLocation);
      Assert.False(design.bPlannedDose);
      Assert.True(design.bTotalDose);

      var changed = new List<string>();
      design.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
      // A chained assignment runs from the right, so the notices arrive with bTotalDose first and
      // bFractionDoseLimit last.
      design.bFractionDoseLimit = design.bTotalDoseLimit = design.bPlannedDose = design.bTotalDose = false;
      Assert.Equal(new[] { "bTotalDose", "bPlannedDose", "bTotalDoseLimit", "bFractionDoseLimit" }, changed);
    }

    /// <summary>
    /// Builds a selection from the default property list, checking only the names given; a name
    /// that matches no default property adds nothing.
    /// </summary>
    private static StructureDesignViewModel.StructureDetails Selection(params string[] checkedNames)
    {
      var defaults = new StructureDesignViewModel.StructureDetailsViewModel();
      defaults.SetDefaults();
      var details = new StructureDesignViewModel.StructureDetails();
      details.StructureProperties.AddRange(defaults.StructureDetails.Select(p => new StructurePropertyModel(checkedNames.Contains(p.PropertyName), p.PropertyName)));
      return details;
    }

    [Fact]
    public void StructureDetail_RowShowsTheSelectedPropertiesOfAStructure()
    {
      var plan = SamplePlan();
      var ptv = plan.StructureSet.Structures.First(s => s.Id == "PTV");
      // Properties left out of the selection stay null, as Type does here, while chosen ones are
      // formatted, Volume with F1.
      var row = new StructureTableViewModel(Selection("Volume", "High Resolution", "Max Dose"), ptv, plan);

      Assert.Equal("PTV", row.StructureId);
      Assert.Equal(ptv.Volume.ToString("F1"), row.Volume);
      Assert.True(row.HighRes);
      Assert.Null(row.Type);
      // The expected maximum comes from the plan's cumulative DVH for the structure, with absolute
      // dose and relative volume.
      Assert.Equal(plan.GetDVHCumulativeData(ptv, CYNOTEC.TPS.Common.Model.Types.DoseValuePresentation.Absolute, CYNOTEC.TPS.Common.Model.Types.VolumePresentation.Relative, 1).MaxDose.ToString(), row.MaxDose);
      // MinDose is filled even though it is not among the names passed to Selection.
      Assert.NotNull(row.MinDose);
    }

    [Fact]
    public void StructureDetail_CodeOnlyWhenTheStructureHasOneAndDashesForAnEmptyStructure()
    {
      var plan = SamplePlan();
      var selection = Selection("Structure Code", "Mean Dose");
      // Rectum carries the code 14544; PTV has none and gets null.
      Assert.Equal("14544", new StructureTableViewModel(selection, plan.StructureSet.Structures.First(s => s.Id == "Rectum"), plan).Code);
      Assert.Null(new StructureTableViewModel(selection, plan.StructureSet.Structures.First(s => s.Id == "PTV"), plan).Code);
      // A structure built with only an Id gives "-" in each dose column.
      var empty = new StructureTableViewModel(selection, new Structure { Id = "Empty" }, plan);
      Assert.Equal(new[] { "-", "-", "-" }, new[] { empty.MinDose, empty.MeanDose, empty.MaxDose });
      // Built from the selection alone, the row's bVolume is false, because Volume is not among
      // the chosen names.
      Assert.False(new StructureTableViewModel(selection).bVolume);
    }
  }
}
