/*
 * Declares P/Invoke signatures for user32 functions that read a window's class name, find a child
 * window by class or title, and get a window's screen rectangle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  static class NativeMethods
  {
    /// <summary>
    /// SetLastError lets callers read Marshal.GetLastWin32Error after a failure, which this
    /// function signals by returning 0.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

    internal class User32
    {
      /// <summary>
      /// Sequential layout keeps the native RECT field order; the marshaller fills the readonly
      /// fields.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      public struct Rect
      {
        public readonly int left;
        public readonly int top;
        public readonly int right;
        public readonly int bottom;
      }

      [DllImport("user32.dll")]
      public static extern bool GetWindowRect(IntPtr hWnd, ref Rect rect);
    }
  }
}
