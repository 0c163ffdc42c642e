/*
 * Bundles what is needed to finish a rendered report: the document, the patient, the output path
 * and rendering kind, plus an internal end action with its data and a list of temporary files.
 */
using System.Collections.Generic;
using CYNOTEC.TPS.Common.Model.API;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Temporary data holder for callback.
  /// Manages disposing of temporary files on the finish.
  /// </summary>
  public class ReportData
  {
    public enum ReportRendering
    {
      Pdf,
    }

    public ReportData(ReportDocument doc, Patient patient, ReportRendering type, string path)
    {
      ReportDocument = doc;
      Patient = patient;
      Rendering = type;
      Path = path;
      // Starts empty, so internal code can add temporary file paths without a null check.
      FilesToDelete = new List<string>();
    }

    internal ReportEndAction EndAction { get; set; }
    internal object EndActionData { get; set; }
    internal List<string> FilesToDelete { get; private set; }
    public ReportRendering Rendering { get; private set; }
    public Patient Patient { get; private set; }
    public ReportDocument ReportDocument { get; set; }
    public string Path { get; private set; }
  }
}
