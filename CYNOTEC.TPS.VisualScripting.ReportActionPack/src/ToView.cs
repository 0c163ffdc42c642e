/*
 * Shows report tables in the element's runtime window as WPF list views stacked in a grid.
 * ExecuteForDvh builds a DVH table through ToReport.CreateTableForDvhs and passes it to Execute.
 * Execute asks the host for this element's view and replaces its content with a new Grid only on
 * the first execution. Later calls append more rows to that grid, so tables from repeated runs of
 * one instance accumulate. Each table becomes a caption label above a list view whose columns bind
 * to cells by position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    public class ToView : VisualScriptElement
    {
        private readonly IVisualScriptElementRuntimeHost m_host;
        /// <summary>
        /// Only its zero test matters: it decides whether Execute starts a fresh grid or appends to
        /// the one already shown.
        /// </summary>
        private int m_executionCount;
        public ToView()
        {
            Description = new ElementDescription
            {
                ElementFunction = StringResources.ToViewDescription,
                Inputs = StringResources.ToViewInputs,
                Output = StringResources.NoConnector
            };
            CategorizationTag = "Reporting";
        }

        public ToView(IVisualScriptElementRuntimeHost host)
        {
            m_host = host;
        }

        [ActionPackExecuteMethod]
        public void ExecuteForDvh(IEnumerable<DVHData> dvhs)
        {
            // null or empty, nothing to print
            if (dvhs == null || !dvhs.Any())
            {
                return;
            }

            var tables = new List<ReportTable>();
            tables.Add(ToReport.CreateTableForDvhs(dvhs));
            Execute(tables);
        }

        [ActionPackExecuteMethod]
        public void Execute(List<ReportTable> tables)
        {
            // The view is keyed by this instance's hash code, so each element instance gets its
            // own view, which is reused across executions.
            var host = m_host.GetViewForElement(GetHashCode(), DisplayName);
            if (m_executionCount == 0)
            {
                host.Content = new Grid();
            }
            // On later executions this relies on the content still being the Grid set on the first
            // run.
            var grid = host.Content as Grid;

            for (var i = 0; i < tables.Count; i++)
            {
                var singleTableGrid = CreateGridForTable(tables[i]);
                // The current row-definition count is the index of the row added next, so each
                // table lands below the previous one with an equal star share of height.
                Grid.SetRow(singleTableGrid, grid.RowDefinitions.Count);
                grid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Star)});
                grid.Children.Add(singleTableGrid);
            }
            m_executionCount++;
        }

        private Grid CreateGridForTable(ReportTable table)
        {
            var listview = new ListView();
            var gridview = new GridView();
            listview.View = gridview;
            listview.Margin = new Thickness(10);

            string[] headers;
            if (table.HasHeaderRow && table.RowCount >= 1)
            {
                // When the table has a header row, its cell texts become the column headers and
                // that row is skipped as data below.
                headers = table.Rows.First().Cells.Select(c => c.Text).ToArray();
            }
            else
            {
                headers = Enumerable.Range(1, table.ColumnCount + 1).Select(n => "Column " + n).ToArray();
            }

            table.Cells.FirstOrDefault();

            for (var i = 0; i < table.ColumnCount; i++)
            {
                gridview.Columns.Add(new GridViewColumn
                {
                    Header = headers[i],
                    DisplayMemberBinding = new System.Windows.Data.Binding("[" + i + "].Text")
                });
            }

            listview.ItemsSource = table.HasHeaderRow ? table.Rows.Skip(1) : table.Rows;

            // The caption takes a tenth of the height, but at least 30 units; the list view gets
            // the rest.
            Grid grid = new Grid
                 {
                     RowDefinitions =
                     {
                         new RowDefinition {Height = new GridLength(10, GridUnitType.Star), MinHeight = 30},
                         new RowDefinition {Height = new GridLength(90, GridUnitType.Star)}
                     }
                 };
            var label = new Label();
            label.Content = table.Caption;
            grid.Children.Add(label);
            Grid.SetRow(listview, 1);
            grid.Children.Add(listview);
            return grid;
        }

        public override string DisplayName
        {
            get { return "To View"; }
        }

        public override bool RequiresRuntimeWindow
        {
            get
            {
                return true;
            }
        }
    }
}
