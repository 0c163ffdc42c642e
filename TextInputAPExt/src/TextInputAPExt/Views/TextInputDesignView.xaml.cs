/*
 * Code-behind for the design-time editor control. InitializeComponent loads its XAML, and the View
 * getter in TextInputDesignTimeDetails creates it once with TextInputVM as its DataContext.
 */
using StructureDetailAP.ViewModels;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows;
using Window = System.Windows.Window;
using CYNOTEC.TPS.VisualScripting.ElementInterface; // used for IDesignTimeDetails
using TextInputAPExt.ViewModel;
using System.Windows.Controls;
using TextInputAPExt.Handlers;
using FontWeights = System.Windows.FontWeights;


namespace TextInputAPExt.Views
{
    /// <summary>
    /// Interaction logic for TextInputDesignView.xaml
    /// </summary>
    public partial class TextInputDesignView : System.Windows.Controls.UserControl
    {
        public TextInputDesignView()
        {
            InitializeComponent();
        }
    }
}
