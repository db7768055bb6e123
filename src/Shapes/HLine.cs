/*
 * Models an unbounded straight line through two stored points, mP1 and mP2, whose difference gives
 * the direction that orders segments, places the label and feeds DX and DY. ReBuild recomputes
 * these points from ancestor shapes according to the creation type, then rebuilds successors.
 * Existing finite points lying on the line are kept as sorted markers that cut it into segments.
 * mStyles holds one pen per marker plus one, with pens for non-existing markers kept at the end,
 * so hiding chosen pens turns the line into rays or segments. Draw, HitTest and IsRubberBandCaught
 * all use GetSegment to map a point to the index of the pen that governs it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Linq;
using Weltalor.Misc;
using Weltalor.Localization;
using Weltalor.CustomControls.PropertyGridX;
using Weltalor.Shapes.GuiVerbs;

namespace Weltalor.Shapes
{
    [Serializable]
    [CommandVerb(typeof(VerbHLineToSegment))]
    public class HLine : ACurve
    {
        /// <summary>
        /// The two defining points are not drawn endpoints: Draw extends the line through them to
        /// the area edges. Their order fixes the direction that GetSegment, the marker sort and the
        /// label placement rely on.
        /// </summary>
        private PointF mP1 /*directional from*/, mP2 /*directional to*/;
        /// <summary>
        /// Selects how ReBuild derives mP1 and mP2, which ToString template is used, and whether
        /// Scale acts at all.
        /// </summary>
        public enum CreationType { Independent, OnePoint, TwoPoints, LinePointParallel, LinePointPerpendicular, AngleBisector }
        private CreationType mCreationType;

        #region "ANGLE BISECTOR METHOD_USE"
        /// <summary>
        /// Angle-bisector state: the last seen angles of the two rays in [0, 2π), and a flag that
        /// picks which of the two opposite bisector directions mP2 lies in. ReBuild flips the flag
        /// when one ray sweeps past the other.
        /// </summary>
        private double mABAngle0;
        private double mABAngle1;
        private bool mABClockWise = true;
        #endregion

        /// <summary>
        /// Returns early when the line is hidden and not selected, when its two points coincide (no
        /// direction), or when it does not exist. The label is drawn before the line-visibility
        /// test, so a label can show while the line itself is hidden.
        /// </summary>
        public override void Draw(DrawingArea drArea)
        {
            if ((mVisible & ShapeVisibility.Visible) == 0 && !mSelected)
                return;
            if (mP1.X == mP2.X && mP1.Y == mP2.Y)
                return;
            if (!mExist)
                return;
            // Projections of the existing markers onto the line, in sorted marker order. points[k]
            // is the boundary between segment k and segment k + 1.
            PointF[] points = MapMarkersToPoints();
            PointF drawFrom = mP1, drawTo = mP2, labelPosition;
            // drawFrom and drawTo are moved to where the line meets the edges of the drawing area.
            // A true result means the line misses the area, so segment drawing below runs only
            // when it is false.
            bool extended = ExtendToBoundsWCheck(ref drawFrom, ref drawTo, drArea.Size);
            // Compares along the dominant axis whether the extended ends keep the mP1→mP2 order,
            // and puts the label at the end the line heads toward. Example: mP1=(10,10), mP2=(0,5)
            // is X-dominant; drawFrom.X < drawTo.X but mP1.X > mP2.X, so the label goes at
            // drawFrom.
            if (Math.Abs(mP1.X - mP2.X) < Math.Abs(mP1.Y - mP2.Y))
            {
                if ((drawFrom.Y < drawTo.Y) == (mP1.Y < mP2.Y))
                    labelPosition = CalculateLabelPosition(drArea.Size, drawTo);
                else
                    labelPosition = CalculateLabelPosition(drArea.Size, drawFrom);
            }
            else if ((drawFrom.X < drawTo.X) == (mP1.X < mP2.X))
                labelPosition = CalculateLabelPosition(drArea.Size, drawTo);
            else
                labelPosition = CalculateLabelPosition(drArea.Size, drawFrom);
            if (mLabel != string.Empty && ((mVisible & ShapeVisibility.LabelVisible) != 0 || mSelected))
                drArea.Graphics.DrawString(mLabel, mFont, mLabelBrush, labelPosition);
            if ((mVisible & ShapeVisibility.LineVisible) == 0 && !mSelected)
                return;

            // Segment indices of the two visible ends. Only the segments between them need
            // drawing.
            if (!extended)
            {
                int segmentBegin, segmentEnd;
                
                segmentBegin = GetSegment(drawFrom);
                segmentEnd = GetSegment(drawTo);
                bool swapped = false;


                // Both ends lie in one segment, so a single stroke with that segment's pen covers
                // the whole visible stretch.
                if (segmentBegin == segmentEnd)
                    drArea.Graphics.DrawLine(mStyles[segmentBegin].Pen, drawFrom, drawTo);
                else
                {
                    // Orders the ends so that segmentBegin < segmentEnd. The swapped flag lets the
                    // highlight code below pair its offset ends the same way.
                    if (segmentBegin > segmentEnd)
                    {
                        var ptr = drawFrom;
                        drawFrom = drawTo;
                        drawTo = ptr;
                        int itr = segmentBegin;
                        segmentBegin = segmentEnd;
                        segmentEnd = itr;
                        swapped = true;
                    }
                    // The end pieces run from each visible end to the nearest marker projection:
                    // points[segmentBegin] closes the first segment and points[segmentEnd - 1]
                    // opens the last one.
                    drArea.Graphics.DrawLine(mStyles[segmentBegin].Pen, drawFrom.X, drawFrom.Y, points[segmentBegin].X, points[segmentBegin].Y);
                    drArea.Graphics.DrawLine(mStyles[segmentEnd].Pen, drawTo.X, drawTo.Y, points[segmentEnd - 1].X, points[segmentEnd - 1].Y);
                    
                    #region DRAW_MIDDLE
                    // The inner segments segmentBegin+1 .. segmentEnd-1 each span
                    // points[i]..points[i+1] with pen mStyles[i+1]. Adjacent pens with equal
                    // colour, dash style and width are merged into one stroke, so dashes run on
                    // without restarting at markers.
                    bool isUnitedLine = false; // we want to only draw once
                    PointF unitedFrom = points[segmentBegin];
                    var lastPen = mStyles[segmentBegin + 1].Pen;
                    var lastPoint = unitedFrom;
                    // Each pass compares segment i+1 (penNow) with segment i+2 (lastPen). Example:
                    // begin 0, end 4, with s1 = s2 ≠ s3. Pass 0 opens a run at points[0]. Pass 1
                    // closes it, drawing s2 from points[0] to points[2]. Pass 2 draws s3 alone
                    // from points[2] to points[3].
                    for (int i = segmentBegin; i < segmentEnd - 1; i++)
                    {
                        var penNow = lastPen;
                        lastPen = mStyles[i + 2].Pen;
                        var lastLastPoint = lastPoint;
                        lastPoint = points[i + 1];
                        if (penNow.Color.ToArgb() == lastPen.Color.ToArgb() && penNow.DashStyle == lastPen.DashStyle && penNow.Width == lastPen.Width)
                        {
                            if (!isUnitedLine)
                            {
                                unitedFrom = lastLastPoint;
                                isUnitedLine = true;
                            }
                            continue;
                        }
                        if (isUnitedLine)
                        {
                            isUnitedLine = false;

                            // Pens with zero alpha are skipped, because those segments are hidden
                            // parts of a ray or segment.
                            if (penNow.Color.A != 0)
                                drArea.Graphics.DrawLine(penNow, unitedFrom, lastPoint);
                        }
                        else
                        {
                            if (penNow.Color.A != 0)
                                drArea.Graphics.DrawLine(penNow, lastLastPoint, lastPoint);
                        }
                        
                    }
                    // A run still open after the loop reaches points[segmentEnd - 1] and is drawn
                    // with the last compared pen.
                    if (isUnitedLine)
                    {
                        if (lastPen.Color.A != 0)
                            drArea.Graphics.DrawLine(lastPen, unitedFrom, lastPoint);
                    }
                    #endregion

                }

                // Selection is shown as two outlines 4 px on each side of the line. (wy, wx)
                // becomes the perpendicular offset of length 4. Example: mP1=(0,0), mP2=(3,4)
                // gives the offset (-3.2, 2.4), which is perpendicular to (3,4). (wx, -wy) is then
                // 4 px along mP1→mP2.
                if (mSelected)
                {
                    float wy = mP1.Y - mP2.Y, wx = mP1.X - mP2.X;
                    float factor = 4f / (float)Math.Sqrt(wy * wy + wx * wx);
                    wy *= factor;
                    wx *= -factor;
                    PointF tailFrom = new PointF(), 
                           tillFrom = new PointF();
                    drawFrom.X = mP1.X + wy;
                    drawFrom.Y = mP1.Y + wx;
                    drawTo.X = mP2.X + wy;
                    drawTo.Y = mP2.Y + wx;

                    // Each offset line is extended to the area separately. The miss flag is
                    // ignored here because the main line was already found to cross the area.
                    ExtendToBoundsWCheck(ref drawFrom, ref drawTo, drArea.Size);

                    tailFrom.X = mP1.X - wy;
                    tailFrom.Y = mP1.Y - wx;
                    tillFrom.X = mP2.X - wy;
                    tillFrom.Y = mP2.Y - wx;

                    ExtendToBoundsWCheck(ref tailFrom, ref tillFrom, drArea.Size);

                    if (segmentBegin == segmentEnd)
                    {
                        drArea.Graphics.DrawLine(drArea.HighlightPen, drawFrom, drawTo);
                        drArea.Graphics.DrawLine(drArea.HighlightPen, tailFrom, tillFrom);
                    }
                    else
                    {
                        // Re-applies the earlier swap so the offset ends line up with segmentBegin
                        // and segmentEnd.
                        if (swapped)
                        {
                            PointF ptr = drawFrom;
                            drawFrom = drawTo;
                            drawTo = ptr;
                            ptr = tailFrom;
                            tailFrom = tillFrom;
                            tillFrom = ptr;
                        }


                        // The outline of the first piece is drawn only if its pen is visible. If
                        // the next segment is hidden, a Bézier cap joins the two outlines at the
                        // boundary marker, with its control points 6 px along the mP1→mP2
                        // direction.
                        if (mStyles[segmentBegin].Color.A != 0)
                        {
                            drArea.Graphics.DrawLine(drArea.HighlightPen, drawFrom.X, drawFrom.Y, points[segmentBegin].X + wy, points[segmentBegin].Y + wx);
                            drArea.Graphics.DrawLine(drArea.HighlightPen, tailFrom.X, tailFrom.Y, points[segmentBegin].X - wy, points[segmentBegin].Y - wx);



                            if (mStyles[segmentBegin + 1].Color.IsTransparent())
                            {
                                PointF aTo, aFrom;
                                aTo = points[segmentBegin];
                                aFrom = aTo;
                                aTo.X += wy; aTo.Y += wx;
                                aFrom.X -= wy; aFrom.Y -= wx;

                                PointF center1 = new PointF(aTo.X + 1.5f * wx, aTo.Y - 1.5f * wy);
                                PointF center2 = new PointF(aFrom.X + 1.5f * wx, aFrom.Y - 1.5f * wy);
                                drArea.Graphics.DrawBezier(drArea.HighlightPen, aTo, center1, center2, aFrom);
                            }
                        }

                        // The last piece gets the same treatment, but its cap at points[segmentEnd
                        // - 1] bulges the other way, toward mP1.
                        if (!mStyles[segmentEnd].Color.IsTransparent())
                        {
                            drArea.Graphics.DrawLine(drArea.HighlightPen, drawTo.X, drawTo.Y, points[segmentEnd - 1].X + wy, points[segmentEnd - 1].Y + wx);
                            drArea.Graphics.DrawLine(drArea.HighlightPen, tillFrom.X, tillFrom.Y, points[segmentEnd - 1].X - wy, points[segmentEnd - 1].Y - wx);

                            if (mStyles[segmentEnd - 1].Color.IsTransparent())
                            {
                                PointF aTo, aFrom;
                                aTo = points[segmentEnd - 1];
                                aFrom = aTo;
                                aTo.X += wy; aTo.Y += wx;
                                aFrom.X -= wy; aFrom.Y -= wx;

                                PointF center1 = new PointF(aTo.X - 1.5f * wx, aTo.Y + 1.5f * wy);
                                PointF center2 = new PointF(aFrom.X - 1.5f * wx, aFrom.Y + 1.5f * wy);
                                drArea.Graphics.DrawBezier(drArea.HighlightPen, aTo, center1, center2, aFrom);
                            }
                        }

                        // Outlines each visible inner segment. Where a neighbouring segment is
                        // hidden, it closes the outline with a cap: at points[i] bulging toward
                        // mP1 when segment i is hidden, and at points[i+1] bulging toward mP2 when
                        // segment i+2 is hidden.
                        for (int i = segmentBegin; i < segmentEnd - 1; i++)
                        {
                            if (!mStyles[i + 1].Color.IsTransparent())
                            {
                                drArea.Graphics.DrawLine(drArea.HighlightPen, points[i].X + wy, points[i].Y + wx, points[i + 1].X + wy, points[i + 1].Y + wx);
                                drArea.Graphics.DrawLine(drArea.HighlightPen, points[i].X - wy, points[i].Y - wx, points[i + 1].X - wy, points[i + 1].Y - wx);
                            }


                            if (mStyles[i].Color.IsTransparent() && !mStyles[i + 1].Color.IsTransparent())
                            {
                                PointF aTo, aFrom;
                                aTo = points[i];
                                aFrom = aTo;
                                aTo.X += wy; aTo.Y += wx;
                                aFrom.X -= wy; aFrom.Y -= wx;

                                PointF center1 = new PointF(aTo.X - 1.5f * wx, aTo.Y + 1.5f * wy);
                                PointF center2 = new PointF(aFrom.X - 1.5f * wx, aFrom.Y + 1.5f * wy);
                                drArea.Graphics.DrawBezier(drArea.HighlightPen, aTo, center1, center2, aFrom);
                            }

                            if (mStyles[i + 2].Color.IsTransparent() && !mStyles[i + 1].Color.IsTransparent())
                            {
                                PointF aTo, aFrom;
                                aTo = points[i + 1];
                                aFrom = aTo;
                                aTo.X += wy; aTo.Y += wx;
                                aFrom.X -= wy; aFrom.Y -= wx;

                                PointF center1 = new PointF(aTo.X + 1.5f * wx, aTo.Y - 1.5f * wy);
                                PointF center2 = new PointF(aFrom.X + 1.5f * wx, aFrom.Y - 1.5f * wy);
                                drArea.Graphics.DrawBezier(drArea.HighlightPen, aTo, center1, center2, aFrom);
                            }
                        }
                    }



                }

            }

        }



        /// <summary>
        /// Marker projections come from ClosestPointOnLine_Fast against this line, so they stay on
        /// the line even when a marker sits slightly off it.
        /// </summary>
        private PointF[] MapMarkersToPoints()
        {
            PointF[] ret = new PointF[mMarkersExisting.Count];
            for (int i = 0; i < mMarkersExisting.Count; i++)
                ret[i] = mMarkersExisting[i].Location.ClosestPointOnLine_Fast(this);
            return ret;
        }

        /// <summary>
        /// ret={0,  |1, |...||Count, }
        /// </summary>
        /// <param name="pointFromSeg"></param>
        /// <returns></returns>
        private int GetSegment(PointF pointFromSeg)
        {
            // With no markers the whole line is segment 0.
            if (mMarkersExisting.Count == 0) return 0;
            // Comparisons use only the coordinate along which the line changes most, so
            // near-vertical lines are sliced by Y and the others by X.
            bool yAsDist = 
                Math.Abs(mP2.X - mP1.X) <
                Math.Abs(mP2.Y - mP1.Y);
            // Returns i when the point lies between marker i-1 and marker i, counting a point
            // equal to marker i. Example: marker X values 2, 5, 9 and point X 5 gives 1; point X 7
            // gives 2.
            for (int i = 1; i < mMarkersExisting.Count; i++)
                //IF                  the point is in between these two marks (with its neighbour mark)
                if (yAsDist ? Between_OneWay(mMarkersExisting[i - 1].Y, mMarkersExisting[i].Y, pointFromSeg.Y) : Between_OneWay(mMarkersExisting[i - 1].X, mMarkersExisting[i].X, pointFromSeg.X))
                    return i;
            //Now, set it before or after to the LineEnds
            if (yAsDist ? (pointFromSeg.Y <= mMarkersExisting[0].Y == mP1.Y < mP2.Y) : (pointFromSeg.X <= mMarkersExisting[0].X == mP1.X < mP2.X))
                return 0;
            // Reached when the point is outside every pair of markers. A point at or before the
            // first marker in the mP1→mP2 direction gets 0; any other point gets Count, the
            // segment past the last marker.
            return mMarkersExisting.Count;
        }

        /// <summary>
        /// Same lookup keyed by the point's current location.
        /// </summary>
        private int GetSegment(HFinitePoint pointFromSeg)
        {
            return GetSegment(pointFromSeg.Location);
        }

        /// <summary>
        /// The new marker is sorted into the existing list first, so that its index is known. An
        /// existing marker splits segment index, and the pen at that index is duplicated so both
        /// halves keep the old look. A non-existing marker gets a copy of the last pen appended,
        /// which keeps one pen per marker plus one. The event handlers keep styles and order in
        /// step when the point moves or appears.
        /// </summary>
        public override void AddMarker(HFinitePoint markerPoint)
        {
            mMarkers.Add(markerPoint);
            UpdateExistingMarkers();
            SortExistingMarkers();
            if (markerPoint.Exist)
            {
                int index = mMarkersExisting.IndexOf(markerPoint);
                mStyles.Insert(index, mStyles[index].Clone());
                Call_ExistingStylesCountChanged();
            }
            else
            {
                int index = mStyles.Count;
                mStyles.Insert(index, mStyles[index - 1].Clone());
            }


            markerPoint.LocationChanged += new HFinitePoint.LocationChangedEventHandler(markerPoint_LocationChanged);
            markerPoint.ExistenceChanged += new EventHandler(markerPoint_ExistenceChanged);
        }
        /// <summary>
        /// An existing marker's pen slot index+1 is disposed and removed, so the segments on both
        /// sides merge under the pen at index. The index has to be read before the marker leaves
        /// the lists. A non-existing marker drops the trailing pen that AddMarker appended for it.
        /// </summary>
        public override void DropMarker(HFinitePoint markerPoint)
        {
            if (!markerPoint.Exist)
                mStyles.RemoveAt(mStyles.Count - 1);
            else
            {
                int index = mMarkersExisting.IndexOf(markerPoint);
                mStyles[index + 1].Pen.Dispose();
                mStyles.RemoveAt(index + 1);
            }


            mMarkers.Remove(markerPoint);
            // Unsubscribing with new delegate instances works because delegate equality compares
            // target and method.
            markerPoint.LocationChanged -= new HFinitePoint.LocationChangedEventHandler(markerPoint_LocationChanged);
            markerPoint.ExistenceChanged -= new EventHandler(markerPoint_ExistenceChanged);

            UpdateExistingMarkers();
            SortExistingMarkers();

            Call_ExistingStylesCountChanged();
        }

        /// <summary>
        /// Keeps mMarkers' order. Sorting is a separate step in SortExistingMarkers.
        /// </summary>
        protected override void UpdateExistingMarkers()
        {
            mMarkersExisting.Clear();
            for (int i = 0; i < mMarkers.Count; i++)
                if (mMarkers[i].Exist)
                    mMarkersExisting.Add(mMarkers[i]);
        }

        /// <summary>
        /// The comparer is shared static state: PrepareCompare must load this line's points right
        /// before Sort, or another curve's points would order the markers.
        /// </summary>
        public override void SortExistingMarkers()
        {
            ACurve.Comparer.PrepareCompare(mP1, mP2);
            mMarkersExisting.Sort(new Comparison<HFinitePoint>(ACurve.Comparer.CompareLineMarkPoints));
        }
        /// <summary>
        /// True when middle lies strictly between the two ends or equals end2. Example: (0, 10, 10)
        /// is true and (0, 10, 0) is false, so a point on a marker belongs to the segment that ends
        /// there.
        /// </summary>
        private static bool Between_OneWay(double end1, double end2, double middle)
        {
            return (end1 < middle) == (middle < end2) || middle == end2;
        }

        #region "Style_UseMethods"
        
        /// <summary>
        /// Restyles the segments between two existing markers, given in either order. Example:
        /// indices 1 and 3 restyle pens 2 and 3.
        /// </summary>
        public void SetSegmentStyleBetween(HFinitePoint p1, HFinitePoint p2, Pen newStyle)
        {
            int i1 = mMarkersExisting.IndexOf(p1),
                i2 = mMarkersExisting.IndexOf(p2);
            if (i1 > i2)
            {
                int ptr = i1;
                i1 = i2;
                i2 = ptr;
            }
            for (int i = i1; i < i2; i++)
                mStyles[i + 1].Imitate(newStyle);
        }

        /// <summary>
        /// Restyles one side of hfp0: pens 0..i0 (toward the lower indices) or i0+1..end.
        /// </summary>
        public void SetRayStyle(HFinitePoint hfp0, HLine axis1, Pen newStyle, bool codirectional)
        {
            int i0 = mMarkersExisting.IndexOf(hfp0);

            // When axis1 crosses this line, the side is chosen by comparing the crossing's segment
            // with i0: a crossing on the lower side with codirectional set styles the lower side.
            PointF cr = HFinitePoint.GetCrossPoint(this, axis1);
            if (!float.IsNaN(cr.X) && !float.IsInfinity(cr.X))
            {
                int icr = GetSegment(cr);
                if ((icr < i0) == codirectional)
                {
                    for(int i = i0; i >= 0; i--)
                        mStyles[i].Imitate(newStyle);
                }
                else
                {
                    for (int i = i0 + 1; i < mStyles.Count; i++)
                        mStyles[i].Imitate(newStyle);
                }
                return;
            }


            // For parallel lines, the side comes from whether both lines point the same way along
            // their dominant axis, combined with the codirectional flag. Same direction with
            // codirectional set styles the upper side.
            if (Extensions.IsVertical(this))
            {
                if ((DY < 0) == (axis1.DY < 0) == codirectional)
                {
                    for (int i = i0 + 1; i < mStyles.Count; i++)
                        mStyles[i].Imitate(newStyle);
                }
                else
                {
                    for (int i = i0; i >= 0; i--)
                        mStyles[i].Imitate(newStyle);
                }
                return;
            }
            else
            {
                if ((DX < 0) == (axis1.DX < 0) == codirectional)
                {
                    for (int i = i0 + 1; i < mStyles.Count; i++)
                        mStyles[i].Imitate(newStyle);
                }
                else
                {
                    for (int i = i0; i >= 0; i--)
                        mStyles[i].Imitate(newStyle);
                }
                return;
            }
            

        }



        /// <summary>
        /// Gives every pen, including those of non-existing markers, the same look.
        /// </summary>
        public void SetAllStyles(Pen newStyle)
        {
            foreach (var w in mStyles)
                w.Imitate(newStyle);
        }

        #endregion



        #region "INIT_CONSTRUCTOR"
        /// <summary>
        /// Deserialization constructor. All state is restored by the base.
        /// </summary>
        protected HLine(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Shared setup: three ancestor slots (the most any creation type uses) and a single cloned
        /// pen, so the line starts as one segment and does not share the caller's pen. The label
        /// brush takes that pen's colour.
        /// </summary>
        private HLine(Pen pen, String label, CreationType type)
        {
            mCreationType = type;
            mAncestors = new HShapeAbstract[3];
            mLabel = label;
            mStyles.Add(new ObservablePen((Pen)pen.Clone()));
            mLabelBrush = new SolidBrush(mStyles[0].Color);
            UpdateExistingMarkers();
        }
        /// <summary>
        /// A free line with no ancestors. Its points can be moved, rotated and scaled directly.
        /// </summary>
        public HLine(PointF ap1, PointF ap2, String label, Pen pen) : this(pen, label, CreationType.Independent)
        {
            mP1 = ap1;
            mP2 = ap2;
        }
        #endregion

        /// <summary>
        /// Through one point with a second free point. A finite ancestor also becomes a marker, so
        /// styles can split at it.
        /// </summary>
        public HLine(HPoint hp, PointF ap, String label, Pen pen) : this(pen, label, CreationType.OnePoint)
        {
            mAncestors[0] = hp;
            UpdateLine1Point(hp, ap);

            if (hp is HFinitePoint)
                AddMarker((HFinitePoint)hp);
            BindWithAncestors();
        }
        public HLine(HPoint hp1, HPoint hp2, String label, Pen pen) : this(pen, label, CreationType.TwoPoints)
        {
            mAncestors[0] = hp1;
            mAncestors[1] = hp2;

            // The points must be set before AddMarker, since the marker sort reads mP1 and mP2.
            UpdateLine2Points();

            if (hp1 is HFinitePoint)
                AddMarker((HFinitePoint)hp1);
            if (hp2 is HFinitePoint)
                AddMarker((HFinitePoint)hp2);
            BindWithAncestors();
        }
        /// <summary>
        /// Parallel or perpendicular to line through point. The marker is added while the points
        /// are still unset, but ReBuild computes them and re-sorts the markers at its end.
        /// </summary>
        private HLine(HLine line, HFinitePoint point, String label, Pen pen, CreationType type)
            : this(pen, label, type)
        {
            mAncestors[0] = line;
            mAncestors[1] = point;

            BindWithAncestors();
            AddMarker(point);

            ReBuild();
        }

        #region "ANGLE BISECTOR CONSTRUCTOR"
        /// <summary>
        /// The initial ray angles seed the bisector state used by ReBuild. Only the tip lies on the
        /// line, so only it becomes a marker.
        /// </summary>
        public HLine(HFinitePoint pTip, HFinitePoint p1, HFinitePoint p2, String label, Pen pen) : this(pen, label, CreationType.AngleBisector)
        {
            mAncestors[0] = pTip;
            mAncestors[1] = p1;
            mAncestors[2] = p2;

            BindWithAncestors();
            mABAngle0 = MathSG.CalculateAngle(pTip.Location, p1.Location);
            mABAngle1 = MathSG.CalculateAngle(pTip.Location, p2.Location);

            AddMarker(pTip);

            ReBuild();
        }
        #endregion

        private void FinishSetup(String label, Pen pen)
        {
            BindWithAncestors();
        }

        /// <summary>
        /// Parallel through point: ReBuild copies the ancestor line's direction.
        /// </summary>
        public static HLine CreateParallel(HLine line, HFinitePoint point, String label, Pen pen)
        {
            return new HLine(line, point, label, pen, CreationType.LinePointParallel);
        }
        /// <summary>
        /// Perpendicular through point: ReBuild rotates the ancestor line's direction by a right
        /// angle.
        /// </summary>
        public static HLine CreatePerpendicular(HLine line, HFinitePoint point, String label, Pen pen)
        {
            return new HLine(line, point, label, pen, CreationType.LinePointPerpendicular);
        }


        /// <summary>
        /// Replaces ancestor 1 with hfp in the same slot of mMarkers, so hfp takes over that
        /// marker's boundary without touching mStyles. The successor link moves from the old point
        /// to hfp before ReBuild.
        /// </summary>
        public void ConvertToLine2Points(HFinitePoint hfp)
        {
            int i = mMarkers.IndexOf((HFinitePoint)mAncestors[1]);
            mMarkers[i] = hfp;

            UpdateExistingMarkers();

            mAncestors[1].DropSuccessor(this);
            hfp.AddSuccessor(this);
            mAncestors[1] = hfp;

            ReBuild();
        }

        /// <summary>
        /// Hiding the first and last pens leaves only the stretch between the outer markers
        /// visible. Fewer than three pens means fewer than two markers, so nothing is done.
        /// </summary>
        public void ConvertLine2Segment()
        {
            if (mStyles.Count <= 2) return; //don't convert for error - it's not going to work anyway

            mStyles[0].Color = Color.Transparent;
            mStyles[mStyles.Count - 1].Color = Color.Transparent;
        }

        /// <summary>
        /// A marker first in sorted order hides segment 0 before it; any other marker hides the
        /// last pen.
        /// </summary>
        public void ConvertLine2Ray(HFinitePoint peripheralMarker)
        {
            int i = mMarkersExisting.IndexOf(peripheralMarker);
            if (i == 0)
            {
                mStyles[0].Color = Color.Transparent;
                return;
            }
            mStyles.Last().Color = Color.Transparent;
        }

        /// <param name="dir_Ascending">true: right || false: left</param>
        public void SetStyle(HFinitePoint startPoint, bool dir_Ascending, Color color, float width, DashStyle dashStyle)
        {
            // Ascending restyles the segments after the marker (i+1 onward); otherwise marker's
            // own segment i down to 0.
            int i = mMarkersExisting.IndexOf(startPoint);
            if (dir_Ascending)
                for (int j = i + 1; j < mStyles.Count; j++)
                    mStyles[j].SetPenSpecs(color, width, dashStyle);
            else
                for (int j = i; j >= 0; j--)
                    mStyles[j].SetPenSpecs(color, width, dashStyle);
        }

        /// <summary>
        /// A marker at index k lies in segment k, so the negative side is segments 0..k. Example:
        /// for anchor index 2, a point in segment 3 returns false.
        /// </summary>
        public bool IsNegativeSide(HFinitePoint point, HFinitePoint anchorPoint)
        {
            return GetSegment(point) <= mMarkersExisting.IndexOf(anchorPoint);
        }

        /// <param name="oppositeSide">false: where sign(F(x,y)) == sign(F(orientPoint)) == sign(F(line1.P0))
        ///                            true:  where sign(F(x,y)) == -sign(F(orientPoint)) == -sign(F(line1.P0)) == ~sign(F(line1.P0))
        /// </param>
        public void SetStyleAfterMark(HFinitePoint mark, PointF orientationPoint, bool oppositeSide, PenSpecs specs)
        {
            // Projects the orientation point onto the line and compares its segment with the
            // mark's. Example: secAn=1, secOr=3 and oppositeSide false give ascending, so the side
            // toward the orientation point is styled; oppositeSide true styles the other side.
            PointF oriAn = orientationPoint.ClosestPointOnLine(this);
            int secOr = GetSegment(oriAn),
                secAn = GetSegment(mark);
            SetStyle(
                mark, !((secAn <= secOr) == oppositeSide), specs.Color,
                specs.Width, specs.DashStyle);
        }
        /// <param name="oppositeSide">false: where sign(F(x,y)) == sign(F(orientator))
        ///                            true:  where sign(F(x,y)) == -sign(F(orientator))
        /// </param>
        public void SetStyleInSemiPlane(HFinitePoint mark, HLine planeDivisor, HLine orientator, bool oppositeSide, PenSpecs specs)
        {
            // positive is a probe one direction vector ahead of mark along mP1→mP2.
            PointF positive = mark.Location;
            positive.X += DX;
            positive.Y += DY;

            // The probe and the orientator's probe are tested against planeDivisor by sign of
            // unnormed distance. When they fall on the same side, the side toward positive is
            // styled as requested; otherwise the flag is inverted. A distance of exactly zero
            // counts as the non-positive side.
            if ((
                (0 < Extensions.UnnormedOrientedDistance(
                    new PointF(mark.Location.X + orientator.DX, mark.Location.Y + orientator.DY),
                    planeDivisor)
                ) == ((
                0 < Extensions.UnnormedOrientedDistance(positive, planeDivisor)))))
            {
                SetStyleAfterMark(mark, positive, oppositeSide, specs);
            }
            else
                SetStyleAfterMark(mark, positive, !oppositeSide, specs);
        }
        /// <param name="oppositeSide">false: where sign(F(x,y)) == sign(F(orientator))
        ///                            true:  where sign(F(x,y)) == -sign(F(orientator))
        /// </param>
        public void SetStyleInSemiPlane(HFinitePoint mark, HLine planeDivisor, PointF orientator, bool oppositeSide, PenSpecs specs)
        {
            // Same test as the overload above, but the orientator is a point used as-is instead of
            // mark plus a line's direction.
            PointF positive = mark.Location;
            positive.X += DX;
            positive.Y += DY;

            if ((
                (0 < Extensions.UnnormedOrientedDistance(
                    orientator,
                    planeDivisor)
                ) == ((
                0 < Extensions.UnnormedOrientedDistance(positive, planeDivisor)))))
            {
                SetStyleAfterMark(mark, positive, oppositeSide, specs);
            }
            else
                SetStyleAfterMark(mark, positive, !oppositeSide, specs);
        }

        #region "Utility"
        public override bool Selected
        {
            get
            {
                return mSelected;
            }
            set
            {
                mSelected = value;
            }
        }
        /// <summary>
        /// Counts segments cut by existing markers only. Pens of non-existing markers are not
        /// active.
        /// </summary>
        [Browsable(false)]
        public override int NumberOfActiveStyles { get { return mMarkersExisting.Count + 1; } }
        /// <summary>
        /// Ancestor slots are filled from the front, so counting stops at the first null.
        /// </summary>
        [Browsable(false)]
        public override int AncestorsCount
        {
            get
            {
                var a = mAncestors[0];
                if (a != null)
                    if (mAncestors[1] != null)
                        if (mAncestors[2] != null)
                            return 3;
                        else
                            return 2;
                    else return 1;
                return 0;
            }
        }
        /// <summary>
        /// The direction vector mP1→mP2. Its length is whatever the creation gave, not a unit
        /// length.
        /// </summary>
        [Browsable(false)]
        public float DX { get { return mP2.X - mP1.X; } }
        [Browsable(false)]
        public float DY { get { return mP2.Y - mP1.Y; } }
        /// <summary>
        /// P0 returns mP1 and P1 returns mP2.
        /// </summary>
        [Browsable(false)]
        public PointF P0 { get { return mP1; } }
        [Browsable(false)]
        public PointF P1 { get { return mP2; } }

        /// <summary>
        /// True between MouseDown and MouseUp.
        /// </summary>
        [Browsable(false)]
        public override bool Drawing { get { return mDrawing; } }
        #endregion
        #region "Linear maths"

        /// <summary>
        /// mP2 takes the free point. A finite ancestor gives mP1 directly; an infinite one places
        /// mP1 one direction vector from mP2.
        /// </summary>
        private void UpdateLine1Point(HPoint hp, PointF pt)
        {
            mP2 = pt;
            if (hp is HFinitePoint)
                mP1 = ((HFinitePoint)hp).Location;
            else
            {
                mP1.X = mP2.X + ((HInfinitePoint)hp).Direction.X;
                mP1.Y = mP2.Y + ((HInfinitePoint)hp).Direction.Y;
            }
        }
        /// <summary>
        /// With a finite ancestor the line is translated so mP1 sits on the point and the direction
        /// is kept. Example: mP1=(0,0), mP2=(5,5) and the point now at (2,1) give mP2=(7,6).
        /// </summary>
        private void UpdateLine1Point()
        {
            HFinitePoint fPoint = mAncestors[0] as HFinitePoint;
            if (fPoint != null)
            {
                float dx = mP2.X - mP1.X,
                      dy = mP2.Y - mP1.Y;
                mP1 = fPoint.Location;
                mP2.X = mP1.X + dx;
                mP2.Y = mP1.Y + dy;
            }
            else
            {
                HInfinitePoint iPoint = (HInfinitePoint)mAncestors[0];
                mP1.X = mP2.X + iPoint.Direction.X;
                mP1.Y = mP2.Y + iPoint.Direction.Y;
            }
        }
        /// <summary>
        /// When either ancestor is an infinite point, mP2 is the finite point and mP1 is offset by
        /// the direction. Otherwise the two locations are used as they are.
        /// </summary>
        private void UpdateLine2Points()
        {
            if (mAncestors[0] is HInfinitePoint)
            {
                HInfinitePoint direction = (HInfinitePoint)mAncestors[0];
                mP2 = ((HFinitePoint)mAncestors[1]).Location;
                mP1.X = mP2.X + direction.Direction.X;
                mP1.Y = mP2.Y + direction.Direction.Y;
            }
            else if (mAncestors[1] is HInfinitePoint)
            {
                HInfinitePoint direction = (HInfinitePoint)mAncestors[1];
                mP2 = ((HFinitePoint)mAncestors[0]).Location;
                mP1.X = mP2.X + direction.Direction.X;
                mP1.Y = mP2.Y + direction.Direction.Y;
            }
            else
            {
                mP1 = ((HFinitePoint)mAncestors[0]).Location;
                mP2 = ((HFinitePoint)mAncestors[1]).Location;
            }
        }
        /// <summary>
        /// This method is implicitly used in an infinity overpass situation - maitaining graphic's consistensy
        /// </summary>
        /// <param name="markerOld"></param>
        /// <param name="markerNew"></param>
        private void HandleMarkerInfinityOverpassing(PointF markerOld, PointF markerNew, bool oldExist, bool currentExist)
        {
            // Only a marker that stays outside the mP1..mP2 stretch at both locations can matter.
            // If mP2 lay between the old location and mP1 but not between the new one and mP1 (or
            // the reverse), the marker jumped to the far side without crossing the line, and the
            // pens are rotated one place to keep each look on its part of the line.
            if (markerOld.IsPointBetweenOrEqual(mP1, mP2))
                return;
            if (markerNew.IsPointBetweenOrEqual(mP1, mP2))
                return;
            if (mP2.IsPointBetweenOrEqual(markerOld, mP1) && !mP2.IsPointBetweenOrEqual(markerNew,mP1))
                mStyles.RotateLeft();
            else if(!mP2.IsPointBetweenOrEqual(markerOld, mP1) && mP2.IsPointBetweenOrEqual(markerNew,mP1))
                mStyles.RotateRight();
        }
        protected override void markerPoint_LocationChanged(HFinitePoint sender, HFinitePoint.LocationEventArgs e)
        {
            // Runs before the base handler, so the styles are adjusted before the base reacts to
            // the move.
            HandleMarkerInfinityOverpassing(e.OldLocation, e.NewLocation, true, true);

            base.markerPoint_LocationChanged(sender, e);
        }
        #endregion
        #region "ANCESTORS"
        /// <summary>
        /// An empty slot throws rather than returning null. An index above 2 throws from the array
        /// itself.
        /// </summary>
        public override HShapeAbstract GetAncestor(int n)
        {
            if (mAncestors[n] == null)
                throw new IndexOutOfRangeException();
            return mAncestors[n];
        }
        public override void SetAncestor(int n, HShapeAbstract newAncestor)
        {
            // For a bisector only slot 0, the tip, is a marker, so ray points skip the marker
            // bookkeeping. Finite replacing finite swaps in place and keeps the styles; finite
            // replacing non-finite adds a marker; non-finite replacing finite drops one.
            if (mCreationType != CreationType.AngleBisector || n == 0)
            {
                var oldAncestor = mAncestors[n];

                if (newAncestor is HFinitePoint)
                {
                    if (oldAncestor is HFinitePoint)
                        mMarkers[mMarkers.IndexOf(oldAncestor as HFinitePoint)] = newAncestor as HFinitePoint;
                    else
                        AddMarker(newAncestor as HFinitePoint);
                }
                else
                {
                    if (oldAncestor is HFinitePoint)
                        DropMarker(oldAncestor as HFinitePoint);
                }
                UpdateExistingMarkers();
            }
            base.SetAncestor(n, newAncestor);
        }
        #endregion
        #region "ReBuild()"

        /// <summary>
        /// Existence is the conjunction of the filled ancestor slots. If any ancestor still awaits
        /// its own rebuild, this returns with ToBeRebuilt left set, to be rebuilt again once that
        /// ancestor finishes.
        /// </summary>
        public override void ReBuild()
        {
            //go like Exists = AncestorA.Exist & AncestorB.Exist & AncestorC.Exist
            bool newExistence = true;
            for (int i = 0; i < mAncestors.Length; i++)
            {
                if (mAncestors[i] == null) break;
                if (mAncestors[i].ToBeRebuilt)
                {
                    return; //the error of the ancestor shall be proliferated by us later
                }
                
                if (!mAncestors[i].Exist)
                {
                    newExistence = false;
                    break;
                }
            }

            Exist = newExistence;
            if (Exist)
            {
                if (mCreationType == CreationType.LinePointParallel)
                {
                    // mP1 sits on the point and mP2 is one ancestor direction vector further on.
                    mP1 = ((HFinitePoint)mAncestors[1]).Location;
                    mP2 = mP1;
                    HLine ancLine = (HLine)mAncestors[0];
                    mP2.X += ancLine.DX;
                    mP2.Y += ancLine.DY;
                }
                else if (mCreationType == CreationType.LinePointPerpendicular)
                {
                    // The ancestor direction (DX, DY) becomes (DY, -DX). Example: (3,4) gives
                    // (4,-3), whose dot product with (3,4) is 0.
                    mP1 = ((HFinitePoint)mAncestors[1]).Location;
                    mP2 = mP1;
                    HLine ancLine = (HLine)mAncestors[0];
                    mP2.Y -= ancLine.DX;
                    mP2.X += ancLine.DY;
                }
                else if (mCreationType == CreationType.AngleBisector)
                {
                    HFinitePoint tip = (HFinitePoint)mAncestors[0], ray1 = (HFinitePoint)mAncestors[1], ray2 = (HFinitePoint)mAncestors[2];
                    //If it exists
                    if (tip.Location == ray1.Location || tip.Location == ray2.Location)
                        Exist = false;
                    else
                    {
                        Exist = true;
                        mP1 = tip.Location;
                        PointF v1 = new PointF(ray1.X - tip.X, ray1.Y - tip.Y), v2 = new PointF(ray2.X - tip.X, ray2.Y - tip.Y);
                        double angle1 = (v1.VectorAngle() + MathSG.PIx2) % MathSG.PIx2; //in range [0, 2pi)
                        double angle2 = (v2.VectorAngle() + MathSG.PIx2) % MathSG.PIx2; //in range [0, 2pi)
                        // Only one ray is assumed to move per rebuild. If ray 1's angle changed
                        // and IsAngleBetween finds ray 2's angle between its old and new angles,
                        // the rays have swapped order and the side flag flips. Otherwise the same
                        // check runs for ray 2.
                        if (angle1 != mABAngle0)
                        {
                            if (angle2.IsAngleBetween(angle1, mABAngle0))
                                mABClockWise = !mABClockWise;
                            mABAngle0 = angle1;
                        }
                        else
                        {
                            if (angle1.IsAngleBetween(angle2, mABAngle1))
                                mABClockWise = !mABClockWise;
                            mABAngle1 = angle2;
                        }
                        // The mean angle lies on one of the two bisector directions; π is added
                        // when it is on the side the flag rejects. Example: angles 0 and π/2 give
                        // π/4, which is not below 0, so with the flag true the result is 5π/4. mP2
                        // lies at the mean ray length.
                        double newAngle = (angle1 + angle2) / 2;

                        if(mABClockWise != (newAngle < angle1))
                            newAngle += Math.PI;
                        double modul = (v1.VectorLength() + v2.VectorLength()) / 2;
                        mP2.X = (float)(mP1.X + Math.Cos(newAngle) * modul);
                        mP2.Y = (float)(mP1.Y + Math.Sin(newAngle) * modul);
                    }
                }
                else
                {

                    if (mAncestors[0] != null)
                        if (mAncestors[1] != null)
                            UpdateLine2Points();
                        else UpdateLine1Point();
                }


            }
            // Clearing ToBeRebuilt before the successors rebuild is required, since each successor
            // aborts while an ancestor is still flagged. Sorting is suspended during that cascade,
            // then the markers are refreshed and sorted once.
            SuspendExistingMarkerSortingAndUpdating();
            ToBeRebuilt = false;
            foreach (var a in mSuccessors)
                a.ReBuild();
            ResumeExistingMarkerSortingAndUpdating();
            UpdateExistingMarkers();
            SortExistingMarkers();
        }
        #endregion
        public override bool HitTest(float x, float y)
        {
            // A point in a hidden segment never hits, so rays and segments ignore clicks on their
            // invisible parts.
            int i = GetSegment(new PointF(x, y));
            if (mStyles[i].Color.IsTransparent() || mVisible == ShapeVisibility.Invisible) return false;

            //ax + by + C = 0
            float a = mP1.X - mP2.X, b = mP1.Y - mP2.Y;
            float c = mP1.X * b - mP1.Y * a;

            // uDist is the cross product of (a,b) with the point's offset from mP1, so uDist² /
            // (a²+b²) is the squared perpendicular distance; the comparison avoids a square root.
            // Example: mP1=(0,0), mP2=(10,0) and point (5,3) give 900 ≤ 1600, a hit; (5,5) gives
            // 2500, a miss.
            float uDist = -b * x + a * y + c;
            return uDist * uDist <= acceptableDist * acceptableDist * (a * a + b * b);
        }
        /// <summary>
        /// Hit tolerance in pixels.
        /// </summary>
        private const float acceptableDist = 4;
        
        public override void MouseDown(MouseEventArgs e)
        {
            mDrawing = true;
        }
        public override void MouseMove(MouseEventArgs e)
        {
            // With a direction ancestor the slope is fixed, so the mouse only slides the line
            // sideways: mP2 moves along its own Y row (its X column for a direction nearer the
            // horizontal) to where a line of that slope through the cursor crosses it.
            if (mAncestors[0] is HInfinitePoint)
            {
                var directive = (HInfinitePoint)mAncestors[0];
                if (Math.Abs(directive.Direction.X) > Math.Abs(directive.Direction.Y))
                {
                    // Example: direction (2,1), mP2=(0,0) and cursor (4,5) give mP2.Y = 3; the
                    // line through (0,3) with slope 1/2 passes the cursor. mP1 then follows at one
                    // direction vector from mP2.
                    mP2.Y = e.Y + (mP2.X - e.X) * directive.Direction.Y / directive.Direction.X;
                    mP1.Y = mP2.Y + directive.Direction.Y;
                }
                else
                {
                    float k_pr = directive.Direction.X / directive.Direction.Y;
                    mP2.X = e.X + (mP2.Y - e.Y) * k_pr;
                    mP1.X = mP2.X + directive.Direction.X;
                }
            }
            else
            {
                // Without a direction ancestor the free end follows the cursor and mP1 stays
                // fixed.
                mP2.X = e.X;
                mP2.Y = e.Y;
            }
        }
        public override void MouseUp(MouseEventArgs e)
        {
            mDrawing = false;
        }
        //q1: the new q1 to draw to, q2: the new q1 to draw from, sheet: the size of the form, returns true if the direction of q1q2
        //should be changed to avoid problems
        private bool ExtendToBoundsWCheck(ref PointF q1, ref PointF q2, Size size)
        {
            // A vertical line spans from the bottom edge (q1) to the top (q2) and misses when its
            // X is outside [0, width]. Otherwise q1 goes to the left edge, or to the top or bottom
            // edge if the left-edge Y falls outside. Example: 100×100 with q1=(25,0), q2=(50,50)
            // gives q1=(25,0) and q2=(75,100).
            float width = size.Width, left = 0, height = size.Height, top = 0;
            if (q1.X == q2.X) //if we are dealing with parallel to Y line
            {
                //extend to the vertical extremum only
                q1.Y = height;
                q2.Y = 0;
                return q1.X < 0 || width /*sheetWidth*/ < q1.X;
            }
            bool result = false;
            // Non-vertical, so the slope is finite. A horizontal line above or below the area
            // divides by a zero slope, which yields an infinite X, so it is also reported as a
            // miss.
            float k = (q1.Y - q2.Y) / (q1.X -q2.X);

            //consider q1's direction

            float dest = k * (left - q2.X) + q2.Y;
            if (dest < top)
            {
                q1.Y = top;
                q1.X = (top - q2.Y) / k + q2.X;
                // A top or bottom crossing outside [0, width] means the line passes the area
                // without entering it.
                result = q1.X < 0 || width /*sheetWidth*/ < q1.X;
            }
            else if (dest > height /*sheetHeight*/)
            {
                q1.Y = height /*sheetHeight*/;
                q1.X = (height /*sheetHeight*/ - q2.Y) / k + q2.X;
                result = q1.X < 0 || width /*sheetWidth*/ < q1.X;
            }
            else
            {
                q1.Y = dest;
                q1.X = left;
            }

            //and for q2
            dest = k * (width - q1.X) + q1.Y;
            // q2 is found on the right edge from the already moved q1, or on the top or bottom
            // edge if that Y falls outside, so q1 always ends up left of or level with q2.
            if (dest < top)

            {
                q2.Y = top;
                q2.X = (top - q1.Y) / k + q1.X;
            }
            else if (dest > height /*sheetHeight*/)
            {
                q2.Y = height /*sheetHeight*/;
                q2.X = (height /*sheetHeight*/ - q1.Y) / k + q1.X;
            }
            else
            {
                q2.Y = dest;
                q2.X = /*sheetWidth*/width;
            }
            return result;
        }
        /// <summary>
        /// q is a visible end lying on an area edge. The branches pick the edge — left, right, top,
        /// or otherwise bottom — and place the text box inside the area. When it does not fit, the
        /// anchor slides along the line's slope until it does.
        /// </summary>
        private PointF CalculateLabelPosition(Size sheet, PointF q)
        {
            SizeF segment = TextRenderer.MeasureText(mLabel, mFont);
            float dx = mP2.X - mP1.X;
            float dy = mP2.Y - mP1.Y;

            if (q.X == 0)
            {
                if (dy < 0)
                {
                    // Example: on the left edge with q=(0,10), text height 16, dx=-4 and dy=-2,
                    // the text is 6 px short, so it moves to (6*-4/-2, 0) = (12, 0).
                    if (q.Y >= segment.Height)
                        return new PointF(q.X, q.Y - segment.Height);
                    else
                        return new PointF(((segment.Height - q.Y) * dx) / dy + q.X, 0);
                }
                else if (dy > 0)
                {
                    if ((sheet.Height - q.Y) >= segment.Height)
                        return new PointF(q.X, q.Y);
                    else
                        return new PointF((((sheet.Height - segment.Height) - q.Y) * dx) / dy + q.X, sheet.Height - segment.Height);
                }
                else
                {
                    if (q.Y >= segment.Height)
                        return new PointF(q.X, q.Y - segment.Height);
                    else
                        return new PointF(q.X, q.Y);
                }
            }
            else if (q.X == sheet.Width)
            {
                if (dy < 0)
                {
                    // Same as the left edge, but the box is shifted left by its width so it ends
                    // at the right edge.
                    if (q.Y >= segment.Height)
                        return new PointF(q.X - segment.Width, q.Y - segment.Height);
                    else
                        return new PointF(((segment.Height - q.Y) * dx) / dy + q.X - segment.Width, 0);
                }
                else if (dy > 0)
                {
                    if ((sheet.Height - q.Y) >= segment.Height)
                        return new PointF(q.X - segment.Width, q.Y);
                    else
                        return new PointF((((sheet.Height - segment.Height) - q.Y) * dx) / dy + q.X - segment.Width, sheet.Height - segment.Height);
                }
                else
                {
                    if (q.Y >= segment.Height)
                        return new PointF(q.X - segment.Width, q.Y - segment.Height);
                    else
                        return new PointF(q.X - segment.Width, q.Y);
                }
            }
            else if (q.Y == 0)
            {
                // On the top edge the box hangs below q and is shifted by its width when the line
                // runs left. It slides along the line when it would cross the left or right edge.
                if (dx < 0)
                {
                    if (q.X >= segment.Width)
                        return new PointF(q.X - segment.Width, q.Y);
                    else
                        return new PointF(0, ((segment.Width - q.X) * dy) / dx + q.Y);
                }
                else if (dx > 0)
                {
                    if ((sheet.Width - q.X) >= segment.Width)
                        return new PointF(q.X, q.Y);
                    else
                        return new PointF(sheet.Width - segment.Width, (((sheet.Width - segment.Width) - q.X) * dy) / dx + q.Y);
                }
                else
                {
                    if (q.X >= segment.Width)
                        return new PointF(q.X - segment.Width, q.Y);
                    else
                        return new PointF(q.X, q.Y);
                }
            }
            else
            {
                // Remaining case (bottom edge): the box sits above q, with the same horizontal
                // handling as the top edge.
                if (dx < 0)
                {
                    if (q.X >= segment.Width)
                        return new PointF(q.X - segment.Width, q.Y - segment.Height);
                    else
                        return new PointF(0, ((segment.Width - q.X) * dy) / dx + q.Y - segment.Height);
                }
                else if (dx > 0)
                {
                    if ((sheet.Width - q.X) >= segment.Width)
                        return new PointF(q.X, q.Y - segment.Height);
                    else
                        return new PointF(sheet.Width - segment.Width, (((sheet.Width - segment.Width) - q.X) * dy) / dx + q.Y - segment.Height);
                }
                else
                {
                    if (q.X >= segment.Width)
                        return new PointF(q.X - segment.Width, q.Y - segment.Height);
                    else
                        return new PointF(q.X, q.Y - segment.Height);
                }
            }
        }
        public override void Rotate(float angle, float sin, float cos, PointF center)
        {
            // Only lines with at most one ancestor rotate. A free line turns about the given
            // center, a line through a finite point turns about that point, and a direction-fixed
            // line keeps its points but still rebuilds its successors.
            if (mAncestors[1] == null)
            {
                if (mAncestors[0] == null)
                    HardRotate(angle, sin, cos, center);
                else if (mAncestors[0] is HFinitePoint)
                    HardRotate(angle, sin, cos, ((HFinitePoint)mAncestors[0]).Location);
                foreach (HShapeAbstract ha in mSuccessors)
                    ha.ReBuild();
            }
        }
        public override void Move(float dx, float dy, int mX, int mY)
        {
            // Translates only a free line or one fixed by a direction alone. Successors are
            // rebuilt in every case.
            if ((mAncestors[0] == null) || (mAncestors[0] is HInfinitePoint && mAncestors[1] == null))
            {
                mP1.X += dx; mP1.Y += dy; mP2.X += dx; mP2.Y += dy;
            }
            foreach (HShapeAbstract ha in mSuccessors)
                ha.ReBuild();
        }

        /// <summary>
        /// Rotates both points regardless of ancestors.
        /// </summary>
        public override void HardRotate(float angle, float sin, float cos, PointF center)
        {
            mP1 = mP1.RotatePoint(sin, cos, center);
            mP2 = mP2.RotatePoint(sin, cos, center);
        }

        /// <summary>
        /// Translates both points regardless of ancestors.
        /// </summary>
        public override void HardMove(float dx, float dy)
        {
            mP1.X += dx; mP1.Y += dy; mP2.X += dx; mP2.Y += dy;
        }

        public override void Scale(float kx, float ky, PointF center)
        {
            // A free line scales about the given center. A one-point line scales about its finite
            // point, so that point stays put. Other creation types are left as they are.
            if (mCreationType == CreationType.Independent)
            {
                mP1 = mP1.ScalePoint(kx, ky, center);
                mP2 = mP2.ScalePoint(kx, ky, center);
                foreach (HShapeAbstract ha in mSuccessors)
                    ha.ReBuild();
            }
            else if (mCreationType == CreationType.OnePoint)
            {
                HFinitePoint hfp = mAncestors[0] as HFinitePoint;
                if (hfp != null)
                {
                    PointF cntr = hfp.Location;
                    mP1 = mP1.ScalePoint(kx, ky, cntr);
                    mP2 = mP2.ScalePoint(kx, ky, cntr);
                    foreach (HShapeAbstract ha in mSuccessors)
                        ha.ReBuild();
                }
            }
        }

        /// <summary>
        /// Scales both points regardless of ancestors.
        /// </summary>
        public override void HardScale(float kx, float ky, PointF center)
        {
            mP1 = mP1.ScalePoint(kx, ky, center);
            mP2 = mP2.ScalePoint(kx, ky, center);
        }

        public override PointF GetTransformationCenter(PointF screenCenter)
        {
            // The foot of the perpendicular from the screen center, so rotation and scaling keep
            // the line's position on screen.
            return screenCenter.ClosestPointOnLine(this);
        }

        public override void AddSuccessor(HShapeAbstract succ)
        {
            mSuccessors.Add(succ);
            // Finite points built on this line become markers, so they split its styles.
            if (succ is HFinitePoint)
                AddMarker((HFinitePoint)succ);
        }
        public override void DropSuccessor(HShapeAbstract succ)
        {
            mSuccessors.Remove(succ);
            if (succ is HFinitePoint)
                DropMarker((HFinitePoint)succ);
        }
        /// <summary>
        /// Detaches from ancestors first, then deletes successors and drops markers from the end
        /// backward, so indices stay valid if a call removes entries from these lists.
        /// </summary>
        public override void PrepareForDeletion()
        {
            for (int i = 0; i < mAncestors.Length; i++)
                if (mAncestors[i] == null)
                    break;
                else
                    mAncestors[i].DropSuccessor(this);
            var count = mSuccessors.Count;
            for (int i = count - 1; i >= 0 ; i--)
                mSuccessors[i].PrepareForDeletion();
            for (int i = mMarkers.Count - 1; i >= 0; i--)
                DropMarker(mMarkers[i]);
            IsPreparedForDeletion = true;
        }
        #region "TO_STRING_METHODS"
        public override string ToString()
        {
            UpdateToStringVarCache();
            // @name@ defaults to the plain line name and is used by each template below.
            tostr_VarCache["@name@"] = Extensions.FormatString(Localizer.HLine.Text.Independent, tostr_VarCache);
            switch (mCreationType)
            {
                case CreationType.Independent: return tostr_VarCache["@name@"];
                case CreationType.LinePointParallel: return Extensions.FormatString(Localizer.HLine.Text.LinePointParallel, tostr_VarCache);
                case CreationType.LinePointPerpendicular: return Extensions.FormatString(Localizer.HLine.Text.LinePointPerpendicular, tostr_VarCache);
                case CreationType.OnePoint: return Extensions.FormatString(Localizer.HLine.Text.OnePoint, tostr_VarCache);
                case CreationType.TwoPoints:
                    tostr_UpdateSeparator();
                    // An unlabelled line whose two ancestors are both labelled is named by joining
                    // their labels. Example: A and B give AB, while A1 and B give A1 B.
                    if (string.IsNullOrWhiteSpace(mLabel) &&
                        !string.IsNullOrWhiteSpace(mAncestors[0].Label) &&
                        !string.IsNullOrWhiteSpace(mAncestors[1].Label))
                    {
                        tostr_VarCache["@name@"] = Localizer.HLine.Text.Independent.Replace("@label@", tostr_VarCache["@ancLabel0@"] + tostr_VarCache["@separator@"] + tostr_VarCache["@ancLabel1@"]);
                    }
                    return Extensions.FormatString(Localizer.HLine.Text.TwoPoints, tostr_VarCache);
                case CreationType.AngleBisector:
                    tostr_UpdateSeparator();
                    return Extensions.FormatString(Localizer.HLine.Text.AngleBisector, tostr_VarCache);
                // Every creation type is handled above, so this branch is reached only for an
                // unknown enum value.
                default: throw new Exception();
            }
        }

        /// <summary>
        /// Uses a space as separator when any ancestor label is longer than one character;
        /// otherwise labels are run together.
        /// </summary>
        private void tostr_UpdateSeparator()
        {
            tostr_VarCache["@separator@"] = "";
            for (int i = 0; i < mAncestors.Length && mAncestors[i] != null; i++)
            {
                String key = "@ancLabel" + i + "@";
                if (tostr_VarCache[key].Length > 1)
                {
                    tostr_VarCache["@separator@"] = " ";
                    break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Coefficients of a·x + b·y + c = 0 with normal (-DY, DX). Example: mP1=(1,2), mP2=(4,6)
        /// give a=-4, b=3, c=-2, and mP2 gives -16+18-2=0.
        /// </summary>
        public void GetCoefficients(out float a, out float b, out float c)
        {
            a = -DY;
            b = DX;
            c = -a * mP1.X - b * mP1.Y;
        }
        /// <returns>The x value where x1 = x | x1 = p1.X + (y - p1.Y) * d(y)/d(x)</returns>
        public double CalculateX(double y) { return DX / DY * (y - mP1.Y) + mP1.X; }
        /// <returns>The x value where y1 = y | y1 = p1.Y + (x - p1.X) * d(y)/d(x)</returns>
        public double CalculateY(double x) { return DY / DX * (x - mP1.X) + mP1.Y; }

        public override bool IsRubberBandCaught(Rectangle rect)
        {
            // Collects up to two points where the line crosses the rectangle's edges: top and
            // bottom first, then left and right only while fewer than two are found.
            List<PointF> points = new List<PointF>(2);
            PointF p = IntersectWithSegment(rect.Left, rect.Top, rect.Right, rect.Top);
            if(!float.IsNaN(p.X))
                points.Add(p);
            p = IntersectWithSegment(rect.Left, rect.Bottom, rect.Right, rect.Bottom);
            if (!float.IsNaN(p.X))
                points.Add(p);
            if (points.Count != 2)
            {
                p = IntersectWithSegment(rect.Left, rect.Bottom, rect.Left, rect.Top);
                if(!float.IsNaN(p.X))
                    points.Add(p);
                if (points.Count < 2)
                {
                    p = IntersectWithSegment(rect.Right, rect.Bottom, rect.Right, rect.Top);
                    if (!float.IsNaN(p.X))
                        points.Add(p);
                }
            }
            if (points.Count < 2)
                return false;
            // The line is caught when any segment between the two crossings has a visible pen, so
            // a hidden part passing through the band does not count.
            int ip1 = GetSegment(points[0]), ip2 = GetSegment(points[1]);
            for (int i = Math.Min(ip1, ip2); i <= Math.Max(ip1, ip2); i++)
            {
                if (mStyles[i].Color.A != 0)
                    return true;
            }
            return false;
        }
        private PointF IntersectWithSegment(float x1, float y1, float x2, float y2)
        {
            // The crossing with the infinite line through the two corners counts only inside their
            // bounding box. Outside it, both coordinates are set to NaN, which the caller tests.
            var result = HFinitePoint.GetCrossPoint(this, new PointF(x1, y1), new PointF(x2, y2));
            if (!result.X.IsBetweenEpsilon(x1, x2, 0f) || !result.Y.IsBetweenEpsilon(y1, y2, 0f))
                result.X = result.Y = float.NaN;
            return result;
        }

        /// <summary>
        /// True for lines built through one or two point ancestors.
        /// </summary>
        public bool IsOneOrTwoPoints
        {
            get { return mCreationType == CreationType.OnePoint || mCreationType == CreationType.TwoPoints; }
        }
    }
}
