/*
 * Holds the design-time editing state for the text element. TextInputViewModel is the bindable
 * state behind the editor, TextInputDetails is the plain record handed to run time, and
 * TextInputDesignTimeDetails ties the two together. The View getter applies defaults when needed
 * and creates the editor once. The Data getter copies the live view model into the record, and the
 * Data setter loads a record back into both view models. TextInputVM is edited live while
 * TextInputVMKeep is a backup: SaveChanges copies live to backup and DiscardChanges copies backup
 * to live. At run time the MessageViewModel constructor reads the record returned by Data.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TextInputAPExt.Handlers;
using TextInputAPExt.Views;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace TextInputAPExt.ViewModel
{
    /// <summary>
    /// Has only an empty constructor and serves as a container for the nested types.
    /// </summary>
    public class TextInputDesignViewModel
    {

        public TextInputDesignViewModel()
        {

        }


        /// <summary>
        /// Each setter stores the value and raises PropertyChanged with the property's name so
        /// bound controls refresh; there is no equality check, so assigning the same value still
        /// raises the event.
        /// </summary>
        public class TextInputViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;


            /// <summary>
            /// The string must match the property name exactly, or bindings on that property won't
            /// update.
            /// </summary>
            public void OnPropertyChanged(string v)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(v));
                }
            }

            /// <summary>
            /// Evaluated once per instance, when the view model is constructed.
            /// </summary>
            string fullPath = Assembly.GetExecutingAssembly().Location;
            public string LogoPath
            {
                // Points to an image in a Resources folder beside the executing assembly; the
                // file's existence isn't checked.
                get => Path.Combine(Path.GetDirectoryName(fullPath), @"Resources\OBDAVIA LOGO White.png");
            }


            int _fontSize;
            public int FontSize
            {
                get { return _fontSize; }
                set
                {
                    _fontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }

            string _fontColor;
            public string FontColor
            {
                get { return _fontColor; }
                set
                {
                    _fontColor = value;
                    OnPropertyChanged("FontColor");
                }
            }

            int _margin;
            public int Margin
            {
                get { return _margin; }
                set
                {
                    _margin = value;
                    OnPropertyChanged("Margin");
                }
            }

            bool _bBold;
            public bool bBold
            {
                get { return _bBold; }
                set
                {
                    _bBold = value;
                    OnPropertyChanged("bBold");
                }
            }

            bool _bItalic;
            public bool bItalic
            {
                get { return _bItalic; }
                set
                {
                    _bItalic = value;
                    OnPropertyChanged("bItalic");
                }
            }

            bool _bUnderline;
            public bool bUnderline
            {
                get { return _bUnderline; }
                set
                {
                    _bUnderline = value;
                    OnPropertyChanged("bUnderline");
                }
            }

            /// <summary>
            /// bLeft, bCenter and bRight together encode one alignment choice. SetLeft, SetCenter
            /// and SetRight leave exactly one of them true, but the setters themselves don't
            /// enforce this.
            /// </summary>
            bool _bLeft;
            public bool bLeft
            {
                get { return _bLeft; }
                set
                {
                    _bLeft = value;
                    OnPropertyChanged("bLeft");
                }
            }

            bool _bCenter;
            public bool bCenter
            {
                get { return _bCenter; }
                set
                {
                    _bCenter = value;
                    OnPropertyChanged("bCenter");
                }
            }

            bool _bRight;
            public bool bRight
            {
                get { return _bRight; }
                set
                {
                    _bRight = value;
                    OnPropertyChanged("bRight");
                }
            }

            string _inputText;

            public string InputText
            {
                get { return _inputText; }
                set
                {
                    _inputText = value;
                    OnPropertyChanged("InputText");
                }
            }

            /// <summary>
            /// Each command is created on first read and cached. CommandHandler is built with
            /// canExecute true, so the commands are always enabled.
            /// </summary>
            System.Windows.Input.ICommand _setBoldCommand;

            public System.Windows.Input.ICommand SetBoldCommand
            {
                get
                {
                    return _setBoldCommand ?? (_setBoldCommand = new CommandHandler(() => SetBold(), true));
                }
                set { _setBoldCommand = value; }
            }

            
            System.Windows.Input.ICommand _setItalicCommand;

            public System.Windows.Input.ICommand SetItalicCommand
            {
                get
                {
                    return _setItalicCommand ?? (_setItalicCommand = new CommandHandler(() => SetItalic(), true));
                }
                set { _setItalicCommand = value; }
            }

            System.Windows.Input.ICommand _setUnderlineCommand;

            public System.Windows.Input.ICommand SetUnderlineCommand
            {
                get
                {
                    return _setUnderlineCommand ?? (_setUnderlineCommand = new CommandHandler(() => SetUnderline(), true));
                }
                set { _setUnderlineCommand = value; }
            }

            System.Windows.Input.ICommand _setLeftCommand;

            public System.Windows.Input.ICommand SetLeftCommand
            {
                get
                {
                    return _setLeftCommand ?? (_setLeftCommand = new CommandHandler(() => SetLeft(), true));
                }
                set { _setLeftCommand = value; }
            }

            System.Windows.Input.ICommand _setCenterCommand;

            public System.Windows.Input.ICommand SetCenterCommand
            {
                get
                {
                    return _setCenterCommand ?? (_setCenterCommand = new CommandHandler(() => SetCenter(), true));
                }
                set { _setCenterCommand = value; }
            }

            System.Windows.Input.ICommand _setRightCommand;

            public System.Windows.Input.ICommand SetRightCommand
            {
                get
                {
                    return _setRightCommand ?? (_setRightCommand = new CommandHandler(() => SetRight(), true));
                }
                set { _setRightCommand = value; }
            }

            System.Windows.Input.ICommand _addVariableCommand;
            public System.Windows.Input.ICommand AddVariableCommand
            {
                get
                {
                    // Uses the object-taking handler, which gets the button's parameter.
                    return _addVariableCommand ?? (_addVariableCommand = new CommandHandler(param => AddVariableText(param), true));
                }
                set { _addVariableCommand = value; }
            }

            /// <summary>
            /// Each call flips the flag, and the setter raises the change notification.
            /// </summary>
            public void SetBold()
            {
                if (bBold == true)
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
                if (bItalic == true)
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
                if (bUnderline == true)
                {
                    bUnderline = false;
                }

                else
                {
                    bUnderline = true;
                }
            }

            /// <summary>
            /// The chosen flag is set before the other two are cleared, and each assignment raises
            /// its own notification.
            /// </summary>
            public void SetLeft()
            {
                bLeft = true;
                bRight = bCenter = false;
            }

            public void SetCenter()
            {
                bCenter = true;
                bLeft = bRight = false;
            }

            public void SetRight()
            {
                bRight = true;
                bCenter = bLeft = false;
            }

            /// <summary>
            /// Sets left alignment and clears the other two, like SetLeft.
            /// </summary>
            public void SetDefaults()
            {
                // Defaults are size 16, black, margin 20; InputText and the bold, italic and
                // underline flags keep their current values.
                FontSize = 16;
                FontColor = "#000000";
                Margin = 20;
                SetLeft();
            }

            /// <summary>
            /// The token is given a leading space and a trailing space so InterpretInputText's
            /// split on ' ' isolates it. For example, "Plan" plus "PlanId" gives "Plan {PlanId} ",
            /// and a null InputText gives "{PlanId} ".
            /// </summary>
            public void AddVariableText(object inputText)
            {
                if (!string.IsNullOrEmpty(InputText) && InputText.Last<char>() != ' ')
                {
                    InputText += " ";
                }
                // Doubled braces in the format string print literal braces around the argument; a
                // null argument gives "{} ".
                InputText += string.Format("{{{0}}} ", inputText);
            }
            
        }
            
        /// <summary>
        /// This class is just to save the entries in the design time view. Also required to run the C# script **if you dont use this, dont forget you will have an error** 
        /// </summary>
        public class TextInputDetails
        {
            public int FontSize { get; set; }

            public string FontColor { get; set; }

            public int Margin { get; set; }

            /// <summary>
            /// The Data getter writes "Left", "Center" or "Right" here.
            /// </summary>
            public string Alignment { get; set; }

            public string InputText { get; set; }

            public bool bBold { get; set; }

            public bool bItalic { get; set; }

            public bool bUnderline { get; set; }
        }

        /// <summary>
        /// DesignTimeDetails required to be called in the main script
        /// </summary>
        public class TextInputDesignTimeDetails : IDesignTimeDetails
        {
            /// <summary>
            /// Bound as the editor's DataContext through View, and read by the Data getter.
            /// </summary>
            public TextInputViewModel TextInputVM = new TextInputViewModel();

            /// <summary>
            /// Written by the Data setter and SaveChanges, and read by DiscardChanges.
            /// </summary>
            public TextInputViewModel TextInputVMKeep = new TextInputViewModel();

            /// <summary>
            /// The Data getter overwrites and returns this same instance each time, so a caller
            /// holding an earlier result sees later values.
            /// </summary>
            public TextInputDetails m_data = new TextInputDetails();

            /// <summary>
            /// Created on the first read of View and reused afterwards, so its DataContext is set
            /// only once.
            /// </summary>
            public TextInputDesignView m_view { get; set; }

            public System.Windows.Controls.UserControl View
            {
                get
                {
                    // A missing alignment, zero size or empty colour is taken as never configured,
                    // and the defaults are applied before the view is shown; a margin of 0 is a
                    // valid choice.
                    if ((!TextInputVM.bLeft && !TextInputVM.bCenter && !TextInputVM.bRight) || TextInputVM.FontSize == 0 || string.IsNullOrEmpty(TextInputVM.FontColor))
                    {
                        TextInputVM.SetDefaults();
                    }
                    if (m_view == null) m_view = new TextInputDesignView() { DataContext = TextInputVM };
                    return m_view;
                }
            }
            // where UI that enables user input is defined. Will be displayed in the middle section
            // has to be UserControl type not System.Windows.Window

            public object Data
            {
                // Alignment is read with bLeft first, then bCenter, otherwise "Right". If all
                // three flags are false the record says "Right".
                get
                {
                    if (m_data == null) m_data = new TextInputDetails();
                    m_data.InputText = TextInputVM.InputText;
                    m_data.Alignment = TextInputVM.bLeft ? "Left" : (TextInputVM.bCenter) ? "Center" : "Right";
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
                    // A value that isn't a TextInputDetails makes data null, and the next line
                    // throws.
                    var data = value as TextInputDetails;
                    // An empty text together with an empty alignment marks a fresh record:
                    // defaults go into both view models and the record's other fields are ignored.
                    if (string.IsNullOrEmpty(data.InputText) && string.IsNullOrEmpty(data.Alignment))
                    {
                        TextInputVM.SetDefaults();
                        TextInputVMKeep.SetDefaults();
                    }


                    else
                    {
                        this.TextInputVM.InputText = data.InputText;
                        this.TextInputVM.Margin = data.Margin;
                        this.TextInputVM.FontColor = data.FontColor;
                        this.TextInputVM.FontSize = data.FontSize;
                        this.TextInputVM.bBold = data.bBold;
                        this.TextInputVM.bItalic = data.bItalic;
                        this.TextInputVM.bUnderline = data.bUnderline;

                        this.TextInputVMKeep.InputText = data.InputText;
                        this.TextInputVMKeep.Margin = data.Margin;
                        this.TextInputVMKeep.FontColor = data.FontColor;
                        this.TextInputVMKeep.FontSize = data.FontSize;
                        this.TextInputVMKeep.bBold = data.bBold;
                        this.TextInputVMKeep.bItalic = data.bItalic;
                        this.TextInputVMKeep.bUnderline = data.bUnderline;

                        // Only the matching flag is set to true; the other two keep their current
                        // values, and the Data getter gives bLeft priority over bCenter.
                        if (data.Alignment.Equals("Right"))
                        {
                            this.TextInputVM.bRight = true;
                            this.TextInputVMKeep.bRight = true;
                        }

                        else if (data.Alignment.Equals("Center"))
                        {
                            this.TextInputVM.bCenter = true;
                            this.TextInputVMKeep.bCenter = true;
                        }

                        else
                        {
                            this.TextInputVM.bLeft = true;
                            this.TextInputVMKeep.bLeft = true;
                        }
                    }
                    
                }
            }

            
            /// <summary>
            /// The type that the Data getter returns and that the setter casts to.
            /// </summary>
            public Type DataType => typeof(TextInputDetails);

            public Type[] IncomingType { get; set; }

            public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

            /// <summary>
            /// Only the font size is checked: 0 is invalid, and after SetDefaults it is 16, so the
            /// content counts as valid.
            /// </summary>
            public bool IsContentValid => TextInputVM.FontSize != 0;

            /// <summary>
            /// Restores the current values from the backup copy
            /// </summary>
            public void DiscardChanges()
            {
                this.TextInputVM.InputText = this.TextInputVMKeep.InputText;
                this.TextInputVM.bBold = this.TextInputVMKeep.bBold;
                // The flags are copied one by one rather than through SetLeft and the like, so the
                // live model takes exactly the backup's combination of flags.
                this.TextInputVM.bLeft = this.TextInputVMKeep.bLeft;
                this.TextInputVM.bCenter = this.TextInputVMKeep.bCenter;
                this.TextInputVM.bItalic = this.TextInputVMKeep.bItalic;
                this.TextInputVM.bRight = this.TextInputVMKeep.bRight;
                this.TextInputVM.bUnderline = this.TextInputVMKeep.bUnderline;
                this.TextInputVM.FontColor = this.TextInputVMKeep.FontColor;
                this.TextInputVM.FontSize = this.TextInputVMKeep.FontSize;
                this.TextInputVM.Margin = this.TextInputVMKeep.Margin;
            }

            // replace backup with a copy of what the current user input contents are.
            public void SaveChanges()
            {
                // The same ten values as DiscardChanges, copied the other way; LogoPath and the
                // commands are not copied.
                this.TextInputVMKeep.InputText = this.TextInputVM.InputText;
                this.TextInputVMKeep.bBold = this.TextInputVM.bBold;
                this.TextInputVMKeep.bLeft = this.TextInputVM.bLeft;
                this.TextInputVMKeep.bCenter = this.TextInputVM.bCenter;
                this.TextInputVMKeep.bItalic = this.TextInputVM.bItalic;
                this.TextInputVMKeep.bRight = this.TextInputVM.bRight;
                this.TextInputVMKeep.bUnderline = this.TextInputVM.bUnderline;
                this.TextInputVMKeep.FontColor = this.TextInputVM.FontColor;
                this.TextInputVMKeep.FontSize = this.TextInputVM.FontSize;
                this.TextInputVMKeep.Margin = this.TextInputVM.Margin;
            }
        }
    }

        
    }
