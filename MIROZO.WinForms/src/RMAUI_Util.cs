using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
    /// <summary>
    /// Shared helpers of the controls: angle units, rounding, safe NumericUpDown values and colours.
    /// </summary>
    public static class RMAUI_Util
    {
        public const double SQRT2 = 1.4142135623730951;

        /// <summary>
        /// Asks the user for a colour; returns true when one was chosen. Null means no picker.
        /// </summary>
        public delegate bool ColorPickerCallback(Control owner, ref Color color);

        public static ColorPickerCallback ColorPicker;

        public static float RadianToDegree(float radians)
        {
            return (float)(radians * 180.0 / Math.PI);
        }

        public static double RadianToDegree(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static float DegreeToRadian(float degrees)
        {
            return (float)(degrees * Math.PI / 180.0);
        }

        public static double DegreeToRadian(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Nearest integer, halves away from zero.
        /// </summary>
        public static int Round(double d)
        {
            return (int)Math.Round(d, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Converts to decimal without throwing: NaN gives 0, values beyond decimal's range give
        /// its limits.
        /// </summary>
        public static decimal ClampDecimal(float f)
        {
            if (float.IsNaN(f))
                return 0m;
            if (f >= (float)decimal.MaxValue)
                return decimal.MaxValue;
            if (f <= (float)decimal.MinValue)
                return decimal.MinValue;
            return (decimal)f;
        }

        public static decimal ClampDecimal(double d)
        {
            if (double.IsNaN(d))
                return 0m;
            if (d >= (double)decimal.MaxValue)
                return decimal.MaxValue;
            if (d <= (double)decimal.MinValue)
                return decimal.MinValue;
            return (decimal)d;
        }

        /// <summary>
        /// Sets the value inside the control's range, so a value outside it never throws.
        /// </summary>
        public static void SetNumericUpDownValue(NumericUpDown ctrl, decimal value)
        {
            if (ctrl == null)
                return;
            value = Math.Max(ctrl.Minimum, Math.Min(ctrl.Maximum, value));
            if (ctrl.Value != value)
                ctrl.Value = value;
        }

        public static void SetNumericUpDownValue(NumericUpDown ctrl, int value)
        {
            SetNumericUpDownValue(ctrl, (decimal)value);
        }

        public static void InitNumericUpDownControl(NumericUpDown ctrl, decimal min, decimal max, double value)
        {
            if (ctrl == null)
                return;
            ctrl.Minimum = min;
            ctrl.Maximum = max;
            SetNumericUpDownValue(ctrl, ClampDecimal(value));
        }

        /// <summary>
        /// Colour from fractional (0 to 1) components; fractions outside that range are clamped.
        /// </summary>
        public static Color ColorFromRGB(float r, float g, float b)
        {
            return Color.FromArgb(ToByte(r), ToByte(g), ToByte(b));
        }

        public static void ColorToRGB(Color color, out float r, out float g, out float b)
        {
            r = color.R / 255f;
            g = color.G / 255f;
            b = color.B / 255f;
        }

        static int ToByte(float f)
        {
            return Math.Max(0, Math.Min(255, Round(f * 255.0)));
        }

        /// <summary>
        /// Stream of a resource embedded in this library, named relative to its namespace
        /// (e.g. "res.NumericUpDownTrack.cur"); null when there is none.
        /// </summary>
        public static Stream GetEmbeddedResourceStream(string name)
        {
            return typeof(RMAUI_Util).Assembly.GetManifestResourceStream(typeof(RMAUI_Util), name);
        }
    }
}
