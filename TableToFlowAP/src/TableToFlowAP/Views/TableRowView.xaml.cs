using System.Windows.Controls;

namespace TableToFlowAP.Views
{
  /// <summary>
  /// Interaction logic for TableRowView.xaml
  /// </summary>
  public partial class TableRowView : UserControl
  {
    /// <summary>
    /// View for one table row; expects a RowModel as DataContext.
    /// </summary>
    public TableRowView()
    {
      InitializeComponent();
    }
  }
}
