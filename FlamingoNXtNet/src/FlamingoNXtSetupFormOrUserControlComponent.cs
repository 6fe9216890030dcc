/*
 * Localizes a user control when it loads: assigning AttachedToUserControl moves the Load handler
 * to the new control, and the handler skips localization while the component is in design mode.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Sets up the user control it is attached to: localizes it when it loads.
  /// </summary>
  public class FlamingoNXtSetupFormOrUserControlComponent : Component
  {
    private UserControl m_user_control;

    public FlamingoNXtSetupFormOrUserControlComponent(IContainer container)
    {
      if (null != container)
        container.Add(this);
    }

    public UserControl AttachedToUserControl
    {
      get { return m_user_control; }
      set
      {
        // Unhooking the previous control first keeps a replaced control from still being localized
        // by this component; assigning null only detaches.
        if (null != m_user_control)
          m_user_control.Load -= UserControl_Load;
        m_user_control = value;
        if (null != m_user_control)
          m_user_control.Load += UserControl_Load;
      }
    }

    private void UserControl_Load(object sender, EventArgs e)
    {
      if (!DesignMode)
        Rhino.UI.Localize.LocalizeForm((Control)sender);
    }
  }
}
