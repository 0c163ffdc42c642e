/*
 * Code-behind for the per-structure view; Execute gives it a StructureTableViewModel holding one
 * structure's values.
 */
using System.Windows;
using System.Windows.Controls;

namespace StructureDetailAP
{
    /// <summary>
    /// Interaction logic for StructureDetailView.xaml
    /// </summary>
    public partial class StructureDetailView : UserControl
    {
        public StructureDetailView()
        {
            InitializeComponent();
        }
    }
}
