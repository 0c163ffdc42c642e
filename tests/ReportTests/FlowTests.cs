/*
 * Checks the begin-flow page view model and the end-flow header, footer and layout view models.
 * Each test builds its view models directly from a sample patient context or plain objects, then
 * reads back the values they derive.
 */
using BeginFlowDocumentAP;
using CYNOTEC.TPS.Common.Model.API;
using EndFlowDocumentAPEXT;
using EndFlowDocumentAPEXT.Models;
using EndFlowDocumentAPEXT.ViewModels;
using Xunit;

namespace ReportTests
{
  public class FlowTests
  {
    [Fact]
    public void BeginFlow_LayoutChoiceTurnsThePageToItsOrientation()
    {
      // Starting from an 816 by 1056 portrait page, choosing "Landscape" puts the longer side,
      // 1056, into the width and 816 into the height; choosing "Portrait" turns them back.
      var page = new BeginFlowViewModel { PageHeight = 1056, PageWidth = 816 };
      page.SelectedLayout = "Landscape";
      Assert.Equal((1056, 816), (page.PageWidth, page.PageHeight));
      page.SelectedLayout = "Portrait";
      Assert.Equal((816, 1056), (page.PageWidth, page.PageHeight));
    }

    [Fact]
    public void EndFlow_BandShowsOnEachSideOnlyTheFieldsChosenForIt()
    {
      var patient = SamplePatient.Create();
      var info = new HeaderInfo(new ScriptContext { Patient = patient, CurrentUser = new User { Name = "Physicist" } });
      // The first design model drives the left side and the second the right side, so each side
      // shows only the choices set on its own model.
      var band = new HeaderFooterDisplayViewModel(info,
        new HeaderFooterDesignModel { bPatientId = true, bPatientName = true, bPageNumber = true },
        new HeaderFooterDesignModel { bUserName = true });

      // Chosen text fields come out as a label followed by the value from the context, unchosen
      // ones stay null, and boolean choices such as the page number are copied through as flags.
      Assert.Equal("Patient Id: SAMPLE01", band.LeftContent.PatientId);
      Assert.Equal("Patient Name: Doe, Jane", band.LeftContent.PatientName);
      Assert.True(band.LeftContent.bPageNumber);
      Assert.Null(band.LeftContent.UserName);
      Assert.Equal("User: Physicist", band.RightContent.UserName);
      Assert.False(band.RightContent.bPatientId);
    }

    [Fact]
    public void EndFlow_HeaderInfoKeepsLabelsWithoutPatientOrFirstName()
    {
      // With no first name the name is the last name alone, with no comma. With no birth date the
      // label still appears with an empty value, and a null context leaves "User: " with nothing
      // after it.
      var info = new HeaderInfo(new ScriptContext { Patient = new Patient { Id = "X", LastName = "Roe" } });
      Assert.Equal("Patient Name: Roe", info.PatientName);
      Assert.Equal("Patient DOB: ", info.PatientDOB);
      Assert.Equal("User: ", new HeaderInfo(null).UserName);
    }

    [Fact]
    public void EndFlow_TogglingHeaderOrFooterMarksBothOfItsSides()
    {
      // Setting bHeader marks bParentChecked on both header sides but leaves the footer sides
      // alone, and clearing it unmarks them again.
      var layout = new EndFlowDocumentViewModel.DocumentProperties { bHeader = true };
      Assert.True(layout.LeftHeaderContent.bParentChecked && layout.RightHeaderContent.bParentChecked);
      Assert.False(layout.LeftFooterContent.bParentChecked);
      layout.bHeader = false;
      Assert.False(layout.RightHeaderContent.bParentChecked);
    }
  }
}
