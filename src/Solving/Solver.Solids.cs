/*
 * Works out which edges of pyramids and prisms are hidden in a flat drawing, and sets up a
 * coordinate system that scales hedron points and adds axis marker points. Each hedron constructor
 * builds its base and post segments and adds them to the shared shape list. It then takes the
 * convex outline of all its vertices, names its edges and hides edges by restyling them with the
 * invisible pen. The stage methods of the abstract hedron run later against a second hedron: they
 * find where this hedron's edges cross the other hedron's outline and hide the covered part of
 * each edge. Crossing points are kept in the shared LineCrosses table, so each pair of lines gets
 * one crossing point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Weltalor.Shapes;
using Weltalor.Misc;

namespace Weltalor.Solving
{
    public static partial class Solver
    {
        #region Abstract Hedron
        private abstract partial class HedronAbstract
        {
            #region Visibility stages (for two intersecting hedra)

            /// <summary>
            /// For each side, hides the part of its post that lies inside the other hedron's
            /// outline. The side's vestige line is tried first, and the post is handled only when
            /// that line meets the outline twice. The post runs from BasePoints[i] to
            /// GetUpperBasePoint(i), which is the apex for a pyramid and the matching second-base
            /// point for a prism.
            /// </summary>
            public void VisibilitiesStage3(HedronAbstract otherHedron, List<HShapeAbstract> allShapes)
            {
                for (int i = 0; i < SidesCount; i++)
                {
                    // A side whose puncture list already holds exactly two entries is skipped.
                    // Counts of zero, one, or more than two still go on.
                    if (EdgePunctures[i].Count != 2)
                    {
                        PointF p1 = PointF.Empty, p2 = PointF.Empty;
                        HLine test = null, test2 = null;
                        // p1 and p2 receive the crossing coordinates, and test and test2 receive
                        // the outline lines that were hit. The returned count picks the case.
                        int howMuchIntersections = Utils.IntersectLineWithContourWithCount(Vestiges[i], otherHedron.ContourLines, otherHedron.ContourPoints, ref p1, ref p2, ref test, ref test2);
                        if (howMuchIntersections == 2)
                        {
                            // The post is skipped only when the side has exactly one puncture, the
                            // two hit outline lines are cyclic neighbours, and they are not both
                            // posts of the other hedron. In every other case the post is checked.
                            if ((EdgePunctures[i].Count != 1 || 
                                !otherHedron.ContourLines.AreCyclicNeighbours(test, test2)) || 

                                (otherHedron.PostLines.Contains(test) && 
                                otherHedron.PostLines.Contains(test2)))
                            {
                                // The same ref variables are reused, so p1, p2, test and test2 now
                                // describe where the post segment itself crosses the outline.
                                int howMuchIntersectionsPostLine = Util.IntersectSegmentWithContour(PostLines[i], BasePoints[i].P, GetUpperBasePoint(i).P, otherHedron.ContourLines, otherHedron.ContourPoints, ref p1, ref p2, ref test, ref test2);
                                if (howMuchIntersectionsPostLine == 2)
                                {
                                    HFinitePoint hfp1;
                                    // The crossing of this post with the first hit outline line is
                                    // looked up by the (X, Y) cell that GetHedraCrossIndex
                                    // returns.
                                    var ind = mSOLVING_DATA.GetHedraCrossIndex(this, PostLines[i], otherHedron, test);
                                    // A point is created and added to allShapes only when the cell
                                    // is empty. Running again for the same pair of lines then
                                    // reuses that one point instead of adding a copy.
                                    if (mSOLVING_DATA.LineCrosses[ind.Y, ind.X] == null)
                                    {
                                        mSOLVING_DATA.LineCrosses[ind.Y, ind.X] = hfp1 = new HFinitePoint(PostLines[i], test, string.Empty, Color.Empty, mINFO.PointSize);
                                        allShapes.Add(hfp1);
                                    }
                                    else
                                        hfp1 = mSOLVING_DATA.LineCrosses[ind.Y, ind.X];
                                    ind = mSOLVING_DATA.GetHedraCrossIndex(this, PostLines[i], otherHedron, test2);
                                    HFinitePoint hfp2;
                                    if (mSOLVING_DATA.LineCrosses[ind.Y, ind.X] == null)
                                    {
                                        mSOLVING_DATA.LineCrosses[ind.Y, ind.X] = hfp2 = new HFinitePoint(PostLines[i], test2, string.Empty, Color.Empty, mINFO.PointSize);
                                        allShapes.Add(hfp2);
                                    }
                                    else
                                        hfp2 = mSOLVING_DATA.LineCrosses[ind.Y, ind.X];
                                    // With two crossings, the stretch between them lies inside the
                                    // other outline and is drawn with the invisible pen.
                                    PostLines[i].SetSegmentStyleBetween(hfp1, hfp2, PenInvisible);
                                }
                                else if (howMuchIntersectionsPostLine == 1)
                                {
                                    HFinitePoint firstPt;
                                    var ind = mSOLVING_DATA.GetHedraCrossIndex(this, PostLines[i], otherHedron, test);
                                    if (mSOLVING_DATA.LineCrosses[ind.Y, ind.X] == null)
                                    {
                                        mSOLVING_DATA.LineCrosses[ind.Y, ind.X] = firstPt = new HFinitePoint(PostLines[i], test, string.Empty, Color.Empty, mINFO.PointSize);
                                        allShapes.Add(firstPt);
                                    }
                                    else
                                        firstPt = mSOLVING_DATA.LineCrosses[ind.Y, ind.X];
                                    HFinitePoint secondPt;
                                    // With one crossing, one end of the post lies inside the other
                                    // outline. The hidden piece runs from the crossing to that
                                    // end. If the upper end is not inside, the base end is used.
                                    if (Util.IsItInsidePolygon(GetUpperBasePoint(i).P, otherHedron.ContourPoints))
                                        secondPt = GetUpperBasePoint(i).P;
                                    else
                                        secondPt = BasePoints[i].P;
                                    PostLines[i].SetSegmentStyleBetween(firstPt, secondPt, PenInvisible);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Hides the covered part of each edge of the first base. The side is chosen by which
            /// ends lie inside the other outline: both ends, only the start, only the end, or
            /// neither. Edge i runs from BasePoints[i] to BasePoints[ii], where ii wraps; with 4
            /// sides, i = 3 gives ii = 0.
            /// </summary>
            public void VisibilitiesStage4_BaseLines(HedronAbstract otherHedron, List<HShapeAbstract> allShapes)
            {
                for (int i = 0; i < SidesCount; i++)
                {
                    var ii = (i + 1) % SidesCount;
                    PointF p1 = PointF.Empty, p2 = PointF.Empty;
                    HLine test1 = null, test2 = null;
                    // When both ends are inside, the whole edge is hidden and no crossing is
                    // needed. The else below belongs to the inner if, so it handles a start that
                    // is inside and an end that is outside.
                    if (Util.IsItInsidePolygon(BasePoints[i].P, otherHedron.ContourPoints))
                        if (Util.IsItInsidePolygon(BasePoints[ii].P, otherHedron.ContourPoints))
                            BaseLines[i].SetSegmentStyleBetween(BasePoints[i].P, BasePoints[ii].P, PenInvisible);
                        else
                        {
                            // The line through the edge meets the outline at p1 and p2, with hit
                            // lines test1 and test2. The return value is not checked on this path.
                            Util.IntersectLineWithContour(BaseLines[i], otherHedron.ContourLines, otherHedron.ContourPoints, 
                                ref p1, ref p2, ref test1, ref test2);
                            bool vertical = BaseLines[i].IsVertical();
                            // The crossing where the edge leaves the outline is the one lying
                            // toward the outside end. test1 is taken when p1 compares to p2 in the
                            // same way that the outside end compares to the inside end. The axis
                            // of comparison depends on vertical.
                            HLine cut1 = Util.Greater(BasePoints[ii].P.Location, BasePoints[i].P.Location, vertical) ==
                                        Util.Greater(p1, p2, vertical) ? test1 : test2;
                            var ind = mSOLVING_DATA.GetHedraCrossIndex(this, BaseLines[i], otherHedron, cut1);
                            HFinitePoint firstPt;
                            if (mSOLVING_DATA.LineCrosses[ind.Y, ind.X] == null)
                            {
                                mSOLVING_DATA.LineCrosses[ind.Y, ind.X] = firstPt = new HFinitePoint(BaseLines[i], cut1, string.Empty, Color.Empty, mINFO.PointSize);
                                allShapes.Add(firstPt);
                            }
                            else
                                firstPt = mSOLVING_DATA.LineCrosses[ind.Y, ind.X];
                            // The hidden piece runs from that exit crossing back to the inside
                            // start point.
                            BaseLines[i].SetSegmentStyleBetween(firstPt, BasePoints[i].P, PenInvisible);
                        }
                    else if (Util.IsItInsidePolygon(BasePoints[ii].P, otherHedron.ContourPoints))
                    {
                            Util.IntersectLineWithContour(BaseLines[i], otherHedron.ContourLines, otherHedron.ContourPoints,
                                ref p1, ref p2, ref test1, ref test2);
                            bool vertical = BaseLines[i].IsVertical();
                            // This is the mirror of the case above: BasePoints[ii] is inside and
                            // BasePoints[i] is outside, so the compared direction runs from ii
                            // toward i.
                            HLine cut1 = Util.Greater(BasePoints[i].P.Location, BasePoints[ii].P.Location, vertical) ==
                                        Util.Greater(p1, p2, vertical) ? test1 : test2;
                            var ind = mSOLVING_DATA.GetHedraCrossIndex(this, BaseLines[i], otherHedron, cut1);
                            HFinitePoint firstPt;
                            if (mSOLVING_DATA.LineCrosses[ind.Y, ind.X] == null)
                            {
                                mSOLVING_DATA.LineCrosses[ind.Y, ind.X] = firstPt = new HFinitePoint(BaseLines[i], cut1, string.Empty, Color.Empty, mINFO.PointSize);
                                allShapes.Add(firstPt);
                            }
                            else
                                firstPt = mSOLVING_DATA.LineCrosses[ind.Y, ind.X];
                            // The hidden piece runs from the exit crossing to the inside end point
                            // ii.
                            BaseLines[i].SetSegmentStyleBetween(firstPt, BasePoints[ii].P, PenInvisible);
                    }
                    else if (Util.IntersectLineWithContour(BaseLines[i], otherHedron.ContourLines, otherHedron.ContourPoints,
                        ref p1, ref p2, ref test1, ref test2) &&
                        p1.IsPointBetweenOrEqual(BasePoints[i].P.Location, BasePoints[ii].P.Location) &&
                        p2.IsPointBetweenOrEqual(BasePoints[i].P.Location, BasePoints[ii].P.Location))
                    {
                        // Both ends are outside. The edge is hidden between the two crossings only
                        // when the line meets the outline and both crossings lie on the segment,
                        // ends included. The two points are made here and added to allShapes
                        // directly.
                        HFinitePoint firstPt = new HFinitePoint(BaseLines[i], test1, string.Empty, Color.Empty, mINFO.PointSize), secondPt = new HFinitePoint(BaseLines[i], test2, string.Empty, Color.Empty, mINFO.PointSize);
                        allShapes.Add(firstPt, secondPt);
                        BaseLines[i].SetSegmentStyleBetween(firstPt, secondPt, PenInvisible);
                    }
                }
            }

            #endregion
        }
        #endregion

        #region Pyramid
        /// <summary>
        /// A pyramid is one apex plus SidesCount base points. Index i pairs base edge i (point i to
        /// point i + 1) with post i (point i to the apex).
        /// </summary>
        private class Pyramid : HedronAbstract
        {
            // pyramid's apex point
            public FullPoint Apex;
  
            /// <summary>
            /// The order matters here. The lines must exist before ExtractContour maps hull sides
            /// to them, and ContourPoints and ContourLines must exist before the later stages use
            /// them. The basePoints array is kept as given.
            /// </summary>
            public Pyramid(FullPoint apex, FullPoint[] basePoints, Pen visiblePen, Pen invisiblePen, List<HShapeAbstract> allShapes)
            {
                // the pyramid's apex and remaining points
                Apex = apex;
                // SidesCount comes from the number of base points; a square base gives 4.
                SidesCount = basePoints.Length;
                BasePoints = basePoints;
                // arrays for the base and the post lines
                BaseLines = new HLine[SidesCount];
                PostLines = new HLine[SidesCount];
                // Vestiges is only allocated here, and its entries stay null in this constructor.
                Vestiges = new HLine[SidesCount];
                // the given visibility arrays
                BaseVisibilities = new bool[SidesCount];
                PostsVisibilities = new bool[SidesCount];
                BasePointsVisibilities = new bool[SidesCount];
                // Each list starts with capacity 2. Stage 3 treats a count of two as finished.
                EdgePunctures = new List<PunctureInfo>[SidesCount];
                for (int i = 0; i < SidesCount; i++)
                    EdgePunctures[i] = new List<PunctureInfo>(2);

                // generate the pyramid's lines
                PenNormal = visiblePen;
                PenInvisible = invisiblePen;
                for (int i = 0; i < SidesCount; i++)
                {
                    var p1p = BasePoints[i].P;
                    var p2p = BasePoints[(i + 1) % SidesCount].P;
                    HLine bl = new HLine(p1p, p2p, string.Empty, visiblePen);
                    HLine pl = new HLine(p1p, Apex.P, string.Empty, visiblePen);
                    BaseLines[i] = bl;
                    PostLines[i] = pl;
                    bl.ConvertLine2Segment();
                    pl.ConvertLine2Segment();
                    allShapes.Add(bl, pl);
                }

                // the first "visibility" stage - extract contour and set the visibility arrays
                ExtractContour();
                SetNames();
                SetVisibilities(invisiblePen);
            }

            /// <summary>
            /// Only base points are compared, so the apex gives false.
            /// </summary>
            public bool IsPyramidPoint(HFinitePoint p)
            {
                for (int i = 0; i < BasePoints.Length; i++)
                    if (BasePoints[i].P == p) return true;
                return false;
            }

            /// <summary>
            /// This stage uses methods to completely calculate the visibilities of the pyramid
            /// with respect to the horizontal and vertical axes that would be drawn after it 
            /// for the axes to be "postponed" to it
            /// </summary>
            private void SetVisibilities(Pen penInvisible)
            {
                // In all, the apex is at index 0 and base point i is at index i + 1.
                // GenerateConvexPolygon returns indices into all, in hull order.
                List<HFinitePoint> all = new List<HFinitePoint>(this.BasePoints.Length + 1);
                all.Add(Apex.P);
                foreach (var fP in BasePoints)
                    all.Add(fP.P);
                var posConPts = Util.GenerateConvexPolygon(all);
                // If index 0 is not on the hull, the apex lies inside the drawn base. Then every
                // base edge, post and base point is marked visible and the method returns early.
                if (!posConPts.Contains(0))
                {
                    for (int i = 0; i < SidesCount; i++)
                        BaseVisibilities[i] = PostsVisibilities[i] = BasePointsVisibilities[i] = true;
                    return;
                }
                int[] onlyBaseInds = new int[BasePoints.Length];
                // onlyBaseInds[i] becomes the hull position of base point i. It is -1 when the
                // point falls inside the hull, and that point is then hidden.
                for (int i = 0; i < BasePoints.Length; i++)
                    if ((onlyBaseInds[i] = posConPts.IndexOf(all.IndexOf(BasePoints[i].P))) == -1)
                        BasePointsVisibilities[i] = false;
                    else 
                        BasePointsVisibilities[i] = true;
                for (int i = 0; i < BaseLines.Length; i++)
                {
                    var nii = (i + 1) % BaseLines.Length;
                    // Two points are hull neighbours when their positions differ by 1, or by
                    // posConPts.Count - 1 because of the wrap-around. For example, with a hull of
                    // 5 points, positions 0 and 4 are neighbours. When the difference is other
                    // than these, a base edge between two hull points is still hidden.
                    var d = Math.Abs(onlyBaseInds[i] - onlyBaseInds[nii]);
                    // A base edge is hidden when either of its ends is a hidden base point.
                    if (!BasePointsVisibilities[i] || !BasePointsVisibilities[nii])
                    {
                        // Hiding is done by making Styles[1] copy the invisible pen. The edge's
                        // line object itself is kept.
                        BaseLines[i].Styles[1].Imitate(penInvisible);
                        BaseVisibilities[i] = false;
                    }
                    else if (d != 1 && d != posConPts.Count - 1)
                    {
                        BaseLines[i].Styles[1].Imitate(penInvisible);
                        BaseVisibilities[i] = false;
                    }
                    else BaseVisibilities[i] = true;
                }
                // A post is hidden exactly when its base point is hidden. Every post ends at the
                // apex, which is on the hull here.
                for (int i = 0; i < PostLines.Length; i++)
                {
                    if (!BasePointsVisibilities[i])
                    {
                        PostLines[i].Styles[1].Imitate(penInvisible);
                        PostsVisibilities[i] = false;
                    }
                    else
                        PostsVisibilities[i] = true;
                }
            }

            /// <summary>
            /// Extracts the pyramid's contour
            /// </summary>
            private void ExtractContour()
            {
                // The same all layout is used as in SetVisibilities. Each hull position is paired
                // with the next one, with wrap-around. ContourLines[i] is the pyramid line joining
                // ContourPoints[i] to the following contour point.
                List<HFinitePoint> all = new List<HFinitePoint>(this.BasePoints.Length + 1);
                all.Add(Apex.P);
                foreach (var fP in BasePoints)
                    all.Add(fP.P);
                var posConPts = Util.GenerateConvexPolygon(all);
                ContourPoints = new List<HFinitePoint>(posConPts.Count);
                ContourLines = new List<HLine>(posConPts.Count);
                for (int i = 0; i < posConPts.Count; i++)
                {
                    var pt1 = all[posConPts[i]];
                    ContourPoints.Add(pt1);
                    var j = (i + 1) % posConPts.Count;
                    var pt2 = all[posConPts[j]];
                    // An index stays -1 when its point is the apex, since the apex is not among
                    // the base points.
                    var ind1 = -1;
                    var ind2 = -1;
                    for (int k = 0; k < this.SidesCount; k++)
                    {
                        if (pt1 == this.BasePoints[k].P) ind1 = k;
                        if (pt2 == this.BasePoints[k].P) ind2 = k;
                    }
                    // A hull side that touches the apex is the post of its other, base end.
                    if (pt1 == Apex.P)
                        ContourLines.Add(this.PostLines[ind2]);
                    else if (pt2 == Apex.P)
                        ContourLines.Add(this.PostLines[ind1]);
                    else if (ind2 - ind1 == 1 || ind2 - ind1 < -1)
                        ContourLines.Add(this.BaseLines[ind1]);
                    else
                        ContourLines.Add(this.BaseLines[ind2]);
                }
            }

            #region Names
            /// <summary>
            /// Each edge name joins its end point names. For apex S and base A, B, C, the posts are
            /// AS, BS, CS, the base edges are AB, BC, CA, and Name is SABC. The primed names follow
            /// the same pattern.
            /// </summary>
            private void SetNames()
            {
                PostEdgeNames = new string[SidesCount];
                BaseEdgeNames = new string[SidesCount];
                PostEdgeNames_Primes = new string[SidesCount];
                BaseEdgeNames_Primes = new string[SidesCount];
                BaseName = string.Empty;
                BaseName_Prime = string.Empty;
                for (int i = 0; i < SidesCount; i++)
                {
                    int j = (i + 1) % SidesCount;
                    PostEdgeNames[i] = this.BasePoints[i].Name + this.Apex.Name;
                    PostEdgeNames_Primes[i] = this.BasePoints[i].Name_Prime + this.Apex.Name_Prime;
                    BaseEdgeNames[i] = this.BasePoints[i].Name + this.BasePoints[j].Name;
                    BaseEdgeNames_Primes[i] = this.BasePoints[i].Name_Prime + this.BasePoints[j].Name_Prime;
                    BaseName += this.BasePoints[i].Name;
                    BaseName_Prime += this.BasePoints[i].Name_Prime;
                }
                this.Name = this.Apex.Name + this.BaseName;
                this.Name_Prime = this.Apex.Name_Prime + this.BaseName_Prime;
            }
            #endregion

            /// <summary>
            /// Every post ends at the apex, so the index is ignored.
            /// </summary>
            public override FullPoint GetUpperBasePoint(int index)
            {
                return this.Apex;
            }

            /// <summary>
            /// Returns 0 to n-1 for base edges and n to 2n-1 for posts, matching LinesCount of 2n.
            /// It returns -1 for a line not belonging to this pyramid.
            /// </summary>
            internal override int IndexOfBaseLine(HLine l)
            {
                for (int i = 0; i < this.SidesCount; i++)
                    if (l == this.BaseLines[i]) return i;
                    else if (l == this.PostLines[i]) return i + SidesCount;
                return -1;
            }

            public override int LinesCount
            {
                get { return 2 * SidesCount; }
            }

            public override string ToString()
            {
                return Name_Prime;
            }

            public override bool IsHedraPoint(HFinitePoint p)
            {
                return IsPyramidPoint(p);
            }
        }
        #endregion

        #region Prism
        /// <summary>
        /// A prism has two bases with matching indices. Post i joins BasePoints[i] to
        /// BasePoints2[i], and each base has its own ring of edges.
        /// </summary>
        private class Prism : HedronAbstract
        {
            // the second base of the prism
            public FullPoint[] BasePoints2;
            // the second lower base lines' sides
            public HLine[] BaseLines2;
            // the second base's visibilities
            public bool[] BaseVisibilities2;

            /// <summary>
            /// These are the names for the second base, built the same way as the first base's
            /// names.
            /// </summary>
            public string[] BaseEdgeNames2;
            public string[] BaseEdgeNames_Primes2;
            public string BaseName2;
            public string BaseName_Prime2;

            /// <summary>
            /// basePoints2 is indexed up to SidesCount, so it needs at least as many points as
            /// basePoints1. Unlike the pyramid, the visibility arrays are allocated later, in
            /// SetVisibilities.
            /// </summary>
            public Prism(FullPoint[] basePoints1, FullPoint[] basePoints2, Pen visiblePen, Pen invisiblePen, List<HShapeAbstract> allShapes)
            {
                // set the main values
                SidesCount = basePoints1.Length;
                this.BasePoints = basePoints1;
                this.BasePoints2 = basePoints2;
                // instantiate the lines arrays
                this.BaseLines = new HLine[SidesCount];
                this.BaseLines2 = new HLine[SidesCount];
                this.PostLines = new HLine[SidesCount];
                this.Vestiges = new HLine[SidesCount];
                // instantiate the punctures arrays
                this.EdgePunctures = new List<PunctureInfo>[SidesCount];
                for (int i = 0; i < SidesCount; i++)
                    EdgePunctures[i] = new List<PunctureInfo>(2);

                // generate the Prism's edges
                this.PenNormal = visiblePen;
                this.PenInvisible = invisiblePen;
                for (int i = 0; i < SidesCount; i++)
                {
                    var p1p 
                        = this.BasePoints[i].P;
                    var p2p 
                        = this.BasePoints[(i + 1) % SidesCount].P;
                    var p3p 
                        = this.BasePoints2[i].P;
                    var p4p 
                        = this.BasePoints2[(i + 1) % SidesCount].P;
                    HLine bl1 = new HLine(p1p, p2p, string.Empty, visiblePen);
                    HLine bl2 = new HLine(p3p, p4p, string.Empty, visiblePen);
                    HLine pl = new HLine(p1p, p3p, string.Empty, visiblePen);
                    BaseLines[i] = bl1;
                    BaseLines2[i] = bl2;
                    PostLines[i] = pl;
                    bl1.ConvertLine2Segment();
                    bl2.ConvertLine2Segment();
                    pl.ConvertLine2Segment();
                    allShapes.Add(bl1, bl2, pl);
                }

                // the first "visibility" stage - extract contour and set the visibility arrays
                ExtractContour();
                SetNames();
                SetVisibilities();
            }

            /// <summary>
            /// Points of both bases count as prism points.
            /// </summary>
            public bool IsPrismPoint(HFinitePoint p)
            {
                for (int i = 0; i < SidesCount; i++)
                {
                    if (p == BasePoints[i].P) return true;
                    if (p == BasePoints2[i].P) return true;
                }
                return false;
            }

            /// <summary>
            /// Returns X as the index within its base and Y as 0 for the first base or 1 for the
            /// second. It returns (-1, -1) when the point is in neither base. The first base is
            /// searched first.
            /// </summary>
            private Point GetPointIndices(HFinitePoint pt)
            {
                for (int i = 0; i < this.SidesCount; i++)
                    if (BasePoints[i].P == pt) return new Point(i, 0);
                for (int i = 0; i < this.SidesCount; i++)
                    if (BasePoints2[i].P == pt) return new Point(i, 1);
                return new Point(-1, -1);
            }

            /// <summary>
            /// Calculates the prism's contour
            /// </summary>
            private void ExtractContour()
            {
                // The first base fills indices 0 to n-1 of all, and the second base fills n to
                // 2n-1. The capacity is only a starting size.
                List<HFinitePoint> all = new List<HFinitePoint>(this.BasePoints.Length + 1);
                foreach (var fP in this.BasePoints) 
                    all.Add(fP.P);
                foreach (var fP in this.BasePoints2) 
                    all.Add(fP.P);
                var posConPts = Util.GenerateConvexPolygon(all);
                ContourPoints = new List<HFinitePoint>(posConPts.Count);
                ContourLines = new List<HLine>(posConPts.Count);
                for (int i = 0; i < posConPts.Count; i++)
                {
                    var j = (i + 1) % posConPts.Count;
                    var pt1 = all[posConPts[i]];
                    var pt2 = all[posConPts[j]];
                    ContourPoints.Add(pt1);
                    var ind1 = GetPointIndices(pt1);
                    var ind2 = GetPointIndices(pt2);
                    // When both hull points lie in the same base, the edge joining them is used.
                    // If their indices differ by 1 this is the edge of the lower index. Otherwise,
                    // as with 0 and n-1, it is edge n-1, which joins n-1 back to 0.
                    if (ind1.Y != ind2.Y)
                        ContourLines.Add(this.PostLines[ind1.X]); // in this way if the pair lies on a postline, it is addressed as a postline
                    else if (ind1.X < ind2.X)
                        ContourLines.Add((ind1.Y == 0 ? this.BaseLines : this.BaseLines2)[ind2.X - ind1.X == 1 ? ind1.X : ind2.X]);
                    else ContourLines.Add((ind1.Y == 0 ? this.BaseLines : this.BaseLines2)[ind1.X - ind2.X == 1 ? ind2.X : ind1.X]);
                }
            }

            /// <summary>
            /// Used to assign names to edges accordingly
            /// </summary>
            private void SetNames()
            {
                // Bases A, B, C and D, E, F give posts AD, BE, CF, edges AB, BC, CA and DE, EF,
                // FD, and a Name of ABCDEF.
                PostEdgeNames = new string[SidesCount];
                PostEdgeNames_Primes = new string[SidesCount];
                BaseEdgeNames = new string[SidesCount];
                BaseEdgeNames_Primes = new string[SidesCount];
                BaseEdgeNames2 = new string[SidesCount];
                BaseEdgeNames_Primes2 = new string[SidesCount];
                BaseName = BaseName_Prime = BaseName2 = BaseName_Prime2 = string.Empty;
                for (int i = 0; i < SidesCount; i++)
                {
                    int j = (i + 1) % SidesCount;
                    PostEdgeNames[i] = this.BasePoints[i].Name + this.BasePoints2[i].Name;
                    PostEdgeNames_Primes[i] = this.BasePoints[i].Name_Prime + this.BasePoints2[i].Name_Prime;
                    BaseEdgeNames[i] = this.BasePoints[i].Name + this.BasePoints[j].Name;
                    BaseEdgeNames_Primes[i] = this.BasePoints[i].Name_Prime + this.BasePoints[j].Name_Prime;
                    BaseEdgeNames2[i] = this.BasePoints2[i].Name + this.BasePoints2[j].Name;
                    BaseEdgeNames_Primes2[i] = this.BasePoints2[i].Name_Prime + this.BasePoints2[j].Name_Prime;
                    BaseName += this.BasePoints[i].Name;
                    BaseName_Prime += this.BasePoints[i].Name_Prime;
                    BaseName2 += this.BasePoints2[i].Name;
                    BaseName_Prime2 += this.BasePoints2[i].Name_Prime;
                }
                this.Name = this.BaseName + this.BaseName2;
                this.Name_Prime = this.BaseName_Prime + this.BaseName_Prime2;
            }

            /// <summary>
            /// Calculates the visibilities to be alright with respect to the hedron's contour
            /// </summary>
            private void SetVisibilities()
            {
                // This needs ContourLines and ContourPoints from ExtractContour. A first-base edge
                // stays visible only if it is an outline line. Second-base edges are always marked
                // visible.
                BaseVisibilities = new bool[SidesCount];
                BaseVisibilities2 = new bool[SidesCount];
                PostsVisibilities = new bool[SidesCount];
                BasePointsVisibilities = new bool[SidesCount];
                for (int i = 0; i < SidesCount; i++)
                {
                    if (!ContourLines.Contains(BaseLines[i]))
                    {
                        BaseVisibilities[i] = false;
                        BaseLines[i].Styles[1].Imitate(PenInvisible);
                    }
                    else BaseVisibilities[i] = true;
                    BaseVisibilities2[i]
                        = PostsVisibilities[i]
                        = BasePointsVisibilities[i]
                        = true;
                }

                // A first-base point that is not on the outline is hidden, and so is its post.
                for (int i = 0; i < SidesCount; i++)
                {
                    if (!ContourPoints.Contains(BasePoints[i].P))
                    {
                        BasePointsVisibilities[i] = false;
                        PostsVisibilities[i] = false;
                        PostLines[i].Styles[1].Imitate(PenInvisible);
                    }
                }
            }

            /// <summary>
            /// This is three lines per side: a first-base edge, a post, and a second-base edge.
            /// </summary>
            public override int LinesCount { get { return 3 * SidesCount; } }

            #region Inherited Methods

            /// <summary>
            /// The ranges are 0 to n-1 for first-base edges, n to 2n-1 for posts, and 2n to 3n-1
            /// for second-base edges. It returns -1 otherwise.
            /// </summary>
            internal override int IndexOfBaseLine(HLine l1)
            {
                for (int i = 0; i < SidesCount; i++)
                    if (BaseLines[i] == l1) return i;
                    else if (PostLines[i] == l1) return i + SidesCount;
                    else if (BaseLines2[i] == l1) return i + 2 * SidesCount;
                return -1;
            }

            /// <summary>
            /// The upper end of post index is the second-base point with the same index.
            /// </summary>
            public override FullPoint GetUpperBasePoint(int index)
            {
                return BasePoints2[index];
            }

            public override bool IsHedraPoint(HFinitePoint p)
            {
                return IsPrismPoint(p);
            }

            #endregion
        }
        #endregion

        #region CoordinateSystem
        private partial class CoordinateSystem
        {
            /// <summary>Center of the system - (0, 0, 0) point</summary>
            public HFinitePoint Center;
            public HLine XAxis;
            public HLine YAxis;
            public HLine ZAxis;
            public CoordinatedArray PtX;
            public CoordinatedArray PtY;
            public CoordinatedArray PtZ;
            public HFinitePoint HotSpot;
            /// <summary>
            /// These are the scale factors for x, y and z.
            /// FixAndAcquireHedronAndFixAxesNegativeSides multiplies hedron points by them.
            /// </summary>
            public float p, q, r;
            /// <summary>
            /// Each axis line is paired with its array of marker points.
            /// </summary>
            public AxisWithPoints X;
            public AxisWithPoints Y;
            public AxisWithPoints Z;

            /// <summary>
            /// The X, Y and Z wrappers are built from the axes and point arrays passed in.
            /// </summary>
            public CoordinateSystem(HFinitePoint center, HLine xax, HLine yax, HLine zax,
                CoordinatedArray ptX, CoordinatedArray ptY, CoordinatedArray ptZ,
                HFinitePoint hotSpot,
                float p, float q, float r)
            {
                this.Center = center;
                this.XAxis = xax;
                this.YAxis = yax;
                this.ZAxis = zax;
                this.PtX = ptX;
                this.PtY = ptY;
                this.PtZ = ptZ;
                this.HotSpot = hotSpot;
                this.X = new AxisWithPoints(XAxis, PtX);
                this.Y = new AxisWithPoints(YAxis, PtY);
                this.Z = new AxisWithPoints(ZAxis, PtZ);
                this.p = p;
                this.q = q;
                this.r = r;
            }

            /// <summary>Makes everything in the system invisible</summary>
            public void Hide()
            {
                // Only the three axes, the hot spot and the centre are hidden. The marker points
                // in PtX, PtY and PtZ are left as they are.
                XAxis.Visibility = YAxis.Visibility = ZAxis.Visibility = ShapeVisibility.Invisible;
                HotSpot.Visibility = ShapeVisibility.Invisible;
                Center.Visibility = ShapeVisibility.Invisible;
            }

            /// <summary>For the point to be properly made visible</summary>
            public void Get_ToMakeVisible(List<HShapeAbstract> toMakeVisible)
            {
                // These are the same five shapes that Hide sets invisible.
                toMakeVisible.Add(XAxis, YAxis, ZAxis, Center, HotSpot);
            }

            /// <summary>
            /// Runs in a fixed order. First the hedron's base points and A0 are scaled in place by
            /// p, q and r. Then the used coordinate values are collected, missing axis markers are
            /// added, and finally each axis is passed to FixAxisNegativeSideVisibility with its
            /// values.
            /// </summary>
            public void FixAndAcquireHedronAndFixAxesNegativeSides(HedronStarter hedron, List<HShapeAbstract> allShapes)
            {
                var pts = new List<NamedPoint3D>(hedron.BasePoints);
                pts.Add(hedron.A0);
                // The loop variable p hides the field p here, so the field is reached as this.p.
                foreach (var p in pts)
                { p.X *= this.p; p.Y *= this.q; p.Z *= this.r; }
                // Specific for connectable prisms
                List<float> xUsings = new List<float>();
                List<float> yUsings = new List<float>();
                List<float> zUsings = new List<float>();
                hedron.GetUsedValues(xUsings, yUsings, zUsings);
                // Acquire
                AddIfNecessary(this.PtX, xUsings, allShapes);
                AddIfNecessary(this.PtY, yUsings, allShapes);
                AddIfNecessary(this.PtZ, zUsings, allShapes);
                // Fix
                FixAxisNegativeSideVisibility(XAxis, xUsings);
                FixAxisNegativeSideVisibility(YAxis, yUsings);
                FixAxisNegativeSideVisibility(ZAxis, zUsings);
            }
            /// <summary>
            /// For each used value that has no marker yet, a point is made from entries 0 and 1 of
            /// the array and labelled with the value's text. A repeated value finds the marker
            /// already stored; for values 2, 2 and -1, markers are made for 2 and -1 once each.
            /// </summary>
            private static void AddIfNecessary(CoordinatedArray axisPts, List<float> usings, List<HShapeAbstract> allShapes)
            {
                float value;
                for (int i = 0; i < usings.Count; i++)
                {
                    value = usings[i];
                    // The array is indexed by the coordinate value itself, and null means no
                    // marker exists for it yet.
                    if (axisPts[value] == null)
                    {
                        HFinitePoint axpt =
                            HFinitePoint.CreateScalar(axisPts[0], axisPts[1], value, value.ToString(), mINFO.SystemInfo.Color, mINFO.PointSize);
                        axisPts[value] = axpt;
                        allShapes.Add(axpt);
                    }
                }
            }
        }
        #endregion
    }
}
