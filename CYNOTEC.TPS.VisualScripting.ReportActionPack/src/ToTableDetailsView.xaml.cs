/*
 * A WPF user control edits an ordered list of rows, each pairing a property path with a display
 * name. The rows sit in one observable collection that is bound to the list view, so adding,
 * deleting, moving and filling in defaults show up at once. A host sets the starting type with
 * SetRootType, loads rows with SetPropertyList and reads them back with GetPropertyList.
 * CaptionMode keeps two caption check boxes and the custom caption text box in step. Default rows
 * are built from lambda expressions turned into dotted path strings, with fixed sets for PlanSetup
 * and Beam and a single Id row for other types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    public partial class ToTableDetailsView : UserControl
    {
        /// <summary>
        /// Current caption mode. InitCaptionMode and OnCaptionModeChecked keep it matched to the
        /// check boxes.
        /// </summary>
        private CaptionModeEnum m_captionMode;
        /// <summary>
        /// Type that every new row's path starts from. It stays typeof(object) until SetRootType is
        /// called, and SetRootType treats object as having no real type yet.
        /// </summary>
        private Type m_rootType;
        /// <summary>
        /// Backing store for the list view. The order of rows here is the order that
        /// GetPropertyList returns.
        /// </summary>
        private ObservableCollection<DataRow> m_rows = new ObservableCollection<DataRow>();

        public ToTableDetailsView()
        {
            this.m_rootType = typeof(object);
            InitializeComponent();

            // Set after InitializeComponent, because the list view field is only created there.
            m_propertiesListView.ItemsSource = m_rows;
        }

        public string CustomCaptionText
        {
            get
            {
                return m_customCaptionTextBox.Text;
            }
            set
            {
                m_customCaptionTextBox.Text = value;
            }
        }

        public CaptionModeEnum CaptionMode
        {
            get
            {
                return m_captionMode;
            }
            set
            {
                m_captionMode = value;
                // Setting the mode from code also ticks the matching check box and enables or
                // clears the caption text box, so the view and the field never disagree.
                InitCaptionMode();
            }
        }

        public bool IsSingleTableSelected
        {
            get
            {
                // IsChecked is a nullable bool, and .Value throws if the box is ever left in the
                // null state.
                return m_isSingleTableSelected.IsChecked.Value;
            }
            set
            {
                m_isSingleTableSelected.IsChecked = value;
            }
        }

        public void SetRootType(Type type)
        {
            m_rootType = type;
            // Any enumerable root, including string, hides the single-table option.
            if (typeof(System.Collections.IEnumerable).IsAssignableFrom(m_rootType))
            {
                m_isSingleTableSelected.Visibility = Visibility.Collapsed;
                // Unchecked as well as hidden, so IsSingleTableSelected reads false for collection
                // roots.
                m_isSingleTableSelected.IsChecked = false;
            }
            else
            {
                m_isSingleTableSelected.Visibility = Visibility.Visible;
            }
            // A root of object is skipped here, so existing rows keep their current root while the
            // check box visibility is still updated above.
            if (m_rootType == typeof(object))
                return;

            foreach (var row in m_rows)
            {
                // Every loaded row is handed the new type, so rows added before this call follow
                // the new root.
                row.UpdateRootType(type);
            }
        }

        public void SetPropertyList(IEnumerable<PropertyPathWithDisplayName> properties)
        {
            // The rows are replaced, not merged. A null argument makes the foreach throw after the
            // list has already been cleared.
            m_rows.Clear();
            foreach (var e in properties)
            {
                m_rows.Add(new DataRow(e));
            }
        }

        public IEnumerable<PropertyPathWithDisplayName> GetPropertyList()
        {
            // Deferred query over the live collection, so enumerating it later reflects the rows
            // as they are at that time.
            return (from row in m_rows select row.PropertyPathWithDisplayName);
        }

        private void OnAddNewRow_Click(object sender, RoutedEventArgs e)
        {
            // A null root, which SetRootType(null) can leave behind, falls back to object so the
            // new row still gets a path.
            if (m_rootType == null)
            {
                m_rootType = typeof(object);
            }

            // The new row starts with a path at the root only and an empty display name, for the
            // user to fill in.
            var newRow = new DataRow(new PropertyPathWithDisplayName()
            {
                PropertyPath = new PropertyPath(m_rootType),
                DisplayName = String.Empty,
            });

            m_rows.Add(newRow);
        }

        private void OnDeleteSelectedRow_Click(object sender, RoutedEventArgs e)
        {
            var selectedRow = m_propertiesListView.SelectedItem as DataRow;
            if (selectedRow == null)
                return;

            // The index is taken before removal so selection can move to a neighbour. With rows A,
            // B, C, deleting B (index 1) leaves two rows and 1 < 2 selects C. Deleting C (index 2)
            // fails 2 < 2, so index 1 (B) is selected. Deleting the only row selects nothing.
            int selectedIdx = m_rows.IndexOf(selectedRow);
            m_rows.Remove(selectedRow);

            if (selectedIdx < m_rows.Count)
            {
                m_propertiesListView.SelectedIndex = selectedIdx;
                return;
            }

            if (selectedIdx > 0)
            {
                m_propertiesListView.SelectedIndex = selectedIdx - 1;
            }
        }

        private void OnMoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            MoveItem(-1);
        }

        private void OnMoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            MoveItem(+1);
        }

        /// <summary>
        /// Finds the selected row by reference and shifts it by delta. With three rows and the last
        /// one selected, +1 gives 3, which is past the last index 2, so nothing moves. A null
        /// selection matches no row.
        /// </summary>
        private void MoveItem(int delta)
        {
            for (int i = 0; i < m_rows.Count; i++)
            {
                if (m_rows[i] == m_propertiesListView.SelectedItem)
                {
                    int newIdx = i + delta;
                    if (newIdx >= 0 && newIdx <= m_rows.Count - 1)
                    {
                        m_rows.Move(i, newIdx);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only Custom and Default tick a box. Any other value leaves both boxes as they are but
        /// still updates the text box.
        /// </summary>
        private void InitCaptionMode()
        {
            if (m_captionMode == CaptionModeEnum.Custom)
            {
                m_customCaptionCheckbox.IsChecked = true;
            }
            else if (m_captionMode == CaptionModeEnum.Default)
            {
                m_defaultCaptionCheckbox.IsChecked = true;
            }

            UpdateCaptionTextBox();
        }

        private void OnCaptionModeChecked(object sender, RoutedEventArgs e)
        {
            // Starts at Default, so a sender that is neither box is taken as Default.
            var newMode = CaptionModeEnum.Default;
            if (sender == m_defaultCaptionCheckbox)
            {
                newMode = CaptionModeEnum.Default;
            }
            else if (sender == m_customCaptionCheckbox)
            {
                newMode = CaptionModeEnum.Custom;
            }
            
            // Only a real change of mode updates the field and the text box. This also makes the
            // re-fire caused by InitCaptionMode ticking a box a no-op.
            if (newMode != m_captionMode)
            {
                m_captionMode = newMode;
                UpdateCaptionTextBox();
            }
        }
 
        private void UpdateCaptionTextBox()
        {
            if (m_captionMode == CaptionModeEnum.Custom)
            {
                m_customCaptionTextBox.IsEnabled = true;
            }
            else 
            {
                // Leaving custom mode discards the typed caption, so CustomCaptionText then reads
                // empty and switching back starts from an empty box.
                m_customCaptionTextBox.Text = String.Empty;
                m_customCaptionTextBox.IsEnabled = false;                
            }
        }

        private void OnOpenContextMenuButton_Click(object sender, RoutedEventArgs e)
        {
            // The row comes from the clicked element's DataContext. A click on an element bound to
            // anything other than a DataRow does nothing.
            var elem = sender as FrameworkElement;
            DataRow row = elem.DataContext as DataRow;
            if (row == null)
                return;


            // A new menu is built on each click from the row's current path, attached to the
            // clicked element and given to the row before it opens.
            var menu = new PropertyPathContextMenu(row.PropertyPathWithDisplayName.PropertyPath);
            elem.ContextMenu = menu;
            row.DoContextMenuSelection(menu);
            elem.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Turns a lambda body into a dotted member path, for example p =&gt; p.Course.Id gives
        /// "Course.Id". Only a parameter named p matches. Any other body shape returns null.
        /// </summary>
        private string AsString<T>(System.Linq.Expressions.Expression<Func<T, object>> expr)
        {
            string str = expr.Body.ToString();

            // Remove any type-casting
            var match1 = Regex.Match(str, @"^p\.(.*)$");
            if (match1.Success)
            {
                return match1.Groups[1].Value;
            }

            var match2 = Regex.Match(str, @"^Convert\(p\.(.*)\)$");
            if (match2.Success)
            {
                return match2.Groups[1].Value;
            }

            return null;
        }

        private void OnAddDefaultsButton_Click(object sender, RoutedEventArgs e)
        {
            // The defaults are picked by the type returned from
            // PropertyPath.GetGenericTypeIfIEnumerable, while each path below is still rooted at
            // m_rootType.
            var type = PropertyPath.GetGenericTypeIfIEnumerable(m_rootType);
            // Rows are appended, never replacing what is there, so clicking twice adds each
            // default a second time.
            if (typeof(CYNOTEC.TPS.Common.Model.API.PlanSetup).IsAssignableFrom(type))
            {
                // Nine plan rows follow in this fixed order. Nested members such as Course.Id
                // become multi-segment paths.
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.Course.Id)),
                    DisplayName = "Course ID",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.Id)),
                    DisplayName = "Plan ID",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.DosePerFraction)),
                    DisplayName = "Dose per Fraction",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.NumberOfFractions)),
                    DisplayName = "Number of Fractions",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.TotalDose)),
                    DisplayName = "Total Dose",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.TreatmentPercentage)),
                    DisplayName = "Treatment Percentage",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.PrimaryReferencePoint.Id)),
                    DisplayName = "Primary Reference Point ID",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.PlanNormalizationMethod)),
                    DisplayName = "Plan Normalization Mode",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.PlanSetup>(p => p.PlanNormalizationValue)),
                    DisplayName = "Plan Normalization Value",
                }));
            }
            else if (typeof(CYNOTEC.TPS.Common.Model.API.Beam).IsAssignableFrom(type))
            {
                // Fifteen beam rows follow in this fixed order. The CP1 rows read from the first
                // entry of ControlPoints.
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.Id)),
                    DisplayName = "Field ID",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.Technique.Id)),
                    DisplayName = "Technique",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.TreatmentUnit.Id)),
                    DisplayName = "Treatment Unit",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.EnergyModeDisplayName)),
                    DisplayName = "Energy",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.MLCPlanType)),
                    DisplayName = "MLC",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.WeightFactor)),
                    DisplayName = "Field Weight",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.TreatmentUnit.MachineScaleDisplayName)),
                    DisplayName = "Scale",
                }));
                // The path text includes the First() call, so this row depends on PropertyPath
                // accepting a method step within a path.
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.ControlPoints.First().GantryAngle)),
                    DisplayName = "CP1 GantryRtn",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.ControlPoints.First().CollimatorAngle)),
                    DisplayName = "CP1 CollRtn",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.ControlPoints.First().PatientSupportAngle)),
                    DisplayName = "CP1 Patient Support Angle",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.Wedges)),
                    DisplayName = "Wedge",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.ControlPoints.First().JawPositions)),
                    DisplayName = "CP1 Jaws",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.IsocenterPosition)),
                    DisplayName = "Isocenter",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.SSD)),
                    DisplayName = "Calculated SSD",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.Meterset)),
                    DisplayName = "Meterset",
                }));
                m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                {
                    PropertyPath = new PropertyPath(m_rootType, AsString<CYNOTEC.TPS.Common.Model.API.Beam>(p => p.DoseRate)),
                    DisplayName = "Dose rate",
                }));
            }
            else
            {
                // Any other type gets a single Id row, and only if the type has a property with
                // that name.
                try
                {
                    // GetProperty throws AmbiguousMatchException when more than one property named
                    // Id matches. This path is built from the element type rather than m_rootType.
                    if (type.GetProperty("Id") != null)
                    {
                        m_rows.Add(new DataRow(new PropertyPathWithDisplayName()
                        {
                            PropertyPath = new PropertyPath(type, "Id"),
                            DisplayName = "Id",
                        }));
                    }
                }
                catch (System.Reflection.AmbiguousMatchException ex)
                {
                    // On an ambiguous name the user is told, and no row is added.
                    System.Windows.MessageBox.Show("More than one property with name Id found: " + ex.Message);
                }
            }
        }
    }
}
