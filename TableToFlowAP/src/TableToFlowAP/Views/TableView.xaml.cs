using System.Windows.Controls;

namespace TableToFlowAP.Views
{
  /// <summary>
  /// Interaction logic for TableView.xaml
  /// </summary>
  public partial class TableView : UserControl
  {
    /// <summary>
    /// View for one table; expects a TableViewModel as DataContext.
    /// </summary>
    public TableView()
    {
      InitializeComponent();
    }
  }
}
