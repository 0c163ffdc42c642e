/*
 * Code-behind for the design-time editor control. It only loads its XAML, and
 * StructureDesignDetails.View assigns the StructureDetailsViewModel it shows as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Annotations.Storage;
using System.Windows.Controls.Primitives;

namespace StructureDetailAP
{
    /// <summary>
    /// Interaction logic for StructureDesignView.xaml
    /// </summary>
    public partial class StructureDesignView : UserControl
    {
        public StructureDesignView()
        {
            InitializeComponent();
        }
    }
}
