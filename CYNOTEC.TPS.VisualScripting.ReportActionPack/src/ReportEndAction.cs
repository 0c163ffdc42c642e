/*
 * Declares a callback taking a WPF window and untyped end-action data.
 */
using System.Windows;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  internal delegate void ReportEndAction(Window wnd, object endActionData);
}
