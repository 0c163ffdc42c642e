using System.Windows.Controls;

namespace FieldDRRAP.Views
{
    /// <summary>
    /// Up to four reference images with their beam titles, bound to a DRRDisplayViewModel.
    /// </summary>
    public partial class DRRView : UserControl
    {
        public DRRView()
        {
            InitializeComponent();
        }
    }
}
