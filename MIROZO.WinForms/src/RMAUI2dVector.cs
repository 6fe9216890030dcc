using System;
using System.Drawing;

namespace MIROZO.WinForms
{
    /// <summary>
    /// 2D vector in screen space (y grows downward). A positive rotation turns from +x toward +y,
    /// which is clockwise on screen.
    /// </summary>
    public class RMAUI2dVector
    {
        public double x;
        public double y;

        public RMAUI2dVector()
        {
        }

        public RMAUI2dVector(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public RMAUI2dVector(RMAUI2dVector v)
        {
            x = v.x;
            y = v.y;
        }

        /// <summary>
        /// The vector from b to a.
        /// </summary>
        public static RMAUI2dVector SubtractPoints(PointF a, PointF b)
        {
            return new RMAUI2dVector(a.X - b.X, a.Y - b.Y);
        }

        public double Length()
        {
            return Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Scales to length 1; a zero vector is left as it is.
        /// </summary>
        public void Unitize()
        {
            double len = Length();
            if (len > 0.0)
            {
                x /= len;
                y /= len;
            }
        }

        public void Rotate(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            double nx = x * c - y * s;
            y = x * s + y * c;
            x = nx;
        }

        /// <summary>
        /// The point reached by adding this vector to pt.
        /// </summary>
        public PointF PlusPoint(PointF pt)
        {
            return new PointF((float)(pt.X + x), (float)(pt.Y + y));
        }

        /// <summary>
        /// Angle in [0, 2*PI) by which v0 must be rotated (see Rotate) to point along v1; with
        /// bReverse the angle is measured the other way round.
        /// </summary>
        public static double VectorAngle(RMAUI2dVector v0, RMAUI2dVector v1, bool bReverse)
        {
            double a = Math.Atan2(v0.x * v1.y - v0.y * v1.x, v0.x * v1.x + v0.y * v1.y);
            if (bReverse)
                a = -a;
            if (a < 0.0)
                a += 2.0 * Math.PI;
            return a;
        }

        public static RMAUI2dVector operator *(RMAUI2dVector v, double d)
        {
            return new RMAUI2dVector(v.x * d, v.y * d);
        }

        /// <summary>
        /// Dot product.
        /// </summary>
        public static double operator *(RMAUI2dVector a, RMAUI2dVector b)
        {
            return a.x * b.x + a.y * b.y;
        }

        public static RMAUI2dVector operator -(RMAUI2dVector v)
        {
            return new RMAUI2dVector(-v.x, -v.y);
        }
    }
}
