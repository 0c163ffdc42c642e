/*
 * Builds a report table of DVH metrics for one or more planning items, using the metric list held
 * in the element's design-time details. Each metric is matched to structures by ID, either
 * directly or through the host's structure name dictionary. Each match adds one row. The last cell
 * of that row is the achieved value, computed from the plan's dose by one of two routes. The
 * metric's objective string is parsed by InputValidator, either as an objective with an evaluation
 * point (dose at volume, volume at dose) or as one without (min, mean, max dose). The result must
 * come back in the unit the script asked for, or the element throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CYNOTEC.TPS.VisualScripting.ReportActionPack.DvhMetrics;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    public class CalculateDvhMetrics : VisualScriptElement
    {
        /// <summary>
        /// Set only by the host constructor and read by SearchStructureFromNameDictionary, so the
        /// name-dictionary lookup needs an instance built through that constructor.
        /// </summary>
        private readonly IVisualScriptElementRuntimeHost m_runtimeHost;
        /// <summary>
        /// Created lazily by the DesignTimeDetails getter. Calculate reads this field directly, so
        /// it must already be assigned, with Data holding a DvhMetricsData, before either Calculate
        /// overload runs.
        /// </summary>
        private CalculateDvhMetricsViewModel.CalculateDvhMetricsDesignTimeDetails m_designTimeDetails;

        /// <summary>
        /// Design-time constructor: fills in the palette description and category but leaves
        /// m_runtimeHost null.
        /// </summary>
        public CalculateDvhMetrics()
        {
            Description = new ElementDescription()
            {
                ElementFunction = StringResources.CalculateDvhMetricsDescription,
                Inputs = StringResources.ClinicalGoalsInputs,
                Output = StringResources.ClinicalGoalsOutputs
            };
            CategorizationTag = "Reporting";
        }

        public CalculateDvhMetrics(IVisualScriptElementRuntimeHost host)
        {
            m_runtimeHost = host;
        }

        [ActionPackExecuteMethod]
        public List<ReportTable> Calculate(PlanningItem planningItem)
        {
            // Throws before any table is built, so a null item or a missing structure set yields
            // no partial output.
            ValidateInputArgument(planningItem);

            // The second header cell reads "PlanSetup ID" for a PlanSetup and "PlanSum ID" for any
            // other PlanningItem.
            var tableI = AddDvhMetricsTable("DVH Metrics Table", planningItem is PlanSetup);
            
            foreach (var metric in ((DvhMetricsData) m_designTimeDetails.Data).DvhMetricLimits)
            {
                AddRowToTable(planningItem, metric, tableI);
            }

            return new List<ReportTable> {tableI};
        }

        [ActionPackExecuteMethod]
        public List<ReportTable> Calculate(IEnumerable<PlanningItem> planningItems)
        {
            if (planningItems == null)
            {
                throw new ArgumentNullException();
            }

            // The header label is decided by the first item only. An empty sequence gets the
            // "PlanSum ID" label and returns a table with just the header row.
            var tableI = AddDvhMetricsTable("DVH Metrics Table", planningItems.Any() && planningItems.First() is PlanSetup);

            foreach (var planningItem in planningItems)
            {
                // Validation happens inside the loop, so rows for earlier items are already
                // appended when a later item throws.
                ValidateInputArgument(planningItem);

                foreach (var metric in ((DvhMetricsData) m_designTimeDetails.Data).DvhMetricLimits)
                {
                    AddRowToTable(planningItem, metric, tableI);
                }
            }

            return new List<ReportTable> {tableI};
        }

        /// <summary>
        /// Every structure in the set is compared with the metric. A structure whose ID matches the
        /// metric case-insensitively is added directly; any other structure is tried against the
        /// name dictionary.
        /// </summary>
        private void AddRowToTable(PlanningItem planningItem, DvhMetricsData.Metric metric, ReportTable tableI)
        {
            foreach (var structure in planningItem.StructureSet.Structures)
            {
                if (metric.StructureId.Equals(structure.Id, StringComparison.InvariantCultureIgnoreCase))
                {
                    AddRow(structure, planningItem, tableI, metric);
                }
                else
                {
                    SearchStructureFromNameDictionary(structure, planningItem, tableI, metric);
                }
            }
        }

        private static void ValidateInputArgument(PlanningItem planningItem)
        {
            if (planningItem == null)
            {
                throw new ArgumentNullException();
            }

            if (planningItem.StructureSet == null || planningItem.StructureSet.Structures == null)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// The nine header cells here must stay in step with the nine cells AddRow appends per data
        /// row. RowCount starts at 1 to cover this header row.
        /// </summary>
        private static ReportTable AddDvhMetricsTable(string caption, bool isPlanSetup)
        {
            var tableI = new ReportTable()
            {
                ColumnCount = 9,
                RowCount = 1,
                Caption = caption,
                HasHeaderRow = true
            };

            tableI.AppendCell(new ReportTableCell
            {
                Text = "Course ID"
            });
            tableI.AppendCell(new ReportTableCell
            {
                Text = isPlanSetup ? "PlanSetup ID" : "PlanSum ID"
            });
            tableI.AppendCell(new ReportTableCell
            {
                Text = "Structure ID"
            });
            tableI.AppendCell(new ReportTableCell
            {
                Text = "Volume (cc)"
            });
            tableI.AppendCell(new ReportTableCell
            {
                Text = "DVH Objective"
            });
            tableI.AppendCell(new ReportTableCell
            {
                Text = "Goal"
            });
            tableI.AppendCell(new ReportTableCell
            {
                Text = "Must"
            });
            tableI.AppendCell(new ReportTableCell
            {
                Text = "Priority"
            });
            tableI.AppendCell(new ReportTableCell
            {
                Text = "Achieved"
            });
            return tableI;
        }

        /// <summary>
        /// Looks up dictionary entries whose key equals the metric's StructureId, ignoring case,
        /// and adds a row for every listed alias that equals the structure ID. For example, with
        /// metric "Rectum" and entry "rectum" → ["RECT"], structure "rect" gets a row. The same
        /// alias listed twice adds two rows. With a null dictionary nothing is added.
        /// </summary>
        private void SearchStructureFromNameDictionary(Structure structure, PlanningItem planningItem,
            ReportTable table, DvhMetricsData.Metric metric)
        {
            if (m_runtimeHost.StructureNameDictionary == null)
            {
                return;
            }

	        foreach (var k in m_runtimeHost.StructureNameDictionary.Where(k =>
		        metric.StructureId.Equals(k.Key, StringComparison.InvariantCultureIgnoreCase))){
                    foreach (var str in k.Value)
                    {
                        if (str.Equals(structure.Id, StringComparison.InvariantCultureIgnoreCase))
                        {
                            AddRow(structure, planningItem, table, metric);
                        }
                    }
                }
        }

        /// <summary>
        /// A CubicCentimeter point unit is read as an absolute volume; any other unit is read as a
        /// relative volume. A Gy or cGy output asks for absolute dose, anything else for relative
        /// dose. No conversion is done: if the system returns Gy while the script asked for cGy,
        /// this throws instead of scaling.
        /// </summary>
        private static DoseValue CalculateDoseAtVolume(Structure structure, PlanningItem planningItem,
            DvhObjectiveWithMetric metric)
        {
            var point = metric.EvaluationPoint;
            var volumePresentation = (metric.PointUnit == DvhMetrics.Unit.CubicCentimeter)
                ? VolumePresentation.AbsoluteCm3
                : VolumePresentation.Relative;
            var doseValuePresentation = (metric.OutputUnit == DvhMetrics.Unit.Gy || metric.OutputUnit == DvhMetrics.Unit.cGy)
                ? DoseValuePresentation.Absolute
                : DoseValuePresentation.Relative;
            var result = planningItem.GetDoseAtVolume(structure, point, volumePresentation,
                doseValuePresentation);
            if (result.Unit == DoseValue.DoseUnit.Gy && metric.OutputUnit != DvhMetrics.Unit.Gy ||
                result.Unit == DoseValue.DoseUnit.cGy && metric.OutputUnit != DvhMetrics.Unit.cGy ||
                result.Unit == DoseValue.DoseUnit.Percent && metric.OutputUnit != DvhMetrics.Unit.Percentage)
            {
                throw new ApplicationException("Dose units do not match: system uses " + result.Unit.ToString() +
                                               ", but script has " + metric.OutputUnit.ToString());
            }

            return result;
        }

        /// <summary>
        /// The evaluation point is turned into a DoseValue in the point unit; CubicCentimeter or
        /// any other non-dose unit throws here. The volume comes back in cm³ when the output unit
        /// is CubicCentimeter and as relative volume otherwise.
        /// </summary>
        private static double CalculateVolumeAtDose(Structure structure, PlanningItem planningItem,
            DvhObjectiveWithMetric metric)
        {
            DoseValue dose;
            switch (metric.PointUnit)
            {
                case DvhMetrics.Unit.Gy:
                    dose = new DoseValue(metric.EvaluationPoint, DoseValue.DoseUnit.Gy);
                    break;
                case DvhMetrics.Unit.cGy:
                    dose = new DoseValue(metric.EvaluationPoint, DoseValue.DoseUnit.cGy);
                    break;
                case DvhMetrics.Unit.Percentage:
                    dose = new DoseValue(metric.EvaluationPoint, DoseValue.DoseUnit.Percent);
                    break;
                default:
                    throw new ArgumentException("Unknown metric.PointUnit");
            }

            var presentation = (metric.OutputUnit == DvhMetrics.Unit.CubicCentimeter)
                ? VolumePresentation.AbsoluteCm3
                : VolumePresentation.Relative;
            return planningItem.GetVolumeAtDose(structure, dose, presentation);
        }

        private void AddRow(Structure structure, PlanningItem planningItem, ReportTable table,
            DvhMetricsData.Metric metric)
        {
            // RowCount is raised before appending, because cells are appended in sequence and the
            // count must cover the nine cells that follow.
            table.RowCount++;
            AddTextToTableCell(table, planningItem.Course.Id);
            AddTextToTableCell(table, planningItem.Id);
            AddTextToTableCell(table, structure.Id);
            // Rounded to one decimal place with the invariant culture, so 12.345 becomes "12.3"
            // whatever the machine locale.
            AddTextToTableCell(table, Math.Round(structure.Volume, 1).ToString(System.Globalization.CultureInfo.InvariantCulture));
            AddTextToTableCell(table, metric.DvhObjective);
            AddTextToTableCell(table, metric.Goal);
            AddTextToTableCell(table, metric.Must);
            AddTextToTableCell(table, metric.Priority);

            var validator = new InputValidator();
            // A null result means the objective string is not an evaluation-point objective;
            // GetAchievedColumnText then tries the min/mean/max form.
            var dvhObjective = validator.GetDvhMetric(metric.DvhObjective);
            var calculationUnit = "";
            // The unit suffix is filled in by the chosen helper. It stays empty for results such
            // as "N/A", so the cell then ends with just a space.
            var achievedText = GetAchievedColumnText(structure, planningItem, metric, dvhObjective, validator,
                                   ref calculationUnit).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                               " " +
                               calculationUnit;
            AddTextToTableCell(table, achievedText);
        }

        /// <summary>
        /// Picks the evaluation-point path when dvhObjective parsed and the min/mean/max path
        /// otherwise; the unit comes back through calculationUnit.
        /// </summary>
        private static string GetAchievedColumnText(Structure structure, PlanningItem planningItem,
            DvhMetricsData.Metric metric, DvhObjectiveWithMetric? dvhObjective, InputValidator validator,
            ref string calculationUnit)
        {
            string achievedText;
            if (dvhObjective != null)
            {
                achievedText = GetResultFromDvhObjectiveWithEvalPoint(structure, planningItem, dvhObjective,
                    out calculationUnit);
            }
            else
            {
                achievedText = GetResultFromDvhObjectWithoutEvalPoint(structure, planningItem, metric, validator,
                    out calculationUnit);
            }

            return achievedText;
        }

        private static string GetResultFromDvhObjectWithoutEvalPoint(Structure structure,
            PlanningItem planningItem, DvhMetricsData.Metric metric, InputValidator validator,
            out string calculationUnit)
        {
            calculationUnit = "";
            // Returned unchanged when the objective string also fails to parse as a min/mean/max
            // objective.
            var achievedText = "Error in calculation";
            var objectiveWithoutEvalPoint = validator.GetDvhMetricWithoutEvalPoint(metric.DvhObjective);
            //get mean dose, min dose or max dose
            if (objectiveWithoutEvalPoint != null)
            {
                var doseValuePresentation =
                    (objectiveWithoutEvalPoint.Value.OutputUnit == DvhMetrics.Unit.Gy ||
                     objectiveWithoutEvalPoint.Value.OutputUnit == DvhMetrics.Unit.cGy)
                        ? DoseValuePresentation.Absolute
                        : DoseValuePresentation.Relative;
                // Volume is always requested as relative here, since only the dose statistics of
                // the DVH are read.
                var dvh = planningItem.GetDVHCumulativeData(structure, doseValuePresentation,
                    VolumePresentation.Relative, 1.0);
                if (dvh == null)
                {
                    // "N/A" is returned with an empty unit when no DVH is available for the
                    // structure.
                    return "N/A";
                }

                DoseValue result;
                switch (objectiveWithoutEvalPoint.Value.Operation)
                {
                    case OperationWithoutEvaluationLimit.MinDose:
                        result = dvh.MinDose;
                        break;
                    case OperationWithoutEvaluationLimit.MeanDose:
                        result = dvh.MeanDose;
                        break;
                    case OperationWithoutEvaluationLimit.MaxDose:
                        result = dvh.MaxDose;
                        break;
                    default:
                        throw new ArgumentException("Unknown objectiveWithoutEvalPoint.Value.Operation");
                }

                // Same rule as CalculateDoseAtVolume: the returned unit must equal the requested
                // one or the element throws.
                if (result.Unit == DoseValue.DoseUnit.Gy && objectiveWithoutEvalPoint.Value.OutputUnit != DvhMetrics.Unit.Gy ||
                    result.Unit == DoseValue.DoseUnit.cGy && objectiveWithoutEvalPoint.Value.OutputUnit != DvhMetrics.Unit.cGy ||
                    result.Unit == DoseValue.DoseUnit.Percent &&
                    objectiveWithoutEvalPoint.Value.OutputUnit != DvhMetrics.Unit.Percentage)
                {
                    throw new ApplicationException("Dose units do not match: system uses " + result.Unit.ToString() +
                                                   ", but script has " +
                                                   objectiveWithoutEvalPoint.Value.OutputUnit.ToString());
                }

                achievedText = result.ValueAsString;
                // Only dose units get a suffix here; any other output unit leaves calculationUnit
                // empty.
                switch (objectiveWithoutEvalPoint.Value.OutputUnit)
                {
                    case DvhMetrics.Unit.Gy:
                        calculationUnit = "Gy";
                        break;
                    case DvhMetrics.Unit.cGy:
                        calculationUnit = "cGy";
                        break;
                    case DvhMetrics.Unit.Percentage:
                        calculationUnit = "%";
                        break;
                }
            }

            return achievedText;
        }

        private static string GetResultFromDvhObjectiveWithEvalPoint(Structure structure,
            PlanningItem planningItem, DvhObjectiveWithMetric? dvhObjective, out string calculationUnit)
        {
            calculationUnit = "";
            string achievedText = null;
            if (dvhObjective != null)
            {
                switch (dvhObjective.Value.OperationWithEvaluationPoint)
                {
                    case OperationWithEvaluationPoint.Volume:
                        // Both accepted volume units give the same rounding to one decimal; for
                        // example 45.67 becomes "45.7". The unit only changes the suffix added
                        // below.
                        var volumeAtDose = CalculateVolumeAtDose(structure, planningItem, dvhObjective.Value);
                        switch (dvhObjective.Value.OutputUnit)
                        {
                            case DvhMetrics.Unit.CubicCentimeter:
                                achievedText = Math.Round(volumeAtDose, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            case DvhMetrics.Unit.Percentage:
                                achievedText = Math.Round(volumeAtDose, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            default:
                                throw new ApplicationException("Invalid output unit for volume at dose.");
                        }

                        break;
                    case OperationWithEvaluationPoint.Dose:
                        var doseAtVolume = CalculateDoseAtVolume(structure, planningItem, dvhObjective.Value);
                        achievedText = doseAtVolume.ValueAsString;
                        break;
                    default:
                        throw new ApplicationException("Unknown dvhObjective.Value.OperationWithEvaluationPoint");
                }

                switch (dvhObjective.Value.OutputUnit)
                {
                    case DvhMetrics.Unit.Gy:
                        calculationUnit = "Gy";
                        break;
                    case DvhMetrics.Unit.cGy:
                        calculationUnit = "cGy";
                        break;
                    case DvhMetrics.Unit.CubicCentimeter:
                        calculationUnit = "cc";
                        break;
                    case DvhMetrics.Unit.Percentage:
                        calculationUnit = "%";
                        break;
                }
            }

            return achievedText;
        }

        private static void AddTextToTableCell(ReportTable table, string text)
        {
            table.AppendCell(new ReportTableCell
            {
                Text = text
            });
        }

        public override string DisplayName
        {
            get { return "Calculate DVH Metrics"; }
        }

        public override bool RequiresStructureNameDictionary
        {
            get { return true; }
        }

        public override bool RequiresDetailedView
        {
            get { return true; }
        }

        /// <summary>
        /// Creates the details object on first access and reuses it afterwards, so the metric list
        /// edited at design time is the one Calculate reads.
        /// </summary>
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                return m_designTimeDetails ??
                       (m_designTimeDetails =
                           new CalculateDvhMetricsViewModel.CalculateDvhMetricsDesignTimeDetails());
            }
        }
    }
}
