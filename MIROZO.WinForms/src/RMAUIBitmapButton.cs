/*
 * Draws check boxes and radio buttons as bitmap push buttons. Each control creates an
 * RMAUIBitmapButtonHelper on itself. The helper hooks the control's mouse and focus events to
 * track hover, press and focus. Its DoOnPaint paints a button frame in the matching state with the
 * bitmap on top. When no usable bitmap is set, DoOnPaint returns false and the control falls back
 * to its normal painting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
  public class RMAUIBitmapButtonHelper
  {
    protected RMAUIBitmapRadioButton m_RadioButton = null;
    protected RMAUIBitmapCheckBox m_CheckBox = null;
    protected ButtonBase m__btn;

    protected Bitmap m_Bitmap = null;

    protected enum BitmapButtonState
    {
      bbs_normal,
      bbs_mouse_over,
      bbs_mouse_down,
    };

    protected BitmapButtonState m_bbsState = BitmapButtonState.bbs_normal;

    protected bool m_bGotFocus = false;

    /// <summary>
    /// The checked state is read only on an exact type match, so a subclass of either control gets
    /// neither reference and reads as unchecked.
    /// </summary>
    public RMAUIBitmapButtonHelper(ref ButtonBase btn)
    {
      System.Type t = null;

      m__btn = btn;
      m__btn.AutoSize = false;

      if (null != m__btn)
      {
        t = m__btn.GetType();
        if (t == typeof(RMAUIBitmapRadioButton))
          m_RadioButton = (RMAUIBitmapRadioButton)m__btn;
        else if (t == typeof(RMAUIBitmapCheckBox))
          m_CheckBox = (RMAUIBitmapCheckBox)m__btn;
      }

      m_btn.MouseDown += new MouseEventHandler(this.BitmapButton_MouseDown);
      m_btn.MouseUp += new MouseEventHandler(this.BitmapButton_MouseUp);
      m_btn.MouseEnter += new EventHandler(this.BitmapButton_MouseEnter);
      m_btn.MouseLeave += new EventHandler(this.BitmapButton_MouseLeave);
      m_btn.GotFocus += new EventHandler(this.BitmapButton_GotFocus);
      m_btn.LostFocus += new EventHandler(this.BitmapButton_LostFocus);
    }

    public bool IsButtonChecked()
    {
      if (null != m_RadioButton)
        return m_RadioButton.Checked;

      if (null != m_CheckBox)
        return m_CheckBox.Checked;

      return false;
    }

    protected System.Windows.Forms.ButtonBase m_btn
    {
      get { return m__btn; }
    }

    public Bitmap ButtonBitmap
    {
      get
      {
        return m_Bitmap;
      }

      set
      {
        m_Bitmap = value;
      }
    }

    /// <summary>
    /// Adds 4 pixels on each side, the same inset the focus rectangle uses in DoOnPaint. Without a
    /// bitmap it returns false and leaves the size unchanged.
    /// </summary>
    public bool SizeToBitmap()
    {
      if (null == ButtonBitmap)
        return false;

      m_btn.Size = new Size(ButtonBitmap.Width + 8, ButtonBitmap.Height + 8);
      return true;
    }

    protected void BitmapButton_MouseEnter(object sender, EventArgs e)
    {
      m_bbsState = BitmapButtonState.bbs_mouse_over;
    }

    protected void BitmapButton_MouseLeave(object sender, EventArgs e)
    {
      m_bbsState = BitmapButtonState.bbs_normal;
    }

    protected void BitmapButton_MouseDown(object sender, MouseEventArgs e)
    {
      m_bbsState = BitmapButtonState.bbs_mouse_down;
    }

    /// <summary>
    /// Release goes back to the hover state; MouseLeave later sets it to normal.
    /// </summary>
    protected void BitmapButton_MouseUp(object sender, MouseEventArgs e)
    {
      m_bbsState = BitmapButtonState.bbs_mouse_over;
    }

    void BitmapButton_GotFocus(object sender, EventArgs e)
    {
      m_bGotFocus = true;
    }

    void BitmapButton_LostFocus(object sender, EventArgs e)
    {
      m_bGotFocus = false;
    }

    public bool DoOnPaint(PaintEventArgs pevent)
    {
      if (null == m_Bitmap || m_Bitmap.Size.Width < 1 || m_Bitmap.Size.Height < 1)
        return false;

      pevent.Graphics.Clear(SystemColors.ButtonFace);

      ButtonState bst = ButtonState.Flat;

      // A press draws the button sunken, and hover draws it raised even when checked. Otherwise it
      // is flat, or sunken when checked.
      switch (m_bbsState)
      {
        case BitmapButtonState.bbs_mouse_down:
          bst = ButtonState.Pushed;
          break;

        case BitmapButtonState.bbs_normal:
          if (IsButtonChecked())
            bst = ButtonState.Pushed;
          break;

        case BitmapButtonState.bbs_mouse_over:
          bst = ButtonState.Normal;
          break;

        default:
          if (IsButtonChecked())
            bst = ButtonState.Pushed;
          break;
      }

      ControlPaint.DrawButton(pevent.Graphics, m_btn.ClientRectangle.X, m_btn.ClientRectangle.Y,
        m_btn.ClientRectangle.Width, m_btn.ClientRectangle.Height, bst);

      // A bitmap that fits is centred; a 32-pixel bitmap in a 40-pixel button starts at x = 4. A
      // larger bitmap starts at 0 and DrawImage scales it down to the button size.
      int xpos = 0, ypos = 0, width = m_Bitmap.Width, height = m_Bitmap.Height;

      if (width > m_btn.Width)
        width = m_btn.Width;
      else
        xpos = (m_btn.Width - m_Bitmap.Width) / 2;

      if (height > m_btn.Height)
        height = m_btn.Height;
      else
        ypos = (m_btn.Height - m_Bitmap.Height) / 2;

      pevent.Graphics.DrawImage(m_Bitmap, xpos, ypos, width, height);

      if (m_bGotFocus)
      {
        ControlPaint.DrawFocusRectangle(pevent.Graphics, new Rectangle(4, 4, m_btn.Width - 8, m_btn.Height - 8));
      }

      return true;
    }
  }

  public class RMAUIBitmapCheckBox : System.Windows.Forms.CheckBox
  {
    protected RMAUIBitmapButtonHelper m_helper;

    public RMAUIBitmapCheckBox()
    {
      // Copied to a local because this cannot be passed by ref.
      ButtonBase btn = this;
      m_helper = new RMAUIBitmapButtonHelper(ref btn);
    }

    public RMAUIBitmapButtonHelper Helper
    {
      get { return m_helper; }
    }

    /// <summary>
    /// Falls back to the standard check box painting when the helper has no usable bitmap.
    /// </summary>
    protected override void OnPaint(PaintEventArgs pevent)
    {
      if (!Helper.DoOnPaint(pevent))
        base.OnPaint(pevent);
    }
  }

  public class RMAUIBitmapRadioButton : System.Windows.Forms.RadioButton
  {
    protected RMAUIBitmapButtonHelper m_helper;

    public RMAUIBitmapRadioButton()
    {
      ButtonBase btn = this;
      m_helper = new RMAUIBitmapButtonHelper(ref btn);
    }

    public RMAUIBitmapButtonHelper Helper
    {
      get { return m_helper; }
    }

    protected override void OnPaint(PaintEventArgs pevent)
    {
      if (!Helper.DoOnPaint(pevent))
        base.OnPaint(pevent);
    }
  }
}
