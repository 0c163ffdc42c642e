using System.Windows.Controls;

namespace StructureDetailAP.Views
{
  /// <summary>
  /// Interaction logic for MessageView.xaml
  /// </summary>
  public partial class MessageView : UserControl
  {
    /// <summary>
    /// View for a single message; its XAML binds to a MessageViewModel set as DataContext.
    /// </summary>
    public MessageView()
    {
      InitializeComponent();
    }
  }
}
