/*
 * Code-behind for the landscape user control; its constructor only loads the XAML layout, which
 * shows the plot title and the three slice images.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Interop;

using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using ScottPlot;
using ScottPlot.Drawing;
using ScottPlot.Plottable;

namespace RaltaTor
{
    public partial class LandscapeView : UserControl
    {
        public LandscapeView()
        {
            InitializeComponent();
        }
    }
    
}
