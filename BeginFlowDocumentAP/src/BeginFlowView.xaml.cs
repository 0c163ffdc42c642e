/*
 * Code-behind for the settings view; its constructor only loads the controls defined in markup.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;




namespace BeginFlowDocumentAP
{
  public partial class BeginFlowView : UserControl
  {
    public BeginFlowView()
    {
      InitializeComponent();
    }
  }
}
