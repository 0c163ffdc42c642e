using System.Windows;
using System.Windows.Controls;

namespace StructureDetailAP.Views
{
    /// <summary>
    /// Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView : UserControl
    {
        /// <summary>
        /// Builds the report block from the XAML; its bindings come from the DataContext set by the
        /// caller.
        /// </summary>
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
