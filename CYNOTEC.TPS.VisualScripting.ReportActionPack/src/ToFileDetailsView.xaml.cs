/*
 * Code-behind for a view that collects a destination folder and a file-name prefix. Both values
 * are exposed as change-notifying properties. The folder can be typed or picked with a WinForms
 * folder dialog that reopens at the folder last chosen. Typing into either text box recolours it
 * red when the text holds characters not allowed in that kind of name. The colour is the only
 * effect of that check, and the property values are still set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Environment = System.Environment;
using TextBox = System.Windows.Controls.TextBox;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    /// <summary>
    ///     Interaction logic for ToFileDetailsView.xaml
    /// </summary>
    public partial class ToFileDetailsView : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so the last chosen folder is shared by every instance of this view in the
        /// process.
        /// </summary>
        private static string sm_previousFolder;
        private readonly char[] m_invalidFileNameCharacters;
        private char[] m_invalidFolderNameCharacters;
        private string m_folderPath = "";
        private string m_fileNamePrefix = "";

        public ToFileDetailsView()
        {
            InitializeComponent();
            m_invalidFileNameCharacters = Path.GetInvalidFileNameChars();
            SetAllInvalidFolderNameCharacters();
        }

        /// <summary>
        /// Folder text may hold `\` and `:` (for example `C:\Reports`), so the path-character set
        /// is used and only `*`, `/` and `?` are added to it. With this, `C:\a*b` is flagged.
        /// </summary>
        private void SetAllInvalidFolderNameCharacters()
        {
            char[] pathChars = Path.GetInvalidPathChars();
            char[] allCars = {'*', '/', '?'};
            m_invalidFolderNameCharacters = new char[pathChars.Length + allCars.Length];
            Array.Copy(pathChars, m_invalidFolderNameCharacters, pathChars.Length);
            Array.Copy(allCars, 0, m_invalidFolderNameCharacters, pathChars.Length, allCars.Length);
        }

        private void BrowseFolderButtonClick(object sender, RoutedEventArgs e)
        {
            var dir = GetDestinationDir();
            // An empty result means the dialog was cancelled, and the current `FolderPath` is then
            // left as it was.
            if (dir != string.Empty)
            {
                FolderPath = dir;
            }
        }

        private static string GetDestinationDir()
        {
            // On first use the dialog starts in the user's Personal (Documents) folder.
            if (sm_previousFolder == null)
            {
                sm_previousFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = sm_previousFolder;
                // A cancelled dialog leaves the remembered folder unchanged.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return string.Empty;
                sm_previousFolder = dialog.SelectedPath;
                return dialog.SelectedPath;
            }
        }

        public string FolderPath
        {
            get
            {
                return m_folderPath;
            }
            set
            {
                m_folderPath = value;
                OnPropertyChanged();
            }
        }

        public string FileNamePrefix
        {
            get
            {
                return m_fileNamePrefix;
            }
            set
            {
                m_fileNamePrefix = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// `CallerMemberName` fills in the name of the calling property setter, so the setters pass
        /// no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool IsFileNameValid(string filename)
        {
            // Valid only if no invalid file-name character occurs. For example, `a/b` fails
            // because `/` is never allowed in a file name. An empty string passes.
            return m_invalidFileNameCharacters.All(a => !filename.Contains(a));
        }

        private bool IsFolderPathValid(string path)
        {
            return m_invalidFolderNameCharacters.All(a => !path.Contains(a));
        }

        private void Prefix_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox tb))
            {
                return;
            }
            // Only the background is changed. Red marks an invalid prefix and white marks a valid
            // one.
            tb.Background = IsFileNameValid(tb.Text) ? Brushes.White : Brushes.Red;
        }

        private void FolderPathTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox tb))
            {
                return;
            }
            // Uses the folder character set built in `SetAllInvalidFolderNameCharacters`, not the
            // file-name set used for the prefix.
            var ret = IsFolderPathValid(tb.Text);
            tb.Background = ret ? Brushes.White : Brushes.Red;
        }
    }
}
