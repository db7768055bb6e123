/*
 * Planar geometry for the solver works on the 2D Location of HFinitePoint: a side test, convex
 * hull ordering, a point-in-polygon test and line crossings with a closed contour, plus holders
 * for axis points and named 3D points. Util.LineDirection is the shared side test under the hull
 * and inside checks, and DoesIntersect feeds both contour routines. Those routines read
 * contourLines and contourPoints as parallel lists, where edge k runs from point k to point k+1.
 * CoordinatedArray files points by float coordinate, and CoordinateSystem asks its PtX, PtY and
 * PtZ arrays to hide points that neither of two hedra uses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Weltalor.Shapes;
using Weltalor.Misc;

using _Intersection = Weltalor.Shapes.HLine;

namespace Weltalor.Solving
{
    public static partial class Solver
    {
        public enum Solving_Plane { Mu = 0, Nu = 1, Pi = 2, Undefined = -1 }

        enum VisibilityState { UnknownVisibility, Visibile, Invisible }

        private partial class CoordinateSystem
        {
            /// <summary>
            /// Style 0 of the axis is drawn with the system pen's color and the
            /// invisible-intersection pen's width and dash style when usings.IndexOf finds a value
            /// passing the negative test. Otherwise it is set transparent so it is not seen.
            /// </summary>
            private static void FixAxisNegativeSideVisibility(HLine axis, List<float> usings)
            {
                Predicate<float> pred = x => x < 0;
                if (usings.IndexOf(pred) != -1)
                    axis.Styles[0].SetPenSpecs(mINFO.SystemInfo.Pen.Color, mINFO.Intrsctn_Invsbl_Pen.Width, mINFO.Intrsctn_Invsbl_Pen.DashStyle);
                else
                    axis.Styles[0].Color = Color.Transparent;
            }

            public void HideCoordinatePoints(HedronAbstract hedron1, HedronAbstract hedron2)
            {
                PtX.MakeInvisibleIfNotUsed(hedron1, hedron2);
                PtY.MakeInvisibleIfNotUsed(hedron1, hedron2);
                PtZ.MakeInvisibleIfNotUsed(hedron1, hedron2);
            }

            public class AxisWithPoints
            {
                public HLine Axis;
                public CoordinatedArray Pts;

                public AxisWithPoints(HLine axis, CoordinatedArray pts)
                {
                    this.Axis = axis;
                    this.Pts = pts;
                }
            }
        }

        /// <summary>
        /// Maps an axis coordinate to the point at that coordinate. Keys are floats, so two doubles
        /// that round to the same float share one entry, e.g. 0.1 and 0.1 + 1e-12.
        /// </summary>
        private class CoordinatedArray
        {
            private Dictionary<float, HFinitePoint> data;

            public CoordinatedArray()
            {
                data = new Dictionary<float, HFinitePoint>(4);
            }

            /// <summary>
            /// Reading a missing coordinate returns null instead of throwing; writing adds a new
            /// entry or replaces the existing one.
            /// </summary>
            public HFinitePoint this[double coord]
            {
                get
                {
                    HFinitePoint value;
                    if (data.TryGetValue((float)coord, out value))
                        return value;
                    else
                        return null;
                }
                set
                {
                    float key = (float)coord;
                    if (data.ContainsKey(key))
                        data[key] = value;
                    else
                        data.Add(key, value);
                }
            }

            public bool Contains(HFinitePoint item)
            {
                return data.Values.Contains(item);
            }

            public void MakeInvisibleIfNotUsed(HedronAbstract hedron1, HedronAbstract hedron2)
            {
                foreach (HFinitePoint pt in data.Values)
                {
                    if (!hedron1.IsHedraPoint(pt) && !hedron2.IsHedraPoint(pt))
                        pt.Visibility = ShapeVisibility.Invisible;
                }
            }
        }

        public class FullPoint
        {
            public Misc.Point3D Coords;

            public HFinitePoint P, P1;
            public HFinitePoint P2, P3;

            public string Name;

            public FullPoint(float x, float y, float z, HFinitePoint p, HFinitePoint p1, string name)
            {
                this.Coords = new Misc.Point3D(x, y, z);
                this.P = p;
                this.P1 = p1;
                this.Name = name;
            }

            public string Name_Prime { get { return Name + '′'; } }

            public Misc.NamedPoint3D GenerateNamed3DPoint()
            {
                return new Misc.NamedPoint3D(Coords, Name);
            }
        }

        private static class Util
        {
            /// <summary>
            /// Returns indices into points in order around their convex hull, leaving out points
            /// strictly inside it. First, each pair (i, j) is marked in built when no other point
            /// lies strictly on the opposite side of line i-j from the first non-collinear one,
            /// which makes i-j a hull edge. Then a walk starts at the first marked pair. It
            /// alternately holds one index and advances the other until it meets a marked pair,
            /// adding the held vertex each time.
            /// </summary>
            public static List<int> GenerateConvexPolygon(List<HFinitePoint> points)
            {
                int i, j;
                bool[,] built = new bool[points.Count, points.Count];

                for (i = 0; i < points.Count; i++)
                    for (j = 0; j < points.Count; j++)
                        built[i, j] = false;

                for (i = 0; i < points.Count - 1; i++)
                {
                    for (j = i + 1; j < points.Count; j++)
                    {
                        bool cross = true;
                        float z = 0;
                        int m;

                        for (m = 0; m < points.Count; m++)
                        {
                            if (m == i || m == j)
                                continue;

                            // z keeps the side of the first other point not on line i-j. If every
                            // other point is collinear, z stays 0, the second loop does not run,
                            // and the pair counts as an edge.
                            z = LineDirection(points[i].Location, points[j].Location, points[m].Location);
                            if (z != 0)
                                break;
                        }

                        for (m++; m < points.Count; m++)
                        {
                            if (m == i || m == j)
                                continue;

                            float w = LineDirection(points[i].Location, points[j].Location, points[m].Location);
                            if (z < 0 != w < 0 && w != 0)
                            {
                                cross = false;
                                break;
                            }
                        }

                        if (cross)
                            built[i, j] = built[j, i] = true;
                    }
                }

                List<int> l = new List<int>();

                int currentFirst = 0, currentSecond = 0;
                bool found = false;

                for (i = 0; i < points.Count && !found; i++)
                {
                    for (j = 0; j < points.Count; j++)
                    {
                        if (built[i, j])
                        {
                            currentFirst = i;
                            currentSecond = j;
                            found = true;
                            break;
                        }
                    }
                }
                i = currentFirst;
                j = currentSecond;
                l.Add(currentFirst);
                // For a square given as 0,1,2,3 around its boundary, the walk adds 0, finds (2,1)
                // and adds 1, finds (2,3) and adds 2, finds (0,3) and adds 3. It stops on reaching
                // (0,1) again, giving 0,1,2,3.
                int incrementI = 1, incrementJ = 0;

                i = (i + incrementI) % points.Count;
                j = (j + incrementJ) % points.Count;
                while ((currentFirst != j || currentSecond != i) && (currentFirst != i || currentSecond != j))
                {
                    if (built[i, j])
                    {
                        if (incrementI == 0) l.Add(i); else l.Add(j);
                        incrementI = 1 - incrementI;
                        incrementJ = 1 - incrementJ;
                    }
                    i = (i + incrementI) % points.Count;
                    j = (j + incrementJ) % points.Count;
                }

                return l;
            }

            /// <summary>
            /// Cross product of A→B and A→P: its sign tells which side of line AB P lies on, and
            /// zero means collinear. For example, A(0,0), B(1,0), P(0,1) gives 1·1 − 0·0 = 1, and
            /// P(0,−1) gives −1.
            /// </summary>
            public static float LineDirection(PointF A, PointF B, PointF P)
            {
                return (B.X - A.X) * (P.Y - A.Y) - (B.Y - A.Y) * (P.X - A.X);
            }

            /// <summary>
            /// True when pt is on the same side of every edge polygon[i]→polygon[i+1], with the
            /// last edge wrapping to polygon[0], which holds only for a convex polygon listed in
            /// boundary order. A zero value counts with the positive side. At least two vertices
            /// are needed.
            /// </summary>
            public static bool IsItInsidePolygon(HFinitePoint pt, List<HFinitePoint> polygon)
            {
                float z = LineDirection(polygon[0].Location, polygon[1].Location, pt.Location);

                for (int i = 1; i < polygon.Count; i++)
                {
                    int nextIndex = (i + 1) % polygon.Count;
                    if ((z < 0) != (LineDirection(polygon[i].Location, polygon[nextIndex].Location, pt.Location) < 0))
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Crosses the infinite line h with l, then accepts the crossing only within segment
            /// lA–lB, with tolerance 1e-4. intersection is written even when false is returned, and
            /// a NaN or infinite X counts as no crossing.
            /// </summary>
            public static bool DoesIntersect(_Intersection h, HLine l, HFinitePoint lA, HFinitePoint lB, out PointF intersection)
            {
                intersection = HFinitePoint.GetCrossPoint(h, l);

                if (float.IsNaN(intersection.X) || float.IsInfinity(intersection.X))
                    return false;

                // For a horizontal or vertical segment, only the coordinate that varies along it
                // is tested, since the fixed one may differ from the computed crossing by
                // rounding.
                if (lA.Y == lB.Y)
                {
                    if (Misc.Extensions.IsBetweenEpsilon(intersection.X, lA.X, lB.X, 1e-4f))
                        return true;
                    else
                        return false;
                }

                if (lA.X == lB.X)
                {
                    if (Misc.Extensions.IsBetweenEpsilon(intersection.Y, lA.Y, lB.Y, 1e-4f))
                        return true;
                    else
                        return false;
                }

                if (Misc.Extensions.IsBetweenEpsilon(intersection.X, lA.X, lB.X, 1e-4f) &&
                Misc.Extensions.IsBetweenEpsilon(intersection.Y, lA.Y, lB.Y, 1e-4f))
                    return true;

                return false;
            }

            public static bool Greater(PointF p1, PointF p2, bool vertical)
            {
                if (!vertical) return (p1.X > p2.X);
                else return (p1.Y > p2.Y);
            }
		
        /// <summary>
        /// Finds the first two distinct points where the line meets the contour, wrapping the last
        /// edge back to point 0. A crossing within 1e-3 of p1 is skipped, so a line through a
        /// vertex shared by two edges is not counted twice. On false, p1 and l1 may still hold one
        /// crossing.
        /// </summary>
        public static bool IntersectLineWithContour(_Intersection line, List<HLine> contourLines,
            List<HFinitePoint> contourPoints, ref PointF p1, ref PointF p2,
            ref HLine l1, ref HLine l2)
        {
            int count = 0;
            for (int k = 0; k < contourLines.Count; k++)
            {
                int next_k = (k + 1) % contourLines.Count;

                PointF pr;
                if (DoesIntersect(line, contourLines[k], contourPoints[k], contourPoints[next_k], out pr))
                {
                    if (count == 0)
                    {
                        p1 = pr;
                        l1 = contourLines[k];
                        count++;
                    }
                    else if (!pr.PointFEquals_Approx(p1, 1e-3f))
                    {
                        p2 = pr;
                        l2 = contourLines[k];
                        count++;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Works like IntersectLineWithContour with tolerance 1e-5. It then returns how many of the
        /// two crossings lie strictly between segP1 and segP2, moving a lone inside crossing into
        /// p1 and l1. Fewer than two distinct contour crossings give 0 whatever the segment.
        /// </summary>
        public static int IntersectSegmentWithContour(_Intersection line, HFinitePoint segP1, HFinitePoint segP2, List<HLine> contourLines, List<HFinitePoint> contourPoints, ref PointF p1, ref PointF p2, ref HLine l1, ref HLine l2)
        {
            int count = 0;

            for (int k = 0; k < contourLines.Count; k++)
            {
                int next_k = (k + 1) % contourLines.Count;

                PointF pr;
                // The else-if below pairs with the count == 0 test, so it runs only for crossings
                // after the first.
                if (DoesIntersect(line, contourLines[k], contourPoints[k], contourPoints[next_k], out pr))
                    if (count == 0)
                    {
                        p1 = pr;
                        l1 = contourLines[k];
                        count++;
                    }
                    else if (!pr.PointFEquals_Approx(p1, 1e-5f))
                    {
                        p2 = pr;
                        l2 = contourLines[k];
                        count++;
                        // If p1 is outside and p2 inside, the result is 1 with p2 moved to p1. If
                        // both are outside, it is 0. If p1 is inside and p2 outside, it is 1 with
                        // p2 still holding the outside point. If both are inside, it is 2.
                        if (!p1.IsPointBetweenAndNotEqual(segP1.Location, segP2.Location))
                        {
                            p1 = p2;
                            l1 = l2;
                            count = 1;
                            if (!p1.IsPointBetweenAndNotEqual(segP1.Location, segP2.Location))
                            {
                                count = 0;
                            }
                        }
                        else if (!p2.IsPointBetweenAndNotEqual(segP1.Location, segP2.Location))
                        {
                            count--;
                        }
                        return count;
                    }
            }

            return 0;
        }
        }
    }
}
