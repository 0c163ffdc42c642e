/*
 * Backs one header or footer band: the left and right corner content, built from the patient info
 * and each side's design, and the band width. Only PageWidth raises a change notification; page
 * number and date text on the contents are set by the caller after construction.
 */
using EndFlowDocumentAPEXT.Models;
using System.ComponentModel;

namespace EndFlowDocumentAPEXT.ViewModels
{
    public class HeaderFooterDisplayViewModel : INotifyPropertyChanged
    {
        public HeaderFooterContentModel LeftContent { get; set; }
        public HeaderFooterContentModel RightContent { get; set; }

        private double _pageWidth;

        public event PropertyChangedEventHandler PropertyChanged;

        public double PageWidth
        {
            get
            {
                return _pageWidth;
            }
            set
            {
                _pageWidth = value;
                OnPropertyChanged("PageWidth");
            }
        }

        public void OnPropertyChanged(string v)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(v));
            }
        }

        /// <summary>
        /// Each side gets its own content model, so left and right can show different fields.
        /// </summary>
        public HeaderFooterDisplayViewModel(HeaderInfo info, HeaderFooterDesignModel leftContent, HeaderFooterDesignModel rightContent)
        {
            LeftContent = new HeaderFooterContentModel(info, leftContent);
            RightContent = new HeaderFooterContentModel(info, rightContent);

        }
    }
}
