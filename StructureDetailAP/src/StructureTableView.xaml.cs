/*
 * Code-behind for the table view that Execute places once before the per-structure views, bound to
 * a model holding only flags.
 */
using System.Windows;
using System.Windows.Controls;

namespace StructureDetailAP
{
    /// <summary>
    /// Interaction logic for StructureTableView.xaml
    /// </summary>
    public partial class StructureTableView : UserControl
    {
        public StructureTableView()
        {
            InitializeComponent();
        }
    }
}
