/*
 * Turns user-typed DVH metric and limit strings into typed structs, returning null for any input
 * it rejects. GetDvhMetric handles forms such as V20Gy[%] and D95%[Gy],
 * GetDvhMetricWithoutEvalPoint handles Min, Max or Mean with a unit, and GetDvhLimit handles
 * comparisons such as >=50. Each path matches a regular expression and reads its named groups
 * through private helpers, which return true on failure rather than success. It then rejects Gy or
 * cGy units that differ from the dose unit given at construction; a dose unit of Unknown skips
 * that check.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using CYNOTEC.TPS.Common.Model.Types;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack.DvhMetrics
{
  /// <summary>
  /// Result of a V or D metric: the operation, the numeric evaluation point with its unit, and the
  /// unit of the reported value.
  /// </summary>
  internal struct DvhObjectiveWithMetric : IDvhObjective
  {
    internal OperationWithEvaluationPoint OperationWithEvaluationPoint { get; set; }
    internal double EvaluationPoint { get; set; }
    internal Unit PointUnit { get; set; }
    public Unit OutputUnit { get; set; }
  }

  /// <summary>
  /// Result of a Min, Max or Mean metric, which has no evaluation point.
  /// </summary>
  internal struct DvhMetricWithoutLimit : IDvhObjective
  {
    internal OperationWithoutEvaluationLimit Operation { get; set; }
    public Unit OutputUnit { get; set; }
  }

  internal class InputValidator
  {
    /// <summary>
    /// Example: V20Gy[%] gives evalpoint 20, evalpointtype Gy and outputtype %. A decimal needs
    /// digits on both sides of the point, so 20. or .5 fail to match.
    /// </summary>
    private const string VolumeObjective = @"^(?<OperationWithEvaluationPoint>V)(?<evalpoint>((\d+\.\d+)|\d+))(?<evalpointtype>(%|Gy|cGy))\[(?<outputtype>(%|cc))\]$";
    /// <summary>
    /// Example: D2cc[Gy] gives evalpoint 2, evalpointtype cc and outputtype Gy.
    /// </summary>
    private const string DoseObjective = @"^(?<OperationWithEvaluationPoint>D)(?<evalpoint>((\d+\.\d+)|\d+))(?<evalpointtype>(%|cc))\[(?<outputtype>(%|Gy|cGy))\]$";
    /// <summary>
    /// The bare Volume alternative matches but captures no operator, so
    /// GetOperationWithoutEvalPoint later maps it to null.
    /// </summary>
    private const string MinmaxmeanObjective = @"^((?<operator>(M(in|ax|ean)))\[(?<outputtype>(%|Gy|cGy))\]|(?<volume>(Volume)))$";
    /// <summary>
    /// The alternation tries &gt; before &gt;=, but the $ anchor forces backtracking, so &gt;=50
    /// still captures &gt;= with value 50.
    /// </summary>
    private const string LimitRegEx = @"^(?<operator>(>|<|>=|<=))(?<value>((\d+\.\d+)|\d+))$";

    /// <summary>
    /// The parameterless constructor leaves this at the enum's default value.
    /// </summary>
    private readonly DoseValue.DoseUnit m_doseUnit;
    /// <summary>
    /// Upper bound for evaluation points and limit values; any larger parsed value makes the input
    /// invalid.
    /// </summary>
    private const double MaxUserInputValue = 100000;
    private const int MaxMetricStringLength = 18;
    /// <summary>
    /// Example: &gt;=1000.5 is exactly eight characters and passes this check.
    /// </summary>
    private const int MaxLimitStringLength = 8;


    public InputValidator()
    {
    }
    public InputValidator(DoseValue.DoseUnit doseUnit)
    {
      m_doseUnit = doseUnit;
    }

    internal DvhMetricWithoutLimit? GetDvhMetricWithoutEvalPoint(string metric)
    {
      return ParseDvhMetricWithoutEvalPoint(metric, MinmaxmeanObjective, m_doseUnit);
    }

    /// <summary>
    /// Example: &lt;=12.5 gives LessOrEqual with Value 12.5, while 12.5 with no operator fails the
    /// regex and returns null.
    /// </summary>
    internal Metric? GetDvhLimit(string limit)
    {
      if (String.IsNullOrWhiteSpace(limit) || limit.Length > MaxLimitStringLength) return null;

      var regex = new Regex(LimitRegEx);
      var match = regex.Match(limit);
      if (!match.Success) return null;

      Operator comparisonOperator;
      if (GetOperator(match, out comparisonOperator)) return null;

      double? metricValue;
      // GetMetricValue returns false with a null value for an empty group, so HasValue is checked
      // separately.
      if (GetMetricValue(match, out metricValue) || !metricValue.HasValue || metricValue > MaxUserInputValue) return null;

      var limitPoint = new Metric()
      {
        ComparisonOperator = comparisonOperator,
        Value = metricValue.Value
      };
      return limitPoint;
    }

    /// <summary>
    /// Returns true only when a non-empty string fails to parse.
    /// </summary>
    private bool GetMetricValue(Match match, out double? value)
    {
      var valueString = match.Groups["value"].Value;
      if (String.IsNullOrWhiteSpace(valueString))
      {
        value = null;
        return false;
      }
      value = ParseDouble(valueString);
      if (value == null) return true;
      return false;
    }

    private static bool GetOperator(Match match, out Operator op)
    {
      switch (match.Groups["operator"].Value)
      {
        case ">=":
          op = Operator.GreaterOrEqual;
          break;
        case "<=":
          op = Operator.LessOrEqual;
          break;
        case ">":
          op = Operator.Greater;
          break;
        case "<":
          op = Operator.Less;
          break;
        // Assigns Greater only to satisfy the out parameter; the true return marks the operator as
        // invalid.
        default:
          op = Operator.Greater;
          return true;
      }
      return false;
    }

    private DvhMetricWithoutLimit? ParseDvhMetricWithoutEvalPoint(string metric, string regex, DoseValue.DoseUnit doseUnit)
    {
      var ex = new Regex(regex);
      var match = ex.Match(metric);
      if (!match.Success) return null;

      var operationWithoutEvalPoint = GetOperationWithoutEvalPoint(match);
      if (operationWithoutEvalPoint == null) return null;

      Unit operationOutputUnit;
      // Calls the overload for operations without an evaluation point, which maps %, Gy and cGy
      // and fails on anything else.
      if (GetOperationOutputType(match, operationWithoutEvalPoint.Value, out operationOutputUnit)) return null;

      // Percentage output passes for any dose unit. Example: Max[cGy] with a dose unit of Gy
      // returns null.
      if (doseUnit != DoseValue.DoseUnit.Unknown)
      {
        // && binds tighter than ||, so the second, unparenthesised clause still groups as
        // intended.
        if ((operationOutputUnit == Unit.Gy && doseUnit != DoseValue.DoseUnit.Gy) ||
            operationOutputUnit == Unit.cGy && doseUnit != DoseValue.DoseUnit.cGy) return null;
      }

      var minMaxMean = new DvhMetricWithoutLimit()
      {
        Operation = operationWithoutEvalPoint.Value,
        OutputUnit = operationOutputUnit
      };
      return minMaxMean;
    }

    private DvhObjectiveWithMetric? ParseDvhMetricObjective(string objective, string regex, DoseValue.DoseUnit doseUnit)
    {
      var ex = new Regex(regex);
      var match = ex.Match(objective);
      if (!match.Success) return null;

      var operation = GetOperation(match);

      double? evaluationPoint;
      // A null point has already made GetEvaluationPoint return true, so the lifted > comparison
      // only sees parsed values.
      if (GetEvaluationPoint(match, out evaluationPoint) || evaluationPoint > MaxUserInputValue) return null;

      Unit pointUnit;
      if (GetEvaluationPointType(match, operation, out pointUnit)) return null;
      // Only a volume metric can carry a Gy or cGy evaluation point, so this check only rejects V
      // inputs.
      if (doseUnit != DoseValue.DoseUnit.Unknown)
      {
        if ((pointUnit == Unit.Gy && doseUnit != DoseValue.DoseUnit.Gy) ||
            pointUnit == Unit.cGy && doseUnit != DoseValue.DoseUnit.cGy) return null;
      }

      Unit operationOutputUnit;
      if (GetOperationOutputType(match, operation, out operationOutputUnit)) return null;

      // Only a dose metric can report Gy or cGy, so this check only rejects D inputs.
      if (doseUnit != DoseValue.DoseUnit.Unknown)
      {
        if ((operationOutputUnit == Unit.Gy && doseUnit != DoseValue.DoseUnit.Gy) ||
            operationOutputUnit == Unit.cGy && doseUnit != DoseValue.DoseUnit.cGy) return null;
      }

      // evaluationPoint is non-null here because GetEvaluationPoint returned false above.
      var objectiveWithMetric = new DvhObjectiveWithMetric()
      {
        OperationWithEvaluationPoint = operation,
        EvaluationPoint = evaluationPoint.Value,
        PointUnit = pointUnit,
        OutputUnit = operationOutputUnit
      };
      return objectiveWithMetric;
    }

    internal DvhObjectiveWithMetric? GetDvhMetric(string metric)
    {
      // Whitespace-only or over-long input is rejected before any regex runs.
      if (String.IsNullOrWhiteSpace(metric) || metric.Length > MaxMetricStringLength) return null;

      var result = ParseDvhMetricObjective(metric, VolumeObjective, m_doseUnit);
      // The two patterns differ in their leading V or D, so at most one can match; the dose
      // pattern is tried only when the volume pattern returns null.
      return result ?? ParseDvhMetricObjective(metric, DoseObjective, m_doseUnit);
    }

    private static bool GetOperationOutputType(Match match, OperationWithEvaluationPoint operationWithEvaluationPoint, out Unit operationOutputUnit)
    {
      var outputValue = match.Groups["outputtype"].Value;
      switch (operationWithEvaluationPoint)
      {
        case OperationWithEvaluationPoint.Volume:
          // Any value other than % maps to cc, which is the only other output unit the volume
          // pattern allows.
          operationOutputUnit = (outputValue == "%") ? Unit.Percentage : Unit.CubicCentimeter;
          break;
        case OperationWithEvaluationPoint.Dose:
          switch (outputValue)
          {
            case "%":
              operationOutputUnit = Unit.Percentage;
              break;
            case "cGy":
              operationOutputUnit = Unit.cGy;
              break;
            case "Gy":
              operationOutputUnit = Unit.Gy;
              break;
            default:
              operationOutputUnit = Unit.Percentage;
              break;
          }
          break;
        // Reached only for enum values outside the two defined members.
        default:
          operationOutputUnit = Unit.Percentage;
          return true;
      }
      return false;
    }

    private static bool GetOperationOutputType(Match match, OperationWithoutEvaluationLimit operationWithoutEvaluationPoint, out Unit operationOutputUnit)
    {
      var outputValue = match.Groups["outputtype"].Value;
      // Preset so the out parameter is assigned even when the default branch reports failure.
      operationOutputUnit = Unit.Percentage;
      switch (outputValue)
      {
        case "%":
          operationOutputUnit = Unit.Percentage;
          break;
        case "Gy":
          operationOutputUnit = Unit.Gy;
          break;
        case "cGy":
          operationOutputUnit = Unit.cGy;
          break;
        default:
          return true;
      }
      return false;
    }

    private static bool GetEvaluationPointType(Match match, OperationWithEvaluationPoint operationWithEvaluationPoint, out Unit pointUnit)
    {
      var pointType = match.Groups["evalpointtype"].Value;
      switch (operationWithEvaluationPoint)
      {
        case OperationWithEvaluationPoint.Volume:
          switch (pointType)
          {
            case "%":
              pointUnit = Unit.Percentage;
              break;
            case "cGy":
              pointUnit = Unit.cGy;
              break;
            case "Gy":
              pointUnit = Unit.Gy;
              break;
            default:
              pointUnit = Unit.Percentage;
              break;
          }
          break;
        case OperationWithEvaluationPoint.Dose:
          // Any value other than cc maps to Percentage.
          pointUnit = (pointType == "cc") ? Unit.CubicCentimeter : Unit.Percentage;
          break;
        default:
          pointUnit = Unit.Percentage;
          return true;
      }
      return false;
    }

    /// <summary>
    /// Returns true when the captured text cannot be parsed.
    /// </summary>
    private bool GetEvaluationPoint(Match match, out double? evaluationPoint)
    {
      var evaluationPointString = match.Groups["evalpoint"].Value;
      evaluationPoint = ParseDouble(evaluationPointString);
      return (evaluationPoint == null);
    }

    private static OperationWithoutEvaluationLimit? GetOperationWithoutEvalPoint(Match match)
    {
      OperationWithoutEvaluationLimit? operation = null;
      var operatorVal = match.Groups["operator"].Value;
      switch (operatorVal)
      {
        case "Min":
          operation = OperationWithoutEvaluationLimit.MinDose;
          break;
        case "Mean":
          operation = OperationWithoutEvaluationLimit.MeanDose;
          break;
        case "Max":
          operation = OperationWithoutEvaluationLimit.MaxDose;
          break;
        // Includes the Volume alternative, whose operator group is empty, so the caller rejects
        // it.
        default:
          break;
      }
      return operation;
    }

    private static OperationWithEvaluationPoint GetOperation(Match match)
    {
      // Any capture other than V counts as Dose; this is only called after the V or D pattern has
      // matched.
      return match.Groups["OperationWithEvaluationPoint"].Value == "V" ? OperationWithEvaluationPoint.Volume : OperationWithEvaluationPoint.Dose;
    }

    /// <summary>
    /// Parsing with the invariant culture always reads . as the decimal point, so 12.5 parses as
    /// 12.5 whatever the system locale. Each listed exception returns null.
    /// </summary>
    private double? ParseDouble(string doubleInString)
    {
      double doubleValue;
      try
      {
        doubleValue = double.Parse(doubleInString, CultureInfo.InvariantCulture);
      }
      catch (FormatException)
      {
        return null;
      }
      catch (OverflowException)
      {
        return null;
      }
      catch (ArgumentNullException)
      {
        return null;
      }
      catch (ArgumentException)
      {
        return null;
      }
      return doubleValue;
    }
  }
}
