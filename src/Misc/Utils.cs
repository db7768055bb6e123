/*
 * Geometry helpers for a shape editor: intersecting an infinite line with a closed polygon
 * contour, and turning two drag corners into a rectangle. Both contour methods walk the edges in
 * order, closing the last edge back to the first point. Each edge is tested with DoesIntersect,
 * which accepts the cross point of the two infinite lines only if it lies on the edge's segment.
 */
using System.Collections.Generic;
using System.Drawing;
using Weltalor.Shapes;

namespace Weltalor.Misc
{
    public static class Utils
    {
        /// <summary>
        /// contourLines[i] is the line through contourPoints[i] and contourPoints[i + 1], so
        /// contourPoints needs at least as many entries as contourLines. Returns true as soon as a
        /// second point differing from the first by more than 0.001 is found; p1 and l1 may already
        /// be overwritten when it returns false, and an empty contour returns false.
        /// </summary>
        public static bool IntersectLineWithContour(HLine line,
            List<HLine> contourLines, List<HFinitePoint> contourPoints,
            ref PointF p1, ref PointF p2, ref HLine l1, ref HLine l2)
        {
            int intersectionCnt = 0;
            for (int i = 0; i < contourLines.Count; i++)
            {
                int next_i = (i + 1) % contourLines.Count;
                PointF p;
                if (DoesIntersect(line, contourLines[i], contourPoints[i], contourPoints[next_i], out p))
                {
                    if (intersectionCnt == 0)
                    {
                        p1 = p; l1 = contourLines[i];
                        ++intersectionCnt;
                    }
                    else if(!Extensions.PointFEquals_Approx(p, p1, 0.001f))//if (p1 != p)
                    {
                        p2 = p; l2 = contourLines[i];
                        ++intersectionCnt;
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Same walk as IntersectLineWithContour, but reports how many distinct points were found:
        /// 0, 1 or 2, stopping at two.
        /// </summary>
        public static int IntersectLineWithContourWithCount(HLine line,
    List<HLine> contourLines, List<HFinitePoint> contourPoints,
    ref PointF p1, ref PointF p2, ref HLine l1, ref HLine l2)
        {
            int intersectionCnt = 0;
            for (int i = 0; i < contourLines.Count; i++)
            {
                int next_i = (i + 1) % contourLines.Count;
                PointF p;
                if (DoesIntersect(line, contourLines[i], contourPoints[i], contourPoints[next_i], out p))
                {
                    if (intersectionCnt == 0)
                    {
                        p1 = p; l1 = contourLines[i];
                        ++intersectionCnt;
                    }
                    else if (!Extensions.PointFEquals_Approx(p, p1, 0.001f))//if (p1 != p)
                    {
                        p2 = p; l2 = contourLines[i];
                        ++intersectionCnt;
                        break;
                    }
                }
            }
            return intersectionCnt;
        }

        const float cEpsilon = 0.0001f;
        static public bool DoesIntersect(HLine h, HLine l, HFinitePoint lA, HFinitePoint lB, out PointF intersection)
        {
            intersection = HFinitePoint.GetCrossPoint(h, l);
            // A NaN or infinite X from the cross point is treated as no intersection.
            if (float.IsNaN(intersection.X) || float.IsInfinity(intersection.X))
                return false;
            // For a horizontal or vertical segment only the coordinate that varies along it is
            // range-checked, since the other one already matches the segment up to rounding.
            if (lA.Y == lB.Y)
            {
                if (Extensions.IsBetweenEpsilon(intersection.X, lA.X, lB.X, cEpsilon))
                    return true;
                else
                    return false;
            }
            else if (lA.X == lB.X)
            {
                if (Extensions.IsBetweenEpsilon(intersection.Y, lA.Y, lB.Y, cEpsilon))
                    return true;
                else
                    return false;
            }
            if (Extensions.IsBetweenEpsilon(intersection.X, lA.X, lB.X, cEpsilon)
                && Extensions.IsBetweenEpsilon(intersection.Y, lA.Y, lB.Y, cEpsilon))
                return true;
            return false;
        }

        /// <summary>
        /// Orders the coordinates so width and height are never negative: (10, 5) and (2, 8) give x
        /// 2, y 5, width 8, height 3.
        /// </summary>
        public static Rectangle GenerateRectangle(Point p1, Point p2)
        {
            int x, y, width, height;

            if (p1.X < p2.X)
            {
                x = p1.X;
                width = p2.X - x;
            }
            else
            {
                x = p2.X;
                width = p1.X - x;
            }

            if (p1.Y < p2.Y)
            {
                y = p1.Y;
                height = p2.Y - y;
            }
            else
            {
                y = p2.Y;
                height = p1.Y - y;
            }
            return new Rectangle(x, y, width, height);
        }
    }
}
