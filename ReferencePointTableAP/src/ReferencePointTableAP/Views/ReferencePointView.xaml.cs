/*
 * Code-behind for the report table; Execute sets its DataContext to ReferencePointViewModel.
 */
using ReferencePointTableAP.ViewModels;
using System.Windows.Controls;

namespace ReferencePointTableAP.Views
{
    public partial class ReferencePointView : UserControl
    {
        public ReferencePointView()
        {
            InitializeComponent();
        }
    }
}
