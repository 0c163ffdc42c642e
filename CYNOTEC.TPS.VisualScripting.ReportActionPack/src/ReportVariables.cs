/*
 * Public enums and parameterless callback delegates shared across the report actions.
 */
using System.Runtime.CompilerServices;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  public enum PropertyUnit
  {
    Unknown,
    Mm,
    Factor,
    Percentage,
    Percentage100,
    Degree,
    Cm3,
    Seconds,
    Megavolts,
    AirKermaStrength,
  }

  /// <summary>
  /// Separate from DvhMetrics.Operator, which has four comparison members.
  /// </summary>
  public enum Operator
  {
    LessThan,
    GreaterThan
  }

  public enum Unit
  {
    Absolute,
    Relative,
    NoUnit
  }

  public enum EvaluationMethod
  {
    VolumeAtDose,
    DoseAtVolume
  }

  public enum DoseType
  {
    MaxDose,
    MeanDose,
    VolumeAtDose,
    DoseAtVolume
  }

  public enum LimitPointUnit
  {
    Absolute,
    Relative
  }

  public enum CaptionModeEnum
  {
    Default,
    Custom
  }

  /// <summary>
  /// TakeScreenshotWindow calls this and OnDoneClick from its two button handlers.
  /// </summary>
  public delegate void OnCaptureClick();

  public delegate void OnDoneClick();
}
