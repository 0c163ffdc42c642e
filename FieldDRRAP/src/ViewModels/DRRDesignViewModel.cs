/*
 * Holds the single target-outline setting of the DRR element and the design screen that edits it.
 * DRRDesignTimeDetails owns two DRRDesignData objects for its whole life. The check box edits one
 * of them in place, and SaveChanges, DiscardChanges and the Data setter copy the flag between the
 * two, so the binding source is never replaced.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace FieldDRRAP.ViewModels
{
    public class DRRDesignViewModel
    {
        /// <summary>
        /// The saved settings that DRRDisplayViewModel reads.
        /// </summary>
        public class DRRDesignData
        {
            public bool bTarget { get; set; }
        }

        /// <summary>
        /// The design view is one check box bound to the edited settings; the kept copy is what
        /// DiscardChanges restores.
        /// </summary>
        public class DRRDesignTimeDetails : IDesignTimeDetails
        {
            private readonly DRRDesignData m_data = new DRRDesignData();
            private readonly DRRDesignData m_keep = new DRRDesignData();
            /// <summary>
            /// Built on the first read of View and reused afterwards.
            /// </summary>
            private UserControl m_view;

            public UserControl View
            {
                get
                {
                    if (m_view == null)
                    {
                        var target = new CheckBox { Content = "Outline the target", Margin = new System.Windows.Thickness(8) };
                        target.SetBinding(ToggleButton.IsCheckedProperty, new Binding("bTarget") { Source = m_data });
                        m_view = new UserControl { Content = target };
                    }
                    return m_view;
                }
            }

            public object Data
            {
                get { return m_data; }
                // Copies the flag into both objects rather than swapping objects, so the check box
                // binding keeps pointing at m_data and a later DiscardChanges returns to the value
                // just set.
                set { m_data.bTarget = m_keep.bTarget = ((DRRDesignData)value).bTarget; }
            }

            public Type DataType => typeof(DRRDesignData);

            public Type[] IncomingType { get; set; }

            public bool IsContentValid => true;

            public void SaveChanges() { m_keep.bTarget = m_data.bTarget; }

            public void DiscardChanges() { m_data.bTarget = m_keep.bTarget; }
        }
    }
}
