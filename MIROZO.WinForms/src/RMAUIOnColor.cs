/*
 * Keeps a colour as three RGB fractions clamped to 0 to 1, and derives 0 to 255 channels and HSV
 * from them on each read. SetHSV converts the other way and stores its result through
 * SetFractionalRGB, so the stored fractions stay in range.
 */
using System;

namespace MIROZO.WinForms
{
    /// <summary>
    /// A colour held as fractional RGB (0 to 1) with its HSV form: hue in radians (0 to 2*PI),
    /// saturation and value as fractions.
    /// </summary>
    public class RMAUIOnColor
    {
        /// <summary>
        /// Written only through SetFractionalRGB; the default constructor leaves all three at 0,
        /// which is black.
        /// </summary>
        private double m_r;
        private double m_g;
        private double m_b;

        public RMAUIOnColor()
        {
        }

        public RMAUIOnColor(double r, double g, double b)
        {
            SetFractionalRGB(r, g, b);
        }

        public void SetFractionalRGB(double r, double g, double b)
        {
            m_r = Clamp01(r);
            m_g = Clamp01(g);
            m_b = Clamp01(b);
        }

        public double FractionRed { get { return m_r; } }
        public double FractionGreen { get { return m_g; } }
        public double FractionBlue { get { return m_b; } }

        public int Red { get { return RMAUI_Util.Round(m_r * 255.0); } }
        public int Green { get { return RMAUI_Util.Round(m_g * 255.0); } }
        public int Blue { get { return RMAUI_Util.Round(m_b * 255.0); } }

        public double Value
        {
            get { return Math.Max(m_r, Math.Max(m_g, m_b)); }
        }

        public double Saturation
        {
            get
            {
                double max = Value;
                // A zero maximum (black) gives saturation 0 rather than dividing by zero. For (1,
                // 0.5, 0.5) the result is (1 - 0.5) / 1 = 0.5.
                return max > 0.0 ? (max - Math.Min(m_r, Math.Min(m_g, m_b))) / max : 0.0;
            }
        }

        /// <summary>
        /// 0 for greys; red is 0, green 2*PI/3, blue 4*PI/3.
        /// </summary>
        public double Hue
        {
            get
            {
                double max = Value;
                double delta = max - Math.Min(m_r, Math.Min(m_g, m_b));
                if (delta <= 0.0)
                    return 0.0;
                double h;
                // Red is tested first, so on ties red wins over green: (1, 1, 0) gives h = (1 - 0)
                // / 1 = 1, which is PI/3. Another example: (1, 0.5, 0) gives 0.5, which is PI/6.
                if (max == m_r)
                    h = (m_g - m_b) / delta;
                else if (max == m_g)
                    h = 2.0 + (m_b - m_r) / delta;
                else
                    h = 4.0 + (m_r - m_g) / delta;
                // A negative result lies just below red and is moved into 0 to 6. For (1, 0, 0.5),
                // h = -0.5 becomes 5.5, which is 11*PI/6.
                if (h < 0.0)
                    h += 6.0;
                return h * Math.PI / 3.0;
            }
        }

        /// <summary>
        /// Hue in radians (any turn), saturation and value clamped to 0 to 1.
        /// </summary>
        public void SetHSV(double h, double s, double v)
        {
            s = Clamp01(s);
            v = Clamp01(v);
            // Sixths of a turn, wrapped into 0 to 6; for example h = -PI/3 gives -1, which becomes
            // 5.
            double sector = h / (Math.PI / 3.0);
            sector -= 6.0 * Math.Floor(sector / 6.0);
            // Math.Min keeps the sector index at 5 should the wrap land on exactly 6.0.
            int i = Math.Min(5, (int)Math.Floor(sector));
            double f = sector - i;
            // For h = PI/2 with s = v = 1: the sector is 1.5, so i = 1 and f = 0.5. That gives p =
            // 0 and q = 0.5, and case 1 sets the colour (0.5, 1, 0).
            double p = v * (1.0 - s), q = v * (1.0 - s * f), t = v * (1.0 - s * (1.0 - f));
            switch (i)
            {
                case 0: SetFractionalRGB(v, t, p); break;
                case 1: SetFractionalRGB(q, v, p); break;
                case 2: SetFractionalRGB(p, v, t); break;
                case 3: SetFractionalRGB(p, q, v); break;
                case 4: SetFractionalRGB(t, p, v); break;
                default: SetFractionalRGB(v, p, q); break;
            }
        }

        static double Clamp01(double d)
        {
            return Math.Max(0.0, Math.Min(1.0, d));
        }
    }
}
