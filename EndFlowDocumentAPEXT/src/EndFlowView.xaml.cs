/*
 * Code-behind for the settings view; it only loads the XAML, and the design-time details set the
 * live settings as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using CYNOTEC.TPS.Common.Model.Types;
using System.Windows.Interop;

namespace EndFlowDocumentAPEXT
{
    /// <summary>interaction logic for EndFlowView.xaml</summary>
    public partial class EndFlowView : UserControl
    {
        public EndFlowView()
        {
            this.InitializeComponent();
        }
    }
}
