// Stand-in for the treatment-planning system's model API value types (CYNOTEC.TPS.Common.Model.Types),
// which cannot be had here: only the members that the parts call.
using System;
using System.Globalization;

namespace CYNOTEC.TPS.Common.Model.Types
{
  public enum DoseValuePresentation { Relative, Absolute }
  public enum VolumePresentation { Relative, AbsoluteCm3 }

  public struct DoseValue
  {
    public enum DoseUnit { Unknown, Gy, cGy, Percent }

    public DoseValue(double value, DoseUnit unit) { Dose = value; Unit = unit; }

    public double Dose { get; }
    public DoseUnit Unit { get; }
    public bool IsAbsoluteDoseValue => Unit == DoseUnit.Gy || Unit == DoseUnit.cGy;
    public string UnitAsString => Unit == DoseUnit.Percent ? "%" : Unit.ToString();
    public string ValueAsString => Dose.ToString("F3", CultureInfo.InvariantCulture);
    public override string ToString() => ValueAsString + " " + UnitAsString;
    public static DoseValue operator /(DoseValue dose, double divisor) => new DoseValue(dose.Dose / divisor, dose.Unit);
  }

  /// <summary>A point of a cumulative DVH: dose and the volume receiving at least that dose.</summary>
  public struct DVHPoint
  {
    public DVHPoint(DoseValue dose, double volume, string volumeUnit) { DoseValue = dose; Volume = volume; VolumeUnit = volumeUnit; }
    public DoseValue DoseValue { get; }
    public double Volume { get; }
    public string VolumeUnit { get; }
  }

  public struct VVector
  {
    public VVector(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public double x;
    public double y;
    public double z;
  }

  public struct VRect<T>
  {
    public VRect(T x1, T y1, T x2, T y2) { X1 = x1; Y1 = y1; X2 = x2; Y2 = y2; }
    public T X1 { get; }
    public T Y1 { get; }
    public T X2 { get; }
    public T Y2 { get; }
  }

  public struct MetersetValue
  {
    public MetersetValue(double value, string unit) { Value = value; Unit = unit; }
    public double Value { get; }
    public string Unit { get; }
  }

  public enum PatientOrientation
  {
    NoOrientation, Sitting, FeetFirstDecubitusLeft, FeetFirstDecubitusRight, FeetFirstProne, FeetFirstSupine,
    HeadFirstDecubitusLeft, HeadFirstDecubitusRight, HeadFirstProne, HeadFirstSupine
  }

  public enum SeriesModality { CT, MR, PT, RTIMAGE, Other }

  public struct StructureCodeInfo
  {
    public StructureCodeInfo(string codingScheme, string code) { CodingScheme = codingScheme; Code = code; }
    public string CodingScheme { get; }
    public string Code { get; }
  }

  public enum GoalEvaluationResult { NotEvaluated, Passed, WithinVariationAcceptable, Failed }
}
