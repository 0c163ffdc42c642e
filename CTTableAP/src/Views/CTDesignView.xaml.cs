using System.Windows;
using System.Windows.Controls;

namespace CTTableAP.Views
{
    /// <summary>
    /// Interaction logic for CTDesignView.xaml
    /// </summary>
    public partial class CTDesignView : UserControl
    {
        public CTDesignView()
        {
            InitializeComponent();
        }
    }
}
