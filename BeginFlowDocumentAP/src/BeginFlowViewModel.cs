/*
 * Holds the editable page and font settings for the flow-document view and keeps page width and
 * height consistent with the chosen orientation. Setting SelectedLayout swaps width and height
 * when they contradict it, and PageHeight and PageWidth raise PropertyChanged so bound controls
 * follow. SetDefaultFontDetails and UpdateDocument mirror the settings into a text file in a
 * Resources/Temp folder beside the assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BeginFlowDocumentAP
{

    public class BeginFlowViewModel : INotifyPropertyChanged

    {
        #region Properties and Attributes
        /// <summary>
        /// Resolved beside the executing assembly, not the working directory; the file's existence
        /// is not checked.
        /// </summary>
        public string LogoPath { get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources","OBDAVIA LOGO White.png"); } }

        internal string tempDirectory
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "Temp");
            }
        }

        /// <summary>
        /// Neither font property raises PropertyChanged, so values set in code are not pushed to
        /// bound controls.
        /// </summary>
        public string SelectedFontStyle { get { return _selectedFontStyle; } set { _selectedFontStyle = value; } }
        private string _selectedFontStyle;

        public int SelectedFontSize { get { return _selectedFontSize; } set { _selectedFontSize = value; } }
        private int _selectedFontSize;

        public int PageHeight { get { return _pageHeight; } set { _pageHeight = value; OnPropertyChanged("PageHeight"); } }
        private int _pageHeight;

        public int PageWidth { get { return _pageWidth; } set { _pageWidth = value; OnPropertyChanged("PageWidth"); } }
        private int _pageWidth;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SelectedLayout
        {
            get
            {
                return _selectedLayout;
            }
            set
            {
                _selectedLayout = value;
                // Only a layout assignment re-checks orientation; setting width or height later
                // does not, and SelectedLayout itself raises no change notice.
                UpdateDocumentSize();
            }
        }
        private string _selectedLayout;

        #endregion
        public void UpdateDocumentSize()
        {
            // Skipped while either size is zero or the layout is empty, as on a fresh model;
            // unknown layout strings and equal sides leave the size unchanged.
            if (PageHeight > 0 && PageWidth > 0 && !String.IsNullOrEmpty(SelectedLayout))
            {
                if (SelectedLayout == "Portrait")
                {
                    // Example: Portrait with width 1056, height 816 becomes width 816, height
                    // 1056; each assignment raises its own PropertyChanged.
                    if (PageWidth > PageHeight)
                    {
                        int h = PageHeight;
                        int w = PageWidth;
                        PageWidth = h;
                        PageHeight = w;

                    }
                }
                else if (SelectedLayout == "Landscape")
                {
                    if (PageHeight > PageWidth)
                    {
                        int w = PageHeight;
                        int h = PageWidth;
                        PageWidth = w;
                        PageHeight = h;
                    }
                }
            }

        }
        public List<string> FontStyles { get; set; }
        public List<int> FontSizes { get; set; }
        public List<string> Layouts { get; set; }
        public BeginFlowViewModel()
        {
            FontStyles = new List<string> { "Franklin Gothic", "Calibri", "Segoe UI", "Times New Roman", "Arial" };
            // The lists are unsorted; each first entry is the default, giving 12, Franklin Gothic
            // and Landscape.
            FontSizes = new List<int> { 12, 9, 10, 11, 14, 16 };
            Layouts = new List<string> { "Landscape", "Portrait" };


        }

        public void OnPropertyChanged(string v)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(v));
            }
        }

        public void SetDefaultFontDetails()
        {
            SelectedFontSize = FontSizes.First();
            SelectedFontStyle = FontStyles.First();
            SelectedLayout = Layouts.First();
            // Whatever swap the layout assignment made, these fixed values leave the page 1056
            // wide by 816 high.
            PageHeight = 816;
            PageWidth = 1056;
            UpdateDocument();
        }
        /// <summary>
        /// Overwrites DocumentDetails.txt on each call with five key:value lines, e.g. Width:1056
        /// and FontFamily:Franklin Gothic; a null layout or family is written as an empty value.
        /// </summary>
        internal void UpdateDocument()
        {
            if (!Directory.Exists(tempDirectory))
            {
                // Also creates a missing Resources parent folder.
                Directory.CreateDirectory(tempDirectory);
            }
            using (StreamWriter outputFile = new StreamWriter(Path.Combine(tempDirectory, "DocumentDetails.txt")))
            {
                outputFile.WriteLine(string.Format("Width:{0}",PageWidth));
                outputFile.WriteLine(string.Format("Height:{0}", PageHeight));
                outputFile.WriteLine("Layout:" + SelectedLayout);
                outputFile.WriteLine(string.Format("FontSize:{0}", SelectedFontSize));
                outputFile.WriteLine("FontFamily:"+ SelectedFontStyle);
            }
        }

    }
}
