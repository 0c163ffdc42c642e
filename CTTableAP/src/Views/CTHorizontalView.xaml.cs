using System.Windows;
using System.Windows.Controls;

namespace CTTableAP.Views
{
    /// <summary>
    /// Interaction logic for cthorizontalview.xaml
    /// </summary>
    public partial class CTHorizontalView : UserControl
    {
        public CTHorizontalView()
        {
            InitializeComponent();
        }
    }
}
