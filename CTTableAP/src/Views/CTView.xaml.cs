using System.Windows;
using System.Windows.Controls;

namespace CTTableAP.Views
{
    /// <summary>
    /// Interaction logic for CTView.xaml
    /// </summary>
    public partial class CTView : UserControl
    {
        public CTView()
        {
            InitializeComponent();
        }
    }
}
