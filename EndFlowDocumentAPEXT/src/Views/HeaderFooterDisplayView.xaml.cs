/*
 * Code-behind for the band view; it only loads its XAML, and callers set its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace EndFlowDocumentAPEXT.Views
{
    public partial class HeaderFooterDisplayView : UserControl
    {
        public HeaderFooterDisplayView()
        {
            this.InitializeComponent();
        }
    }
}
