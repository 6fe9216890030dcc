/*
 * Shows and edits an azimuth angle in radians, kept within ±π, as an arrow in a circular button
 * where 0 points up and positive angles turn clockwise. Left-button presses and drags set the
 * angle from the pointer, and an optional NumericUpDown buddy mirrors it in degrees in both
 * directions. SetAzimuth is the one path that clamps the value and updates the buddy, and
 * m_bUpdateBuddy keeps the buddy's ValueChanged from echoing back. Both input paths raise
 * AzimuthChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  public class AzDisplayButton : System.Windows.Forms.Button
  {
    protected float m_Azimuth;

    public delegate void AzimuthChangedEventHandler(object sender, MouseEventArgs e);

    private AzimuthChangedEventHandler m_AzimuthChangedHandler = null;
    private System.Windows.Forms.NumericUpDown m_NumericBuddy = null;

    protected int m_AzBorder = 2;
    /// <summary>
    /// False while this control writes to the buddy, so the ValueChanged that this write causes is
    /// ignored.
    /// </summary>
    private bool m_bUpdateBuddy = true;

    private System.ComponentModel.IContainer components = null;
    public AzDisplayButton()
      :
    base()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Design mode stores the value unclamped and without touching the buddy; at run time it goes
    /// through SetAzimuth. No repaint is requested.
    /// </summary>
    public float Azimuth
    {
      set
      {
        if (DesignMode)
        {
          m_Azimuth = value;
        }
        else
        {
          SetAzimuth(value);
        }
      }

      get
      {
        return m_Azimuth;
      }
    }

    /// <summary>
    /// Clamps to [-π, π], e.g. 4.0 becomes about 3.1416, and writes degrees to the buddy. It then
    /// restores the flag's earlier value, so a call from NumericBuddy_ValueChanged keeps it false.
    /// </summary>
    protected void SetAzimuth(float value)
    {
      bool OldVal = m_bUpdateBuddy;
      m_bUpdateBuddy = false;
      m_Azimuth = System.Math.Max(-(float)System.Math.PI, System.Math.Min((float)System.Math.PI, value));
      if (m_NumericBuddy != null)
      {
        m_NumericBuddy.Value = Util.ClampDecimal(Util.RadianToDegree(m_Azimuth));
      }
      m_bUpdateBuddy = OldVal;
    }
	 
    /// <summary>
    /// A new border is kept only if it is below a quarter of the width; other values are ignored.
    /// </summary>
    public int AzBorder
    {
      set
      {
        if (value < (this.Width / 4))
        {
          m_AzBorder = value;
        }
      }
      get
      {
        return m_AzBorder;
      }
    }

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
      Brush BackBrush = new SolidBrush(Color.FromArgb(255,BackColor));
      pe.Graphics.FillRectangle(BackBrush, ClientRectangle);
      pe.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

      Pen ArrowPen = null;
      // Grey when disabled, red for a negative azimuth, ForeColor otherwise; the same pen also
      // outlines the circle.
      if (!Enabled)
      {
        ArrowPen = new Pen(Color.FromKnownColor(KnownColor.GrayText));
      }
      else if (Azimuth >= 0)
      {
        ArrowPen = new Pen(ForeColor);
      }
      else
      {
        ArrowPen = new Pen(Color.FromArgb(255, 255, 0, 0));
      }

      ArrowPen.Width = 2;

      Rectangle AzimuthRectangle = this.ClientRectangle;
      MakeClientRectSquare(ref AzimuthRectangle);
      AzimuthRectangle.Size = new Size(AzimuthRectangle.Width, AzimuthRectangle.Width);
      AzimuthRectangle.Size -= new Size(AzBorder * 2, AzBorder * 2);
      AzimuthRectangle.X += AzBorder;
      AzimuthRectangle.Y += AzBorder;
     
      //
      // Fill background
      //

      pe.Graphics.FillEllipse(System.Drawing.Brushes.DarkGray, AzimuthRectangle);

      pe.Graphics.DrawEllipse(ArrowPen, AzimuthRectangle);
      
      float Radius = AzimuthRectangle.Width / 2.0f;
      // Turns the compass azimuth into a screen angle with π/2 - azimuth, and negates the sine
      // because screen Y grows downward: azimuth π/2 with radius 20 gives (20, 0), pointing right,
      // and azimuth 0 gives (0, -20), pointing up.
      float ArrowHeadX = (float)System.Math.Cos(-Azimuth + (float)(System.Math.PI / 2.0)) * Radius;
      float ArrowHeadY = (float)-System.Math.Sin(-Azimuth + (float)(System.Math.PI / 2.0)) * Radius;

      // Center of the circle in client coordinates: half the inset width plus the border.
      float Center2Button = (AzimuthRectangle.Width / 2.0f) + AzBorder;
      pe.Graphics.DrawLine(ArrowPen, 0.0f + Center2Button, 0.0f + Center2Button, ArrowHeadX + Center2Button, ArrowHeadY + Center2Button);

      BackBrush.Dispose();
      ArrowPen.Dispose();
    }

    public event AzimuthChangedEventHandler AzimuthChanged
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        m_AzimuthChangedHandler += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        m_AzimuthChangedHandler -= value;
      }
    }

    /// <summary>
    /// Unhooks the old buddy, then gives the new one a -180..180 range starting at the current
    /// azimuth in degrees; null just detaches.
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
        Util.InitNumericUpDownControl(m_NumericBuddy, -180f, 180f, Util.RadianToDegree(Azimuth));
        m_NumericBuddy.ValueChanged += new System.EventHandler(this.NumericBuddy_ValueChanged);
      }
    }
    /// <summary>
    /// Applies a user edit of the buddy, raises AzimuthChanged with an empty MouseEventArgs and
    /// repaints, with the flag blocking re-entry.
    /// </summary>
    private void NumericBuddy_ValueChanged(object sender, System.EventArgs e)
    {
      if (m_bUpdateBuddy && m_NumericBuddy != null)
      {
        m_bUpdateBuddy = false;
        SetAzimuth(Util.DegreeToRadian((float)m_NumericBuddy.Value));

        if (m_AzimuthChangedHandler != null)
          m_AzimuthChangedHandler(sender, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));

        Invalidate();

        m_bUpdateBuddy = true;
      }
    }

    /// <summary>
    /// Only the left button changes the value. Y is flipped so up is positive, and Atan2(X, Y)
    /// measures clockwise from straight up: on a 40x40 button, a click at (40, 20) gives X = 20, Y
    /// = 0 and π/2. Mouse down skips the repaint; mouse move requests one.
    /// </summary>
    private void MyMouseHandler(object sender, System.Windows.Forms.MouseEventArgs e, bool bInvalidate)
    {
      if (MouseButtons.Left == e.Button)
      {
        Rectangle ClientCircle = ClientRectangle;
        MakeClientRectSquare(ref ClientCircle);
        int X_center = ClientCircle.Width >> 1;
        int Y_center = ClientCircle.Width >> 1;
        int X = e.X - X_center;
        int Y = Y_center - e.Y;
        SetAzimuth((float)System.Math.Atan2((float)X, (float)Y));
        if (bInvalidate)
          Invalidate();

        if (m_AzimuthChangedHandler != null)
          m_AzimuthChangedHandler(sender, e);
      }
    }

    private void AzDisplayButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      MyMouseHandler(sender, e, false);
    }

    private void AzDisplayButton_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      MyMouseHandler(sender, e, true);
    }

    #region Windows Forms Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AzDisplayButton_MouseMove);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AzDisplayButton_MouseDown);
      
      this.ResumeLayout(false);
    }
    #endregion

  }
}
