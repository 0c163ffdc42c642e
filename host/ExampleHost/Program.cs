// Stands in for the visual-scripting host program, which cannot be had here: it does the host's part for
// two sample scripts on the sample patient of stubs/ModelAPI. It creates ScriptBase as the runtime host,
// creates each element with it, hands the element its design-time settings and options, and calls the
// element's [ActionPackExecuteMethod] method that fits the inputs, handing each result on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CYNOTEC.TPS.VisualScripting.ElementLibrary;
using CYNOTEC.TPS.VisualScripting.ReportActionPack;
using PropertyPath = CYNOTEC.TPS.VisualScripting.ReportActionPack.PropertyPath;

namespace ExampleHost
{
  public static class Program
  {
    /// <summary>With the design argument, each element's design screen opens before it runs.</summary>
    private static bool s_design;

    [STAThread]
    public static void Main(string[] args)
    {
      s_design = args.Contains("design");
      var script = args.FirstOrDefault(a => a != "design") ?? "both";
      var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
      var patient = SamplePatient.Create();
      var plan = patient.Courses[0].PlanSetups[0];
      var window = new Window { Title = "Visual Script" };
      window.Show();
      using (var host = new ScriptBase())
      {
        var context = new ScriptContext { Patient = patient, PlanSetup = plan, CurrentUser = new User { Id = Environment.UserName } };
        var dictionary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StructureNameDictionary.xml");
        host.ExecuteBase(context, window, true, dictionary, script);
        if (script == "report" || script == "both")
          RunReportScript(host, plan);
        if (script == "flow" || script == "both")
          RunFlowScript(host, plan);
        // Closing the script window ends the program; the host closes the console window with it.
        app.ShutdownMode = ShutdownMode.OnMainWindowClose;
        app.Run(window);
      }
    }

    private static void RunReportScript(ScriptBase host, PlanSetup plan)
    {
      var report = Run(new BeginReport(host), null);
      var dvhs = Run(new CalculateDvh(host), null, plan, plan.StructureSet);

      var metrics = new DvhMetricsData();
      metrics.DvhMetricLimits.Add(new DvhMetricsData.Metric { StructureId = "PTV", DvhObjective = "V57Gy[%]", Goal = ">95", Must = ">90", Priority = "1" });
      metrics.DvhMetricLimits.Add(new DvhMetricsData.Metric { StructureId = "External", DvhObjective = "Max[Gy]", Goal = "<65" });
      var metricTables = Run(new CalculateDvhMetrics(host), metrics, plan);
      var goalTables = Run(new ClinicalGoals(host), null, plan);

      var beamProperties = new ToTableDetailsData { IsSingleTableSelected = true };
      beamProperties.Rows.Add(new PropertyPathWithDisplayName { DisplayName = "Field", PropertyPath = new PropertyPath(typeof(Beam), "Id") });
      beamProperties.Rows.Add(new PropertyPathWithDisplayName { DisplayName = "MU", PropertyPath = new PropertyPath(typeof(Beam), "Meterset") });
      beamProperties.Rows.Add(new PropertyPathWithDisplayName { DisplayName = "SSD", PropertyPath = new PropertyPath(typeof(Beam), "SSD") });
      var beamTables = Run(new ToTable(host), beamProperties, plan.Beams);

      foreach (var tables in new[] { metricTables, goalTables, beamTables })
      {
        report = Run(new ToReport(host), null, report, tables);
        Run(new ToView(host), null, tables);
        Run(new ToFile(host), new ToFileDetailsData { FolderPath = ((ReportData)report).Path, FileNamePrefix = "table" }, tables);
      }
      report = Run(new ToReport(host), null, report, dvhs);
      Run(new ToView(host), null, dvhs);
      Run(new ToFile(host), new ToFileDetailsData { FolderPath = ((ReportData)report).Path, FileNamePrefix = "dvh" }, dvhs);

      var image = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.png");
      report = Run(new EmbedImage(host), new AddImageDetailsData { ImagePath = image, ImageInBytes = File.ReadAllBytes(image), Caption = "Sample image" }, report);
      report = Run(new EmbedPdf(host), null, report);
      var screenshot = new EmbedScreenshot(host);
      screenshot.SetDetailsText("Screenshot");
      report = Run(screenshot, null, report);
      Run(new EndReport(host), null, report);
    }

