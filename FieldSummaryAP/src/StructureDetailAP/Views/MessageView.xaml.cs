namespace StructureDetailAP.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView : UserControl
    {
        /// <summary>
        /// Code-behind for a message panel; the text and size come from its DataContext, a
        /// MessageViewModel.
        /// </summary>
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
