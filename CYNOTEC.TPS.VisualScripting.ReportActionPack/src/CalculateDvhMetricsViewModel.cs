/*
 * Backs an editor for a list of DVH metric limits. Each DataRow holds one row's structure,
 * objective, goal, must and priority text and reports errors through INotifyDataErrorInfo, using
 * an InputValidator built for the dose unit. The details object keeps two lists: DataRows is the
 * committed set and TempDataRows is the working set bound to the table, which the add, remove and
 * move buttons edit. SaveChanges copies the working rows into the committed list and
 * DiscardChanges restores the working rows from it. Data converts between the working rows and a
 * DvhMetricsData, and View builds and wires the table on first access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  public class CalculateDvhMetricsViewModel
  {
    public class CalculateDvhMetricsDesignTimeDetails : IDesignTimeDetails
    {
      public class DataRow : INotifyPropertyChanged, INotifyDataErrorInfo
      {
        private readonly DvhMetrics.InputValidator m_validator;

        public DataRow(DoseValue.DoseUnit eclipseDoseUnit)
        {
          m_validator = new DvhMetrics.InputValidator(eclipseDoseUnit);
        }

        public string StructureId { get; set; }
        public string DvhObjective { get; set; }
        public string Goal { get; set; }
        public string Must { get; set; }
        public string Priority { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
          List<string> errors = new List<string>();

          // The objective is checked even when blank, so an empty objective is an error, while
          // blank goal and must values are skipped below and count as valid.
          if (propertyName == "DvhObjective")
          {
            DvhMetrics.DvhObjectiveWithMetric? dvhMetric = m_validator.GetDvhMetric(DvhObjective);
            DvhMetrics.DvhMetricWithoutLimit? dvhMetricWithoutLimit = m_validator.GetDvhMetricWithoutEvalPoint(DvhObjective);

            if (dvhMetric == null && dvhMetricWithoutLimit == null)
            {
              errors.Add("DVH objective is invalid");
            }
          }

          if (propertyName == "Goal" && !string.IsNullOrWhiteSpace(Goal))
          {
            DvhMetrics.Metric? dvhLimit = m_validator.GetDvhLimit(Goal);

            if (dvhLimit == null)
            {
              errors.Add("Goal-limit is invalid.");
            }

          }

          if (propertyName == "Must" && !string.IsNullOrWhiteSpace(Must))
          {
            DvhMetrics.Metric? dvhLimit = m_validator.GetDvhLimit(Must);

            if (dvhLimit == null)
            {
              errors.Add("Must-limit is invalid.");
            }
          }

          // Null rather than an empty list means no errors; HasErrors and the Is...Valid
          // properties test for null.
          return errors.Count == 0 ? null : errors;
        }

        /// <summary>
        /// Each read re-runs validation of all three fields instead of using a cached result.
        /// </summary>
        public bool HasErrors => GetErrors("DvhObjective") != null || GetErrors("Goal") != null || GetErrors("Must") != null;
        public bool IsDvhObjectiveValid => GetErrors("DvhObjective") == null;
        public bool IsGoalValid => GetErrors("Goal") == null;
        public bool IsMustValid => GetErrors("Must") == null;

        private void RaisePropertyChanged(string propertyName)
        {
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RaiseErrorsChanged(string propertyName)
        {
          ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
      }

      /// <summary>
      /// Committed rows, restored into the working list by DiscardChanges.
      /// </summary>
      internal List<DataRow> DataRows = new List<DataRow>();
      /// <summary>
      /// Working rows shown in the table; Data and IsContentValid read these, not the committed
      /// list.
      /// </summary>
      internal ObservableCollection<DataRow> TempDataRows = new ObservableCollection<DataRow>();
      private readonly DvhMetricsData m_data = new DvhMetricsData();
      private DvhMetricsTable m_table;

      /// <summary>
      /// Must run only after m_table exists, since every line dereferences it; View's getter calls
      /// it right after creating the table.
      /// </summary>
      private void InitView()
      {
        View = m_table;
        m_table.DvhMetricsListView.ItemsSource = TempDataRows;
        m_table.addNewRowButton.Click += addNewRow_Click;
        m_table.removeSelectedRowButton.Click += DeleteSelectedRowFromDataGridClick;
        m_table.moveDownButton.Click += OnMoveDownButton_Click;
        m_table.moveUpButton.Click += OnMoveUpButton_Click;
        m_table.EclipseDoseUnit = EclipseDoseUnit;
      }

      private void DeleteSelectedRowFromDataGridClick(object sender, RoutedEventArgs e)
      {
        // Selection after removal keeps the same position where possible: with three rows and the
        // last (index 2) removed, index 2 is no longer below the count of 2, so index 1 is
        // selected; removing the only row leaves nothing selected.
        if (!sender.Equals(m_table.removeSelectedRowButton)) return;
        var dataRowDelete = m_table.DvhMetricsListView.SelectedItem as DataRow;
        if (dataRowDelete == null) return;

        int index = TempDataRows.IndexOf(dataRowDelete);
        TempDataRows.Remove(dataRowDelete);

        if (index < TempDataRows.Count)
        {
          m_table.DvhMetricsListView.SelectedIndex = index;
        }
        else if (index > 0)
        {
          m_table.DvhMetricsListView.SelectedIndex = index - 1;
        }
      }

      private void addNewRow_Click(object sender, RoutedEventArgs e)
      {
        if (sender.Equals(m_table.addNewRowButton))
        {
          // The row starts with a placeholder structure ID and an empty objective, which fails
          // objective validation until the user fills it in.
          DataRow dataRow = new DataRow(EclipseDoseUnit) { StructureId = "StructureId", DvhObjective = "", Goal = "", Must = "", Priority = "" };
          TempDataRows.Add(dataRow);
        }
      }

      private void OnMoveUpButton_Click(object sender, RoutedEventArgs e)
      {
        MoveItem(-1);
      }

      private void OnMoveDownButton_Click(object sender, RoutedEventArgs e)
      {
        MoveItem(1);
      }

      /// <summary>
      /// Delta is -1 for up and 1 for down. A move that would leave the list, such as moving index
      /// 0 up to -1, does nothing.
      /// </summary>
      private void MoveItem(int delta)
      {
        for (int i = 0; i < TempDataRows.Count; i++)
        {
          if (TempDataRows[i] == m_table.DvhMetricsListView.SelectedItem)
          {
            var index = i + delta;
            if (index >= 0 && index <= TempDataRows.Count - 1)
            {
              TempDataRows.Move(i, index);
              return;
            }
          }
        }
      }

      /// <summary>
      /// Each read rebuilds the metric list of the same DvhMetricsData instance from the working
      /// rows, so unsaved edits are included.
      /// </summary>
      public object Data
      {
        get
        {
          if (m_data != null)
          {
            m_data.DvhMetricLimits.Clear();

            if (TempDataRows.Count <= 0) return m_data;
            foreach (DataRow dr in TempDataRows)
            {
              m_data.DvhMetricLimits.Add(new DvhMetricsData.Metric
                  { StructureId = dr.StructureId, DvhObjective = dr.DvhObjective, Goal = dr.Goal, Must = dr.Must, Priority = dr.Priority });
            }
            return m_data;
          }
          return m_data;
        }
        set
        {
          // The value must be a DvhMetricsData, or the cast throws; its rows are appended to both
          // lists without clearing them first.
          var dvhMetricsData = (DvhMetricsData)value;
          foreach (DvhMetricsData.Metric data in dvhMetricsData.DvhMetricLimits)
          {
            DataRow dr = new DataRow(EclipseDoseUnit)
            {
              StructureId = data.StructureId,
              DvhObjective = data.DvhObjective,
              Goal = data.Goal,
              Must = data.Must,
              Priority = data.Priority
            };
            DataRows.Add(dr);
            TempDataRows.Add(dr);
          }
        }
      }
      public Type[] IncomingType { get; set; }
      public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

      /// <summary>
      /// Reads m_table, so the table must have been created through View before this runs with any
      /// rows; blank goal or must values pass.
      /// </summary>
      public bool IsContentValid
      {
        get
        {
          foreach (DataRow dataRow in TempDataRows)
          {
            bool objectiveOk = m_table.IsDvhObjectiveInputValid(dataRow.DvhObjective);
            bool goalOk = m_table.IsEvaluatorInputValid(dataRow.Goal);
            bool mustOk = m_table.IsEvaluatorInputValid(dataRow.Must);
            // The non-short-circuit & evaluates all three checks before any result is used.
            if (!(objectiveOk & goalOk & mustOk)) return false;
          }
          return true;
        }
      }

      public void SaveChanges()
      {
        // The committed list takes the working rows, which stay the rows that Data returns.
        DataRows = TempDataRows.ToList();
      }

      /// <summary>
      /// Rows are shared objects between both lists, so this restores which rows appear and their
      /// order, not text edited in place on a row.
      /// </summary>
      public void DiscardChanges()
      {
        TempDataRows.Clear();
        foreach (DataRow dr in DataRows)
        {
          TempDataRows.Add(dr);
        }

      }
      public Type DataType => typeof(DvhMetricsData);

      public UserControl View
      {
        get
        {
          // The table is created once and reused; a later dose unit change reaches it only through
          // its own EclipseDoseUnit property.
          if (m_table != null) return m_table;
          m_table = new DvhMetricsTable(EclipseDoseUnit);
          InitView();
          return m_table;
        }
        // A value that is not a DvhMetricsTable sets m_table to null, so the next read builds and
        // wires a new table.
        set { m_table = value as DvhMetricsTable; }
      }
    }
  }
}
