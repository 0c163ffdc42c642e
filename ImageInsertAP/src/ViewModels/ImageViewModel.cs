/*
 * Carries one saved image setting to the report view. The constructor copies the source, size and
 * alignment string from ImageInsertDetails once and converts the string to a WPF
 * HorizontalAlignment. Its properties raise no change notifications.
 */
using System.Windows;

namespace ImageInsertAP.ViewModels
{
    public class ImageViewModel
    {
        private string _imageSource;
        private int _imageWidth;
        private int _imageHeight;
        private HorizontalAlignment _alignment;
        public string ImageSource { get { return _imageSource; } set {  _imageSource = value; } }
        public int ImageWidth { get { return _imageWidth; } set {  _imageWidth = value; } }
        public int ImageHeight { get { return _imageHeight; } set {  _imageHeight = value; } }

        public HorizontalAlignment Alignment { get { return _alignment; } set {  _alignment = value; } }

        public ImageViewModel(ImageInsertDesignViewModel.ImageInsertDetails imageDetails)
        {
            ImageSource = imageDetails.ImageSource;
            ImageHeight = imageDetails.ImageHeight;
            ImageWidth = imageDetails.ImageWidth;
            // Only exactly "Left" or "Right" selects that side; any other value, including null,
            // becomes Center.
            Alignment = imageDetails.Alignment == "Left" ? HorizontalAlignment.Left : imageDetails.Alignment == "Right" ? HorizontalAlignment.Right : HorizontalAlignment.Center;
        }
    }
}
