/*
 * Keeps the field-summary settings that the design screen edits and the element reads: two lists
 * of selectable column names and a setup-field flag. FieldSummaryDesignTimeDetails holds a live
 * copy that the view binds to and a kept copy. Every handover between them, and every value passed
 * in through Data, goes through Copy, so no two holders share a list or a FieldSummaryModel.
 * Because the live object is replaced rather than edited in place, View and DiscardChanges set the
 * view's DataContext again.
 */
namespace FieldSummaryAP.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;

    using CYNOTEC.TPS.VisualScripting.ElementInterface;

    using FieldSummaryAP.Models;
    using FieldSummaryAP.Views;

    /// <summary>
    /// Design-time settings of the field summary: the beam properties shown as columns and whether
    /// setup fields are listed.
    /// </summary>
    public class FieldSummaryDesignViewModel
    {
        /// <summary>
        /// Settings the host stores and hands back. Both lists begin with the field id, so a split
        /// geometry table still names its beams; the combined table shows it once.
        /// </summary>
        public class FieldSummaryDetails
        {
            public List<FieldSummaryModel> FieldDetails { get; set; } = new List<FieldSummaryModel>();
            public List<FieldSummaryModel> FieldGeometries { get; set; } = new List<FieldSummaryModel>();
            public bool bSetupFields { get; set; }

            /// <summary>
            /// Ticks Field ID, Machine, Energy and MU among the seven detail columns, and Field ID,
            /// Gantry, Collimator and Couch among the five geometry columns. Technique, Dose Rate,
            /// SSD and Jaws start unticked, and bSetupFields stays false.
            /// </summary>
            public static FieldSummaryDetails CreateDefault()
            {
                return new FieldSummaryDetails
                {
                    FieldDetails = Select(new[] { "Field ID", "Machine", "Energy", "MU" }, "Field ID", "Technique", "Machine", "Energy", "MU", "Dose Rate", "SSD [cm]"),
                    FieldGeometries = Select(new[] { "Field ID", "Gantry", "Collimator", "Couch" }, "Field ID", "Gantry", "Collimator", "Couch", "Jaws [cm]")
                };
            }

            /// <summary>
            /// Deep copy: each FieldSummaryModel is rebuilt, so ticking a box in the copy leaves
            /// the original unchanged.
            /// </summary>
            public FieldSummaryDetails Copy()
            {
                return new FieldSummaryDetails
                {
                    FieldDetails = FieldDetails.Select(f => new FieldSummaryModel { PropertyName = f.PropertyName, bSelected = f.bSelected }).ToList(),
                    FieldGeometries = FieldGeometries.Select(f => new FieldSummaryModel { PropertyName = f.PropertyName, bSelected = f.bSelected }).ToList(),
                    bSetupFields = bSetupFields
                };
            }

            /// <summary>
            /// Keeps the order of names. A name not in selected starts unticked, and a name in
            /// selected but not in names is ignored.
            /// </summary>
            private static List<FieldSummaryModel> Select(string[] selected, params string[] names)
            {
                return names.Select(n => new FieldSummaryModel { PropertyName = n, bSelected = selected.Contains(n) }).ToList();
            }
        }

        /// <summary>
        /// Bridges the host's design-time contract: the view edits the live settings, SaveChanges
        /// keeps a copy that DiscardChanges restores.
        /// </summary>
        public class FieldSummaryDesignTimeDetails : IDesignTimeDetails
        {
            private FieldSummaryDetails m_data = FieldSummaryDetails.CreateDefault();
            private FieldSummaryDetails m_keep = FieldSummaryDetails.CreateDefault();
            private FieldSummaryDesignView m_view;

            public UserControl View
            {
                get
                {
                    if (m_view == null)
                    {
                        m_view = new FieldSummaryDesignView();
                    }
                    // Set on every read because m_data may have been replaced by Data or
                    // DiscardChanges since the view was built.
                    m_view.DataContext = m_data;
                    return m_view;
                }
            }

            public object Data
            {
                get { return m_data; }
                set
                {
                    // Copies the incoming settings so later edits don't reach the caller's object,
                    // then takes a second copy as the state DiscardChanges returns to.
                    m_data = ((FieldSummaryDetails)value).Copy();
                    m_keep = m_data.Copy();
                }
            }

            public Type DataType
            {
                get { return typeof(FieldSummaryDetails); }
            }

            public Type[] IncomingType { get; set; }

            public bool IsContentValid
            {
                get { return true; }
            }

            public void DiscardChanges()
            {
                m_data = m_keep.Copy();
                // Needed only once the view exists; otherwise View binds the new copy on its next
                // read.
                if (m_view != null)
                {
                    m_view.DataContext = m_data;
                }
            }

            public void SaveChanges()
            {
                m_keep = m_data.Copy();
            }
        }
    }
}
