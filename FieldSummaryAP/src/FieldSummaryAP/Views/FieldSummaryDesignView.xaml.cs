/*
 * Code-behind that only initializes the XAML layout for the design view.
 */
namespace FieldSummaryAP.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class FieldSummaryDesignView : UserControl
    {
        public FieldSummaryDesignView()
        {
            InitializeComponent();
        }
    }
}
