/*
 * Geometry helpers for the shape code. They find where two circles cross, where a circle meets a
 * line and where a six-coefficient ellipse meets a line, and they also convert angles and points
 * and work with vectors. The intersection methods solve in closed form and return both solutions
 * through out parameters. They don't check whether the shapes meet, so a negative value under a
 * square root gives NaN coordinates. DrawLineThroughCenter is the only method that draws, and it
 * skips drawing when an endpoint is NaN.
 */
using System;
using Weltalor.Shapes;
using System.Drawing;

namespace Weltalor.Misc
{
    public static class MathSG
    {
        public const double Sqrt2 = 1.4142135623730950488016887242097;
        public const float PIx2 = 6.2831854820251465f;
        public const float PI = 3.1415927f;

        /// <summary>
        /// Calculates the cross points of 2 circle
        /// </summary>
        /// <param name="left">The left cross point of the radical axis of circleA and circleB</param>
        /// <param name="right">The right cross point of the radical axis of circleA and circleB</param>
        public static void CrossPoints(HCircle circleA, HCircle circleB, out PointF left, out PointF right)
        {
            // The math works relative to circleB's center, and n points from B to A. Along n,
            // c/(2·√l) is the distance from B to the radical axis, and lNormal/(2·√l) is half the
            // chord. Note that r0 is A's radius unsquared while r1 is B's radius squared. Example:
            // B at (0,0) with r 5 and A at (6,0) with r 5 give l 36, c 36 and lNormal 48, so right
            // is (3,-4) and left is (3,4).
            float x0 = circleB.Center.X;
            float y0 = circleB.Center.Y;
            float r0 = circleA.Radius;
            float r1 = circleB.Radius * circleB.Radius;
            float nx = circleA.Center.X - circleB.Center.X;
            float ny = circleA.Center.Y - circleB.Center.Y;
            float l = nx * nx + ny * ny;
            // Concentric centers make l zero, so a and b divide by zero.
            float a = nx / (2 * l);
            float b = ny / (2 * l);
            float c = l + r1 - r0 * r0;
            // This is negative when the circles do not meet, which makes both points NaN.
            float lNormal = (float)Math.Sqrt(4 * l * r1 - c * c);

            right = new PointF(
                x0 + (float)(a * c + b * lNormal),
                y0 + (float)(b * c - a * lNormal));
            left = new PointF(
                x0 + (float)(a * c - b * lNormal),
                y0 + (float)(b * c + a * lNormal));
        }

        /// <summary>
        /// Assumes they intersect
        /// </summary>
        public static void CrossPoints(HCircle circle, HLine line, out PointF positive, out PointF negative)
        {
            float cx = circle.Center.X;
            float cy = circle.Center.Y;
            float r = circle.Radius;

            // (dx, dy) is perpendicular to (line.DX, line.DY). The line is dx·x + dy·y = m, which
            // holds at P0, and k is the foot of the perpendicular from the circle's center.
            float dx = line.DY;
            float dy = -line.DX;

            float aa = dx * dx + dy * dy;
            float m = dx * line.P0.X + dy * line.P0.Y;
            float nn = dx * cy - dy * cx;

            float kx = (dx * m - dy * nn) / aa;
            float ky = (dy * m + dx * nn) / aa;

            // nm is the center's signed offset from the line times the normal's length, so p
            // scales the normal into half the chord, and positive lies along (DX, DY) from k.
            // Example: center (0,0), r 5, DX 1, DY 0 and P0 (0,3) give k (0,3) and p 4, so
            // positive is (4,3) and negative is (-4,3).
            float nm = m - cx * dx - cy * dy;
            double p = Math.Sqrt(aa * r * r - nm * nm) / aa;
            double dxp = dx * p;
            double dyp = dy * p;

            positive = new PointF((float)(kx - dyp), (float)(ky + dxp));
            negative = new PointF((float)(kx + dyp), (float)(ky - dxp));
        }

