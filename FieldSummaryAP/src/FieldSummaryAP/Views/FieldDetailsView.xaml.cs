/*
 * Code-behind that only loads the XAML for the field table, whose data comes from its DataContext.
 */
namespace FieldSummaryAP.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FieldDetailsView.xaml
    /// </summary>
    public partial class FieldDetailsView : UserControl
    {
        public FieldDetailsView()
        {
            InitializeComponent();
        }
    }
}
