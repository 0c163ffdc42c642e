/*
 * Adds existing PDF files to a report as embedded documents, each in a new report section. It also
 * supplies the WPF panel where a script author chooses how those files are found. The design-time
 * details object owns one EmbedPdfDetails instance, and its radio buttons, check box and text
 * boxes keep that instance up to date. At run time, Execute reads the same instance through Data.
 * Depending on the chosen method, the element asks for a file in a dialog during the run, uses one
 * stored path, or lists the matching PDFs in a stored folder. When deletion is chosen, each
 * embedded path is also queued in the report's FilesToDelete list.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using Association = CYNOTEC.TPS.Common.Model.API.Association;
using DVHData = CYNOTEC.TPS.Common.Model.API.DVHData;
using Image = CYNOTEC.TPS.Common.Model.API.Image;
using BeamIonControlPoint = CYNOTEC.TPS.Common.Model.API.BeamIonControlPoint;
using System.Xml.Serialization;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    public class EmbedPdf : VisualScriptElement
    {
        /// <summary>
        /// Set only by the DesignTimeDetails getter. The run-time methods read this field directly,
        /// so DesignTimeDetails has to have been read before Execute runs.
        /// </summary>
        private EmbedDocDesingTimeDetails m_embedDocDesignTimeDetails;

        public EmbedPdf()
        {
            Description = new ElementDescription
            {
                ElementFunction = StringResources.EmbedPdfDescription,
                Inputs = StringResources.EmbedScreenshotInputs,
                Output = StringResources.EmbedScreenshotOutputs
            };

            CategorizationTag = "Reporting";
        }

        /// <summary>
        /// Leaves Description and CategorizationTag unset, and the host argument is not used.
        /// </summary>
        public EmbedPdf(IVisualScriptElementRuntimeHost host)
        {
        }

        [ActionPackExecuteMethod]
        public ReportData Execute(ReportData reportData)
        {
            // Data rebuilds its paths from the text boxes on every read. It then hands back the
            // details object's own EmbedPdfDetails instance.
            if (m_embedDocDesignTimeDetails.Data != null)
            {
                EmbedDocuments(reportData); 
            }

            return reportData;
        }

        private void EmbedDocuments(ReportData reportData)
        {
            // The cast expects Data to be an EmbedPdfDetails. Each enum value maps to one
            // strategy, and a value outside the three leaves the report unchanged.
            switch ((m_embedDocDesignTimeDetails.Data as EmbedPdfDetails).EmbedMethod)
            {
                case EmbedPdfDetails.EmbedMethods.DetermineRuntime:
                    // Opens a modal file dialog while the script runs; cancelling it adds nothing
                    // to the report.
                    EmbedRuntimeUserSpecifiedDocument(reportData);
                    return;
                case EmbedPdfDetails.EmbedMethods.SpecificFile:
                    EmbedUserSpecifiedDocument(reportData);
                    return;
                case EmbedPdfDetails.EmbedMethods.AllDocsFromDir:
                    EmbedMultipleDocumentsFromDir(reportData);
                    break;
            }
        }

        private void EmbedMultipleDocumentsFromDir(ReportData reportData)
        {
            // An empty folder, or one with no matching file, yields an empty array, so no sections
            // are added.
            string[] pdfPaths = GetPdfFilePaths();

            foreach (string path in pdfPaths)
            {
                // Files are embedded in the order Directory.GetFiles returns them, each in its own
                // section.
                EmbedDoc(reportData, path);
            }
        }

        private void EmbedUserSpecifiedDocument(ReportData reportData)
        {
            // The stored path is used as it is, with no existence check in this method.
            string path = (m_embedDocDesignTimeDetails.Data as EmbedPdfDetails).SpecificFilePath;
            EmbedDoc(reportData, path);
        }

        private void EmbedRuntimeUserSpecifiedDocument(ReportData reportData)
        {
            OpenFileDialog openFileDialog;
            bool? dialogResult;
            ShowOpenDialog(out openFileDialog, out dialogResult);

            // Only an explicit true, meaning the user confirmed a file, leads to embedding; false
            // or null skips it.
            if (dialogResult == true)
            {
                string path = openFileDialog.FileName;
                EmbedDoc(reportData, path);
            }
        }

        private string[] GetPdfFilePaths()
        {
            EmbedPdfDetails details = m_embedDocDesignTimeDetails.Data as EmbedPdfDetails;

            // With the Eclipse-only option, the pattern includes the current process id. For
            // example, process 4312 gives "eclipse-4312-*.pdf", so only files named for this
            // running process match. The plain "*.pdf" pattern has no placeholder, and Format
            // ignores the id.
            string fileNameWildCard = string.Format(details.EmbedOnlyEclipsePdfReports ? "eclipse-{0}-*.pdf" : "*.pdf",
                Process.GetCurrentProcess().Id);

            // Only the top folder is searched. An empty or missing folder path makes GetFiles
            // throw, and that exception propagates out of Execute.
            return Directory.GetFiles(details.AllPdfsFromDirPath, fileNameWildCard);
        }

        private void EmbedDoc(ReportData reportData, string filePath)
        {
            ReportEmbedPdfDocument embedPdf = new ReportEmbedPdfDocument();
            embedPdf.Path = filePath;

            // Delete only queues the path; this method removes no file itself.
            if ((m_embedDocDesignTimeDetails.Data as EmbedPdfDetails).EmbeddedPdfPostHandling == EmbedPdfDetails.EmbeddedPdfPostHandlings.Delete)
            {
                reportData.FilesToDelete.Add(filePath);
            }

            // A fresh section per file keeps each PDF apart from the report's other items.
            ReportSection newSection = new ReportSection();
            newSection.Items.Add(embedPdf);
            reportData.ReportDocument.Sections.Add(newSection);
        }

        /// <summary>
        /// Returns the dialog along with the result so the caller can read FileName after a
        /// confirmed choice.
        /// </summary>
        private void ShowOpenDialog(out OpenFileDialog openFileDialog, out bool? userClickedOpen)
        {
            // Configure open file dialog box
            openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "PDF|*.pdf"; // Filter files by extension
            openFileDialog.Title = "Select the PDF document to be embedded to the report.";

            // Show open file dialog box
            userClickedOpen = openFileDialog.ShowDialog();
        }

        public override IDesignTimeDetails DesignTimeDetails
        {
            // Created on first access and then reused, so the view and the settings belong to one
            // instance for the element's lifetime.
            get { return m_embedDocDesignTimeDetails ?? (m_embedDocDesignTimeDetails = new EmbedDocDesingTimeDetails()); }
        }

        public override string DisplayName
        {
            get { return "Embed PDF"; }
        }

        public override bool RequiresDetailedView
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Holds the element's editable settings and the WPF control that edits them. Radio buttons
        /// and the check box write into m_data through their event handlers as the user changes
        /// them. The path text boxes are copied into m_data only when Data is read. The Data setter
        /// pushes stored settings back into the controls.
        /// </summary>
        public class EmbedDocDesingTimeDetails : IDesignTimeDetails
        {
            #region Constructors

            /// <summary>
            /// Field initializers have already built the radio buttons, text boxes, panels and
            /// m_data before this body runs. The check box is created later, inside
            /// InitDocEmbedMethodPanel.
            /// </summary>
            public EmbedDocDesingTimeDetails()
            {
                // These defaults match the controls that start checked (Do Nothing and the runtime
                // choice), so m_data and the view agree before any Data is loaded.
                m_data.EmbeddedPdfPostHandling = EmbedPdfDetails.EmbeddedPdfPostHandlings.DoNothing;
                m_data.EmbedMethod = EmbedPdfDetails.EmbedMethods.DetermineRuntime;

                View = new UserControl();

                StackPanel stackPanel = new StackPanel();

                StackPanel stackPanelDocEmbedMethod = InitDocEmbedMethodPanel();

                GroupBox groupBox = new GroupBox { Header = "Document Embedding Method Options", Content = stackPanelDocEmbedMethod };
                groupBox.Margin = new Thickness(0, 0, 0, 8);

                StackPanel stackPanelPostHandling = InitPostHandlingPanel();

                GroupBox groupBoxPostHandling = new GroupBox
                {
                    Header = "Process Files after Script Execution",
                    Content = stackPanelPostHandling
                };

                stackPanel.Children.Add(groupBox);
                stackPanel.Children.Add(groupBoxPostHandling);
                View.Content = stackPanel;
            }

            #endregion

            #region Private Methods

            private StackPanel InitPostHandlingPanel()
            {
                StackPanel panel = new StackPanel();
                
                // Both buttons share one parent panel, which makes them mutually exclusive in WPF.
                // Only Checked needs handling because selecting one clears the other. Do Nothing
                // is already checked by its initializer before this handler is attached, so no
                // event fires here.
                m_doNothingPostHandlingRadioButton.Checked += PostHandlingRadioButtonSelectionChanged;
                m_doNothingPostHandlingRadioButton.Margin = new Thickness(0, 0, 0, 8);
                m_doNothingPostHandlingRadioButton.Foreground = m_brushLightText;
                m_deletePostHandlingRadioButton.Checked += PostHandlingRadioButtonSelectionChanged;
                m_deletePostHandlingRadioButton.Margin = new Thickness(0, 0, 0, 0);
                m_deletePostHandlingRadioButton.Foreground = m_brushLightText;

                panel.Children.Add(m_doNothingPostHandlingRadioButton);
                panel.Children.Add(m_deletePostHandlingRadioButton);
    
                return panel;
            }

            private void PostHandlingRadioButtonSelectionChanged(object sender, RoutedEventArgs e)
            {
                // Compares by reference to tell which button raised the event.
                if (sender == m_doNothingPostHandlingRadioButton)
                {
                    m_data.EmbeddedPdfPostHandling = EmbedPdfDetails.EmbeddedPdfPostHandlings.DoNothing;
                }
                else if (sender == m_deletePostHandlingRadioButton)
                {
                    m_data.EmbeddedPdfPostHandling = EmbedPdfDetails.EmbeddedPdfPostHandlings.Delete;
                }

            }

            private StackPanel InitDocEmbedMethodPanel()
            {
                m_runtimeMethodRadioButton.Content = "Select the file during script execution";
                m_runtimeMethodRadioButton.Foreground = m_brushLightText;
                // Checked before the handler is attached, so this default does not run
                // EmbedDocumentMethodRadiobutton_Checked. That handler touches the check box,
                // which does not exist yet at this point.
                m_runtimeMethodRadioButton.IsChecked = true;
                m_runtimeMethodRadioButton.Margin = new Thickness(0, 0, 0, 8);
                m_runtimeMethodRadioButton.Checked += EmbedDocumentMethodRadiobutton_Checked;

                m_specificFileMethodRadioButton.Content = "Select file";
                m_specificFileMethodRadioButton.Checked += EmbedDocumentMethodRadiobutton_Checked;
                m_specificFileMethodRadioButton.Foreground = m_brushLightText;
                m_specificFileMethodRadioButton.Margin = new Thickness(0, 0, 0, 8);

                Label specificFileLabel = new Label
                {
                    Content = "File",
                    Width = 100,
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0, 0, 4, 0),
                    Foreground = m_brushLightText
                };

                Button selectFileButton = new Button { Content = "Browse..." };
                selectFileButton.Click += SelectFileButton_Click;
                selectFileButton.Width = 100;
                selectFileButton.Height = 26;
                selectFileButton.Margin = new Thickness(4, 0, 0, 0);

                // These controls sit inside m_specificFilePanel, which starts disabled; only
                // choosing the specific-file option enables them.
                m_specificFilePanel.Children.Add(specificFileLabel);
                m_specificFilePanel.Children.Add(m_specificFilePathTextBox);
                m_specificFilePanel.Children.Add(selectFileButton);
                m_specificFilePanel.Margin = new Thickness(0, 0, 0, 8);

                m_specificFolderMethodRadioButton.Content = "Select all files in folder";
                m_specificFolderMethodRadioButton.Checked += EmbedDocumentMethodRadiobutton_Checked;
                m_specificFolderMethodRadioButton.Foreground = m_brushLightText;
                m_specificFolderMethodRadioButton.Margin = new Thickness(0, 0, 0, 8);

                Label specificFolderLabel = new Label
                {
                    Content = "Folder",
                    Width = 100,
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0, 0, 4, 0),
                    Foreground = m_brushLightText
                };

                Button selectFolderButton = new Button { Content = "Browse..." };
                selectFolderButton.Click += selectFolder_Click;
                selectFolderButton.Width = 100;
                selectFolderButton.Height = 26;
                selectFolderButton.Margin = new Thickness(4, 0, 0, 0);

                // Created here rather than in a field initializer, so anything that uses it must
                // run after this method. It stays disabled until the folder option is chosen.
                m_embedOnlyEclipseReports = new CheckBox();
                m_embedOnlyEclipseReports.Content = "Embed only Eclipse PDF reports";
                m_embedOnlyEclipseReports.Foreground = m_brushLightText;
                m_embedOnlyEclipseReports.IsEnabled = false;
                // The left inset of 104 lines the box up under the text boxes: the 100-wide label
                // plus its 4-unit right margin.
                m_embedOnlyEclipseReports.Margin = new Thickness(104, 5, 0, 0);
                m_embedOnlyEclipseReports.Checked += m_embedOnlyEclipseReports_Checked;
                m_embedOnlyEclipseReports.Unchecked += m_embedOnlyEclipseReports_Unchecked;

                m_specificFolderPanel.Children.Add(specificFolderLabel);
                m_specificFolderPanel.Children.Add(m_specificFolderPathTextBox);
                m_specificFolderPanel.Children.Add(selectFolderButton);

                StackPanel allFilesStackPanel = new StackPanel { Orientation = Orientation.Vertical };
                allFilesStackPanel.Children.Add(m_specificFolderPanel);
                allFilesStackPanel.Children.Add(m_embedOnlyEclipseReports);

                // The three method radio buttons share this panel as their parent, which groups
                // them. Each input panel follows directly after its button.
                StackPanel panel = new StackPanel
                {
                    Background = new SolidColorBrush(Colors.Transparent),
                    Children =
                    {
                        m_runtimeMethodRadioButton,
                        m_specificFileMethodRadioButton, m_specificFilePanel,
                        m_specificFolderMethodRadioButton, allFilesStackPanel
                    }
                };

                return panel;
            }

            void m_embedOnlyEclipseReports_Unchecked(object sender, RoutedEventArgs e)
            {
                // Together with the Checked handler, this keeps m_data's flag equal to the check
                // box state.
                m_data.EmbedOnlyEclipsePdfReports = false;
            }

            void m_embedOnlyEclipseReports_Checked(object sender, RoutedEventArgs e)
            {
                m_data.EmbedOnlyEclipsePdfReports = true;
            }

            private readonly RadioButton m_deletePostHandlingRadioButton = new RadioButton { Content = "Delete the embedded PDFs)" };
            private readonly RadioButton m_doNothingPostHandlingRadioButton = new RadioButton { Content = "Do Nothing", IsChecked = true };
            private CheckBox m_embedOnlyEclipseReports;
            private void selectFolder_Click(object sender, RoutedEventArgs e)
            {
                bool? dialogResult;
                // The dialog returns its selected path even when cancelled, so the path is used
                // only after OK.
                string path = FolderBrowserDialog(out dialogResult);

                if (dialogResult == true)
                {
                    // Only the text box changes here; m_data picks up the path on the next read of
                    // Data.
                    m_specificFolderPathTextBox.Text = path;
                }

            }

            private void SelectFileButton_Click(object sender, RoutedEventArgs e)
            {
                OpenFileDialog openFileDialog;
                bool? dialogResult;
                ShowOpenDialog(out openFileDialog, out dialogResult);

                if (dialogResult == true)
                {
                    // As with the folder, m_data receives this path when Data is next read.
                    m_specificFilePathTextBox.Text = openFileDialog.FileName;
                }
                
            }

            private string FolderBrowserDialog(out bool? userClickedOpen)
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dialog.Description = "Select Location for your script project.\nThe source files files are stored to a 'Projects' subfolder and\nthe runnable script in a 'Plugins' subfolder.";
                    // True only for OK; any other result counts as cancelled.
                    userClickedOpen = (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK);
                    return dialog.SelectedPath;
                    
                }
            }

             void ShowOpenDialog(out OpenFileDialog openFileDialog, out bool? userClickedOpen)
            {
                // Configure open file dialog box
                openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "PDF|*.pdf"; // Filter files by extension
                openFileDialog.Title = "Select a PDF file to be embedded to the report document.";

                // Show open file dialog box
                userClickedOpen = openFileDialog.ShowDialog();
            }

            #endregion

            /// <summary>
            /// Each branch enables only the input area for the chosen method and records that
            /// method in m_data. The runtime button falls to the last branch. The Eclipse-only box
            /// is usable only with the folder method, but disabling it keeps its check state and
            /// the stored flag.
            /// </summary>
            void EmbedDocumentMethodRadiobutton_Checked(object sender, RoutedEventArgs e)
            {
                if (sender == m_specificFileMethodRadioButton)
                {
                    m_specificFilePanel.IsEnabled = true;
                    m_specificFolderPanel.IsEnabled = false;
                    m_embedOnlyEclipseReports.IsEnabled = false;
                    m_data.EmbedMethod = EmbedPdfDetails.EmbedMethods.SpecificFile;
                }
                else if (sender == m_specificFolderMethodRadioButton)
                {
                    m_specificFolderPanel.IsEnabled = true;
                    m_specificFilePanel.IsEnabled = false;
                    m_data.EmbedMethod = EmbedPdfDetails.EmbedMethods.AllDocsFromDir;
                    m_embedOnlyEclipseReports.IsEnabled = true;
                }
                else
                {
                    m_specificFilePanel.IsEnabled = false;
                    m_specificFolderPanel.IsEnabled = false;
                    m_embedOnlyEclipseReports.IsEnabled = false;
                    m_data.EmbedMethod = EmbedPdfDetails.EmbedMethods.DetermineRuntime;
                }
            }

            #region Private Members

            private readonly SolidColorBrush m_brushLightPanelBackground = new SolidColorBrush(new Color { A = 255, R = 234, G = 235, B = 236 });
            private readonly SolidColorBrush m_brushPanelBackground = new SolidColorBrush(new Color { A = 255, R = 57, G = 74, B = 89 });
            private readonly SolidColorBrush m_brushDarkText = new SolidColorBrush(new Color { A = 255, R = 57, G = 74, B = 89 });
            private readonly SolidColorBrush m_brushLightText = new SolidColorBrush(new Color { A = 255, R = 234, G = 235, B = 236 });

            private readonly RadioButton m_runtimeMethodRadioButton = new RadioButton();
            private readonly RadioButton m_specificFileMethodRadioButton = new RadioButton();
            private readonly RadioButton m_specificFolderMethodRadioButton = new RadioButton();

            /// <summary>
            /// Text in both boxes reaches m_data through the Data getter, not through change
            /// events.
            /// </summary>
            private readonly TextBox m_specificFilePathTextBox = new TextBox { Width = 400 };
            private readonly TextBox m_specificFolderPathTextBox = new TextBox { Width = 400 };

            /// <summary>
            /// Starts disabled; EmbedDocumentMethodRadiobutton_Checked toggles this panel and the
            /// folder panel.
            /// </summary>
            private readonly StackPanel m_specificFilePanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                IsEnabled = false
            };
            private readonly StackPanel m_specificFolderPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                IsEnabled = false
            };

            /// <summary>
            /// The single settings object for these details. Data hands out this same reference, so
            /// later edits in the view show up in it.
            /// </summary>
            readonly EmbedPdfDetails m_data = new EmbedPdfDetails();
            #endregion

            #region IDesignTimeDetails Members
            public Type[] IncomingType { get; set; }

            public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

            #region Copy Methods
            /// <summary>
            /// Always reports valid; no path is checked here.
            /// </summary>
            public bool IsContentValid
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Both methods are empty because handlers write into m_data immediately, leaving
            /// nothing to commit or roll back.
            /// </summary>
            public void SaveChanges()
            {
            }

            public void DiscardChanges()
            {
            }

            #endregion

            public Type DataType
            {
                get
                {
                    return typeof(EmbedPdfDetails);
                }
            }

            public UserControl View { get; set; }

            public object Data
            {
                get
                {
                    // Paths are refreshed from the text boxes at read time because no handler
                    // tracks their edits.
                    m_data.AllPdfsFromDirPath = m_specificFolderPathTextBox.Text;
                    m_data.SpecificFilePath = m_specificFilePathTextBox.Text;
                    return m_data;
                }
                set
                {
                    // Expects an EmbedPdfDetails. Paths and post-handling are copied straight into
                    // m_data, and the text boxes are updated to show them.
                    m_data.AllPdfsFromDirPath = (value as EmbedPdfDetails).AllPdfsFromDirPath;
                    m_specificFolderPathTextBox.Text = m_data.AllPdfsFromDirPath;
                    m_data.SpecificFilePath = (value as EmbedPdfDetails).SpecificFilePath;
                    m_specificFilePathTextBox.Text = m_data.SpecificFilePath;
                    m_data.EmbeddedPdfPostHandling = (value as EmbedPdfDetails).EmbeddedPdfPostHandling;
                    m_data.EmbedMethod = (value as EmbedPdfDetails).EmbedMethod;
                    // Checking a radio button raises Checked, whose handler sets the matching
                    // panel states and writes the same method back into m_data. A button that is
                    // already checked raises nothing, and the panels keep their current state.
                    if (m_data.EmbedMethod == EmbedPdfDetails.EmbedMethods.DetermineRuntime)
                    {
                        m_runtimeMethodRadioButton.IsChecked = true;
                    }
                    else if (m_data.EmbedMethod == EmbedPdfDetails.EmbedMethods.SpecificFile)
                    {
                        m_specificFileMethodRadioButton.IsChecked = true;
                    }
                    else if (m_data.EmbedMethod == EmbedPdfDetails.EmbedMethods.AllDocsFromDir)
                    {
                        m_specificFolderMethodRadioButton.IsChecked = true;
                        // Set directly as well, so the box is enabled even when the folder button
                        // was already checked and raised no event.
                        m_embedOnlyEclipseReports.IsEnabled = true;
                    }

                    // The check box follows the loaded flag. Its Checked and Unchecked handlers are
                    // what copy the flag into m_data.
                    if ((value as EmbedPdfDetails).EmbedOnlyEclipsePdfReports)
                    {
                        m_embedOnlyEclipseReports.IsChecked = true;
                    }
                    else
                    {
                        m_embedOnlyEclipseReports.IsChecked = false;
                    }

                    // m_data already holds the loaded value, so checking a button only updates the
                    // view; its handler then writes the same value again.
                    if (m_data.EmbeddedPdfPostHandling == EmbedPdfDetails.EmbeddedPdfPostHandlings.DoNothing)
                    {
                        m_doNothingPostHandlingRadioButton.IsChecked = true;
                    }
                    else if (m_data.EmbeddedPdfPostHandling == EmbedPdfDetails.EmbeddedPdfPostHandlings.Delete)
                    {
                        m_deletePostHandlingRadioButton.IsChecked = true;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Settings saved as XML under the root name "DetailsData". XmlSerializer needs the public
        /// parameterless constructor to recreate this object.
        /// </summary>
        [XmlRoot("DetailsData")]
        [Serializable]
        public class EmbedPdfDetails
        {
            public EmbedPdfDetails()
            {
            }

            public bool EmbedOnlyEclipsePdfReports { get; set; }

            public EmbedMethods EmbedMethod { get; set; }

            public string SpecificFilePath { get; set; }

            public string AllPdfsFromDirPath { get; set; }

            public EmbeddedPdfPostHandlings EmbeddedPdfPostHandling { get; set; }

            /// <summary>
            /// DetermineRuntime is the zero value, so a newly built EmbedPdfDetails defaults to it;
            /// likewise DoNothing below.
            /// </summary>
            public enum EmbedMethods
            {
                DetermineRuntime,
                SpecificFile,
                AllDocsFromDir
            }

            public enum EmbeddedPdfPostHandlings
            {
                DoNothing,
                Delete
            }
        }
    }
}
