/*
 * Turns the grid of punctures between two hedrons (mTable, indexed row then column) into a linked
 * graph and answers queries about it. Columns follow the sides of mHedra1, and rows come in groups
 * of three per side of mHedra2, with the row index mod 3 giving the row's kind. UnwindTable links
 * each filled cell to nearby cells, using offset tables chosen by row kind and wrapping across the
 * grid edges. It has the scheme image drawn, folds runs of three-link points into segment and
 * square nodes, and stores the result in mGraph, which the GetTangency methods read.
 * SchemePurePoint keeps wrapped copies of edge cells so that matching and drawing work across the
 * grid edges, and the static Check methods test single edges of a hedron.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltalor.Misc;
using Weltalor.Shapes;
using System.Drawing;

namespace Weltalor.Solving
{
    public static partial class Solver
    {
        private partial class PunctureTable
        {
            /// <summary>
            /// Offsets (column, row) that count as a link for a point in a row of kind 0.
            /// UnwindTable forms each offset as the earlier listed point minus the later one, after
            /// wrapping, so positive row offsets only come from wrapping.
            /// </summary>
            private static Point[] crossPointDirs = new Point[] 
            { 
                new Point(-1,-3), new Point(0,-3), new Point(1, -3), 
                new Point(-1,-2), new Point(0,-2), 
                new Point(-1,-1), new Point(0,-1), new Point(1, -1), 
                new Point(-1,0), new Point(1, 0), 
                new Point(-1,2), new Point(0,2), new Point(1, 2), 
                new Point(-1,3), new Point(0,3), new Point(1, 3), 
                new Point(-1,4), new Point(0,4) 
            };

            /// <summary>
            /// Offsets of the same form for a point in a row of kind 1.
            /// </summary>
            private static Point[] type1Dirs = new Point[] 
            { 
                new Point(0,-4), new Point(1,-4), 
                new Point(0, -3), 
                new Point(0, -2), new Point(1, -2), 
                new Point(0, 1), new Point(1, 1), 
                new Point(0, 2), new Point(1, 2), 
                new Point(0, 3) 
            };

            /// <summary>
            /// Offsets of the same form for a point in a row of kind 2.
            /// </summary>
            private static Point[] type2Dirs = new Point[] 
            { 
                new Point(-1,-2), new Point(1, -2), 
                new Point(-1,-1), new Point(0, -1), 
                new Point(-1,0), new Point(1, 0), 
                new Point(-1,1), new Point(1, 1), 
                new Point(-1,2), new Point(0, 2) 
            };

            /// <summary>
            /// Builds the link graph from mTable and leaves it in mGraph, with mSchemeImage drawn
            /// from the raw links before grouping changes them.
            /// </summary>
            private void UnwindTable(Pen penVis, Pen penInvis)
            {
                mSchemeImage = new PunctureSchemeImage(mHedra1, mHedra2);

                // Cells are collected row by row, so an earlier entry never lies in a later row
                // than a later entry; the offset tables are written for this order.
                List<SchemePurePoint> allPoints = new List<SchemePurePoint>();
                for (var r = 0; r < mRowMax; r++)
                    for (var c = 0; c < mColMax; c++)
                    {
                        PunctureInfo pi = mTable[r, c];
                        // SchemePurePoint takes its indices as (column, row), the reverse of
                        // mTable's [row, column].
                        if (pi != null) allPoints.Add(new SchemePurePoint(pi, new Point(c, r), mColMax, mRowMax));
                    }

                // With the tables above, these limits come out as 1 column and 4 rows. A raw
                // difference outside them is taken as a link across the grid edge and is shifted
                // by one full width or height.
                int maxNeighbourDist = Math.Max(crossPointDirs.Max(d => d.X),
                                                    Math.Max(type1Dirs.Max(d => d.X),
                                                                type2Dirs.Max(d => d.X)));

                int mMaxNeighbourDistY = Math.Max(crossPointDirs.Max(d => d.Y),
                                                    Math.Max(type1Dirs.Max(d => d.Y),
                                                                type2Dirs.Max(d => d.Y)));

                // Each unordered pair is checked once: i runs down from the last point and j
                // covers every earlier point. Only point i's row kind picks the offset table.
                for (int i = allPoints.Count - 1; i >= 1; i--)
                {
                    Point indices = allPoints[i].Indices;
                    Point[] currentPointDirX;

                    if (indices.Y % 3 == 0)
                        currentPointDirX = crossPointDirs;
                    else if (indices.Y % 3 == 1)
                        currentPointDirX = type1Dirs;
                    else
                        currentPointDirX = type2Dirs;

                    for (var j = i - 1; j >= 0; j--)
                    {
                        Point thatIndices = allPoints[j].Indices;
                        // Offset from point i to point j. Example with mColMax 4: i in column 3
                        // and j in column 0 give -3, which is below -1 and becomes 1, so the two
                        // columns count as adjacent.
                        Point checkedIndices = new Point(thatIndices.X - indices.X, thatIndices.Y - indices.Y);

                        if (checkedIndices.X > maxNeighbourDist)
                            checkedIndices.X -= mColMax;
                        else if (checkedIndices.X < -maxNeighbourDist)
                            checkedIndices.X += mColMax;

                        // Rows wrap the same way: with mRowMax 9, i in row 8 and j in row 0 give
                        // -8, which becomes 1.
                        if (checkedIndices.Y > mMaxNeighbourDistY)
                            checkedIndices.Y -= mRowMax;
                        else if (checkedIndices.Y < -mMaxNeighbourDistY)
                            checkedIndices.Y += mRowMax;

                        if (currentPointDirX.Contains(checkedIndices))
                        {
                            // A diagonal link between two kind-0 rows is kept only when neither
                            // corner cell, in the column of one point and the row of the other,
                            // holds a puncture. Otherwise the pair is skipped.
                            if (indices.Y % 3 == 0 && thatIndices.Y % 3 == 0 && (checkedIndices.X != 0) && (checkedIndices.Y != 0))
                            {
                                if (GetPuncture(indices.X, thatIndices.Y) != null || GetPuncture(thatIndices.X, indices.Y) != null)
                                {
                                    continue;
                                }
                            }

                            // Links go straight into both lists without MakeConnection's duplicate
                            // check. Each pair reaches here at most once, so no link is doubled.
                            allPoints[i].Neighbours.Add(allPoints[j]);
                            allPoints[j].Neighbours.Add(allPoints[i]);
                        }
                    }
                }

                // Drawing and CreateLines see the raw point links, before the grouping below moves
                // them onto segment and square nodes.
                mSchemeImage.DrawPunctures(allPoints);
                mSchemeImage.DrawLines(allPoints);

                CreateLines(allPoints, penVis, penInvis);

                List<SchemeLogicalPoint> allLogicPointsList = new List<SchemeLogicalPoint>();
                // Each pass handles allPoints[0] and removes every point it consumes, so the loop
                // ends. A point with exactly three links starts a walk, and any other point passes
                // through as itself.
                while (allPoints.Count != 0)
                {
                    SchemePurePoint candidate = allPoints[0];
                    if (candidate.Neighbours.Count == 3)
                    {
                        List<SchemePurePoint> segment = new List<SchemePurePoint>(2);
                        segment.Add(candidate);
                        allPoints.Remove(candidate);

                        SchemePurePoint currentPoint = candidate;

                        while (true)
                        {
                            SchemePurePoint thrNeighbour = null;
                            // Takes the first pure neighbour that still has three links and shares
                            // a row or column index. The link just walked was broken, which drops
                            // both ends to two, so the walk cannot step back onto the point it
                            // came from.
                            foreach (SchemeLogicalPoint lp in currentPoint.Neighbours)
                            {
                                if (lp is SchemePurePoint)
                                {
                                    SchemePurePoint p = (SchemePurePoint)lp;
                                    if (p.NeighbourCount == 3)
                                    {
                                        if (p.Indices.X == currentPoint.Indices.X || p.Indices.Y == currentPoint.Indices.Y)
                                        {
                                            thrNeighbour = p;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (thrNeighbour == null) break;
                            SchemeLogicalPoint.BreakConnection(currentPoint, thrNeighbour);
                            currentPoint = thrNeighbour;
                            segment.Add(currentPoint);
                            allPoints.Remove(currentPoint);
                        }

                        // In a run of four, cutting the last point's link back to the start leaves
                        // each corner with one link, as SchemeSquare requires; a run of two keeps
                        // two links per point, as SchemeSegment requires. A run of one makes this
                        // call remove the start from its own list, which throws, so any run other
                        // than 2 or 4 ends in an exception.
                        if (segment.Count != 2)
                            SchemeLogicalPoint.BreakConnection(currentPoint, candidate);

                        if (segment.Count == 2)
                            allLogicPointsList.Add(new SchemeSegment(segment));
                        else if (segment.Count == 4)
                        {
                            SchemeSquare sq = new SchemeSquare(segment);
                            allLogicPointsList.Add(sq);
                            mSchemeImage.DrawSquareArea(sq);
                        }
                        else
                            throw new Exception();


                    }
                    else
                    {
                        // Points with any link count other than three stay the same objects, so a
                        // later SchemeSegment or SchemeSquare that rewires their links still
                        // updates them here.
                        allLogicPointsList.Add(candidate);
                        allPoints.Remove(candidate);
                    }
                }

                // Walks closed loops by always taking neighbour 0 and cutting the link it just
                // used. An element is dropped from the list once it has no links left, and the
                // walk ends when the list is empty. mGraph keeps the elements, and the cut links
                // are joined again after the walk.
                mGraph = new List<SchemeLogicalPoint>(allLogicPointsList);
                // Each broken link is stored as two consecutive entries, first the element moved
                // to and then the element left, so the loop at the end can restore it.
                var cutLinks = new List<SchemeLogicalPoint>();
                // With one element or none, no walk is made.
                if (allLogicPointsList.Count > 1)
                {
                    SchemeClosedSequence sequence = new SchemeClosedSequence();
                    List<SchemeClosedSequence> allSequences = new List<SchemeClosedSequence>(2);
                    SchemeLogicalPoint currentPoint = allLogicPointsList[0];
                    SchemeLogicalPoint prevPoint = null;
                    while (true)
                    {
                        sequence.Add(currentPoint);
                        prevPoint = currentPoint;
                        // The current element must still have a link here, since GetNeighbour(0)
                        // on an empty list throws.
                        currentPoint = currentPoint.GetNeighbour(0);
                        SchemeLogicalPoint.BreakConnection(currentPoint, prevPoint);
                        cutLinks.Add(currentPoint);
                        cutLinks.Add(prevPoint);

                        if (prevPoint.NeighbourCount == 0)
                            allLogicPointsList.Remove(prevPoint);

                        // Reaching the start element closes one sequence, and the next walk begins
                        // at whatever element is now first in the list.
                        if (currentPoint == sequence[0])
                        {
                            allSequences.Add(sequence);
                            if (currentPoint.NeighbourCount == 0)
                                allLogicPointsList.Remove(currentPoint);

                            if (allLogicPointsList.Count == 0)
                                break;
                            else
                            {
                                sequence = new SchemeClosedSequence();
                                currentPoint = allLogicPointsList[0];
                            }
                        }
                    }
                }

                // MakeConnection rebuilds every link the walk broke, so mGraph ends with the same
                // links, though the order inside a neighbour list can differ.
                for (int i = 0; i < cutLinks.Count; i += 2)
                    SchemeLogicalPoint.MakeConnection(cutLinks[i], cutLinks[i + 1]);
            }

            /// <summary>
            /// Appends the Line of each stored triplet to the caller's list, and throws until the
            /// table is sealed.
            /// </summary>
            public void GetIntersectionLines(List<HShapeAbstract> allShapes)
            {
                if (!mSealed) throw new InvalidOperationException();

                foreach (SegmentTriplet trio in mSegments)
                {
                    allShapes.Add(trio.Line);
                }
            }




            /// <summary>
            /// Returns the stored list itself rather than a copy, so changes made by the caller
            /// reach the table.
            /// </summary>
            public List<SegmentTriplet> GetIntersectionSegments()
            {
                if (!mSealed)
                    throw new Exception("Tried to get the intersection while the table wasn't sealed");

                return mSegments;
            }

            /// <summary>
            /// Like the other intersection getters, this requires a sealed table; the image is the
            /// one UnwindTable built.
            /// </summary>
            public Image GetIntersectionSchemeImage()
            {
                if (!mSealed)
                    throw new Exception("Tried to get the intersection while the table wasn't sealed");

                return mSchemeImage.Image;
            }

            /// <summary>
            /// Reads mGraph as UnwindTable left it. Each square gives its four punctures in the
            /// order its run was walked.
            /// </summary>
            public List<PunctureInfo[]> GetTangencyAreas()
            {
                List<PunctureInfo[]> retval = new List<PunctureInfo[]>();

                foreach (SchemeLogicalPoint lpoint in mGraph)
                {
                    if (lpoint is SchemeSquare)
                    {
                        SchemeSquare square = (SchemeSquare)lpoint;
                        retval.Add(new PunctureInfo[] { square.Points[0].Punct,
                                                         square.Points[1].Punct,
                                                         square.Points[2].Punct,
                                                         square.Points[3].Punct});
                    }
                }

                return retval;
            }

            /// <summary>
            /// Each segment node gives its two punctures in walk order.
            /// </summary>
            public List<PunctureInfo[]> GetTangencySegments()
            {
                List<PunctureInfo[]> retval = new List<PunctureInfo[]>();

                foreach (SchemeLogicalPoint lpoint in mGraph)
                {
                    if (lpoint is SchemeSegment)
                    {
                        SchemeSegment segment = (SchemeSegment)lpoint;
                        retval.Add(new PunctureInfo[] { segment.Points[0].Punct, segment.Points[1].Punct });
                    }
                }

                return retval;
            }

            /// <summary>
            /// Only pure points with exactly four links count. Points folded into segments or
            /// squares are not in mGraph themselves, so they never appear here.
            /// </summary>
            public List<PunctureInfo> GetTangencyPoints()
            {
                List<PunctureInfo> retval = new List<PunctureInfo>();

                foreach (SchemeLogicalPoint lp in mGraph)
                {
                    if (lp is SchemePurePoint)
                    {
                        var wat = (SchemePurePoint)lp;
                        if (wat.NeighbourCount == 4)
                            retval.Add(wat.Punct);
                    }
                }

                return retval;
            }

            /// <summary>
            /// Scans in row-major order and returns the first matching cell as (column, row), or
            /// (-1, -1) when no cell holds the point.
            /// </summary>
            public Point IndicesOf(HFinitePoint p)
            {
                int uR = mTable.GetUpperBound(0);
                int uC = mTable.GetUpperBound(1);

                for (int r = 0; r <= uR; r++)
                    for (int c = 0; c <= uC; c++)
                    {
                        PunctureInfo pi = mTable[r, c];
                        if (pi != null && pi.Puncture == p)
                            return new Point(c, r);
                    }

                return new Point(-1, -1);
            }

            /// <summary>
            /// Takes the column first, the reverse of mTable's [row, column] order.
            /// </summary>
            private PunctureInfo GetPuncture(int col, int row)
            {
                return mTable[row, col];
            }

            /// <summary>
            /// Row h2 * 3 is the kind-0 row for side h2 of mHedra2. For example, h1 2 and h2 1 read
            /// mTable[3, 2].
            /// </summary>
            public PunctureInfo GetCrossPunctureInfo(int h1, int h2)
            {
                return mTable[h2 * 3, h1];
            }

            /// <summary>
            /// For an edge of mHedra1, its column is fixed and the kind-0 and kind-2 rows of each
            /// side of mHedra2 are read. For an edge of mHedra2, its kind-0 and kind-1 rows are
            /// read across the columns. Empty cells are skipped, and a hedron that is neither of
            /// the two throws.
            /// </summary>
            public List<PunctureInfo> GetPuncturesForEdge(int edgeNumber, HedronAbstract hedron)
            {
                List<PunctureInfo> retval = new List<PunctureInfo>();

                if (hedron == mHedra1)
                {
                    for (int h2 = 0; h2 < mHedra2.SidesCount; h2++)
                    {
                        PunctureInfo info = mTable[h2 * 3, edgeNumber];
                        if (info != null) retval.Add(info);

                        info = mTable[h2 * 3 + 2, edgeNumber];
                        if (info != null) retval.Add(info);
                    }
                }
                else if (hedron == mHedra2)
                {
                    for (int h2 = 0; h2 < mHedra1.SidesCount; h2++)
                    {
                        PunctureInfo info = mTable[edgeNumber * 3, h2];
                        if (info != null) retval.Add(info);

                        info = mTable[edgeNumber * 3 + 1, h2];
                        if (info != null) retval.Add(info);
                    }
                }
                else throw new Exception();

                return retval;
            }

            /// <summary>
            /// Uses the first two punctures on the given edge of mHedra1, so that list must hold at
            /// least two, and for each one the mHedra2 edge named by its OtherIndex. When both of
            /// those edges carry exactly two punctures, the other puncture on each is taken, and
            /// the result is ordered i1, i2, i4, i3 so that i2 is followed by its partner and i3
            /// leads back to i1. Otherwise it returns null.
            /// </summary>
            public PunctureInfo[] GetArealIntersectionIfComplete(int edgeOfInterestIndex)
            {
                List<PunctureInfo> own = mHedra1.EdgePunctures[edgeOfInterestIndex];

                PunctureInfo i1 = own[0];
                PunctureInfo i2 = own[1];

                var i1OtherList = mHedra2.EdgePunctures[i1.OtherIndex];
                var i2OtherList = mHedra2.EdgePunctures[i2.OtherIndex];

                if (i1OtherList.Count != 2 || i2OtherList.Count != 2)
                    return null;
                             
                PunctureInfo i3 = (i1OtherList[0] == i1) ? i1OtherList[1] : i1OtherList[0];
                PunctureInfo i4 = (i2OtherList[0] == i2) ? i2OtherList[1] : i2OtherList[0];

                return new PunctureInfo[] { i1, i2, i4, i3 };
            }

            /// <summary>
            /// Accepts only an edge with exactly two punctures, neither of them regular, whose
            /// OtherIndex values pass IsCyclicAdjacent for the other hedron's side count. It then
            /// passes the base points at edge + 1 and edge - 1 to incidenceCheck and returns true
            /// if either one passes. Example: with 5 sides and edge 0, these are base points 1 and
            /// 4.
            /// </summary>
            public static bool CheckForArealIntersection(HedronAbstract hedron, int edgeOfInterestIndex, HLine vestige, Func<HFinitePoint, HLine, bool> incidenceCheck)
            {
                List<PunctureInfo> punctures = hedron.EdgePunctures[edgeOfInterestIndex];
                if (punctures.Count != 2)
                    return false;

                PunctureInfo i1, i2;
                i1 = punctures[0];
                i2 = punctures[1];
                if (i1.RegularPuncture || i2.RegularPuncture)
                    return false;

                // The other hedron is whichever of the two in mSOLVING_DATA is not the given one.
                HedronAbstract otherHedron = (hedron == mSOLVING_DATA.Hedron1) ? mSOLVING_DATA.Hedron2 : mSOLVING_DATA.Hedron1;
                if (!Extensions.IsCyclicAdjacent(i1.OtherIndex, i2.OtherIndex, otherHedron.SidesCount))
                    return false;

                HFinitePoint start = hedron.BasePoints[(edgeOfInterestIndex + 1) % hedron.SidesCount].P;
                if (incidenceCheck(start, vestige))
                    return true;

                HFinitePoint end = hedron.BasePoints[(edgeOfInterestIndex - 1 + hedron.SidesCount) % hedron.SidesCount].P;
                if (incidenceCheck(end, vestige))
                    return true;

                return false;
            }

            /// <summary>
            /// Applies the same first filters as CheckForArealIntersection but returns the two
            /// punctures, and makes no base point test. The adjacency test uses OtherIndex against
            /// Hedron2's side count when hedronMain is Hedron1, and OwnIndex against Hedron1's side
            /// count otherwise.
            /// </summary>
            public static PunctureInfo[] CheckForSegmentTangency(HedronAbstract hedronMain, HedronAbstract hedronSecondary, int edgeOfInterestIndex)
            {
                List<PunctureInfo> punctures = hedronMain.EdgePunctures[edgeOfInterestIndex];
                if (punctures.Count != 2)
                    return null;

                PunctureInfo i1, i2;
                i1 = punctures[0];
                i2 = punctures[1];
                if (i1.RegularPuncture || i2.RegularPuncture)
                    return null;

                if (hedronMain == mSOLVING_DATA.Hedron1)
                {
                    if (!Misc.Extensions.IsCyclicAdjacent(i1.OtherIndex, i2.OtherIndex, mSOLVING_DATA.Hedron2.SidesCount))
                        return null;
                }
                else
                {
                    if (!Misc.Extensions.IsCyclicAdjacent(i1.OwnIndex, i2.OwnIndex, mSOLVING_DATA.Hedron1.SidesCount))
                        return null;
                }

                return new PunctureInfo[] { i1, i2 };
            }

            /// <summary>
            /// Requires exactly one puncture on the given edge of mHedra1. It then counts where
            /// vestige meets mHedra1's base contour and returns true when there are fewer than two
            /// crossings.
            /// </summary>
            public bool CheckForPointTangency(int edgeOfInterestIndex, HLine vestige)
            {
                List<PunctureInfo> punctList = mHedra1.EdgePunctures[edgeOfInterestIndex];
                if (punctList.Count != 1)
                    return false;

                PointF inters1 = PointF.Empty;
                PointF inters2 = PointF.Empty;
                HLine p1 = null, p2 = null;

                int count = Utils.IntersectLineWithContourWithCount(
                    vestige,
                    new List<HLine>(mHedra1.BaseLines),
                    mHedra1.BasePoints.Select(x => x.P).ToList(),
                    ref inters1,
                    ref inters2,
                    ref p1,
                    ref p2);

                return count < 2;
            }

            /// <summary>
            /// Chooses which visibility flags decide a link between two cells. For two kind-0 cells
            /// in the same row, it uses mHedra1's base flag at the smaller column and mHedra2's
            /// post flag for the row group; in the same column, it uses mHedra2's base flag at the
            /// smaller row group and mHedra1's post flag for the column. Every other pairing uses
            /// both base flags. Example: (2,3) and (3,3) read mHedra1 base flag 2 and mHedra2 post
            /// flag 1.
            /// </summary>
            private static bool IsVisibleSegment(Point indices1, Point indices2, HedronAbstract mHedra1, HedronAbstract mHedra2)
            {
                // The scheme's wrapped copies give indices past the last side, so they are
                // reduced modulo the side count.
                Func<bool[], int, bool> At = (visibilities, i) => visibilities[i % visibilities.Length];
                if (indices1.Y % 3 == 0)
                {
                    if (indices2.Y % 3 == 0)
                    {
                        if (indices2.Y == indices1.Y)
                            return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.PostsVisibilities, indices1.Y / 3);
                        else if (indices2.X == indices1.X)
                            return At(mHedra2.BaseVisibilities, Math.Min(indices1.Y / 3, (indices2.Y) / 3)) && At(mHedra1.PostsVisibilities, indices2.X);
                        else
                            return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y / 3, (indices2.Y) / 3));
                    }
                    else if (indices2.Y % 3 == 1)
                    {
                        return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y / 3, (indices2.Y) / 3));
                    }
                    else
                    {
                        return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y / 3, (indices2.Y) / 3));
                    }
                }
                else if (indices1.Y / 3 == 1)
                {
                    if (indices2.Y % 3 == 0)
                    {
                        return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y / 3, (indices2.Y) / 3));
                    }
                    else if (indices2.Y % 3 == 1)
                    {
                        return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y / 3, (indices2.Y) / 3));
                    }
                    else
                    {
                        return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y / 3, (indices2.Y) / 3));
                    }
                }
                else
                {
                    if (indices2.Y % 3 == 0)
                    {
                        return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y / 3, (indices2.Y) / 3));
                    }
                    else if (indices2.Y % 3 == 1)
                    {
                        return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y, (indices2.Y)) / 3);
                    }
                    else
                    {
                        return At(mHedra1.BaseVisibilities, Math.Min(indices1.X, indices2.X)) && At(mHedra2.BaseVisibilities, Math.Min(indices1.Y, (indices2.Y)) / 3);
                    }
                }
            }

            /// <summary>
            /// Tries every pair of positions of the two points, both own and wrapped, and takes the
            /// first pair that lies within one column and four rows, the window the offset tables
            /// span. It returns that pair's visibility and hands the positions back through
            /// connInd1 and connInd2, and it throws if no pair is that close. Example with MaxCols
            /// 4: a point at (0,0) also has (4,0), which is one column from a point at (3,0).
            /// </summary>
            private static bool IsConnectionVisible(SchemePurePoint p1, SchemePurePoint p2, out Point connInd1, out Point connInd2, HedronAbstract hedra1, HedronAbstract hedra2)
            {
                for (int i = 0; i < p1.ConnectionsCount; i++)
                {
                    Point indices1 = p1.GetConnectionIndices(i);
                    for (int j = 0; j < p2.ConnectionsCount; j++)
                    {
                        Point indices2 = p2.GetConnectionIndices(j);
                        Point diff = new Point(indices1.X - indices2.X, indices1.Y - indices2.Y);

                        if (Math.Abs(diff.X) <= 1 && Math.Abs(diff.Y) <= 4)
                        {
                            connInd1 = indices1;
                            connInd2 = indices2;
                            return IsVisibleSegment(indices1, indices2, hedra1, hedra2);
                        }
                    }
                }

                throw new Exception();
            }

            /// <summary>
            /// Node of the link graph. A link is stored in both nodes' lists, and the static
            /// helpers change both sides together.
            /// </summary>
            abstract class SchemeLogicalPoint
            {
                public List<SchemeLogicalPoint> Neighbours = new List<SchemeLogicalPoint>(4);

                public SchemeLogicalPoint GetNeighbour(int index)
                {
                    return Neighbours[index];
                }

                public void RemoveNeighbour(SchemeLogicalPoint p)
                {
                    // Throws when p is not a neighbour, so breaking a link that is already gone
                    // fails.
                    if (!Neighbours.Remove(p)) throw new Exception();
                }

                public void AddNeighbour(SchemeLogicalPoint p)
                {
                    Neighbours.Add(p);
                }

                public int NeighbourCount
                {
                    get { return Neighbours.Count; }
                }

                public static void MakeConnection(SchemeLogicalPoint node1, SchemeLogicalPoint node2)
                {
                    // Refuses a link that already exists in either direction, so restoring the
                    // same pair twice throws.
                    if (node1.Neighbours.Contains(node2) || node2.Neighbours.Contains(node1))
                        throw new InvalidOperationException();

                    node1.AddNeighbour(node2);
                    node2.AddNeighbour(node1);
                }

                public static void BreakConnection(SchemeLogicalPoint node1, SchemeLogicalPoint node2)
                {
                    // If the second removal throws, the first side has already been unlinked.
                    node1.RemoveNeighbour(node2);
                    node2.RemoveNeighbour(node1);
                }

                /// <summary>
                /// Returns the first neighbour in list order that has exactly three links, or null.
                /// </summary>
                public SchemeLogicalPoint Find3WayNeighbour()
                {
                    int nCount = NeighbourCount;
                    for (int i = 0; i < nCount; i++)
                    {
                        SchemeLogicalPoint n = GetNeighbour(i);
                        if (n.NeighbourCount == 3)
                            return n;
                    }

                    return null;
                }
            }

            /// <summary>
            /// Scheme node for one filled table cell, with Indices as (column, row). Its connection
            /// indices add copies of edge cells past the last column or row, which Draw and
            /// IsConnectionVisible use.
            /// </summary>
            class SchemePurePoint : SchemeLogicalPoint
            {
                public Point Indices;
                public PunctureInfo Punct;
                private int MaxCols;
                private int MaxRows;
                /// <summary>
                /// These hold the wrapped copies and stay at (0,0) when the cell has no such copy.
                /// </summary>
                public Point Inverted_X;
                public Point Inverted_Y;

                public HFinitePoint Point { get { return Punct.Puncture; } }

                private List<Point> mConnectionIndices = new List<Point>();

                public SchemePurePoint(PunctureInfo punct, Point indices, int maxCols, int maxRows)
                {
                    this.Punct = punct;
                    this.Indices = indices;
                    this.MaxCols = maxCols;
                    this.MaxRows = maxRows;

                    SetUpConnectionIndices();
                }

                /// <summary>
                /// Example with MaxCols 4 and MaxRows 9: a cell at (0,0) gets (4,0), (0,9) and
                /// (4,9). A cell at (0,1) is row kind 1, so it gets only (0,10).
                /// </summary>
                private void SetUpConnectionIndices()
                {
                    mConnectionIndices.Add(Indices);

                    if (IsInvertable_X(Indices))
                    {
                        Inverted_X = GetInvertedIndices_X(Indices, MaxCols);
                        mConnectionIndices.Add(Inverted_X);
                    }

                    if (IsInvertable_Y(Indices))
                    {
                        Inverted_Y = GetInvertedIndices_Y(Indices, MaxRows);
                        mConnectionIndices.Add(Inverted_Y);

                        // A count of three means the column copy was added, so Inverted_X is set
                        // and can be wrapped by row to make the corner copy.
                        if (mConnectionIndices.Count == 3)
                            mConnectionIndices.Add(GetInvertedIndices_Y(Inverted_X, MaxRows));
                    }
                }

                public int ConnectionsCount
                {
                    get { return mConnectionIndices.Count; }
                }

                public Point GetConnectionIndices(int i)
                {
                    return mConnectionIndices[i];
                }

                /// <summary>
                /// Draws the point once at each connection position, so a cell on the grid edge
                /// also shows at its wrapped copy.
                /// </summary>
                public void Draw(Graphics g, PunctureSchemeData info)
                {
                    List<Point> allIndices = new List<Point>(2);
                    allIndices.Add(Indices);

                    int cCount = ConnectionsCount;
                    for (int i = 0; i < cCount; i++)
                        Draw(g, GetConnectionIndices(i), info);
                }

                /// <summary>
                /// Column c maps to (c + 1) * GapX from Left and row group r / 3 maps to (r / 3 +
                /// 1) * GapY from Top. Rows of kind 1 shift half a gap right and rows of kind 2
                /// shift half a gap down, using integer halves. Example with GapX 20, GapY 30 and
                /// zero margins: (2,4) is group 1 and kind 1, which gives x 70 and y 60.
                /// </summary>
                private void Draw(Graphics g, Point indices, PunctureSchemeData info)
                {
                    float x = (indices.X + 1) * info.GapX + info.Left;
                    float y = (indices.Y / 3 + 1) * info.GapY + info.Top;

                    switch (indices.Y % 3)
                    {
                        case 1: x += info.GapX / 2; break;
                        case 2: y += info.GapY / 2; break;
                    }

                    g.FillEllipse(info.PointBrush, x - info.PointSize / 2, y - info.PointSize / 2, info.PointSize, info.PointSize);
                    g.DrawString(Point.Label, HShapeAbstract.CommonFont, info.PointBrush, x, y);
                }

                /// <summary>
                /// Uses the same placement as the private Draw and returns it without drawing.
                /// </summary>
                public static PointF Indices2Coordinates(Point indices, PunctureSchemeData info)
                {
                    float x = (indices.X + 1) * info.GapX + info.Left;
                    float y = (indices.Y / 3 + 1) * info.GapY + info.Top;

                    switch (indices.Y % 3)
                    {
                        case 1: x += info.GapX / 2; break;
                        case 2: y += info.GapY / 2; break;
                    }

                    return new PointF(x, y);
                }

                /// <summary>
                /// Column-0 cells in rows of kind 0 or 2 get a copy at column MaxCols.
                /// </summary>
                public static bool IsInvertable_X(Point indices)
                {
                    return indices.X == 0 && (indices.Y % 3) != 1;
                }

                /// <summary>
                /// Only cells in the first row group with row kind 0 or 1 get a copy below the last
                /// row.
                /// </summary>
                public static bool IsInvertable_Y(Point indices)
                {
                    return (indices.Y / 3) == 0 && (indices.Y % 3) != 2;
                }

                public static Point GetInvertedIndices_X(Point indices, int maxCol)
                {
                    if (!IsInvertable_X(indices))
                        throw new InvalidOperationException();

                    return new Point(maxCol, indices.Y);
                }

                public static Point GetInvertedIndices_Y(Point indices, int maxRow)
                {
                    if (!IsInvertable_Y(indices))
                        throw new InvalidOperationException();

                    // The row kind is kept, so row 0 maps to maxRow and row 1 to maxRow + 1.
                    return new Point(indices.X, maxRow + (indices.Y % 3));
                }
            }

            /// <summary>
            /// Node that replaces a closed run of four three-link points. Each corner must have
            /// exactly one link left, and that link moves from the corner to the square through
            /// AddNeighbour, without MakeConnection's duplicate check. The outside node keeps its
            /// link count and the corners end with none.
            /// </summary>
            class SchemeSquare : SchemeLogicalPoint
            {
                public SchemePurePoint[] Points = new SchemePurePoint[4];

                public SchemeSquare(List<SchemePurePoint> points)
                {
                    if (points.Count != 4)
                        throw new ArgumentException();

                    for (int i = 0; i < 4; i++)
                        Points[i] = points[i];

                    foreach (SchemePurePoint p in Points)
                    {
                        if (p.NeighbourCount != 1)
                            throw new InvalidOperationException();

                        SchemeLogicalPoint neighbour = p.Neighbours[0];
                        BreakConnection(neighbour, p);

                        neighbour.AddNeighbour(this);
                        AddNeighbour(neighbour);
                    }
                }
            }

            /// <summary>
            /// Node that replaces a run of two three-link points. Each point must have two links
            /// left, and both move onto the segment. Neighbours[0] is read twice because the first
            /// break removes the first entry. MakeConnection throws if the two points share an
            /// outside neighbour, because the second link to it would repeat the first.
            /// </summary>
            class SchemeSegment : SchemeLogicalPoint
            {
                public SchemePurePoint[] Points = new SchemePurePoint[2];

                public SchemeSegment(List<SchemePurePoint> points)
                {
                    if (points.Count != 2)
                        throw new ArgumentException();

                    Points[0] = points[0];
                    Points[1] = points[1];

                    foreach (SchemePurePoint p in Points)
                    {
                        if (p.NeighbourCount != 2)
                            throw new InvalidOperationException();

                        SchemeLogicalPoint neighbour = p.Neighbours[0];
                        SchemeLogicalPoint.BreakConnection(neighbour, p);
                        SchemeLogicalPoint.MakeConnection(neighbour, this);

                        neighbour = p.Neighbours[0];
                        SchemeLogicalPoint.BreakConnection(neighbour, p);
                        SchemeLogicalPoint.MakeConnection(neighbour, this);
                    }
                }
            }

            /// <summary>
            /// Elements of one closed walk in the order visited, with the start element first.
            /// </summary>
            class SchemeClosedSequence :
                List<SchemeLogicalPoint>
            {

            }

            partial class PunctureSchemeData
            {
                /// <summary>
                /// Layout offsets and spacing in drawing units, read by Draw and
                /// Indices2Coordinates.
                /// </summary>
                public int Left;
                public int Top;
                public int GapX;
                public int GapY;

                /// <summary>
                /// One flag per side; the array lengths give SideCount1 and SideCount2.
                /// </summary>
                public bool[] VisibilitiesX;
                public bool[] VisibilitiesY;

                /// <summary>
                /// Diameter of each drawn point; Draw centres the ellipse on the computed position.
                /// </summary>
                public int PointSize;

                public Pen PenVisibles;
                public Pen PenInvisibles;
                public Font Font;

                public int SideCount1 { get { return VisibilitiesX.Length; } }
                public int SideCount2 { get { return VisibilitiesY.Length; } }
            }
        }
    }
}
