using System;
using System.Windows.Forms;

namespace FlamingoNXtNetInteropServices
{
  /// <summary>The window messages the plug-in sends, done through WinForms (no Win32 under Mono).</summary>
  public static class NativeMethods
  {
    /// <summary>
    /// Queues the message for the window with the handle: its window procedure gets it from its
    /// thread's message loop. False when no WinForms window has the handle.
    /// </summary>
    public static bool PostMessage(IntPtr hWnd, uint msg, int wParam, IntPtr lParam)
    {
      Control target = Control.FromHandle(hWnd);
      if (null == target || !target.IsHandleCreated)
        return false;
      Message m = Message.Create(hWnd, (int)msg, (IntPtr)wParam, lParam);
      target.BeginInvoke((MethodInvoker)delegate { target.WindowTarget.OnMessage(ref m); });
      return true;
    }
  }
}
