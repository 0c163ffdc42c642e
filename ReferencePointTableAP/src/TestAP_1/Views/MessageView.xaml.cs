using System.Windows.Controls;

namespace TestAP_1.Views
{
    /// <summary>
    /// Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView : UserControl
    {
        /// <summary>
        /// Shows the Message text of its data context at the FontSize given there.
        /// </summary>
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
