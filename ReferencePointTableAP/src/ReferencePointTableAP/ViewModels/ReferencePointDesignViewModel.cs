/*
 * Holds the column choices for the reference point table at design time. The nested
 * ReferencePointViewModel carries seven checkbox flags for the design view.
 * ReferencePointDesignDetails keeps two of these objects: a live one bound to the view and a Keep
 * copy. SaveChanges copies the live flags into Keep and DiscardChanges copies them back. Data
 * turns the live flags into a plain ReferencePointDetails for the element to read at run time, and
 * loads them back when set. When View is fetched or Data is set with all seven flags false,
 * SetDefaults is applied instead.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace ReferencePointTableAP.ViewModels
{
    public class ReferencePointDesignViewModel
    {
        public ReferencePointDesignViewModel()
        {
        }
        #region Data

        /// <summary>
        /// Checkbox state bound by the design view; every flag raises PropertyChanged.
        /// </summary>
        public class ReferencePointViewModel : INotifyPropertyChanged
        {
            private bool _bShowId;
            private bool _bShowDailyDoseLimit;
            private bool _bShowLocation;
            private bool _bFractionDoseLimit;
            private bool _bTotalDoseLimit;
            private bool _bPlannedDose;
            private bool _bTotalDose;
            public event PropertyChangedEventHandler PropertyChanged;
            public void OnPropertyChanged(string v)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(v));
                }
            }
            /// <summary>
            /// Unlike the row model, these setters raise PropertyChanged even when the value is
            /// unchanged.
            /// </summary>
            public bool bShowId
            {
                get { return _bShowId; }
                set
                {
                    _bShowId = value;
                    OnPropertyChanged(nameof(bShowId));
                }
            }
            public bool bShowDailyDoseLimit
            {
                get { return _bShowDailyDoseLimit; }
                set
                {
                    _bShowDailyDoseLimit = value;
                    OnPropertyChanged(nameof(bShowDailyDoseLimit));
                }
            }
            public bool bShowLocation
            {
                get { return _bShowLocation; }
                set
                {
                    _bShowLocation = value;
                    OnPropertyChanged(nameof(bShowLocation));
                }
            }
            public bool bFractionDoseLimit
            {
                get { return _bFractionDoseLimit; }
                set
                {
                    _bFractionDoseLimit = value;
                    OnPropertyChanged(nameof(bFractionDoseLimit));
                }
            }
            public bool bTotalDoseLimit
            {
                get { return _bTotalDoseLimit; }
                set
                {
                    _bTotalDoseLimit = value;
                    OnPropertyChanged(nameof(bTotalDoseLimit));
                }
            }
            public bool bPlannedDose
            {
                get { return _bPlannedDose; }
                set
                {
                    _bPlannedDose = value;
                    OnPropertyChanged(nameof(bPlannedDose));
                }
            }
            public bool bTotalDose
            {
                get { return _bTotalDose; }
                set
                {
                    _bTotalDose = value;
                    OnPropertyChanged(nameof(bTotalDose));
                }
            }
            public ReferencePointViewModel()
            {
            }
            /// <summary>
            /// Turns on Id, fraction limit, daily limit, total limit and location, and leaves
            /// bPlannedDose and bTotalDose as they are. From an all-false state, the planned dose
            /// and total dose columns therefore stay hidden.
            /// </summary>
            public void SetDefaults()
            {
                bShowId = true;
                bFractionDoseLimit = true;
                bShowDailyDoseLimit = true;
                bTotalDoseLimit = true;
                bShowLocation = true;
            }
        }

        #region DesignDetails
        // Holds the data contained in the design UI

        public class ReferencePointDetails
        {
            /// <summary>
            /// Plain flags with no change notification; this is the type DataType reports, and the
            /// one Execute and the Data setter cast back to.
            /// </summary>
            public bool bShowId { get; set; }
            public bool bShowDailyDoseLimit { get; set; }
            public bool bShowLocation { get; set; }
            public bool bFractionDoseLimit { get; set; }
            public bool bTotalDoseLimit { get; set; }
            public bool bPlannedDose { get; set; }
            public bool bTotalDose { get; set; }
            public ReferencePointDetails()
            {
            }
        }

        // Details of a visual scripting element in the Visual Scripting Editor
        // Used to set and collect information required to run the visual scripting element
        public class ReferencePointDesignDetails : IDesignTimeDetails
        {
            /// <summary>
            /// Created on the first View access and reused afterwards.
            /// </summary>
            public Views.ReferencePointDesignView m_view { get; set; }
            public System.Windows.Controls.UserControl View
            {
                get
                {
                    // Defaults are set only when no column is selected, so the table never opens empty.
                    if (!ReferencePointVM.bShowId && !ReferencePointVM.bShowLocation && !ReferencePointVM.bShowDailyDoseLimit && !ReferencePointVM.bFractionDoseLimit
                        && !ReferencePointVM.bTotalDoseLimit && !ReferencePointVM.bPlannedDose && !ReferencePointVM.bTotalDose)
                    {
                        ReferencePointVM.SetDefaults();
                    }

                    // The view is built only once with ReferencePointVM as its DataContext; later
                    // flag changes reach it through PropertyChanged, not through a new view.
                    if (m_view == null)
                    {
                        m_view = new ReferencePointTableAP.Views.ReferencePointDesignView()
                        {
                            DataContext = ReferencePointVM
                        };
                    }

                    return m_view;
                }
            }
            /// <summary>
            /// Live flags shown and edited in the design view; Data reads its snapshot from here.
            /// </summary>
            public ReferencePointViewModel ReferencePointVM = new ReferencePointViewModel();
            /// <summary>
            /// The last saved flags. They start all false, so DiscardChanges before any SaveChanges
            /// clears every live flag, and the next View access then applies the defaults.
            /// </summary>
            public ReferencePointViewModel ReferencePointVMKeep = new ReferencePointViewModel();


            // Holds new data from the design UI
            public ReferencePointDetails m_Data = new ReferencePointDetails();
            public object Data
            {
                get
                {
                    // Rebuilds m_Data if it was set to null through the public field.
                    if (m_Data == null)
                    {
                        m_Data = new ReferencePointDetails();
                    }
                    // Every read refreshes the same m_Data instance, so an object returned by an
                    // earlier read changes with the next read.
                    m_Data.bShowId = ReferencePointVM.bShowId;
                    m_Data.bShowLocation = ReferencePointVM.bShowLocation;
                    m_Data.bShowDailyDoseLimit = ReferencePointVM.bShowDailyDoseLimit;
                    m_Data.bFractionDoseLimit = ReferencePointVM.bFractionDoseLimit;
                    m_Data.bTotalDoseLimit = ReferencePointVM.bTotalDoseLimit;
                    m_Data.bPlannedDose = ReferencePointVM.bPlannedDose;
                    m_Data.bTotalDose = ReferencePointVM.bTotalDose;


                    return (m_Data);
                }
                set
                {
                    // value must be a ReferencePointDetails; any other type gives null here, and
                    // reading its flags below then throws NullReferenceException.
                    var newData = (value as ReferencePointDetails);
                    // Same rule as in View: saved data with no column selected is replaced by
                    // defaults rather than restored.
                    if (!newData.bShowId && !newData.bShowLocation && !newData.bShowDailyDoseLimit && !newData.bFractionDoseLimit
                        && !newData.bTotalDoseLimit && !newData.bPlannedDose && !newData.bTotalDose)
                    {
                        ReferencePointVM.SetDefaults();
                    }
                    else
                    {
                        // Loaded flags go only into ReferencePointVM, not ReferencePointVMKeep, so
                        // a DiscardChanges after this restores the last saved flags instead of the
                        // loaded ones.
                        ReferencePointVM.bShowId = newData.bShowId;
                        ReferencePointVM.bShowLocation = newData.bShowLocation;
                        ReferencePointVM.bShowDailyDoseLimit = newData.bShowDailyDoseLimit;
                        ReferencePointVM.bFractionDoseLimit = newData.bFractionDoseLimit;
                        ReferencePointVM.bTotalDoseLimit = newData.bTotalDoseLimit;
                        ReferencePointVM.bPlannedDose = newData.bPlannedDose;
                        ReferencePointVM.bTotalDose = newData.bTotalDose;
                    }
                }
            }
            // Determines the type of data produced by the element
            public Type DataType
            {
                get
                {
                    return typeof(ReferencePointDetails);
                }
            }

            // Gets or sets the incoming type of data from the input of the element
            public Type[] IncomingType
            {
                get; set;
            }
            // Gets or sets the Eclipse Dose Unit
            public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

            // Determines if the content of the Visual Script is valid
            public bool IsContentValid
            {
                // Always true, so no combination of flags is rejected here.
                get { return true; }
            }

            // Discards any changes in the design UI
            public void DiscardChanges()
            {
                // Example: saved with Id on and location off, the user then ticks location; this
                // sets location back off and leaves Id on.
                ReferencePointVM.bShowId = ReferencePointVMKeep.bShowId;
                ReferencePointVM.bShowLocation = ReferencePointVMKeep.bShowLocation;
                ReferencePointVM.bShowDailyDoseLimit = ReferencePointVMKeep.bShowDailyDoseLimit;
                ReferencePointVM.bFractionDoseLimit = ReferencePointVMKeep.bFractionDoseLimit;
                ReferencePointVM.bTotalDoseLimit = ReferencePointVMKeep.bTotalDoseLimit;
                ReferencePointVM.bPlannedDose = ReferencePointVMKeep.bPlannedDose;
                ReferencePointVM.bTotalDose = ReferencePointVMKeep.bTotalDose;
            }

            // Saves changes in the design UI
            public void SaveChanges()
            {
                // Copied flag by flag into the separate Keep object, so later edits to the live
                // object leave the saved values as they are.
                ReferencePointVMKeep.bShowId = ReferencePointVM.bShowId;
                ReferencePointVMKeep.bShowLocation = ReferencePointVM.bShowLocation;
                ReferencePointVMKeep.bShowDailyDoseLimit = ReferencePointVM.bShowDailyDoseLimit;
                ReferencePointVMKeep.bFractionDoseLimit = ReferencePointVM.bFractionDoseLimit;
                ReferencePointVMKeep.bTotalDoseLimit = ReferencePointVM.bTotalDoseLimit;
                ReferencePointVMKeep.bPlannedDose = ReferencePointVM.bPlannedDose;
                ReferencePointVMKeep.bTotalDose = ReferencePointVM.bTotalDose;
            }
        }
        #endregion //DesignDetails

        #endregion //Data

    }
}
