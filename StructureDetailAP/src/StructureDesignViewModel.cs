/*
 * Holds the design-time choice of which structure properties get reported, kept as two lists.
 * StructureDesignDetails owns an editable StructureDetailsViewModel that is bound to the editor
 * view, and a second one that holds the last saved state. SaveChanges copies the editable list
 * into the saved one, and DiscardChanges copies it back. The Data getter turns the editable list
 * into a StructureDetails object, and the Data setter loads a stored object into both lists. Every
 * copy creates new StructurePropertyModel objects, so toggling a checkbox in the editor never
 * changes the saved entries.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace StructureDetailAP
{
    public class StructureDesignViewModel
    {
        public StructureDesignViewModel() { }

        /// <summary>
        /// Binding source for the editor view: a list of property names, each with a checkbox
        /// state.
        /// </summary>
        public class StructureDetailsViewModel
        {
            /// <summary>
            /// Resolves to a PNG inside a Resources folder next to the running assembly's file, so
            /// the image must be deployed beside the DLL.
            /// </summary>
            public string LogoPath
            {
                get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "OBDAVIA LOGO White.png"); }
            }

            public ObservableCollection<StructurePropertyModel> StructureDetails { get; set; }

            public StructureDetailsViewModel()
            {
                StructureDetails = new ObservableCollection<StructurePropertyModel>();

            }

            /// <summary>
            /// Appends seven entries, with Structure Code and DICOM Type unchecked; it does not
            /// clear first, so each call adds seven more. The names must match the strings that
            /// StructureTableViewModel.SetBooleans compares against.
            /// </summary>
            public void SetDefaults()
            {
                StructureDetails.Add(new StructurePropertyModel(true, "Volume"));
                StructureDetails.Add(new StructurePropertyModel(false, "Structure Code"));
                StructureDetails.Add(new StructurePropertyModel(false, "DICOM Type"));
                StructureDetails.Add(new StructurePropertyModel(true, "High Resolution"));
                StructureDetails.Add(new StructurePropertyModel(true, "Min Dose"));
                StructureDetails.Add(new StructurePropertyModel(true, "Mean Dose"));
                StructureDetails.Add(new StructurePropertyModel(true, "Max Dose"));
            }



        }
        /// <summary>
        /// Plain list form of the selections, returned by Data and read by StructureTableViewModel
        /// at run time.
        /// </summary>
        public class StructureDetails
        {
            public List<StructurePropertyModel> StructureProperties = new List<StructurePropertyModel>();

            public StructureDetails()
            {

            }
        }

        //This is a DesignTimeDetail class, it stores the details stored in the action pack placed on the screen.
        public class StructureDesignDetails : IDesignTimeDetails
        {
            /// <summary>
            /// Editable copy, bound to the editor view and read by the Data getter.
            /// </summary>
            public StructureDetailsViewModel StructureDetails = new StructureDetailsViewModel();
            /// <summary>
            /// Last saved copy, the one DiscardChanges restores from.
            /// </summary>
            public StructureDetailsViewModel StructureDetailsKeep = new StructureDetailsViewModel();
            public UserControl m_designView;
            /// <summary>
            /// A single instance reused by every Data read; its list is rebuilt on each read.
            /// </summary>
            public StructureDetails m_data = new StructureDetails();

            public UserControl View
            {
                get
                {
                    // Fills in the defaults the first time the view is requested with nothing
                    // loaded.
                    if (StructureDetails.StructureDetails.Count() == 0)
                    { StructureDetails.SetDefaults(); }

                    // The control is created once and keeps pointing at the same collection, which
                    // stays current because later updates clear and refill that
                    // ObservableCollection rather than replace it.
                    if (m_designView == null)
                    {
                        m_designView = new StructureDesignView();
                        m_designView.DataContext = StructureDetails;
                    }

                    return m_designView;
                }
            }

            public object Data
            {

                get
                {
                    if (m_data != null)
                    {
                        // Clears the list before copying, so repeated reads do not pile up
                        // entries.
                        m_data.StructureProperties.Clear();

                        foreach (StructurePropertyModel structureProp in StructureDetails.StructureDetails)
                        {
                            m_data.StructureProperties.Add(new StructurePropertyModel(structureProp.bPropertyChecked, structureProp.PropertyName));
                        }
                    }

                    return m_data;
                }

                set
                {

                    // A stored object with at least one property replaces both lists; a null or
                    // empty list instead adds defaults to the editable list only.
                    if ((value as StructureDesignViewModel.StructureDetails).StructureProperties != null && (value as StructureDesignViewModel.StructureDetails).StructureProperties.Count() > 0)
                    {
                        StructureDetails.StructureDetails.Clear();
                        StructureDetailsKeep.StructureDetails.Clear();

                        foreach (StructurePropertyModel structureProp in (value as StructureDesignViewModel.StructureDetails).StructureProperties)
                        {
                            StructureDetails.StructureDetails.Add(new StructurePropertyModel(structureProp.bPropertyChecked, structureProp.PropertyName));
                            StructureDetailsKeep.StructureDetails.Add(new StructurePropertyModel(structureProp.bPropertyChecked, structureProp.PropertyName));
                        }
                    }
                    else
                    {
                        StructureDetails.SetDefaults();
                    }

                }
            }

            /// <summary>
            /// Resolves to the nested StructureDetails class, the type that Data returns, not to
            /// the field of the same name.
            /// </summary>
            public System.Type DataType
            {
                get { return typeof(StructureDetails); }
            }

            public System.Type[] IncomingType { get; set; }

            public DoseValue.DoseUnit EclipseDoseUnit { get; set; }
            public bool IsContentValid { get { return true; } }

            /// <summary>
            /// Rebuilds the editable list from the saved one, undoing edits made since the last
            /// SaveChanges or Data set.
            /// </summary>
            public void DiscardChanges()
            {
                StructureDetails.StructureDetails.Clear();
                foreach (StructurePropertyModel structureProp in StructureDetailsKeep.StructureDetails)
                {
                    StructureDetails.StructureDetails.Add(new StructurePropertyModel(structureProp.bPropertyChecked, structureProp.PropertyName));
                }
            }

            /// <summary>
            /// Commits the editable state by rebuilding the saved list from fresh copies.
            /// </summary>
            public void SaveChanges()
            {
                StructureDetailsKeep.StructureDetails.Clear();
                foreach (StructurePropertyModel structureProp in StructureDetails.StructureDetails)
                {
                    StructureDetailsKeep.StructureDetails.Add(new StructurePropertyModel(structureProp.bPropertyChecked, structureProp.PropertyName));
                }
            }
        }
    }
}
