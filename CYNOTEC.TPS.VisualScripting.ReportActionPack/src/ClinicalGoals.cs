/*
 * Turns the clinical goals of one or more planning items into a single eight-column report table.
 * Both Calculate overloads check each item for a structure set with structures, create the header
 * row, then append one row per clinical goal with course, plan, priority, structure, objective,
 * tolerance, actual value and evaluation result. The second header column reads PlanSetup ID or
 * PlanSum ID, judged from the single item or from the first item of a list. The parameterless
 * constructor fills the description and category; the host constructor only stores the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    public class ClinicalGoals : VisualScriptElement
    {

        private readonly IVisualScriptElementRuntimeHost m_runtimeHost;

        public ClinicalGoals()
        {
            Description = new ElementDescription
            {
                ElementFunction = StringResources.ClinicalGoalsDescription,
                Inputs = StringResources.ClinicalGoalsInputs,
                Output = StringResources.ClinicalGoalsOutputs
            };

            CategorizationTag = "Reporting";
        }

        /// <summary>
        /// Does not set Description or CategorizationTag in this constructor.
        /// </summary>
        public ClinicalGoals(IVisualScriptElementRuntimeHost host)
        {
            m_runtimeHost = host;
        }

        [ActionPackExecuteMethod]
        public List<ReportTable> Calculate(PlanningItem planningItem)
        {
            // Throws ArgumentNullException for a null item and ArgumentException when it has no
            // structure set or structures.
            ValidateInputArgument(planningItem);

            //inputArguments successfully validated, create ReportTable 
            ReportTable clinicalGoalsTable = AddClinicalGoalsTable("Clinical Goals Table", planningItem is PlanSetup);

            // A null goal list yields a table holding only the header row.
            List<ClinicalGoal> clinicalGoals = planningItem.GetClinicalGoals();
            if (clinicalGoals != null)
            {
                foreach (ClinicalGoal clinicalGoal in clinicalGoals)
                {
                    AddRow(clinicalGoal, planningItem, clinicalGoalsTable);
                }
            }
            return new List<ReportTable> { clinicalGoalsTable };
        }

        [ActionPackExecuteMethod]
        public List<ReportTable> Calculate(IEnumerable<PlanningItem> planningItems)
        {
            if(planningItems == null)
                throw new ArgumentNullException();

            // An empty list gives a header-only table headed PlanSum ID, since Any() is false.
            ReportTable clinicalGoalsTable = AddClinicalGoalsTable("Clinical Goals Table", planningItems.Any() && planningItems.First() is PlanSetup);

            foreach (PlanningItem planningItem in planningItems)
            {
                // Validation runs per item inside the loop, so an invalid later item throws after
                // rows of earlier items were added, and no table is returned.
                ValidateInputArgument(planningItem);

                List<ClinicalGoal> clinicalGoals = planningItem.GetClinicalGoals();
                if (clinicalGoals != null)
                {
                    foreach (ClinicalGoal clinicalGoal in clinicalGoals)
                    {
                        AddRow(clinicalGoal, planningItem, clinicalGoalsTable);
                    }
                }
            }
            return new List<ReportTable> { clinicalGoalsTable };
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

        private static ReportTable AddClinicalGoalsTable(string caption, bool isPlanSetup)
        {
            // RowCount starts at 1 for the header; AddRow raises it once per goal, and every row
            // must append exactly ColumnCount cells.
            ReportTable clinicalGoalsTable = new ReportTable
            {
                ColumnCount = 8,
                RowCount = 1,
                Caption = caption,
                HasHeaderRow = true
            };

            clinicalGoalsTable.AppendCell(new ReportTableCell { Text = "Course ID" });
            clinicalGoalsTable.AppendCell(new ReportTableCell { Text = isPlanSetup ? "PlanSetup ID" : "PlanSum ID" });
            clinicalGoalsTable.AppendCell(new ReportTableCell { Text = "Priority" });
            clinicalGoalsTable.AppendCell(new ReportTableCell { Text = "Structure ID" });
            clinicalGoalsTable.AppendCell(new ReportTableCell { Text = "Objective" });
            clinicalGoalsTable.AppendCell(new ReportTableCell { Text = "Tolerance" });
            clinicalGoalsTable.AppendCell(new ReportTableCell { Text = "Actual" });
            clinicalGoalsTable.AppendCell(new ReportTableCell { Text = "Achieved" });
            return clinicalGoalsTable;
        }

        private void AddRow(ClinicalGoal clinicalGoal, PlanningItem planningItem, ReportTable table)
        {
            // The row count is raised before the eight cells are appended, in the same order as
            // the header columns.
            table.RowCount++;
            AddTextToTableCell(table, planningItem.Course.Id);
            AddTextToTableCell(table, planningItem.Id);
            AddTextToTableCell(table, clinicalGoal.Priority.ToString());
            AddTextToTableCell(table, clinicalGoal.StructureId);
            AddTextToTableCell(table, clinicalGoal.ObjectiveAsString);
            AddTextToTableCell(table, clinicalGoal.VariationAcceptableAsString);
            AddTextToTableCell(table, clinicalGoal.ActualValueAsString);
            AddTextToTableCell(table, clinicalGoal.EvaluationResult.ToString());
        }

        private static void AddTextToTableCell(ReportTable table, string text)
        {
            table.AppendCell(new ReportTableCell { Text = text });
        }

        public override string DisplayName => "Get Clinical Goals";
    }
}
