using System.Windows.Controls;

namespace StructureDetailAP.Views
{
    /// <summary>
    /// Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView : UserControl
    {
        /// <summary>
        /// Code-behind for the message block used for headers and error notes.
        /// </summary>
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
