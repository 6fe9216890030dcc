using System;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Notes an Escape key press while enabled. A message filter of the application's message loop
  /// does the job of a keyboard hook, so it sees keys pressed in the host's windows while the loop
  /// runs (RhinoApp().Wait).
  /// </summary>
  public class FlamingoNXtEscapeKeyDownHook : IMessageFilter, IDisposable
  {
    private const int WM_KEYDOWN = 0x0100;
    private bool m_bEnabled;

    public bool EscapeKeyPressed { get; set; }

    public void Enable()
    {
      if (!m_bEnabled)
        Application.AddMessageFilter(this);
      m_bEnabled = true;
    }

    public void Disable()
    {
      if (m_bEnabled)
        Application.RemoveMessageFilter(this);
      m_bEnabled = false;
    }

    public void Dispose()
    {
      Disable();
    }

    bool IMessageFilter.PreFilterMessage(ref Message m)
    {
      if (WM_KEYDOWN == m.Msg && Keys.Escape == (Keys)(int)m.WParam)
        EscapeKeyPressed = true;
      return false;
    }
  }
}
