using ImageInsertAP.ViewModels;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace ImageInsertAP.Views
{
    /// <summary>
    /// Interaction logic for ImageInsertDesignView.xaml
    /// </summary>
    public partial class ImageInsertDesignView : UserControl
    {
        /// <summary>
        /// Constructor for the image insert design view
        /// </summary>
        public ImageInsertDesignView()
        {
            // Loads the XAML; its bindings resolve against the ImageInsertViewModel set as
            // DataContext.
            InitializeComponent();
        }
    }
}
