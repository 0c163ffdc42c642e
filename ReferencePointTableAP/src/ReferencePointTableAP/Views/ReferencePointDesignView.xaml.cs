/*
 * Code-behind for the design panel; ReferencePointDesignDetails.View sets its DataContext to the
 * checkbox view model.
 */
using ReferencePointTableAP.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ReferencePointTableAP.Views
{
    public partial class ReferencePointDesignView : UserControl
    {
        public ReferencePointDesignView()
        {
            InitializeComponent();
        }
    }
}
