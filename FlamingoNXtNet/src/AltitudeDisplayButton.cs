/*
 * Shows and edits an altitude angle in radians, kept within ±π/2, as an arrow from the center of a
 * circular button. Left-button presses and drags turn the pointer position into an angle, and an
 * optional NumericUpDown buddy mirrors the value in degrees in both directions. SetAltitude is the
 * one path that clamps the value and pushes it to the buddy, and m_bUpdateBuddy stops the buddy's
 * ValueChanged from feeding back. Mouse input and buddy edits both raise AltitudeChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  public class AltitudeDisplayButton : Button
  {
    protected float m_Altitude;

    public delegate void AltitudeChangedEventHandler(object sender, MouseEventArgs e);

    private NumericUpDown m_NumericBuddy = null;

    private AltitudeChangedEventHandler m_AltitudeChangedHandler = null;

    #region Windows Forms Designer generated code
    private System.ComponentModel.IContainer components = null;
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AltitudeDisplayButton_MouseMove);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AltitudeDisplayButton_MouseDown);
      this.ResumeLayout(false);
    }
    #endregion

    public AltitudeDisplayButton() : base()
    {
      InitializeComponent();
    }
	 
    /// <summary>
    /// Design mode stores the value as given, unclamped and without touching the buddy; at run time
    /// it goes through SetAltitude. No repaint is requested.
    /// </summary>
    public float Altitude
    {
      set
      {
        if (DesignMode)
        {
          m_Altitude = value;
        }
        else
        {
          SetAltitude(value);
        }
      }
     
      get
      {
        return m_Altitude;
      }
    }

    private bool m_bUpdateBuddy = true;

    /// <summary>
    /// Clamps to [-π/2, π/2], e.g. 2.0 becomes about 1.5708, then writes degrees to the buddy. The
    /// flag is restored to its earlier value, not forced to true, so a call from
    /// NumericBuddy_ValueChanged leaves it false until that handler resets it.
    /// </summary>
    protected void SetAltitude(float value)
    {
      bool OldVal = m_bUpdateBuddy;
      m_bUpdateBuddy = false;
      m_Altitude = System.Math.Max(-(float)(System.Math.PI / 2.0), System.Math.Min((float)(System.Math.PI / 2.0), value));
      if (m_NumericBuddy != null)
      {
        m_NumericBuddy.Value = Util.ClampDecimal(Util.RadianToDegree(m_Altitude));
      }
      m_bUpdateBuddy = OldVal;
    }

    /// <summary>
    /// Unhooks the old buddy so it stops driving this control, then gives the new one a -180..180
    /// range starting at the current altitude in degrees; null just detaches.
    /// </summary>
    public void SetBuddy(NumericUpDown buddy)
    {
      if (m_NumericBuddy != null)
      {
        m_NumericBuddy.ValueChanged -= new System.EventHandler(this.NumericBuddy_ValueChanged);

      }
      m_NumericBuddy = buddy;
      if (m_NumericBuddy != null)
      {
        Util.InitNumericUpDownControl(m_NumericBuddy, -180f, 180f, Util.RadianToDegree(Altitude));
        m_NumericBuddy.ValueChanged += new System.EventHandler(this.NumericBuddy_ValueChanged);
      }
    }
    /// <summary>
    /// Applies a user edit of the buddy, raises AltitudeChanged with an empty MouseEventArgs, and
    /// repaints; the flag blocks re-entry while SetAltitude writes the clamped value back.
    /// </summary>
    private void NumericBuddy_ValueChanged(object sender, System.EventArgs e)
    {
      if (m_bUpdateBuddy && m_NumericBuddy != null)
      {
        m_bUpdateBuddy = false;
        SetAltitude(Util.DegreeToRadian((float)m_NumericBuddy.Value));

        if (m_AltitudeChangedHandler != null)
          m_AltitudeChangedHandler(sender, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));

        Invalidate();

        m_bUpdateBuddy = true;
      }
    }

    protected int m_AlBorder = 2;
    /// <summary>
    /// A new border is kept only if it is below a quarter of the width, e.g. under 10 for a
    /// 40-pixel-wide button; other values are ignored without error.
    /// </summary>
    public int AlBorder
    {
      set
      {
        if (value < (this.Width / 4))
        {
          m_AlBorder = value;
        }
      }
      get
      {
        return m_AlBorder;
      }
    }

    /// <summary>
    /// Cuts the longer side down to the shorter one and keeps the top-left corner, e.g. 60x40
    /// becomes 40x40.
    /// </summary>
    protected void MakeClientRectSquare(ref Rectangle r)
    {
      if (r.Width > r.Height)
      {
        r = new Rectangle(r.Left, r.Top, r.Height, r.Height);
      }
      else if (r.Height > r.Width)
      {
        r = new Rectangle(r.Left, r.Top, r.Width, r.Width);
      }
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      System.Drawing.Brush BackBrush = new SolidBrush(BackColor);
      pe.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
      pe.Graphics.FillRectangle(BackBrush, ClientRectangle);
      Pen ArrowPen = null;
      if (!Enabled)
      {
        ArrowPen = new Pen(Color.FromKnownColor(KnownColor.GrayText));
      }
      else if (Altitude >= 0)
      {
        ArrowPen = new Pen(ForeColor);
      }
      else
      {
        ArrowPen = new Pen(Color.FromArgb(255, 255, 0, 0));
      }
      ArrowPen.Width = 2f;

      Pen OutlinePen = new Pen(Enabled ? ForeColor : Color.FromKnownColor(KnownColor.GrayText));

      Rectangle AltitudeRectangle = this.ClientRectangle;
      MakeClientRectSquare(ref AltitudeRectangle);
      AltitudeRectangle.Size -= new Size(AlBorder * 2, AlBorder * 2);
      AltitudeRectangle.X += AlBorder;
      AltitudeRectangle.Y += AlBorder;

      Region OldRegion = pe.Graphics.Clip;
      // Clip to the right half of the client area, so the solid fill below covers only the right
      // half of the circle and the hatch stays visible on the left.
      Rectangle RemainInSphere = new Rectangle(ClientRectangle.Left + ClientRectangle.Width / 2, ClientRectangle.Top, ClientRectangle.Width / 2, ClientRectangle.Height);
      Region regionVA = new Region(RemainInSphere);
      System.Drawing.Drawing2D.HatchBrush OutlierBrush = new HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross, 
                                                                        Enabled ? Color.LightGray : Color.FromKnownColor(KnownColor.GrayText),
                                                                        Color.DarkGray);
      pe.Graphics.FillEllipse(OutlierBrush, AltitudeRectangle);
      pe.Graphics.Clip = regionVA;
      pe.Graphics.FillEllipse(Brushes.DarkGray, AltitudeRectangle);
      pe.Graphics.Clip = OldRegion;
      regionVA.Dispose();
      OldRegion.Dispose();

      pe.Graphics.DrawEllipse(OutlinePen, AltitudeRectangle);
      // Starting at -90° and sweeping 180° traces the right half of the circle, the range the
      // altitude can take.
      pe.Graphics.DrawArc(ArrowPen, AltitudeRectangle, -90f, 180f);

      // The radius, e.g. a 40-pixel circle gives 20.
      float Radius = AltitudeRectangle.Width / 2.0f;
      // Screen Y grows downward, so the sine is negated: altitude π/4 with radius 20 puts the tip
      // about 14.1 right of and 14.1 above the center.
      float ArrowHeadX = (float)System.Math.Cos(Altitude) * Radius;
      float ArrowHeadY = (float)-System.Math.Sin(Altitude) * Radius;

      float Center2Button = (AltitudeRectangle.Width / 2.0f) + AlBorder;
      pe.Graphics.DrawLine(ArrowPen, 0.0f + Center2Button, 0.0f + Center2Button, ArrowHeadX + Center2Button, ArrowHeadY + Center2Button);
      BackBrush.Dispose();
      ArrowPen.Dispose();
      OutlinePen.Dispose();
      OutlierBrush.Dispose();
    }

    public event AltitudeChangedEventHandler AltitudeChanged
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        m_AltitudeChangedHandler += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        m_AltitudeChangedHandler -= value;
      }
    }

    /// <summary>
    /// Only the left button changes the value. Y is flipped so up is positive, and Atan2 measures
    /// counterclockwise from the rightward axis: on a 40x40 button, a click at (30, 10) gives X =
    /// 10, Y = 10 and π/4. Points on the left half give angles past ±π/2, which SetAltitude clamps.
    /// </summary>
    private void MyMouseHandler(object sender, System.Windows.Forms.MouseEventArgs e, bool bInvalidate)
    {
      if (MouseButtons.Left == e.Button)
      {
        Rectangle ClientCircle = ClientRectangle;
        MakeClientRectSquare(ref ClientCircle);
        int X_center = ClientCircle.Width >> 1;
        int Y_center = ClientCircle.Height >> 1;
        int X = e.X - X_center;
        int Y = Y_center - e.Y;
        SetAltitude((float)System.Math.Atan2((float)Y, (float)X));
        if(bInvalidate)
          Invalidate();

        if (m_AltitudeChangedHandler != null)
          m_AltitudeChangedHandler(sender, e);
      }
    }

    private void AltitudeDisplayButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      MyMouseHandler(sender, e, false);
    }

    private void AltitudeDisplayButton_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      MyMouseHandler(sender, e, true);
    }
  }
}
