/*
 * Holds the design-time editing state for a formatted text element. TextInputViewModel carries the
 * font, margin, style and alignment values the editor view binds to, and TextInputDetails is the
 * plain record passed through Data. TextInputDesignTimeDetails ties them together with two view
 * models: one edited live, and one holding the last saved state. SaveChanges and DiscardChanges
 * copy values between those two models in opposite directions. Reading Data refills a record from
 * the live model, while writing Data loads both models, falling back to defaults when the record
 * carries neither text nor alignment.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using TextInputAPExt.Handlers;
using TextInputAP.Views;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace TextInputAP.ViewModel
{
    /// <summary>
    /// Serves only as a container for the nested types; its constructor does nothing.
    /// </summary>
    public class TextInputDesignViewModel 
    {
        public TextInputDesignViewModel()
        {

        }

        /// <summary>
        /// Bindable editor state: every property setter stores the value and then raises
        /// PropertyChanged with the property's name, even when the value is unchanged.
        /// </summary>
        public class TextInputViewModel : INotifyPropertyChanged
        {
            #region Private mem
            private int _fontSize;
            private string _fontColor;
            private int _margin;

            private bool _bBold;
            private bool _bItalic;
            private bool _bUnderline;
            private bool _bLeft;
            private bool _bCenter;
            private bool _bRight;
            private string _inputText;
            #endregion
            #region Navigation Commands
            private ICommand _setBoldCommand;
            private ICommand _setItalicCommand;
            private ICommand _setUnderlineCommand;
            private ICommand _setLeftCommand;
            private ICommand _setCenterCommand;
            private ICommand _setRightCommand;
            #endregion

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises the event only when a handler is attached, so setting properties before any
            /// view subscribes does not throw.
            /// </summary>
            public void OnPropertyChanged(string v)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(v));
                }
            }

            /// <summary>
            /// Resolves a PNG in a Resources folder beside the executing assembly, recomputed on
            /// every read.
            /// </summary>
            public string LogoPath { get => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "OBDAVIA LOGO White.png"); }
            public int FontSize
            {
                get { return _fontSize; }
                set { _fontSize = value;OnPropertyChanged("FontSize"); }
            }

            public string FontColor
            {
                get { return _fontColor; }
                set { _fontColor = value; OnPropertyChanged("FontColor"); }
            }

            public int Margin
            {
                get { return _margin; }
                set { _margin = value; OnPropertyChanged("Margin"); }
            }

            public bool bBold
            {
                get { return _bBold; }
                set { _bBold = value; OnPropertyChanged("bBold"); }
            }

            public bool bItalic
            {
                get { return _bItalic; }
                set { _bItalic = value; OnPropertyChanged("bItalic"); }
            }

            public bool bUnderline
            {
                get { return _bUnderline; }
                set { _bUnderline = value; OnPropertyChanged("bUnderline"); }
            }

            /// <summary>
            /// Only SetLeft, SetCenter and SetRight keep exactly one alignment flag true; assigning
            /// a flag directly changes only that flag.
            /// </summary>
            public bool bLeft
            {
                get { return _bLeft; }
                set { _bLeft = value; OnPropertyChanged("bLeft"); }
            }

            public bool bCenter
            {
                get { return _bCenter; }
                set { _bCenter = value; OnPropertyChanged("bCenter"); }
            }

            public bool bRight
            {
                get { return _bRight; }
                set { _bRight = value; OnPropertyChanged("bRight"); }
            }

            public string InputText
            {
                get { return _inputText; }
                set { _inputText = value; OnPropertyChanged("InputText"); }
            }

            /// <summary>
            /// Each command is built on first read and cached in its field, so later reads return
            /// the same instance; the setter lets a caller replace it.
            /// </summary>
            public ICommand SetBoldCommand
            {
                get
                {
                    return _setBoldCommand ??
                        (_setBoldCommand = new CommandHandler(() => SetBold(), true));
                }
                set
                {
                    _setBoldCommand = value;
                }
            }

            public ICommand SetItalicCommand
            {
                get
                {
                    return _setItalicCommand ??
                        (_setItalicCommand = new CommandHandler(() => SetItalic(), true));
                }
                set
                {
                    _setItalicCommand = value;
                }
            }

            public ICommand SetUnderlineCommand
            {
                get
                {
                    return _setUnderlineCommand ??
                        (_setUnderlineCommand = new CommandHandler(() => SetUnderline(), true));
                }
                set
                {
                    _setUnderlineCommand = value;
                }
            }
            public ICommand SetLeftCommand
            {
                get
                {
                    return _setLeftCommand ??
                        (_setLeftCommand = new CommandHandler(() => SetLeft(), true));
                }
                set
                {
                    _setLeftCommand = value;
                }
            }
            public ICommand SetCenterCommand
            {
                get
                {
                    return _setCenterCommand ??
                        (_setCenterCommand = new CommandHandler(() => SetCenter(), true));
                }
                set
                {
                    _setCenterCommand = value;
                }
            }
            public ICommand SetRightCommand
            {
                get
                {
                    return _setRightCommand ??
                        (_setRightCommand = new CommandHandler(() => SetRight(), true));
                }
                set
                {
                    _setRightCommand = value;
                }
            }

            public TextInputViewModel()
            {
                
            }

            /// <summary>
            /// Flips bBold; the bold, italic and underline toggles are independent of each other
            /// and of alignment.
            /// </summary>
            public void SetBold()
            {
                if (bBold)
                {
                    bBold = false;
                }
                else
                {
                    bBold = true;
                }
                
            }

            public void SetItalic()
            {
                if (bItalic)
                {
                    bItalic = false;
                }
                else
                {
                    bItalic = true;
                }
            }

            public void SetUnderline()
            {
                if (bUnderline)
                {
                    bUnderline = false;
                }
                else
                {
                    bUnderline = true;
                }
            }

            /// <summary>
            /// Sets its own flag before clearing the other two, so each call raises three
            /// notifications and leaves exactly one alignment flag set.
            /// </summary>
            public void SetLeft()
            {
                bLeft = true;
                bRight = bCenter = false;
            }

            public void SetCenter()
            {
                bCenter = true;
                bLeft = bRight =  false;
            }

            public void SetRight()
            {
                bRight = true;
                bCenter = bLeft = false;
            }

            /// <summary>
            /// Resets size to 16, colour to black, margin to 20 and alignment to left, but leaves
            /// the text and the bold, italic and underline flags as they were.
            /// </summary>
            public void SetDefaults()
            {
                FontSize = 16;
                FontColor = "#000000";
                Margin = 20;
                SetLeft();
            }
        }

        /// <summary>
        /// Plain record passed between design time and execution; alignment is carried as one
        /// string rather than three flags.
        /// </summary>
        public class TextInputDetails
        {
            public int FontSize { get; set; }
            public string FontColor { get; set; }
            public int Margin { get; set; }
            public string Alignment { get; set; }
            public string InputText { get; set; }
            public bool bBold { get; set; }
            public bool bItalic { get; set; }
            public bool bUnderline { get; set; }
        }

        /// <summary>
        /// TextInputVM is what the editor changes, while TextInputVMKeep changes only through
        /// SaveChanges or the Data setter.
        /// </summary>
        public class TextInputDesignTimeDetails : IDesignTimeDetails
        {
            public TextInputViewModel TextInputVM = new TextInputViewModel();
            public TextInputViewModel TextInputVMKeep = new TextInputViewModel();
            public TextInputDesignView m_view { get; set; }
            public TextInputDetails m_data = new TextInputDetails();
            public UserControl View
            {
                get
                {
                    // A zero size, no colour or no alignment counts as unset and brings back all
                    // defaults; a margin of 0 is a valid choice.
                    if (!(TextInputVM.bLeft || TextInputVM.bCenter || TextInputVM.bRight) || TextInputVM.FontSize == 0 || String.IsNullOrEmpty(TextInputVM.FontColor))
                    {
                        // This check runs on every read of View, not only the first.
                        TextInputVM.SetDefaults();
                    }

                    // The control is built once and bound to TextInputVM, so later reads return
                    // the same control showing whatever the live model holds.
                    if (m_view == null)
                    {
                        m_view = new TextInputDesignView { DataContext = TextInputVM };
                    }
                    return m_view;
                }
            }

            public object Data
            {
                get
                {
                    // m_data is a public field and can be replaced with null from outside, so it
                    // is recreated here.
                    if (m_data == null)
                    {
                        m_data = new TextInputDetails();
                    }
                    // Each read overwrites the same m_data instance, so a record obtained earlier
                    // also changes on later reads.
                    m_data.InputText = TextInputVM.InputText;
                    // Left takes precedence over Center, and Right is the fallback; for example,
                    // with bLeft and bCenter both false the result is "Right" even when bRight is
                    // also false.
                    m_data.Alignment = TextInputVM.bLeft ? "Left" : (TextInputVM.bCenter ? "Center" : "Right") ;
                    m_data.FontSize = TextInputVM.FontSize;
                    m_data.Margin = TextInputVM.Margin;
                    m_data.FontColor = TextInputVM.FontColor;
                    m_data.bBold = TextInputVM.bBold;
                    m_data.bItalic = TextInputVM.bItalic;
                    m_data.bUnderline = TextInputVM.bUnderline;

                    return m_data;

                }
                set
                {
                    // The value must be a TextInputDetails; any other type leaves data null, and
                    // the next line then throws.
                    var data = value as TextInputDetails;
                    // A record with neither text nor alignment counts as new: both models get
                    // defaults, and the record's size, colour and style flags are ignored.
                    if (String.IsNullOrEmpty(data.InputText) && String.IsNullOrEmpty(data.Alignment))
                    {
                        TextInputVM.SetDefaults();
                        TextInputVMKeep.SetDefaults();
                    }
                    else
                    {
                        // Both models receive the same values, so a discard right after loading
                        // returns to the loaded state.
                        TextInputVM.InputText = data.InputText;
                        TextInputVM.Margin = data.Margin;
                        TextInputVM.FontColor = data.FontColor;
                        TextInputVM.FontSize = data.FontSize;
                        TextInputVM.bBold = data.bBold;
                        TextInputVM.bItalic = data.bItalic;
                        TextInputVM.bUnderline = data.bUnderline;

                        TextInputVMKeep.InputText = data.InputText;
                        TextInputVMKeep.Margin = data.Margin;
                        TextInputVMKeep.FontColor = data.FontColor;
                        TextInputVMKeep.FontSize = data.FontSize;
                        TextInputVMKeep.bBold = data.bBold;
                        TextInputVMKeep.bItalic = data.bItalic;
                        TextInputVMKeep.bUnderline = data.bUnderline;

                        // Any alignment other than "Right" or "Center" loads as left; only the
                        // matching flag is assigned here, and the other two keep their current
                        // values.
                        if (data.Alignment.Equals("Right"))
                        {
                            TextInputVM.bRight = true;
                            TextInputVMKeep.bRight = true;
                        }
                        else if (data.Alignment.Equals("Center"))
                        {
                            TextInputVM.bCenter = true;
                            TextInputVMKeep.bCenter = true;
                        }
                        else
                        {
                            TextInputVM.bLeft = true;
                            TextInputVMKeep.bLeft = true;
                        }
                    }
                }
            }

            public Type DataType => typeof(TextInputDetails);

            public Type[] IncomingType { get; set; }

            public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

            /// <summary>
            /// Content counts as valid whenever the live size is non-zero; text, colour and
            /// alignment are not checked.
            /// </summary>
            public bool IsContentValid => TextInputVM.FontSize != 0;

            /// <summary>
            /// Copies each value from the saved model back to the live one, and each assignment
            /// raises a notification to the bound view.
            /// </summary>
            public void DiscardChanges()
            {
                TextInputVM.InputText = TextInputVMKeep.InputText;
                TextInputVM.bBold = TextInputVMKeep.bBold;
                TextInputVM.bLeft = TextInputVMKeep.bLeft;
                TextInputVM.bCenter = TextInputVMKeep.bCenter;
                TextInputVM.bItalic = TextInputVMKeep.bItalic;
                TextInputVM.bRight = TextInputVMKeep.bRight;
                TextInputVM.bUnderline = TextInputVMKeep.bUnderline;

                TextInputVM.FontColor = TextInputVMKeep.FontColor;
                TextInputVM.FontSize = TextInputVMKeep.FontSize;
                TextInputVM.Margin = TextInputVMKeep.Margin;
            }

            /// <summary>
            /// Copies in the opposite direction to DiscardChanges; both methods copy the same ten
            /// values, so a new property must be added to both.
            /// </summary>
            public void SaveChanges()
            {
                TextInputVMKeep.InputText = TextInputVM.InputText;
                TextInputVMKeep.bBold = TextInputVM.bBold;
                TextInputVMKeep.bLeft = TextInputVM.bLeft;
                TextInputVMKeep.bCenter = TextInputVM.bCenter;
                TextInputVMKeep.bItalic = TextInputVM.bItalic;
                TextInputVMKeep.bRight = TextInputVM.bRight;
                TextInputVMKeep.bUnderline = TextInputVM.bUnderline;

                TextInputVMKeep.FontColor = TextInputVM.FontColor;
                TextInputVMKeep.FontSize = TextInputVM.FontSize;
                TextInputVMKeep.Margin = TextInputVM.Margin;
            }
        }

    }

}
