/*
 * Code-behind for the control that displays a MessageViewModel set as its DataContext; the
 * constructor only loads the XAML layout.
 */
using System.Windows.Controls;
using System.Windows;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using StructureDetailAP.ViewModels;


namespace StructureDetailAP.Views
{
    /// <summary>
    /// Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView : System.Windows.Controls.UserControl
    {
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
