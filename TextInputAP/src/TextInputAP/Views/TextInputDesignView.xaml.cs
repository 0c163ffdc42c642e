/*
 * Code-behind for the design-time editor control; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TextInputAP.Views
{
    /// <summary>
    /// Interaction logic for TextInputDesignView.xaml
    /// </summary>
    public partial class TextInputDesignView : UserControl
    {
        public TextInputDesignView()
        {
            InitializeComponent();
        }
    }
}
