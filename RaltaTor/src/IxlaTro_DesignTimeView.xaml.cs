/*
 * Code-behind for the settings panel; it only loads the XAML layout, and its creator assigns the
 * data context.
 */
using System.Windows.Controls;

namespace RaltaTor
{
    /// <summary>
    /// Interaction logic for IxlaTro_DesignTimeView.xaml
    /// </summary>
    public partial class IxlaTro_DesignTimeView : UserControl
    {
        public IxlaTro_DesignTimeView()
        {
            InitializeComponent();
        }
    }
}
