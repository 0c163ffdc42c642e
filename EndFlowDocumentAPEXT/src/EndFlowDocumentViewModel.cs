/*
 * Holds the design-time settings of the report element: whether header and footer bands are on,
 * the page layout, and which patient and user fields each of the four corner areas shows.
 * DocumentProperties is the bindable state shown in the settings view. LocalDesignTimeDetails owns
 * two instances of it, a live one bound to the view and a saved one, and moves values between them
 * on save and discard. Its Data property flattens the live state into SimpleDocumentProperties for
 * storage and reads the same shape back. Turning a band on or off also flags its two corner models
 * so their views can react.
 */
using EndFlowDocumentAPEXT.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CYNOTEC.TPS.Common.Model.Types;
using System.Windows.Controls;


namespace EndFlowDocumentAPEXT
{
    /// <summary>
    /// Serves only as a container for the nested types; an instance holds no state.
    /// </summary>
    public class EndFlowDocumentViewModel
    {
        public EndFlowDocumentViewModel()
        {

        }
        /// <summary>
        /// Bindable page settings; each new instance reads the landscape flag from a file and
        /// creates four fresh corner models.
        /// </summary>
        public class DocumentProperties : INotifyPropertyChanged
        {

            private bool _bOpenDocument;
            private bool _bHeader;
            private bool _bFooter;
            /// <summary>
            /// Raises no change notification, so bindings see a new value only when they read the
            /// property again.
            /// </summary>
            public bool bOpenDocument { get { return _bOpenDocument; } set { _bOpenDocument = value; } }
            /// <summary>
            /// Starts false and becomes true only in the constructor, when a layout line in the
            /// details file names landscape.
            /// </summary>
            public bool bLandscape { get; set; }
            public bool bHeader
            {
                get
                {
                    return _bHeader;
                }
                set
                {

                    // The field is stored before the check below, so the getter already returns
                    // the new value.
                    _bHeader = value;
                    // Mirrors the flag onto both header corner models through bParentChecked,
                    // which notifies their bindings; the models must already exist, which the
                    // constructor ensures.
                    if (bHeader)
                    {
                        LeftHeaderContent.bParentChecked = true;
                        RightHeaderContent.bParentChecked = true;
                    }
                    else
                    {
                        LeftHeaderContent.bParentChecked = false;
                        RightHeaderContent.bParentChecked = false;
                    }


                    // Raised after the corner models are updated, so listeners see the band and
                    // its corners in step.
                    OnPropertyChanged("bHeader");
                }
            }
            public bool bFooter
            {
                get
                {
                    return _bFooter;
                }
                set
                {
                    _bFooter = value;
                    // Same mirroring as for the header, applied to the two footer corner models.
                    if (bFooter)
                    {
                        LeftFooterContent.bParentChecked = true;
                        RightFooterContent.bParentChecked = true;
                    }
                    else
                    {
                        LeftFooterContent.bParentChecked = false;
                        RightFooterContent.bParentChecked = false;
                    }
                    OnPropertyChanged("bFooter");
                }
            }
            /// <summary>
            /// Absolute path to an image in the Resources folder beside the running assembly;
            /// whether the file exists is not checked.
            /// </summary>
            public string LogoPath
            {
                get
                {
                    return Path.Combine(Path.GetDirectoryName
                        (Assembly.GetExecutingAssembly().Location), "Resources", "OBDAVIA LOGO White.png");
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged with the given name only when at least one handler is
            /// attached; names are passed as plain strings.
            /// </summary>
            public void OnPropertyChanged(string v)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(v));
                }
            }
            public HeaderFooterDesignModel LeftHeaderContent { get; set; }
            public HeaderFooterDesignModel RightHeaderContent { get; set; }
            public HeaderFooterDesignModel LeftFooterContent { get; set; }
            public HeaderFooterDesignModel RightFooterContent { get; set; }
            public DocumentProperties()
            {
                // Settings file in Resources/Temp beside the assembly; if it is missing, landscape
                // stays false.
                string documentDetails = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "Temp", "DocumentDetails.txt");
                if (File.Exists(documentDetails))
                {
                    foreach (string line in File.ReadLines(documentDetails))
                    {
                        // Any line containing both words anywhere, e.g. "Layout: Landscape", turns
                        // landscape on, and no later line can turn it off again.
                        if (line.Contains("Layout"))
                        {
                            if (line.Contains("Landscape"))
                            {
                                bLandscape = true;
                            }
                        }
                    }
                }
                // Created after the file read and before any band flag is set, since the bHeader
                // and bFooter setters write to these models.
                LeftHeaderContent = new HeaderFooterDesignModel();
                RightHeaderContent = new HeaderFooterDesignModel();
                LeftFooterContent = new HeaderFooterDesignModel();
                RightFooterContent = new HeaderFooterDesignModel();
            }


        }
        /// <summary>
        /// Plain snapshot of the settings with no notification; this is the type Data returns and
        /// accepts, as DataType reports.
        /// </summary>
        public class SimpleDocumentProperties
        {

            public bool bOpenDocument { get; set; }
            public bool bLandscape { get; set; }
            public bool bHeader { get; set; }
            public bool bFooter { get; set; }
            public HeaderFooterDesignModel HeaderLeft { get; set; }
            public HeaderFooterDesignModel HeaderRight { get; set; }
            public HeaderFooterDesignModel FooterLeft { get; set; }
            public HeaderFooterDesignModel FooterRight { get; set; }

        }

        /// <summary>
        /// Design-time side of the element: the live settings bound to the view, a saved copy used
        /// to discard edits, and the flattened stored form.
        /// </summary>
        public class LocalDesignTimeDetails : IDesignTimeDetails
        {
            /// <summary>
            /// Live settings; the view's DataContext is this instance.
            /// </summary>
            internal DocumentProperties DocumentLayout = new DocumentProperties();
            /// <summary>
            /// Saved settings that DiscardChanges restores from; being built by the same
            /// constructor, it starts from the same details file as the live settings.
            /// </summary>
            internal DocumentProperties DocumentKeep = new DocumentProperties();
            /// <summary>
            /// Reused on every Data read, so callers always get the same object back, refilled with
            /// current values.
            /// </summary>
            private readonly SimpleDocumentProperties m_data = new SimpleDocumentProperties();

            private EndFlowView m_view;

            public object Data
            {
                get
                {
                    // m_data is readonly and set at construction, so this branch always runs.
                    if (m_data != null)
                    {
                        m_data.bOpenDocument = this.DocumentLayout.bOpenDocument;
                        m_data.bLandscape = this.DocumentLayout.bLandscape;
                        m_data.bHeader = this.DocumentLayout.bHeader;
                        m_data.bFooter = this.DocumentLayout.bFooter;
                        // Corner models are handed over by reference, so changes made through the
                        // returned object's models reach the live settings.
                        m_data.HeaderLeft = this.DocumentLayout.LeftHeaderContent;
                        m_data.HeaderRight = this.DocumentLayout.RightHeaderContent;
                        m_data.FooterLeft = this.DocumentLayout.LeftFooterContent;
                        m_data.FooterRight = this.DocumentLayout.RightFooterContent;
                    }
                    return this.m_data;
                }
                set
                {
                    // A value of another type makes this cast throw; null is ignored and the live
                    // settings stay as they were.
                    SimpleDocumentProperties data = (SimpleDocumentProperties)value;
                    if (data == null)
                    {
                        return;
                    }
                    else
                    {
                        this.DocumentLayout.bOpenDocument = data.bOpenDocument;// not used / doesn't matter. doc is printed in runtime...
                        this.DocumentLayout.bHeader = data.bHeader;
                        this.DocumentLayout.bFooter = data.bFooter;
                        // The incoming models replace the live ones by reference rather than being
                        // copied.
                        this.DocumentLayout.LeftHeaderContent = data.HeaderLeft;
                        this.DocumentLayout.RightHeaderContent = data.HeaderRight;
                        this.DocumentLayout.LeftFooterContent = data.FooterLeft;
                        this.DocumentLayout.RightFooterContent = data.FooterRight;

                    }


                }
            }
            public Type[] IncomingType { get; set; }
            public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

            /// <summary>
            /// Content is always reported as valid, whatever the settings.
            /// </summary>
            public bool IsContentValid => true;

            /// <summary>
            /// Created on first access and reused; because it is bound to the live DocumentLayout,
            /// edits in the view land there directly.
            /// </summary>
            public UserControl View
            {
                get
                {
                    if (m_view == null)
                    {
                        m_view = new EndFlowView()
                        {
                            DataContext = this.DocumentLayout
                        };
                    }
                    return m_view;
                }
            }

            /// <summary>
            /// Tells the host which type Data returns and accepts.
            /// </summary>
            public Type DataType => typeof(SimpleDocumentProperties);


            /// <summary>
            /// Flags are copied, and content models are kept as copies, so later edits to a
            /// model's fields don't reach the saved state.
            /// </summary>
            public void SaveChanges()
            {
                this.DocumentKeep.bOpenDocument = this.DocumentLayout.bOpenDocument;
                this.DocumentKeep.bHeader = this.DocumentLayout.bHeader;
                this.DocumentKeep.bFooter = this.DocumentLayout.bFooter;
                this.DocumentKeep.LeftHeaderContent = this.DocumentLayout.LeftHeaderContent.Copy();
                this.DocumentKeep.RightHeaderContent = this.DocumentLayout.RightHeaderContent.Copy();
                this.DocumentKeep.LeftFooterContent = this.DocumentLayout.LeftFooterContent.Copy();
                this.DocumentKeep.RightFooterContent = this.DocumentLayout.RightFooterContent.Copy();
            }

            /// <summary>
            /// Restores the saved flags and copies of the saved models from DocumentKeep, and tells
            /// the view that the models changed.
            /// </summary>
            public void DiscardChanges()
            {
                this.DocumentLayout.bOpenDocument = this.DocumentKeep.bOpenDocument;
                this.DocumentLayout.bHeader = this.DocumentKeep.bHeader;
                this.DocumentLayout.bFooter = this.DocumentKeep.bFooter;
                this.DocumentLayout.LeftHeaderContent = this.DocumentKeep.LeftHeaderContent.Copy();
                this.DocumentLayout.RightHeaderContent = this.DocumentKeep.RightHeaderContent.Copy();
                this.DocumentLayout.LeftFooterContent = this.DocumentKeep.LeftFooterContent.Copy();
                this.DocumentLayout.RightFooterContent = this.DocumentKeep.RightFooterContent.Copy();
                // DocumentProperties raises no notification when a corner model is replaced, so
                // the view is told here, one name for each of the four corners.
                foreach (string content in new[] { "LeftHeaderContent", "RightHeaderContent", "LeftFooterContent", "RightFooterContent" })
                {
                    this.DocumentLayout.OnPropertyChanged(content);
                }
            }
        }





    }
}
