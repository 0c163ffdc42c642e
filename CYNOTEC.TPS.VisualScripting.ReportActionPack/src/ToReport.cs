/*
 * Turns report tables and DVH data into report sections. ExecuteForTables groups any tables it is
 * given into one new section. The DVH overload builds an eight-column summary table per DVH set
 * under a "DVH Information" header. Both append to the ReportDocument of the ReportData passed in
 * and return that same object, so elements can be chained. CreateTableForDvhs is public static and
 * is also used by ToView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CYNOTEC.TPS.VisualScripting.ElementLibrary;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    public class ToReport : VisualScriptElement
    {
        public ToReport()
        {
            Description = new ElementDescription
            {
                ElementFunction = StringResources.ToReportDescription,
                Inputs = StringResources.ToReportInputs,
                Output = StringResources.ToReportOutputs
            };
            CategorizationTag = "Reporting";
        }

        public ToReport(IVisualScriptElementRuntimeHost host)
        {
        }

        /// <summary>
        /// All tables go into a single new section, in list order, appended after any existing
        /// sections.
        /// </summary>
        [ActionPackExecuteMethod]
        public ReportData ExecuteForTables(ReportData data, List<ReportTable> tables)
        {
            var sectionI = new ReportSection();
            foreach (var table in tables)
            {
                sectionI.Items.Add(table);
            }
            data.ReportDocument.Sections.Add(sectionI);
            return data;
        }

        [ActionPackExecuteMethod]
        public ReportData Execute(ReportData report, IEnumerable<DVHData> dvhs)
        {
            // A null or empty input adds no section and returns the report as passed in.
            if (dvhs == null || !dvhs.Any())
            {
                return report;
            }

            var sectionI = new ReportSection();
            sectionI.Header = "DVH Information";
            var table = CreateTableForDvhs(dvhs);

            sectionI.Items.Add(table);
            report.ReportDocument.Sections.Add(sectionI);

            return report;
        }

        /// <summary>
        /// RowCount is the DVH count plus one header row. The sequence is enumerated twice (once to
        /// count, once to fill), so it must yield the same items each time.
        /// </summary>
        public static ReportTable CreateTableForDvhs(IEnumerable<DVHData> dvhs)
        {
            var table = new ReportTable
            {
                ColumnCount = 8,
                RowCount = dvhs.Count() + 1,
                HasHeaderRow = true
            };
            AddDvHsToTable(dvhs, table);

            return table;
        }

        private static void AddTableHeaderRow(string unitString, ReportTable table)
        {
            table.AppendCell(new ReportTableCell
            {
                Text = "Structure"
            });
            table.AppendCell(new ReportTableCell
            {
                Text = "Plan"
            });
            table.AppendCell(new ReportTableCell
            {
                Text = "Course"
            });
            table.AppendCell(new ReportTableCell
            {
                Text = "Volume [cm3]"
            });
            table.AppendCell(new ReportTableCell
            {
                Text = "Coverage"
            });
            table.AppendCell(new ReportTableCell
            {
                Text = "Min [" + unitString + "]"
            });
            table.AppendCell(new ReportTableCell
            {
                Text = "Max [" + unitString + "]"
            });
            table.AppendCell(new ReportTableCell
            {
                Text = "Mean [" + unitString + "]"
            });
        }

        /// <summary>
        /// The header is written once, before the first DVH's cells, and takes its unit label from
        /// the first DVH's MinDose. The Min, Max and Mean headers therefore assume that every DVH
        /// reports dose in that unit.
        /// </summary>
        private static void AddDvHsToTable(IEnumerable<DVHData> dvhs, ReportTable table)
        {
            var isHeader = true;
            foreach (var dvh in dvhs)
            {
                if (isHeader)
                {
                    AddTableHeaderRow(dvh.MinDose.UnitAsString, table);
                    isHeader = false;
                }
                var structureName = string.Empty;
                var planName = string.Empty;
                var courseName = string.Empty;
                // The details string is split on backslashes. Only exactly three parts fill the
                // structure, plan and course cells; any other count leaves all three empty.
                var line = CalculateDvh.GetDvhDetails(dvh).Split('\\');
                if (line.Length == 3)
                {
                    structureName = line[0];
                    planName = line[1];
                    courseName = line[2];
                }
                table.AppendCell(new ReportTableCell
                {
                    Text = courseName
                });
                table.AppendCell(new ReportTableCell
                {
                    Text = planName
                });
                table.AppendCell(new ReportTableCell
                {
                    Text = structureName
                });
                table.AppendCell(new ReportTableCell
                {
                    Text = dvh.Volume.ToString("F1")
                });
                table.AppendCell(new ReportTableCell
                {
                    Text = (dvh.Coverage*100).ToString("F1") + " / " + (dvh.SamplingCoverage*100).ToString("F1")
                });
                table.AppendCell(new ReportTableCell
                {
                    Text = dvh.MinDose.ValueAsString
                });
                table.AppendCell(new ReportTableCell
                {
                    Text = dvh.MaxDose.ValueAsString
                });
                table.AppendCell(new ReportTableCell
                {
                    Text = dvh.MeanDose.ValueAsString
                });
            }
        }

        public override string DisplayName
        {
            get { return "To Report"; }
        }
    }
}
