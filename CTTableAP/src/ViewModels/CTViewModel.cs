/*
 * Builds the display values for one CT image table from an Image and the CTDetails flags. The
 * constructor does all the work once: it formats each image attribute as a string, using "-" for
 * missing or too-short values, then sets a row height and a column width for each field, so a
 * hidden field gets zero size in either layout. The element sets this object as the DataContext of
 * the vertical or horizontal view. GetImageOrientation turns the patient orientation enum into a
 * short label.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;

namespace CTTableAP.ViewModels
{
    public class CTViewModel
    {
        private Image ctImage;
        private string ctId;
        private string ctName;
        private string ctDescription;
        private string ctSeriesId;
        private string ctImageType;
        private string ctAcquisitionDateTime;
        private string ctNumberOfSlices;
        private string ctSliceResolution;
        private string ctSliceSize;
        private string _ctOrientation;
        private string _imagingDeviceId;

        /// <summary>
        /// The height every shown row gets; hidden rows get 0.
        /// </summary>
        private const int rowHeight = 30;

        /// <summary>
        /// CtImage and the string properties that follow raise PropertyChanged when set;
        /// CTOrientation and ImagingDeviceId have plain setters.
        /// </summary>
        public Image CtImage
        {
            get { return ctImage; }
            set
            {
                ctImage = value;
                OnPropertyChanged("CtImage");
            }
        }
        public string CtId
        {
            get { return ctId; }
            set
            {
                ctId = value;
                OnPropertyChanged("CtId");
            }
        }

        public string CtName
        {
            get { return ctName; }
            set
            {
                ctName = value;
                OnPropertyChanged("CtName");
            }
        }

        public string CtDescription
        {
            get { return ctDescription; }
            set
            {
                ctDescription = value;
                OnPropertyChanged("CtDescription");
            }
        }

        public string CtSeriesId
        {
            get { return ctSeriesId; }
            set
            {
                ctSeriesId = value;
                OnPropertyChanged("CtSeriesId");
            }
        }

        public string CtImageType
        {
            get { return ctImageType; }
            set
            {
                ctImageType = value;
                OnPropertyChanged("CtImageType");
            }
        }

        public string CtAcquisitionDateTime
        {
            get { return ctAcquisitionDateTime; }
            set
            {
                ctAcquisitionDateTime = value;
                OnPropertyChanged("CtAcquisitionDateTime");
            }
        }

        public string CtNumberOfSlices
        {
            get { return ctNumberOfSlices; }
            set
            {
                ctNumberOfSlices = value;
                OnPropertyChanged("CtNumberOfSlices");
            }
        }

        public string CtSliceResolution
        {
            get { return ctSliceResolution; }
            set
            {
                ctSliceResolution = value;
                OnPropertyChanged("CtSliceResolution");
            }
        }

        public string CtSliceSize
        {
            get { return ctSliceSize; }
            set
            {
                ctSliceSize = value;
                OnPropertyChanged("CtSliceSize");
            }
        }

        public string CTOrientation
        {
            get { return _ctOrientation; }
            set { _ctOrientation = value; }
        }

        public string ImagingDeviceId
        {
            get { return _imagingDeviceId; }
            set { _imagingDeviceId = value; }
        }

        /// <summary>
        /// One width per field, in this order: Id, Name, Description, Series Id, Image Type,
        /// Acquisition Date Time, Number Of Slices, Slice Resolution, Slice Size, Patient
        /// Orientation, Imaging Device.
        /// </summary>
        public GridLength ColWidth1 { get; set; }
        public GridLength ColWidth2 { get; set; }
        public GridLength ColWidth3 { get; set; }
        public GridLength ColWidth4 { get; set; }
        public GridLength ColWidth5 { get; set; }
        public GridLength ColWidth6 { get; set; }
        public GridLength ColWidth7 { get; set; }
        public GridLength ColWidth8 { get; set; }
        public GridLength ColWidth9 { get; set; }
        public GridLength ColWidth10 { get; set; }
        public GridLength ColWidth11 { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Row heights for each field, either rowHeight or 0, set once in the constructor.
        /// </summary>
        public int CtIdHeight { get; set; }
        public int CtNameHeight { get; set; }
        public int CtDescriptionHeight { get; set; }
        public int CtSeriesIdHeight { get; set; }
        public int CtImageTypeHeight { get; set; }
        public int CtAcquisitionDateTimeHeight { get; set; }
        public int CtNumberOfSlicesHeight { get; set; }
        public int CtSliceResolutionHeight { get; set; }
        public int CtSliceSizeHeight { get; set; }
        public int CTOrientationHeight { get; set; }
        public int ImagingDeviceHeight { get; set; }

        /// <summary>
        /// All values are computed here from the image and the flags; they do not follow later
        /// changes to either.
        /// </summary>
        public CTViewModel(Image img, CTDesignViewModel.CTDetails ctDetails)
        {
            CtImage = img;
            // The length must be more than 1, so an empty Id and a one-character Id such as "A"
            // both show "-".
            CtId = img.Id.Length > 1 ? img.Id : "-";
            CtName = img.Name.Length > 1 ? img.Name : "-";
            CtNumberOfSlices = img.ZSize.ToString();
            // Only a null series Id becomes "-"; an empty string is kept as it is.
            CtSeriesId = img.Series.Id ?? "-";
            // Example: ZRes 2.5 gives "2.5 mm", with the number formatted by the current culture.
            CtSliceResolution = "" + img.ZRes + " mm";
            // Example: XSize 512 and YSize 512 give "512px X 512px".
            CtSliceSize = "" + img.XSize + "px X " + img.YSize + "px" ;
            CtDescription = img.Comment.Length > 1 ? img.Comment : "-" ;
            // The modality is taken from the series, not from the image.
            CtImageType = img.Series.Modality.ToString();
            // Date comes from the first single-slice image in the series; "-" if none exists.
            CtAcquisitionDateTime = img.Series.Images.Where(I => I.ZSize == 1).FirstOrDefault()?.CreationDateTime.ToString() ?? "-";
            CTOrientation = GetImageOrientation(img.ImagingOrientation);
            // Copied as it is, with no "-" substitute.
            ImagingDeviceId = img.Series.ImagingDeviceId;
            //set heights of rows
            CtIdHeight = ctDetails.bShowId ? rowHeight : 0;
            CtNameHeight = ctDetails.bShowName ? rowHeight : 0;
            CtNumberOfSlicesHeight = ctDetails.bShowNumberOfSlices ? rowHeight : 0;
            CtSeriesIdHeight = ctDetails.bShowSeriesId ? rowHeight : 0;
            CtSliceResolutionHeight = ctDetails.bShowSliceResolution ? rowHeight : 0;
            CtSliceSizeHeight = ctDetails.bShowSliceSize ? rowHeight : 0;
            CtDescriptionHeight = ctDetails.bShowDescription ? rowHeight : 0;
            CtImageTypeHeight = ctDetails.bShowImageType ? rowHeight : 0;
            CtAcquisitionDateTimeHeight = ctDetails.bShowAcquisitionDateTime ? rowHeight : 0;
            CTOrientationHeight = ctDetails.bPatientOrientation ? rowHeight : 0;
            ImagingDeviceHeight = ctDetails.bImagingDevice ? rowHeight : 0;

            //set width of row column
            ColWidth1 = ctDetails.bShowId ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            // Each shown field gets one star, so with three fields on, each visible column takes a
            // third of the width and the hidden ones take none.
            ColWidth2 = ctDetails.bShowName ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth3 = ctDetails.bShowDescription ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth4 = ctDetails.bShowSeriesId ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth5 = ctDetails.bShowImageType ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth6 = ctDetails.bShowAcquisitionDateTime ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth7 = ctDetails.bShowNumberOfSlices ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth8 = ctDetails.bShowSliceResolution ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth9 = ctDetails.bShowSliceSize ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth10 = ctDetails.bPatientOrientation ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            ColWidth11 = ctDetails.bImagingDevice ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
        }

        /// <summary>
        /// Maps the patient orientation enum to a display label, using abbreviations such as "HFS"
        /// for head-first supine and fuller words for the decubitus and sitting cases; any value
        /// not listed returns "Unknown".
        /// </summary>
        private string GetImageOrientation(PatientOrientation v)
        {
            switch(v)
            {
                case PatientOrientation.NoOrientation: return "No Orientation";
                case PatientOrientation.Sitting: return "Sitting";
                case PatientOrientation.FeetFirstDecubitusLeft: return "FF Decubitus Left";
                case PatientOrientation.FeetFirstDecubitusRight: return "FF Decubitus Right";
                case PatientOrientation.FeetFirstProne: return "FFP";
                case PatientOrientation.FeetFirstSupine: return "FFS";
                case PatientOrientation.HeadFirstDecubitusLeft: return "HF Decubitus Left";
                case PatientOrientation.HeadFirstDecubitusRight: return "HF Decubitus Right";
                case PatientOrientation.HeadFirstProne: return "HFP";
                case PatientOrientation.HeadFirstSupine: return "HFS";
                default: return "Unknown";
            }
        }
    }
}