    /// <summary>
    /// Begin Flow makes the document; the blocks of each flow element are added to it in script order.
    /// </summary>
    private static FlowDocument RunFlowScript(ScriptBase host, PlanSetup plan)
    {
      var document = (FlowDocument)Run(new BeginFlowDocumentAP.BeginFlowPackElement(host), null);
      var title = new TextInputAP.ViewModel.TextInputDesignViewModel.TextInputDetails { InputText = "Plan report", Alignment = "Center", FontSize = 20, FontColor = "#000080", Margin = 10, bBold = true };
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new TextInputAP.TextInputGatewayElement(host), title));
      var image = new ImageInsertAP.ViewModels.ImageInsertDesignViewModel.ImageInsertDetails { ImageSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.png"), ImageWidth = 120, ImageHeight = 80, Alignment = "Right" };
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new ImageInsertAP.ImageInsertGSElement(host), image));
      var planLine = new TextInputAPExt.ViewModel.TextInputDesignViewModel.TextInputDetails { InputText = "Plan {PlanId} of {PatientName} ({PatientId}), course {CourseId}, printed by {UserId}", Alignment = "Left", FontSize = 12, FontColor = "#000000", Margin = 10, bItalic = true };
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new TextInputAPExt.TextInputGatewayElement(host), planLine));
      var beamProperties = new ToTableDetailsData { IsSingleTableSelected = true };
      beamProperties.Rows.Add(new PropertyPathWithDisplayName { DisplayName = "Field", PropertyPath = new PropertyPath(typeof(Beam), "Id") });
      beamProperties.Rows.Add(new PropertyPathWithDisplayName { DisplayName = "MU", PropertyPath = new PropertyPath(typeof(Beam), "Meterset") });
      var tables = Run(new ToTable(host), beamProperties, plan.Beams);
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new TableToFlowAP.TableToFlowPackElement(host), null, tables));
      // Empty settings make the CT table, reference points and structure detail load their default selections.
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new CTTableAP.CTDetailPackElement(host), new CTTableAP.ViewModels.CTDesignViewModel.CTDetails(), plan));
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new FieldSummaryAP.GSFieldSummaryPackElement(host), null, plan));
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new ReferencePointTableAP.ReferencePointsPackElement(host), new ReferencePointTableAP.ViewModels.ReferencePointDesignViewModel.ReferencePointDetails(), plan));
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new StructureDetailAP.StructureDetailPackElement(host), new StructureDetailAP.StructureDesignViewModel.StructureDetails(), plan, plan.StructureSet.Structures));
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new RaltaTor.OrthogonalViewAP(host), new RaltaTor.SimpleDesignViewModel(), plan, plan.StructureSet.Structures));
      document.Blocks.AddRange((IEnumerable<BlockUIContainer>)Run(new FieldDRRAP.DRRPackElement(host), new FieldDRRAP.ViewModels.DRRDesignViewModel.DRRDesignData { bTarget = true }, plan));

      var band = new EndFlowDocumentAPEXT.Models.HeaderFooterDesignModel { bPatientId = true, bPatientName = true, bPageNumber = true };
      var endFlow = new EndFlowDocumentAPEXT.EndFlowDocumentViewModel.SimpleDocumentProperties
      {
        bHeader = true, bFooter = true, HeaderLeft = band, HeaderRight = new EndFlowDocumentAPEXT.Models.HeaderFooterDesignModel { bDateTime = true },
        FooterLeft = new EndFlowDocumentAPEXT.Models.HeaderFooterDesignModel { bUserName = true }, FooterRight = new EndFlowDocumentAPEXT.Models.HeaderFooterDesignModel()
      };
      Run(new EndFlowDocumentAPEXT.EndFlowEXTPackElement(host), endFlow, document);
      return document;
    }

    /// <summary>
    /// Hands the element its design data (with the design argument, after showing its design screen) and the
    /// first value of each option it allows, then calls the execute method whose parameters take the inputs.
    /// </summary>
    private static object Run(VisualScriptElement element, object designData, params object[] inputs)
    {
      if (element.DesignTimeDetails != null)
      {
        element.DesignTimeDetails.IncomingType = inputs.Select(i => i.GetType()).ToArray();
        if (designData != null)
          element.DesignTimeDetails.Data = designData;
        // The designer's dialog: closing it counts as OK when the content is valid, else its changes are discarded.
        if (s_design && element.RequiresDetailedView && element.DesignTimeDetails.View != null)
        {
          new Window { Title = element.DisplayName, Content = element.DesignTimeDetails.View, SizeToContent = SizeToContent.WidthAndHeight }.ShowDialog();
          if (element.DesignTimeDetails.IsContentValid)
            element.DesignTimeDetails.SaveChanges();
          else
          {
            element.DesignTimeDetails.DiscardChanges();
            System.Diagnostics.Trace.WriteLine($"{element.DisplayName}: invalid design changes discarded.");
          }
        }
      }
      foreach (var option in element.AllowedOptions)
        element.SetOption(option.Key, option.Value.First());

      var method = element.GetType().GetMethods()
        .Where(m => m.GetCustomAttributes(typeof(ActionPackExecuteMethodAttribute), true).Any())
        .First(m => m.GetParameters().Length == inputs.Length &&
                    m.GetParameters().Zip(inputs, (p, i) => p.ParameterType.IsInstanceOfType(i)).All(fits => fits));
      var result = method.Invoke(element, inputs);
      // Lazy results are read once here, as the host does before handing them to the next element.
      return result is IEnumerable<DVHData> dvhs ? dvhs.ToList() : result;
    }
  }
}
