using ImageInsertAP.ViewModels;
using System.Windows.Controls;

namespace ImageInsertAP.Views
{
    /// <summary>
    /// Interaction logic for ImageView.xaml
    /// </summary>
    public partial class ImageView : UserControl
    {
        /// <summary>
        /// Constructor for the image view
        /// </summary>
        public ImageView()
        {
            // Bindings resolve against the ImageViewModel set as DataContext in Execute.
            InitializeComponent();
        }
    }
}