        /// <summary>
        /// Assumes they intersect
        /// </summary>
        public static void CrossPoints(HEllipse ell, HLine line, out PointF positive, out PointF negative)
        {
            // The line is written as a·x + b·y + c = 0, holding at P0, with (a, b) perpendicular
            // to (line.DX, line.DY).
            float a = line.DY;
            float b = -line.DX;
            float c = -(b * line.P0.Y + a * line.P0.X);
            double a2 = a * a;
            double b2 = b * b;
            double c2 = c * c;
            double ab = a * b;
            double ac = a * c;
            double ba = c * b;



            double A = ell.Coefs[0];
            double B = ell.Coefs[1];
            double C = ell.Coefs[2];
            double D = ell.Coefs[3];
            double E = ell.Coefs[4];
            double F = ell.Coefs[5];

            #region computation
            // A negative value under this root gives NaN in both returned points.
            double W = Math.Sqrt(c2 * (B * B - 4 * A * C) +
                                 b2 * (D * D - 4 * A * F) +
                                 a2 * (E * E - 4 * C * F) +
                                 2 * (2 * A * E - D * B) * ba +
                                 2 * (2 * C * D - E * B) * ac +
                                 2 * (2 * B * F - D * E) * ab);
            #endregion
            // Both solutions share T and the V terms and differ only in the sign of the W term.
            double T = 0.5 / (A * b2 - B * ab + C * a2);
            double VL = B * ba - 2 * C * ac + E * ab - D * b2;
            double VM = B * ac - 2 * A * ba + D * ab - E * a2;
            double xW = b * W;
            double yW = a * W;

            float px = (float)((VL - xW) * T);
            float py = (float)((VM + yW) * T);
            float nx = (float)((VL + xW) * T);
            float ny = (float)((VM - yW) * T);

            positive = new PointF(px, py);
            negative = new PointF(nx, ny);
        }

        /// <summary>
        /// The endpoints are center ± (cos, sin)·length/2. Example: center (10,10) with sin 0, cos
        /// 1 and length 4 draws from (12,10) to (8,10).
        /// </summary>
        public static void DrawLineThroughCenter(Graphics g, Pen pen, PointF center, double sin, double cos, double length)
        {
            PointF left = new PointF((float)(cos * length / 2), (float)(sin * length / 2)),
                   right = new PointF(-(float)(cos * length / 2), -(float)(sin * length / 2));

            left.X += center.X;
            left.Y += center.Y;
            right.X += center.X;
            right.Y += center.Y;

            // NaN endpoints, such as those produced by a NaN sin or cos, are not passed to
            // DrawLine.
            if (!float.IsNaN(left.X) && !float.IsNaN(left.Y) && !float.IsNaN(right.X) && !float.IsNaN(right.Y))
                g.DrawLine(pen, left, right);
        }

        /// <summary>
        /// Atan2 returns radians in (-π, π]. For example, p at (1,1) from a center at (0,0) gives
        /// π/4.
        /// </summary>
        public static double CalculateAngle(PointF center, PointF p)
        {
            return Math.Atan2(p.Y - center.Y, p.X - center.X);
        }

        /// <summary>
        /// Returns where the ray from center at the given angle meets an ellipse with semi-axis
        /// radA along angle A (given by sinA and cosA) and radB across it. The angle t measured
        /// from A goes into radA·radB/√(radA²·sin²t + radB²·cos²t), and the result is rotated by A.
        /// Example: radA 4, radB 2, sinA 0, cosA 1 and angle 0 give center + (4, 0).
        /// </summary>
        public static PointF AngleToPointOnEllipse(double angle, double sinA, double cosA, double radA, double radB, PointF center)
        {
            double sin = Math.Sin(angle);
            double cos = Math.Cos(angle);

            // coefX and coefY are the sine and cosine of the angle measured from A.
            double coefX = (sin * cosA - cos * sinA),
                   coefY = (cos * cosA + sin * sinA);

            double aC_X = radA * coefX;
            double bS_Y = radB * coefY;

            float denom = (float)Math.Sqrt(aC_X * aC_X + bS_Y * bS_Y);

            PointF point = new PointF(
                (float)(bS_Y * radA * cosA - aC_X * radB * sinA) / denom + center.X,
                (float)(bS_Y * radA * sinA + aC_X * radB * cosA) / denom + center.Y);
            return point;
        }

        /// <summary>
        /// Returns the squared length, which skips the square root when only comparisons are
        /// needed.
        /// </summary>
        public static double LengthSquared(this PointF vector)
        {
            return vector.X * vector.X + vector.Y * vector.Y;
        }

        /// <summary>
        /// This is the z part of the 2D cross product: (1,0) and (0,1) give 1, swapping them gives
        /// -1, and parallel vectors give 0.
        /// </summary>
        public static double VectorProduct(PointF a, PointF b)
        {
            return a.X * b.Y - a.Y * b.X;
        }
    }
}
