/*
 * A button that works as a two-state lock toggle, showing a locked or unlocked image that also
 * reflects the enabled state. Each click flips Checked, and CheckedChanged is raised only when the
 * value really changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  public class FlamingoNXtLockButton : Button
  {
    private IContainer components = null;
    /// <summary>
    /// The button starts out locked.
    /// </summary>
    protected bool m_bChecked = true;

    public event EventHandler CheckedChanged;

    public FlamingoNXtLockButton()
    {
      BackgroundImageLayout = ImageLayout.Stretch;
      BackgroundImage = LockedButtonImage;
      InitializeComponent();
    }

    public bool Checked
    {
      get { return m_bChecked; }
      // The image is refreshed on every set, but the event fires only on an actual change, so
      // setting the same value twice raises it once at most.
      set
      {
        bool bOldValue = m_bChecked;
        m_bChecked = value;
        BackgroundImage = LockedButtonImage;
        if (bOldValue != m_bChecked && null != CheckedChanged)
          CheckedChanged(this, new EventArgs());
      }
    }

    private Image LockedButtonImage
    {
      get
      {
        if (m_bChecked)
        {
          if (!Enabled)
            return FlamingoNXtNet.Properties.Resources.LockedDisabled32x32;
          return FlamingoNXtNet.Properties.Resources.Locked32x32;
        }
        if (!Enabled)
          return FlamingoNXtNet.Properties.Resources.UnLockedDisabled32x32;
        return FlamingoNXtNet.Properties.Resources.UnLocked32x32;
      }
    }

    /// <summary>
    /// The image is refreshed when the enabled state changes, so the disabled variants are shown.
    /// </summary>
    protected override void OnEnabledChanged(EventArgs e)
    {
      BackgroundImage = LockedButtonImage;
      base.OnEnabledChanged(e);
    }

    protected override void OnClick(EventArgs e)
    {
      // Click handlers run before the state flips, so they see the old Checked value, while
      // CheckedChanged handlers see the new one.
      base.OnClick(e);
      Checked = !Checked;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
    }
  }
}
