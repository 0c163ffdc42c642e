/*
 * Enums and small structs filled in by InputValidator. Operator and Unit here are separate from
 * the public enums of the same names in the parent namespace, and inside this namespace these take
 * precedence.
 */
namespace CYNOTEC.TPS.VisualScripting.ReportActionPack.DvhMetrics
{
  internal enum Operator
  {
    Greater,
    Less,
    GreaterOrEqual,
    LessOrEqual
  }

  internal enum Unit
  {
    CubicCentimeter,
    Gy,
    Percentage,
    cGy
  }

  internal enum OperationWithEvaluationPoint
  {
    Volume,
    Dose
  }

  internal enum OperationWithoutEvaluationLimit
  {
    MinDose,
    MeanDose,
    MaxDose
  }

  internal struct Metric
  {
    internal Operator ComparisonOperator;
    internal double Value;
  }

  internal interface IDvhObjective
  {
    Unit OutputUnit { get; set; }
  }
}
