/*
 * Holds the design-time settings of the CT table: which of eleven image fields to show, and
 * whether the table is laid out horizontally or vertically. The nested CTViewModel is the bindable
 * editing state, CTDetails is the plain snapshot passed on to execution, and CTDesignDetails
 * connects the two. CTDesignDetails keeps two CTViewModel instances: CTVM, which the design view
 * edits, and CTVMKeep, a saved copy that SaveChanges fills and DiscardChanges restores from.
 * Reading Data copies CTVM into CTDetails and writing Data copies the values back. A set of flags
 * that are all false is replaced by SetDefaults, both in View and in the Data setter.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CTTableAP.Views;

namespace CTTableAP.ViewModels
{
    public class CTDesignViewModel
    {
        public CTDesignViewModel() { }

        /// <summary>
        /// Each setter raises PropertyChanged with its own property name, so a bound view refreshes
        /// every time a flag changes, including during SetDefaults and the copies made by
        /// CTDesignDetails.
        /// </summary>
        public class CTViewModel : INotifyPropertyChanged
        {
            private bool _bShowId;
            int myVar;
            private bool _bShowName;
            private bool _bShowDescription;
            private bool _bShowSeriesId;
            private bool _bShowImageType;
            private bool _bShowAcquisitionDateTime;
            private bool _bShowNumberOfSlices;
            private bool _bShowSliceResolution;
            private bool _bShowSliceSize;
            private bool _bPatientOrientation;
            private bool _bImagingDevice;

            public event PropertyChangedEventHandler PropertyChanged;
            public void OnPropertyChanged(string v)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(v));
                }
            }

            private bool _bVertical;
            private bool _bHorizontal;

            public bool bShowId
            {
                get
                {
                    return _bShowId;
                }
                set
                {
                    _bShowId = value;
                    OnPropertyChanged("bShowId");
                }
            }

            public int MyProperty
            {
                get { return myVar; }
                set { myVar = value; }
            }

            public bool bShowName
            {
                get
                {
                    return _bShowName;
                }
                set
                {
                    _bShowName = value;
                    OnPropertyChanged("bShowName");
                }
            }

            public bool bShowDescription
            {
                get
                {
                    return _bShowDescription;
                }
                set
                {
                    _bShowDescription = value;
                    OnPropertyChanged("bShowDescription");
                }
            }

            public bool bShowSeriesId
            {
                get
                {
                    return _bShowSeriesId;
                }
                set
                {
                    _bShowSeriesId = value;
                    OnPropertyChanged("bShowSeriesId");
                }
            }

            public bool bShowImageType
            {
                get
                {
                    return _bShowImageType;
                }
                set
                {
                    _bShowImageType = value;
                    OnPropertyChanged("bShowImageType");
                }
            }

            public bool bShowAcquisitionDateTime
            {
                get
                {
                    return _bShowAcquisitionDateTime;
                }
                set
                {
                    _bShowAcquisitionDateTime = value;
                    OnPropertyChanged("bShowAcquisitionDateTime");
                }
            }

            public bool bShowNumberOfSlices
            {
                get
                {
                    return _bShowNumberOfSlices;
                }
                set
                {
                    _bShowNumberOfSlices = value;
                    OnPropertyChanged("bShowNumberOfSlices");
                }
            }
            /// <summary>
            /// Combines the folder of the executing assembly, a Resources subfolder and a fixed
            /// file name; this getter does not check that the file exists.
            /// </summary>
            public string LogoPath => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "OBDAVIA LOGO White.png");

            public bool bShowSliceResolution
            {
                get
                {
                    return _bShowSliceResolution;
                }
                set
                {
                    _bShowSliceResolution = value;
                    OnPropertyChanged("bShowSliceResolution");
                }
            }

            public bool bShowSliceSize
            {
                get
                {
                    return _bShowSliceSize;
                }
                set
                {
                    _bShowSliceSize = value;
                    OnPropertyChanged("bShowSliceSize");
                }
            }

            public bool bPatientOrientation
            {
                get
                {
                    return _bPatientOrientation;
                }
                set
                {
                    _bPatientOrientation = value;
                    OnPropertyChanged("bPatientOrientation");
                }
            }

            public bool bImagingDevice
            {
                get
                {
                    return _bImagingDevice;
                }
                set
                {
                    _bImagingDevice = value;
                    OnPropertyChanged("bImagingDevice");
                }
            }

            /// <summary>
            /// Only a true value affects the other flag: setting bVertical true forces bHorizontal
            /// false, while setting it false leaves bHorizontal alone. Through these setters both
            /// flags can be false, but they are never both true.
            /// </summary>
            public bool bVertical
            {
                get
                {
                    return _bVertical;
                }
                set
                {
                    _bVertical = value;
                    OnPropertyChanged("bVertical");
                    // The recursion ends after one step, because the nested call assigns false,
                    // which skips this branch in the other setter.
                    if (bVertical)
                    {
                        bHorizontal = !bVertical;
                    }

                }
            }

            public bool bHorizontal
            {
                get
                {
                    return _bHorizontal;
                }
                set
                {
                    _bHorizontal = value;
                    OnPropertyChanged("bHorizontal");
                    // Example: SetDefaults assigns bHorizontal true, which runs bVertical = false;
                    // that call raises bVertical's notification and stops there.
                    if (bHorizontal)
                    {
                        bVertical = !bHorizontal;
                    }

                }
            }

            public CTViewModel() { }

            /// <summary>
            /// Turns on six fields (Id, Name, Image Type, Acquisition Date Time, Number Of Slices,
            /// Patient Orientation) and the horizontal layout. Description, Series Id, Slice
            /// Resolution and Slice Size are set false, and bImagingDevice keeps its current value.
            /// </summary>
            public void SetDefaults()
            {
                bShowId = true;
                bShowDescription = false;
                bShowAcquisitionDateTime = true;
                bShowNumberOfSlices = true;
                bShowSliceResolution = false;
                bShowSliceSize = false;
                bShowImageType = true;
                bShowName = true;
                bShowSeriesId = false;
                bPatientOrientation = true;
                bHorizontal = true;
            }
        }



        /// <summary>
        /// A plain snapshot of the eleven field flags plus the layout. CTDesignDetails.Data returns
        /// and accepts it, and the element's Execute passes it to the table view model.
        /// </summary>
        public class CTDetails
        {
            public bool bShowId { get; set; }
            public bool bShowName { get; set; }
            public bool bShowDescription { get; set; }
            public bool bShowSeriesId { get; set; }
            public bool bShowImageType { get; set; }
            public bool bShowAcquisitionDateTime { get; set; }
            public bool bShowNumberOfSlices { get; set; }
            public bool bShowSliceResolution { get; set; }
            public bool bShowSliceSize { get; set; }
            public bool bPatientOrientation { get; set; }
            public bool bImagingDevice { get; set; }
            /// <summary>
            /// The Data getter writes either "Horizontal" or "Vertical" here, and both the Data
            /// setter and Execute compare it against those exact strings.
            /// </summary>
            public string Orientation { get; set; }

            public CTDetails() { }

        }
        /// <summary>
        /// The design-time settings object the element hands to the host. CTVM is what the design
        /// view edits, CTVMKeep holds the last saved state, and m_Data is reused as the snapshot
        /// that Data returns.
        /// </summary>
        public class CTDesignDetails : IDesignTimeDetails
        {
            public Views.CTDesignView m_view { get; set; }
            /// <summary>
            /// If every field flag is off, CTVM is reset with SetDefaults, so the editor never
            /// opens with nothing selected; the layout flags are not part of this check.
            /// </summary>
            public System.Windows.Controls.UserControl View
            {
                get
                {
                    //if no terms selected, set default
                    if (!CTVM.bShowId && !CTVM.bShowName && !CTVM.bShowDescription && !CTVM.bShowSeriesId && !CTVM.bShowImageType
                        && !CTVM.bShowAcquisitionDateTime && !CTVM.bShowNumberOfSlices && !CTVM.bShowSliceResolution && !CTVM.bShowSliceSize
                        && !CTVM.bPatientOrientation && !CTVM.bImagingDevice)
                    {
                        CTVM.SetDefaults();
                    }
                    // Created on the first read and bound to CTVM, so later reads return the same
                    // control showing the current flags.
                    if (m_view == null)
                    {
                        m_view = new Views.CTDesignView { DataContext = CTVM };
                    }
                    return m_view;
                }
            }
            public CTViewModel CTVM = new CTViewModel();
            /// <summary>
            /// Starts with every flag false, so calling DiscardChanges before any SaveChanges
            /// clears all of CTVM's flags, and the next View read replaces them with the defaults.
            /// </summary>
            public CTViewModel CTVMKeep = new CTViewModel();
            public CTDetails m_Data = new CTDetails();
            /// <summary>
            /// Each read overwrites m_Data from CTVM, so the result is always current but is the
            /// same object every time; a reference held from an earlier read changes when Data is
            /// read again.
            /// </summary>
            public object Data
            {
                get
                {
                    if (m_Data == null)
                    {
                        m_Data = new CTDetails();
                    }
                    m_Data.bShowId = CTVM.bShowId;
                    m_Data.bShowName = CTVM.bShowName;
                    m_Data.bShowDescription = CTVM.bShowDescription;
                    m_Data.bShowSeriesId = CTVM.bShowSeriesId;
                    m_Data.bShowImageType = CTVM.bShowImageType;
                    m_Data.bShowAcquisitionDateTime = CTVM.bShowAcquisitionDateTime;
                    m_Data.bShowNumberOfSlices = CTVM.bShowNumberOfSlices;
                    m_Data.bShowSliceResolution = CTVM.bShowSliceResolution;
                    m_Data.bShowSliceSize = CTVM.bShowSliceSize;
                    m_Data.bPatientOrientation = CTVM.bPatientOrientation;
                    m_Data.bImagingDevice = CTVM.bImagingDevice;
                    // When both layout flags are false this gives "Vertical", so only a true
                    // bHorizontal produces "Horizontal".
                    m_Data.Orientation = CTVM.bHorizontal ? "Horizontal" : "Vertical";
                    return m_Data;
                }
                set
                {
                    CTDetails newData = value as CTDetails;
                    // A snapshot with no field selected is treated as unset: CTVM gets SetDefaults
                    // instead, which also picks the horizontal layout whatever Orientation says.
                    if (!newData.bShowId && !newData.bShowName && !newData.bShowDescription && !newData.bShowSeriesId && !newData.bShowImageType
                    && !newData.bShowAcquisitionDateTime && !newData.bShowNumberOfSlices && !newData.bShowSliceResolution && !newData.bShowSliceSize
                    && !newData.bPatientOrientation && !newData.bImagingDevice)
                    {
                        CTVM.SetDefaults();
                    }
                    else
                    {
                        CTVM.bShowId = newData.bShowId;
                        CTVM.bShowName = newData.bShowName;
                        CTVM.bShowDescription = newData.bShowDescription;
                        CTVM.bShowSeriesId = newData.bShowSeriesId;
                        CTVM.bShowImageType = newData.bShowImageType;
                        CTVM.bShowAcquisitionDateTime = newData.bShowAcquisitionDateTime;
                        CTVM.bShowNumberOfSlices = newData.bShowNumberOfSlices;
                        CTVM.bShowSliceResolution = newData.bShowSliceResolution;
                        CTVM.bShowSliceSize = newData.bShowSliceSize;
                        CTVM.bPatientOrientation = newData.bPatientOrientation;
                        CTVM.bImagingDevice = newData.bImagingDevice;
                        // Vertical is assigned before horizontal. With "Horizontal", the next line
                        // turns bHorizontal on and clears bVertical. With "Vertical", this line
                        // clears bHorizontal. Any other string leaves both false, which Data later
                        // reports as "Vertical".
                        CTVM.bVertical = newData.Orientation == "Vertical";
                        CTVM.bHorizontal = newData.Orientation == "Horizontal";
                    }
                }
            }

            /// <summary>
            /// Tells the host that Data holds a CTDetails.
            /// </summary>
            public Type DataType { get => typeof(CTDetails); }
            public Type[] IncomingType { get; set; }
            public DoseValue.DoseUnit EclipseDoseUnit { get; set; }
            /// <summary>
            /// True when at least one of the eleven field flags is on; the layout choice has no
            /// effect on validity.
            /// </summary>
            public bool IsContentValid
            {
                get => CTVM.bShowId || CTVM.bShowName || CTVM.bShowDescription ||
                CTVM.bShowSeriesId || CTVM.bShowImageType || CTVM.bShowAcquisitionDateTime ||
                CTVM.bShowNumberOfSlices || CTVM.bShowSliceResolution || CTVM.bShowSliceSize ||
                CTVM.bPatientOrientation || CTVM.bImagingDevice;
            }


            /// <summary>
            /// Copies every flag back from CTVMKeep. Setting bHorizontal before bVertical works
            /// because the saved pair never has both true, so the later assignment cannot undo the
            /// earlier one.
            /// </summary>
            public void DiscardChanges()
            {
                CTVM.bShowId = CTVMKeep.bShowId;
                CTVM.bShowName = CTVMKeep.bShowName;
                CTVM.bShowDescription = CTVMKeep.bShowDescription;
                CTVM.bShowSeriesId = CTVMKeep.bShowSeriesId;
                CTVM.bShowImageType = CTVMKeep.bShowImageType;
                CTVM.bShowAcquisitionDateTime = CTVMKeep.bShowAcquisitionDateTime;
                CTVM.bShowNumberOfSlices = CTVMKeep.bShowNumberOfSlices;
                CTVM.bShowSliceResolution = CTVMKeep.bShowSliceResolution;
                CTVM.bShowSliceSize = CTVMKeep.bShowSliceSize;
                CTVM.bPatientOrientation = CTVMKeep.bPatientOrientation;
                CTVM.bImagingDevice = CTVMKeep.bImagingDevice;
                CTVM.bHorizontal = CTVMKeep.bHorizontal;
                CTVM.bVertical = CTVMKeep.bVertical;
            }

            /// <summary>
            /// Stores CTVM's current flags in CTVMKeep so a later DiscardChanges can return to
            /// them; CTVMKeep's own setters run, so its layout pair also never has both true.
            /// </summary>
            public void SaveChanges()
            {
                CTVMKeep.bShowId = CTVM.bShowId;
                CTVMKeep.bShowName = CTVM.bShowName;
                CTVMKeep.bShowDescription = CTVM.bShowDescription;
                CTVMKeep.bShowSeriesId = CTVM.bShowSeriesId;
                CTVMKeep.bShowImageType = CTVM.bShowImageType;
                CTVMKeep.bShowAcquisitionDateTime = CTVM.bShowAcquisitionDateTime;
                CTVMKeep.bShowNumberOfSlices = CTVM.bShowNumberOfSlices;
                CTVMKeep.bShowSliceResolution = CTVM.bShowSliceResolution;
                CTVMKeep.bShowSliceSize = CTVM.bShowSliceSize;
                CTVMKeep.bPatientOrientation = CTVM.bPatientOrientation;
                CTVMKeep.bImagingDevice = CTVM.bImagingDevice;
                CTVMKeep.bHorizontal = CTVM.bHorizontal;
                CTVMKeep.bVertical = CTVM.bVertical;
            }
        }
    }
}
