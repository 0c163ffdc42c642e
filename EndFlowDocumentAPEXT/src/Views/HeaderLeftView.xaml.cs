/*
 * Code-behind that only loads this view's XAML markup, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace EndFlowDocumentAPEXT.Views
{
    public partial class HeaderLeftView : UserControl
    {
        public HeaderLeftView()
        {
            InitializeComponent();
        }
    }
}
