using System.Windows;
using System.Windows.Controls;

namespace CTTableAP.Views
{
    /// <summary>
    /// Interaction logic for CTHorizontalView.xaml
    /// </summary>
    public partial class CTHorizontalView : UserControl
    {
        public CTHorizontalView()
        {
            InitializeComponent();
        }
    }
}
