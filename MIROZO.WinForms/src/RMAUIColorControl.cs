/*
 * Builds a composite colour editor: one colour wheel, six number boxes and a swatch button, with
 * the wheel holding the current colour. A change from any of these paths ends up on the wheel:
 * dragging the wheel, editing a box, picking from the swatch, or calling SetRGB. The control then
 * copies the wheel's colour back into the boxes and swatch and raises ColorControlColorChanged.
 * The shared flag m_bDoChanged breaks the loop in which writing to a box raises ValueChanged,
 * which would write to the wheel again. Handlers do nothing while the flag is false, and each
 * update path clears it before touching the other controls.
 */
namespace MIROZO.WinForms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// RMAUIColorControl : Universal Color control
	/// </summary>
	public class RMAUIColorControl : Panel
	{
		/// <summary>
		/// Immutable snapshot of a colour change, giving both the HSV and the RGB form of the same
		/// colour.
		/// </summary>
		public class ColorControlEventArgs : EventArgs
		{
			///<summary>
			/// r color (0.0 - 1.0)
			///</summary>
			protected float m_R;

			///<summary>
			/// g color (0.0 - 1.0)
			///</summary>
			protected float m_G;

			///<summary>
			/// b color (0.0 - 1.0)
			///</summary>
			protected float m_B;

			///<summary>
			/// hue (0.0 - 1.0)
			///</summary>
			protected float m_H;

			///<summary>
			/// saturation (0.0 - 1.0)
			///</summary>
			protected float m_S;

			///<summary>
			///value (0.0 - 1.0)
			///</summary>
			protected float m_V;

			/// <summary>
			/// The arguments come in the order hue, sat, val, then r, g, b, which differs from the
			/// order of the properties, so callers must not pass RGB first.
			/// </summary>
			public ColorControlEventArgs(float hue, float sat, float val, float r, float g, float b)
			{
				m_R = r; m_G = g; m_B = b;
				m_H = hue; m_S = sat; m_V = val;
			}

			public float R { get { return m_R;} }

			public float G { get { return m_G; } }

			public float B { get { return m_B; } }

			public float Hue { get { return m_H; } }

			public float Sat { get { return m_S; } }

			public float Val { get { return m_V; } }

		}

		public delegate void ColorControlColorChangedEventHandler(object sender, ColorControlEventArgs e);

		/// <summary>
		/// Raised after every accepted colour change, whether it came from the user or from SetRGB.
		/// </summary>
		public event ColorControlColorChangedEventHandler ColorControlColorChanged;

		private ToolTip toolTip;

		private InitializeControlsComponent m_SetUpComponent;

		/// <summary>
		/// Re-entrancy guard: false while the control is writing into its own child controls, so
		/// their change handlers ignore those writes. It stays false until the end of the
		/// constructor.
		/// </summary>
		protected bool m_bDoChanged = false;

		public RMAUIColorControl()
		{

			// The guard is still false here, so filling the boxes during this sync triggers no
			// handler, and the wheel events are not yet subscribed.
			InitializeComponent();

			SynchControlsWithColorWheel();

			// message handler for wheel
			colorWheel.ColorWheelColorChanged += new RMAUIColorWheel.ColorWheelColorChangedEventHandler(colorWheel_ColorWheelColorChangedEventHandler);

			// render values callback
			colorWheel.SetDlgItemInt += new RMAUIColorWheel.SetDlgItemIntEventNotification(colorWheel_SetDlgItemInt);
			
			// From here on, user edits are processed.
			m_bDoChanged = true;

			if (components == null)
				components = new System.ComponentModel.Container();

			m_SetUpComponent = new InitializeControlsComponent(components);
			m_SetUpComponent.AttachedToControl = this;
			toolTip = new System.Windows.Forms.ToolTip(components);
		}

		public void GetRGB(out double r, out double g, out double b)
		{
			colorWheel.GetRGB(out r, out g, out b);
		}


		public void GetRGB(out float r, out float g, out float b)
		{
			colorWheel.GetRGB(out r, out g, out b);
		}


		public Color GetColor()
		{
			return colorWheel.GetColor();
		}


		public void SetRGB(double r, double g, double b)
		{
			SetRGB((float)r, (float) g, (float) b);
		}


		public void SetRGB(float r, float g, float b)
		{
			// The guard is cleared so the wheel's own change event adds no second notification.
			bool bSaveDoChanged = m_bDoChanged;
			m_bDoChanged = false;
			colorWheel.SetRGB(r, g, b);
			m_bDoChanged = bSaveDoChanged;
			SynchControlsWithColorWheel();
			FireColorControlColorChangedEvent();
		}


		/// <summary>
		/// Copies the wheel colour into the swatch and all six boxes. Hue is stored in radians and
		/// shown in degrees; for example, PI/2 becomes 90. Sat and Val are fractions shown as
		/// 0..255; for example, 1.0 becomes 255. The guard is saved and restored rather than set to
		/// true, so calls made from inside another guarded path keep it false.
		/// </summary>
		protected void SynchControlsWithColorWheel()
		{
			bool bSaveDoChanged = m_bDoChanged;
			m_bDoChanged = false;

			// update color swatch
			Color color = colorWheel.GetColor();
			buttonColor.BackColor = color;

			RMAUI_Util.SetNumericUpDownValue(numericUpDownR, color.R);
			RMAUI_Util.SetNumericUpDownValue(numericUpDownG, color.G);
			RMAUI_Util.SetNumericUpDownValue(numericUpDownB, color.B);
			RMAUI_Util.SetNumericUpDownValue(numericUpDownH, RMAUI_Util.Round(colorWheel.Hue * 180.0/ System.Math.PI));
			RMAUI_Util.SetNumericUpDownValue(numericUpDownS, RMAUI_Util.Round(colorWheel.Sat * 255.0));
			RMAUI_Util.SetNumericUpDownValue(numericUpDownV, RMAUI_Util.Round(colorWheel.Val * 255.0));
			m_bDoChanged = bSaveDoChanged;
		}


		public System.Drawing.Color ColorFromFractionalRGB(float r, float g, float b)
		{
			return colorWheel.ColorFromFractionalRGB(r, g, b);
		}


		public System.Drawing.Color ColorFromFractionalRGB(double r, double g, double b)
		{
			return colorWheel.ColorFromFractionalRGB(r, g, b);
		}


		/// <summary>
		/// Runs only for wheel changes made by the user. Clearing the guard stops the box updates
		/// from feeding back into the wheel.
		/// </summary>
		private void colorWheel_ColorWheelColorChangedEventHandler(object sender, RMAUIColorWheel.ColorWheelEventArgs e)
		{
			if (true == m_bDoChanged)
			{
				m_bDoChanged = false;
				SynchControlsWithColorWheel();
				FireColorControlColorChangedEvent();
				m_bDoChanged = true;
			}
		}


		/// <summary>
		/// The colour is applied only if a picker delegate is set, the picker returns true, and the
		/// chosen colour differs from the current one. An unchanged pick raises no event.
		/// </summary>
		private void buttonColor_Click(object sender, System.EventArgs e)
		{
			if (m_bDoChanged)
			{
				if (null != RMAUI_Util.ColorPicker)
				{
					float r, g, b;
					colorWheel.GetRGB(out r, out g, out b);
					Color colorPassed = RMAUI_Util.ColorFromRGB(r, g, b);
					Color color = colorPassed;

					if (RMAUI_Util.ColorPicker(this, ref color))
					{
						if (color != colorPassed)
						{
							m_bDoChanged = false;
							RMAUI_Util.ColorToRGB(color, out r, out g, out b);
							SetRGB(r, g, b);
							this.Invalidate();
							m_bDoChanged = true;
						}

					}

				}

			}
		}


		/// <summary>
		/// The swatch is refreshed even when nobody is subscribed to the event.
		/// </summary>
		protected void FireColorControlColorChangedEvent()
		{
			if (null != ColorControlColorChanged)
			{
				double r, g, b;
				GetRGB(out r, out g, out b);
				ColorControlColorChanged(this, new ColorControlEventArgs(colorWheel.HueF, colorWheel.SatF, colorWheel.ValF, (float) r, (float) g, (float) b));
			}
			buttonColor.BackColor = colorWheel.GetColor();
		}


		/// <summary>
		/// Matches by reference against the six boxes and returns edit_none for any other control.
		/// </summary>
		private RMAUIColorWheel.EditField EditFieldFromControl(NumericUpDown ctrl)
		{
			if (numericUpDownR.Equals(ctrl))
				return RMAUIColorWheel.EditField.edit_r;
			if (numericUpDownG.Equals(ctrl))
				return RMAUIColorWheel.EditField.edit_g;
			if (numericUpDownB.Equals(ctrl))
				return RMAUIColorWheel.EditField.edit_b;
			if (numericUpDownH.Equals(ctrl))
				return RMAUIColorWheel.EditField.edit_h;
			if (numericUpDownS.Equals(ctrl))
				return RMAUIColorWheel.EditField.edit_s;
			if (numericUpDownV.Equals(ctrl))
				return RMAUIColorWheel.EditField.edit_v;
			return RMAUIColorWheel.EditField.edit_none;
		}


		/// <summary>
		/// Converts the hue box from degrees to radians and sets only the wheel's hue. Any
		/// exception from the conversion or the wheel is swallowed.
		/// </summary>
		private void OnChangeHueNumericUpDown(object sender, System.EventArgs e)
		{
			if (m_bDoChanged)
			{
				try
				{
					m_bDoChanged = false;
					colorWheel.SetHue(RMAUI_Util.DegreeToRadian(decimal.ToDouble(numericUpDownH.Value)));
					m_bDoChanged = true;
				}
				catch
				{
				}
			}

		}


		/// <summary>
		/// Shared ValueChanged handler for all six boxes. For an H, S or V box, only that component
		/// is replaced and the wheel's other two are kept. For an R, G or B box, all three RGB
		/// boxes are read and converted to HSV.
		/// </summary>
		private void OnChangeNumericUpDown(object sender, System.EventArgs e)
		{
			NumericUpDown ctrl = sender as NumericUpDown;
			
			if (m_bDoChanged && null != ctrl)
			{
				int i = decimal.ToInt32(ctrl.Value);

				m_bDoChanged = false;
				double d = 0;
				// Marks on the wheel which field is being edited for the duration of this update;
				// it is reset to edit_none at the end.
				colorWheel.m_EditField = EditFieldFromControl(ctrl);

				if (numericUpDownH.Equals(ctrl))
				{
					// Hue stays in degrees 0..360 before becoming radians. Every other box is
					// scaled to a fraction; for example, S = 51 gives d = 0.2.
					i = CLAMP(i, 0, 360);
					d = RMAUI_Util.DegreeToRadian((double)i);
				}
				else
				{
					i = CLAMP(i, 0, 255);
					d = i / 255.0;
				}

				int ri = decimal.ToInt32(numericUpDownR.Value);
				int gi = decimal.ToInt32(numericUpDownG.Value);
				int bi = decimal.ToInt32(numericUpDownB.Value);
			
				ri = CLAMP(ri, 0, 255);
				gi = CLAMP(gi, 0, 255);
				bi = CLAMP(bi, 0, 255);

				double rd =  ri / 255.0;
				double gd =  gi / 255.0;
				double bd =  bi / 255.0;

				double H = colorWheel.Hue;
				double S = colorWheel.Sat;
				double V = colorWheel.Val;

                if (numericUpDownH.Equals(ctrl))
				{
					colorWheel.SetColor(d, S, V);
				}
				else if (numericUpDownS.Equals(ctrl))
				{
					colorWheel.SetColor(H, d, V);
				}
				else if (numericUpDownV.Equals(ctrl))
				{
					colorWheel.SetColor(H, S, d);
				}
				else
				{
					colorWheel.RGBToHSV(rd, gd, bd, out H, out S, out V);
					colorWheel.SetColor(H, S, V);
				}

				// Reads HSV back from the wheel, because SetColor may have adjusted the values,
				// before passing them to ColorCallback.
				H = colorWheel.Hue;
				S = colorWheel.Sat;
				V = colorWheel.Val;
				colorWheel.ColorCallback(H, S, V);
				FireColorControlColorChangedEvent();
				colorWheel.m_EditField = RMAUIColorWheel.EditField.edit_none;

				m_bDoChanged = true;
			}
		}


		/// <summary>
		/// Callback through which the wheel writes integers into the matching box. The ValueChanged
		/// this raises is ignored only while the guard is false. A value outside the box's
		/// Minimum..Maximum makes the Value setter throw.
		/// </summary>
		private void colorWheel_SetDlgItemInt(RMAUIColorWheel.EditField field, int i)
		{
			if (field == RMAUIColorWheel.EditField.edit_r)
				numericUpDownR.Value = i;
			else if (field == RMAUIColorWheel.EditField.edit_g)
				numericUpDownG.Value = i;
			else if (field == RMAUIColorWheel.EditField.edit_b)
				numericUpDownB.Value = i;
			else if (field == RMAUIColorWheel.EditField.edit_h)
				numericUpDownH.Value = i;
			else if (field == RMAUIColorWheel.EditField.edit_s)
				numericUpDownS.Value = i;
			else if (field == RMAUIColorWheel.EditField.edit_v)
				numericUpDownV.Value = i;
		}


		/// <summary>
		/// Limits V to L..H; for example, CLAMP(300, 0, 255) returns 255.
		/// </summary>
		private int CLAMP(int V, int L, int H)
		{
			if (V < L)
				return L;
			if (V > H)
				return H;
			return V;
		}


		private double CLAMP(double V, double L, double H)
		{	if (V < L)
				return L;
			if (V > H)
				return H;
			return V;
		}


		/// <summary>
		/// Selects the whole text on entry so that typing replaces the old number.
		/// </summary>
		private void numericUpDown_Enter(object sender, System.EventArgs e)
		{
			NumericUpDown ctl = sender as NumericUpDown;
			if (null != ctl)
				ctl.Select(0, ctl.Text.Length);
		}

		#region Windows.Forms

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The container also owns the tool tips created with it, so they are disposed here
				// too.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MIROZO.WinForms.RMAUIColorControl));
			this.colorWheel = new MIROZO.WinForms.RMAUIColorWheel();
			this.labelHue = new System.Windows.Forms.Label();
			this.labelSat = new System.Windows.Forms.Label();
			this.labelVal = new System.Windows.Forms.Label();
			this.numericUpDownH = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownS = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownV = new System.Windows.Forms.NumericUpDown();
			this.labelR = new System.Windows.Forms.Label();
			this.labelG = new System.Windows.Forms.Label();
			this.labelB = new System.Windows.Forms.Label();
			this.numericUpDownB = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownG = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownR = new System.Windows.Forms.NumericUpDown();
			this.buttonColor = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownH)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownS)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownV)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownG)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownR)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// colorWheel
			// 
			resources.ApplyResources(this.colorWheel, "colorWheel");
			this.colorWheel.Hue = 0;
			this.colorWheel.Name = "colorWheel";
			this.tableLayoutPanel1.SetRowSpan(this.colorWheel, 4);
			this.colorWheel.Sat = 0;
			this.toolTip1.SetToolTip(this.colorWheel, resources.GetString("colorWheel.ToolTip"));
			this.colorWheel.Val = 0;
			// 
			// labelHue
			// 
			resources.ApplyResources(this.labelHue, "labelHue");
			this.labelHue.Name = "labelHue";
			// 
			// labelSat
			// 
			resources.ApplyResources(this.labelSat, "labelSat");
			this.labelSat.Name = "labelSat";
			// 
			// labelVal
			// 
			resources.ApplyResources(this.labelVal, "labelVal");
			this.labelVal.Name = "labelVal";
			// 
			// numericUpDownH
			// 
			resources.ApplyResources(this.numericUpDownH, "numericUpDownH");
			this.numericUpDownH.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
			this.numericUpDownH.Name = "numericUpDownH";
			this.numericUpDownH.ValueChanged += new System.EventHandler(this.OnChangeNumericUpDown);
			this.numericUpDownH.Enter += new System.EventHandler(this.OnChangeHueNumericUpDown);
			// 
			// numericUpDownS
			// 
			resources.ApplyResources(this.numericUpDownS, "numericUpDownS");
			this.numericUpDownS.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.numericUpDownS.Name = "numericUpDownS";
			this.numericUpDownS.ValueChanged += new System.EventHandler(this.OnChangeNumericUpDown);
			this.numericUpDownS.Enter += new System.EventHandler(this.numericUpDown_Enter);
			// 
			// numericUpDownV
			// 
			resources.ApplyResources(this.numericUpDownV, "numericUpDownV");
			this.numericUpDownV.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.numericUpDownV.Name = "numericUpDownV";
			this.numericUpDownV.ValueChanged += new System.EventHandler(this.OnChangeNumericUpDown);
			this.numericUpDownV.Enter += new System.EventHandler(this.numericUpDown_Enter);
			// 
			// labelR
			// 
			resources.ApplyResources(this.labelR, "labelR");
			this.labelR.Name = "labelR";
			// 
			// labelG
			// 
			resources.ApplyResources(this.labelG, "labelG");
			this.labelG.Name = "labelG";
			// 
			// labelB
			// 
			resources.ApplyResources(this.labelB, "labelB");
			this.labelB.Name = "labelB";
			// 
			// numericUpDownB
			// 
			resources.ApplyResources(this.numericUpDownB, "numericUpDownB");
			this.numericUpDownB.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.numericUpDownB.Name = "numericUpDownB";
			this.numericUpDownB.ValueChanged += new System.EventHandler(this.OnChangeNumericUpDown);
			this.numericUpDownB.Enter += new System.EventHandler(this.numericUpDown_Enter);
			// 
			// numericUpDownG
			// 
			resources.ApplyResources(this.numericUpDownG, "numericUpDownG");
			this.numericUpDownG.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.numericUpDownG.Name = "numericUpDownG";
			this.numericUpDownG.ValueChanged += new System.EventHandler(this.OnChangeNumericUpDown);
			this.numericUpDownG.Enter += new System.EventHandler(this.numericUpDown_Enter);
			// 
			// numericUpDownR
			// 
			resources.ApplyResources(this.numericUpDownR, "numericUpDownR");
			this.numericUpDownR.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.numericUpDownR.Name = "numericUpDownR";
			this.numericUpDownR.ValueChanged += new System.EventHandler(this.OnChangeNumericUpDown);
			this.numericUpDownR.Enter += new System.EventHandler(this.numericUpDown_Enter);
			// 
			// buttonColor
			// 
			resources.ApplyResources(this.buttonColor, "buttonColor");
			this.tableLayoutPanel1.SetColumnSpan(this.buttonColor, 4);
			this.buttonColor.Name = "buttonColor";
			this.toolTip1.SetToolTip(this.buttonColor, resources.GetString("buttonColor.ToolTip"));
			this.buttonColor.UseVisualStyleBackColor = true;
			this.buttonColor.Click += new System.EventHandler(this.buttonColor_Click);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.labelHue, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelSat, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.numericUpDownB, 4, 2);
			this.tableLayoutPanel1.Controls.Add(this.labelVal, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.numericUpDownG, 4, 1);
			this.tableLayoutPanel1.Controls.Add(this.numericUpDownH, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.numericUpDownR, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this.numericUpDownS, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelB, 3, 2);
			this.tableLayoutPanel1.Controls.Add(this.numericUpDownV, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this.labelG, 3, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelR, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonColor, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.colorWheel, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// toolTip1
			// 
			this.toolTip1.IsBalloon = true;
			// 
			// RMAUIColorControl
			// 
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "RMAUIColorControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownH)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownS)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownV)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownG)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownR)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Holds the current colour; every other control only mirrors it.
		/// </summary>
		private RMAUIColorWheel colorWheel;

		private System.Windows.Forms.Label labelHue;

		private System.Windows.Forms.Label labelSat;

		private System.Windows.Forms.Label labelVal;

		/// <summary>
		/// Hue box in degrees, with a maximum of 360; the S, V and RGB boxes use 0..255.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownH;

		private System.Windows.Forms.NumericUpDown numericUpDownS;

		private System.Windows.Forms.NumericUpDown numericUpDownV;

		private System.Windows.Forms.Label labelR;

		private System.Windows.Forms.Label labelG;

		private System.Windows.Forms.Label labelB;

		private System.Windows.Forms.NumericUpDown numericUpDownB;

		private System.Windows.Forms.NumericUpDown numericUpDownG;

		private System.Windows.Forms.NumericUpDown numericUpDownR;

		private System.Windows.Forms.Button buttonColor;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ToolTip toolTip1;

		#endregion
	}
}
