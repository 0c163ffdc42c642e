/*
 * Holds the design-time state of the image element. ImageInsertViewModel is the bindable editor
 * state, ImageInsertDetails is the plain record that is stored and later read by Execute, and
 * ImageInsertDesignDetails bridges the two. Data's setter loads a saved record into the live view
 * model and into a second snapshot view model. Edits in the view change only the live one;
 * SaveChanges copies it to the snapshot and DiscardChanges copies it back. Data's getter rebuilds
 * the record from the live view model on every read, so it also reflects unsaved edits.
 */
using ImageInsertAP.Views;
using Microsoft.Win32;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using TextInputAPExt.Handlers;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace ImageInsertAP.ViewModels
{
    public class ImageInsertDesignViewModel
    {
        public ImageInsertDesignViewModel()
        {
        }
        /// <summary>
        /// Bindable editor state. Each setter raises PropertyChanged with the property's name, and
        /// SetLeft, SetCenter and SetRight keep the three alignment flags mutually exclusive.
        /// </summary>
        public class ImageInsertViewModel : INotifyPropertyChanged
        {
            private int _imageWidth;
            private int _imageHeight;
            private string _inputImageSource;

            private bool _bLeft;
            private bool _bCenter;
            private bool _bRight;

            private ICommand _leftCommand;
            private ICommand _centerCommand;
            private ICommand _rightCommand;
            private ICommand _importImageCommand;

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The subscriber check means setting properties before any binding exists only stores
            /// the value.
            /// </summary>
            public void OnPropertyChanged(string v)
            {
                if (PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs(v));
            }
            public string LogoPath
            {
                // Points into a Resources folder beside the executing assembly; SetDefaults uses
                // only the directory part of this path.
                get => System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "OBDAVIA LOGO White.png");
            }
            public int ImageWidth { get { return _imageWidth; } set { _imageWidth = value; OnPropertyChanged("ImageWidth"); } }
            public int ImageHeight { get { return _imageHeight; } set { _imageHeight = value; OnPropertyChanged("ImageHeight"); } }
            public string InputImageSource { get { return _inputImageSource; } set { _inputImageSource = value; OnPropertyChanged("InputImageSource"); } }

            public bool bLeft { get { return _bLeft; } set { _bLeft = value; OnPropertyChanged("bLeft"); } }
            public bool bCenter { get { return _bCenter; } set { _bCenter = value; OnPropertyChanged("bCenter"); } }
            public bool bRight { get { return _bRight; } set { _bRight = value; OnPropertyChanged("bRight"); } }

            /// <summary>
            /// Each command is built on first read and cached, so bindings get the same instance
            /// every time; the setter replaces the cached one.
            /// </summary>
            public ICommand LeftCommand { get => _leftCommand ?? (_leftCommand = new CommandHandler(() => SetLeft(), true)); set => _leftCommand = value; }

            public ICommand CenterCommand { get => _centerCommand ?? (_centerCommand = new CommandHandler(() => SetCenter(), true)); set => _centerCommand = value; }

            public ICommand RightCommand { get => _rightCommand ?? (_rightCommand = new CommandHandler(() => SetRight(), true)); set => _rightCommand = value; }

            public ICommand ImportImageCommand { get => _importImageCommand ?? (_importImageCommand = new CommandHandler(() => ImportImage(), true)); set => _importImageCommand = value; }

            public ImageInsertViewModel()
            {
            }

            /// <summary>
            /// Centres the image and clears the other two alignments, like SetCenter.
            /// </summary>
            public void SetDefaults()
            {
                SetCenter();
                // The defaults are a 200 by 200 size and a different PNG in the same Resources
                // folder as LogoPath.
                ImageHeight = 200;
                ImageWidth = 200;
                InputImageSource = Path.Combine(Path.GetDirectoryName(LogoPath), "OBDAVIA LOGOBlue.png");
            }

            public void SetLeft()   
            {
                bLeft = true;
                // The chained assignment clears the other two flags, and each cleared flag raises
                // its own change notification.
                bRight = bCenter = false;
            }

            public void SetCenter()
            {
                bCenter = true;
                bRight = bLeft = false;
            }

            public void SetRight()
            {
                bRight = true;
                bLeft = bCenter = false;
            }

            public void ImportImage()
            {
                OpenFileDialog openFile = new OpenFileDialog();

                // Filter specifies the type of file, and what extension
                openFile.Filter = "Image Files(*.jpg; *.jpeg; *.png; *.gif; *.bmp)|*.jpg; *.jpeg; *.png; *.gif; *.bmp";
                openFile.Title = "Please select an image to import";
                
                var openCorrect = openFile.ShowDialog();
                // ShowDialog returns a nullable bool; cancelling or closing yields false or null,
                // which leaves the current source unchanged.
                if (openCorrect == true)
                {
                    InputImageSource = openFile.FileName;
                }
            }
        }

        // Used to store values that will be used in the Execute() function
        public class ImageInsertDetails
        {
            /// <summary>
            /// Holds "Left", "Right" or "Center" as written by Data's getter.
            /// </summary>
            public string Alignment { get; set; }
            public int ImageHeight { get; set; }
            public int ImageWidth { get; set; }
            public string ImageSource { get; set; }
        }

        /// <summary>
        /// Short lived design time element to allow for input of data
        /// </summary>
        public class ImageInsertDesignDetails : IDesignTimeDetails
        {
            public ImageInsertViewModel ImageInsertVM = new ImageInsertViewModel();
            /// <summary>
            /// A snapshot of the last loaded or saved state, used only to restore ImageInsertVM's
            /// values or to receive them.
            /// </summary>
            public ImageInsertViewModel ImageInsertKeep = new ImageInsertViewModel();
            public ImageInsertDetails m_data = new ImageInsertDetails();
            public ImageInsertDesignView m_view { get; set; }
            public System.Windows.Controls.UserControl View
            {
                get
                {
                    // Before first display, fills in defaults if the source is empty or either
                    // size is zero; this replaces every field, including the alignment.
                    if(string.IsNullOrEmpty(ImageInsertVM.InputImageSource) || ImageInsertVM.ImageWidth == 0 ||
                       ImageInsertVM.ImageHeight == 0)
                    {
                        ImageInsertVM.SetDefaults();
                    }

                    // The view is built once and reused, and it stays bound to the same
                    // ImageInsertVM instance.
                    if (m_view == null)
                    {
                        m_view = new ImageInsertDesignView() { DataContext = ImageInsertVM };
                    }
                    return m_view;
                }
            }

            public object Data
            {
                get
                {
                    if (m_data == null)
                    {
                        m_data = new ImageInsertDetails();
                    }
                    m_data.ImageSource = ImageInsertVM.InputImageSource;
                    m_data.ImageHeight = ImageInsertVM.ImageHeight;
                    m_data.ImageWidth = ImageInsertVM.ImageWidth;

                    // Left takes precedence over Right, and Center is the fallback. With both
                    // bLeft and bRight true the result is "Left"; with no flag set it is "Center".
                    m_data.Alignment = ImageInsertVM.bLeft ? "Left" : ImageInsertVM.bRight ? "Right" : "Center";

                    return m_data;
                }
                set
                {
                    var val = (ImageInsertDetails)value;

                    // If any important pieces of information are missing, fill in defaults
                    if(string.IsNullOrEmpty(val.ImageSource) || val.ImageHeight == 0 || val.ImageWidth == 0)
                    {
                        // A missing source or a zero size resets both view models to defaults,
                        // dropping the whole saved record, including its alignment.
                        ImageInsertVM.SetDefaults();
                        ImageInsertKeep.SetDefaults();
                    }
                    else
                    {
                        ImageInsertVM.ImageWidth = val.ImageWidth;
                        ImageInsertVM.ImageHeight = val.ImageHeight;
                        ImageInsertVM.InputImageSource= val.ImageSource;

                        // Matching is exact and case-sensitive; any other alignment string clears
                        // all three flags, which the getter then reports as "Center".
                        ImageInsertVM.bLeft = val.Alignment.Equals("Left");
                        ImageInsertVM.bCenter = val.Alignment.Equals("Center");
                        ImageInsertVM.bRight = val.Alignment.Equals("Right");

                        // The snapshot gets the same values, so calling DiscardChanges right after
                        // loading restores the loaded record.
                        ImageInsertKeep.ImageWidth = val.ImageWidth;
                        ImageInsertKeep.ImageHeight = val.ImageHeight;
                        ImageInsertKeep.InputImageSource = val.ImageSource;

                        ImageInsertKeep.bLeft = val.Alignment.Equals("Left");
                        ImageInsertKeep.bCenter = val.Alignment.Equals("Center");
                        ImageInsertKeep.bRight = val.Alignment.Equals("Right");
                    }
                }
            }

            public System.Type DataType => typeof(ImageInsertDetails);

            public System.Type[] IncomingType { get; set; }

            public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

            /// <summary>
            /// Valid when both sizes are nonzero.
            /// </summary>
            public bool IsContentValid => ImageInsertVM.ImageHeight != 0 && ImageInsertVM.ImageWidth != 0;

            public void DiscardChanges()
            {
                // Restores all six fields from the snapshot; each assignment raises a change
                // notification on the live view model.
                ImageInsertVM.bRight = ImageInsertKeep.bRight;
                ImageInsertVM.bLeft = ImageInsertKeep.bLeft;
                ImageInsertVM.bCenter = ImageInsertKeep.bCenter;
                ImageInsertVM.ImageHeight = ImageInsertKeep.ImageHeight;
                ImageInsertVM.ImageWidth = ImageInsertKeep.ImageWidth;
                ImageInsertVM.InputImageSource = ImageInsertKeep.InputImageSource;
            }

            public void SaveChanges()
            {
                // Copies the live values into the snapshot, making them the state DiscardChanges
                // returns to. Data needs no update here because its getter already reads the live
                // model.
                ImageInsertKeep.bRight = ImageInsertVM.bRight;
                ImageInsertKeep.bLeft = ImageInsertVM.bLeft;
                ImageInsertKeep.bCenter = ImageInsertVM.bCenter;
                ImageInsertKeep.ImageHeight = ImageInsertVM.ImageHeight;
                ImageInsertKeep.ImageWidth = ImageInsertVM.ImageWidth;
                ImageInsertKeep.InputImageSource = ImageInsertVM.InputImageSource;
            }
        }
    }
}
