/*
 * Holds the working state for intersecting two hedra in a coordinate system and draws the puncture
 * scheme image. SolvingData bundles both hedra, a cache of crossing points keyed by a pair of line
 * indices, the puncture table, the case flags and the commenter. CSystemSolvingConfig picks the
 * shared and auxiliary axes from the planes that the two bases lie in. HedronAbstract classifies
 * its base plane and marks post-edge segments as hidden in two stages. Both stages read the static
 * mSOLVING_DATA, so it must be set before they run. VisibilitiesStage2 also needs the other
 * hedron's ContourPoints and ContourLines, and it adds every crossing it creates to LineCrosses
 * and to the shape list.
 */
using System.Linq;
using System.Collections.Generic;
using Weltalor.Shapes;
using System.Drawing;
using System.Drawing.Drawing2D;
using Weltalor.Misc;
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Formatters.Soap;
namespace Weltalor.Solving
{
    public static partial class Solver
    {
        /// <summary>
        /// Per-solve state that the hedra reach through mSOLVING_DATA while the two hedra are
        /// intersected.
        /// </summary>
        private class SolvingData
        {
            /// <summary>
            /// Crossing points cached by line pair. The first index is the line index from
            /// Hedron1.IndexOfBaseLine and the second is from Hedron2. VisibilitiesStage2 writes it
            /// as [index.Y, index.X], which matches GetHedraCrossIndex. A null entry means no
            /// crossing has been built yet, so each line pair produces one shared point.
            /// </summary>
            public HFinitePoint[,] LineCrosses;

            public HedronAbstract Hedron1;
            public HedronAbstract Hedron2;

            public PunctureTable PunctureTable;

            //Which cases are working
            private bool P1_A;
            /// <summary>
            /// P1 stores one value per Reverse setting. P1_A holds the value while Reverse is false
            /// and P1_B while it is true.
            /// </summary>
            private bool P1_B;
            /// <summary>
            /// Unlike P1, flags P2 to P7 are single fields and don't change with Reverse.
            /// </summary>
            public bool P2;
            public bool P3;
            public bool P4;
            public bool P5;
            public bool P6;
            public bool P7;

            public Strings.Comments Commenter;
            public CSystemSolvingConfig SolvingConfig;

            /// <summary>
            /// Backing field for Reverse, and the value the P1 accessors test.
            /// </summary>
            private bool mReverse;

            /// <summary>
            /// LineCrosses is sized from the LinesCount of each hedron, so the index methods must
            /// return values below those counts. The commenter may be null, because Reverse checks
            /// for null before using it.
            /// </summary>
            public SolvingData(CoordinateSystem cSystem, HedronAbstract hedra1, HedronAbstract hedra2, PunctureTable punctTable, Strings.Comments commenter)
            {
                LineCrosses = new HFinitePoint[hedra1.LinesCount, hedra2.LinesCount];
                Hedron1 = hedra1;
                Hedron2 = hedra2;
                SolvingConfig = CSystemSolvingConfig.FromCSystemAndHedra(cSystem, hedra1, hedra2);
                PunctureTable = punctTable;
                Commenter = commenter;
            }

            /// <summary>
            /// Reads and writes P1_A when Reverse is false and P1_B otherwise, so switching Reverse
            /// swaps which stored flag is visible.
            /// </summary>
            public bool P1
            {
                get => mReverse == false ? P1_A : P1_B;
                set
                {
                    if (mReverse == false)
                    {
                        P1_A = value;
                    }
                    else
                    {
                        P1_B = value;
                    }
                }
            }

            /// <summary>
            /// Changes to Reverse are passed on to the commenter, when there is one, so the two
            /// stay in step.
            /// </summary>
            public bool Reverse
            {
                get { return mReverse; }
                set
                {
                    mReverse = value;
                    if(Commenter != null)
                    {
                        Commenter.Reverse = value;
                    }
                }
            }

            /// <summary>
            /// Returns X as Hedron2's line index and Y as Hedron1's, whichever hedron is passed
            /// first. For example, with l1 at index 3 on Hedron2 and l2 at index 5 on Hedron1, the
            /// result is (3,5), and swapping the argument pairs gives the same Point. Only
            /// reference equality with Hedron1 decides the branch.
            /// </summary>
            public Point GetHedraCrossIndex(HedronAbstract hedra1, HLine l1, HedronAbstract hedra2, HLine l2)
            {
                if (hedra1 != Hedron1)
                {
                    return new Point(Hedron2.IndexOfBaseLine(l1), Hedron1.IndexOfBaseLine(l2));
                }
                else
                {
                    return new Point(Hedron2.IndexOfBaseLine(l2), Hedron1.IndexOfBaseLine(l1));
                }
            }
        }

        /// <summary>
        /// Axis choice for one solve. The constructor is private, so instances come only from
        /// FromCSystemAndHedra.
        /// </summary>
        private class CSystemSolvingConfig
        {
            public CoordinateSystem.AxisWithPoints MidAxis;
            public CoordinateSystem.AxisWithPoints Axis1;
            public CoordinateSystem.AxisWithPoints Axis2;

            public HFinitePoint Center;

            private CSystemSolvingConfig()
            {
            }

            /// <summary>
            /// Null when both hedra lie in the same plane, because MidAxis is then left unset.
            /// </summary>
            public HLine MiddleAxisLine
            {
                get { return MidAxis?.Axis; }
            }

            /// <summary>
            /// Center is always copied. When the two bases share a plane, MidAxis, Axis1 and Axis2
            /// stay null. Otherwise Axis1 comes from hedra2's plane and Axis2 from hedra1's,
            /// crosswise.
            /// </summary>
            public static CSystemSolvingConfig FromCSystemAndHedra(CoordinateSystem cSystem, HedronAbstract hedra1, HedronAbstract hedra2)
            {
                CSystemSolvingConfig ret = new CSystemSolvingConfig();

                //Set center
                ret.Center = cSystem.Center;

                //Find in witch plane each
                Solving_Plane p1 = hedra1.WhichPlane();
                // Both WhichPlane results are compared by enum value.
                Solving_Plane p2 = hedra2.WhichPlane();

                if (p1 == p2)
                {
                    //they live in the same plane
                    return ret;
                }
                else
                {
                    //Find common Axis 
                    ret.MidAxis = GetMiddle(cSystem, p1, p2);

                    //find needed auxiliary axises
                    ret.Axis1 = GetAux(cSystem, p2);
                    ret.Axis2 = GetAux(cSystem, p1);

                    return ret;
                }
            }

            /// <summary>
            /// Only called with two different planes. Example: plane1 Pi and plane2 Nu fail both
            /// tests, so the result is Z.
            /// </summary>
            private static CoordinateSystem.AxisWithPoints GetMiddle(CoordinateSystem cSystem, Solving_Plane plane1, Solving_Plane plane2)
            {
                // The planes differ: μ and ν meet in x, μ and π in y, ν and π in z.
                if (plane1 != Solving_Plane.Pi && plane2 != Solving_Plane.Pi)
                {
                    return cSystem.X;
                }
                else if (plane1 != Solving_Plane.Nu && plane2 != Solving_Plane.Nu)
                {
                    return cSystem.Y;
                }
                return cSystem.Z;
            }

            /// <summary>
            /// Pi maps to Z, Nu maps to Y, and every other plane value maps to X.
            /// </summary>
            private static CoordinateSystem.AxisWithPoints GetAux(CoordinateSystem cSystem, Solving_Plane plane)
            {
                if (plane == Solving_Plane.Pi)
                {
                    return cSystem.Z;
                }
                else if (plane == Solving_Plane.Nu)
                {
                    return cSystem.Y;
                }
                return cSystem.X;
            }
        }

        private partial class PunctureTable
        {
            #region Puncture Table Building
            private partial class PunctureSchemeData
            {
                /// <summary>
                /// Default fill for points, which callers can replace after construction.
                /// </summary>
                public Brush PointBrush = Brushes.Black;

                /// <summary>
                /// Stores the layout and drawing settings that each SchemePurePoint reads in Draw.
                /// Pens and font are held, not owned; callers dispose them.
                /// </summary>
                public PunctureSchemeData(int left, int top, int gapX, int gapY, bool[] visibilities1, bool[] visibilities2, 
                    Pen penVisibles, Pen penInvisibles, int pointSize, Font font)
                {
                    Left = left;
                    Top = top;

                    GapX = gapX;
                    GapY = gapY;

                    VisibilitiesX = visibilities1;
                    VisibilitiesY = visibilities2;

                    PointSize = pointSize;

                    PenVisibles = penVisibles;
                    PenInvisibles = penInvisibles;

                    Font = font;
                }
            }

            /// <summary>
            /// Bitmap of the puncture scheme. Hedron1's base edges run along columns and Hedron2's
            /// along rows. The grid is drawn once by the constructor, and later calls paint points,
            /// lines and shaded cells onto the same Image.
            /// </summary>
            private class PunctureSchemeImage
            {
                public Image Image;

                private HedronAbstract mHedra1;
                private HedronAbstract mHedra2;

                /// <summary>
                /// Cell size in pixels, used by PrepareImage and Indices2Coordinates. DrawPunctures
                /// and DrawLines pass the literal 30s to PunctureSchemeData, so those must change
                /// together with these values.
                /// </summary>
                private const int gapX = 30;
                private const int gapY = 30;

                private const int left = 0;
                private const int top = 0;

                /// <summary>
                /// The grid is painted here, so Image is ready to draw on as soon as construction
                /// ends.
                /// </summary>
                public PunctureSchemeImage(HedronAbstract hedra1, HedronAbstract hedra2)
                {
                    mHedra1 = hedra1;
                    mHedra2 = hedra2;
                    PrepareImage();
                }

                /// <summary>
                /// Draws SidesCount + 1 grid lines per direction, labelled with base points, and
                /// the visibility sign of each base edge. Example: with SidesCount 4, n = 5 and
                /// x_size = 6 * 30 = 180. Vertical lines then fall at x = 30 to 150, and the bitmap
                /// is 200 pixels wide after the 20-pixel margin.
                /// </summary>
                private void PrepareImage()
                {
                    int n = mHedra1.SidesCount + 1;
                    int m = mHedra2.SidesCount + 1;
                    int x_size = (n + 1) * gapX;
                    int y_size = (m + 1) * gapY;

                    Size blankSize = new Size(x_size, y_size);
                    int width = blankSize.Width + 20;
                    int height = blankSize.Height + 20;
                    Image = new Bitmap(width, height);

                    using (Graphics g = Graphics.FromImage(Image))
                    {
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                        // The background colour comes from the shared mINFO settings.
                        g.Clear(mINFO.SystemInfo.BackColor);

                        using (Pen p1 = new Pen(mHedra1.PenNormal.Color))
                        using (Pen p2 = new Pen(mHedra2.PenNormal.Color))
                        using (SolidBrush b1 = new SolidBrush(mHedra1.PenNormal.Color))
                        using (SolidBrush b2 = new SolidBrush(mHedra2.PenNormal.Color))
                        using (Font font = new Font(HShapeAbstract.CommonFont.FontFamily, 8))
                        {

                            Point p = Point.Empty;
                            // Half the size of "+" is used to centre labels and signs on their
                            // grid positions.
                            SizeF size = g.MeasureString("+", font);
                            float half_x = size.Width / 2;
                            float half_y = size.Height / 2;

                            // Hedron1's labels sit just below the grid.
                            p.Y = blankSize.Height + 2;
                            for (int i = 1; i < n + 1; i++)
                            {
                                p.X = i * gapX - (int)half_x;
                                g.DrawLine(p1, i * gapX, 0, i * gapX, blankSize.Height);
                                // The index wraps with modulo n - 1, so the last line repeats the
                                // first point. With n = 5, i = 1..5 reads points 0,1,2,3,0, which
                                // closes the base polygon.
                                g.DrawString(mHedra1.BasePoints[(i - 1) % (n - 1)].Name, font, b1, p);

                            }

                            // Hedron2's labels sit just right of the grid, one per horizontal
                            // line, with the same wrap-around.
                            p.X = blankSize.Width + 2;
                            for (int i = 1; i < m + 1; i++)
                            {
                                p.Y = i * gapY - (int)half_y;
                                g.DrawLine(p2, 0, i * gapY, blankSize.Width, i * gapY);
                                g.DrawString(mHedra2.BasePoints[(i - 1) % (m - 1)].Name, font, b2, p);
                            }

                            // Along the top, each base edge of Hedron1 gets "+" or "-" from
                            // BaseVisibilities, centred between its two grid lines at (i + 1.5) *
                            // gapX.
                            p.Y = 1;
                            for (int i = 0; i < n - 1; i++)
                            {
                                p.X = (int)((i + 1.5f) * gapX - half_x);
                                if (mHedra1.BaseVisibilities[i])
                                {
                                    g.DrawString("+", font, b1, p);
                                }
                                else
                                {
                                    g.DrawString("-", font, b1, p);
                                }
                            }

                            // Down the left side, Hedron2's edge signs are placed the same way,
                            // between rows.
                            p.X = 1;
                            for (int i = 0; i < m - 1; i++)
                            {
                                p.Y = (int)((i + 1.5f) * gapY - half_y);
                                if (mHedra2.BaseVisibilities[i])
                                {
                                    g.DrawString("+", font, b2, p);
                                }
                                else
                                {
                                    g.DrawString("-", font, b2, p);
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Each point draws itself from the shared settings: solid pen for visible, dashed
                /// pen for hidden, point size 4. The pens and font are disposed when the loop ends.
                /// </summary>
                public void DrawPunctures(List<SchemePurePoint> list)
                {
                    using (Graphics g = Graphics.FromImage(Image))
                    using (Pen black_pen = new Pen(Color.Black, 2))
                    using (Pen dash_pen = new Pen(Color.Black, 2) { DashStyle = DashStyle.Dash })
                    using (Font font = new Font(HShapeAbstract.CommonFont.FontFamily, 8))
                    {
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        PunctureSchemeData info = new PunctureSchemeData(0, 0, 30, 30, mHedra1.BaseVisibilities, mHedra2.BaseVisibilities, black_pen, dash_pen, 4, font);

                        foreach (var point in list)
                        {
                            point.Draw(g, info);
                        }
                    }
                }

                /// <summary>
                /// Draws an edge for each pair where the earlier point lists the later one in its
                /// Neighbours. j starts at i, so each unordered pair is tested once and a link
                /// stored in both directions is drawn once.
                /// </summary>
                public void DrawLines(List<SchemePurePoint> graph)
                {
                    using (Graphics g = Graphics.FromImage(Image))
                    using (Pen black_pen = new Pen(Color.Black, 2))
                    using (Pen dash_pen = new Pen(Color.Black, 2) { DashStyle = DashStyle.Dash })
                    {
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        // No points or labels are drawn here, so the point size is 0 and the font
                        // is null.
                        PunctureSchemeData info = new PunctureSchemeData(0, 0, 30, 30, mHedra1.BaseVisibilities, mHedra2.BaseVisibilities, black_pen, dash_pen, 0, null);

                        int len = graph.Count;

                        for (int i = 0; i < len - 1; i++)
                        {
                            for (int j = i; j < len; j++)
                            {
                                if (graph[i].Neighbours.Contains(graph[j]))
                                {
                                    DrawLine(g, graph[i], graph[j], info);
                                }
                            }
                        }
                    }
                }
                /// <summary>
                /// Shades one grid cell with half-transparent grey, using the smaller X and Y of
                /// the square's first two points as its corner. Example: points (2,4) and (3,1)
                /// give (2,1). Indices2Coordinates maps this to (105,30), and after the rectangle
                /// shrinks by 4 on each side the fill is 22 by 22 at (109,34).
                /// </summary>
                public void DrawSquareArea(SchemeSquare square)
                {
                    int left = Math.Min(square.Points[0].Indices.X, square.Points[1].Indices.X);
                    int top = Math.Min(square.Points[0].Indices.Y, square.Points[1].Indices.Y);
                    RectangleF area = new RectangleF(Indices2Coordinates(new Point(left, top)), new SizeF(gapX, gapY));

                    using (Graphics g = Graphics.FromImage(Image))
                    using (Brush b = new SolidBrush(Color.FromArgb(128, Color.Gray)))
                    {
                        area.Inflate(-4, -4);
                        g.FillRectangle(b, area);
                    }
                }

                /// <summary>
                /// Tries every pair of connection indices of the two points and draws each pair
                /// that lies within 1 column and 4 Y-index steps. For example, (2,7) and (3,4)
                /// differ by (-1,3) and are drawn. If no pair is close enough, a plain Exception is
                /// thrown, so only real neighbours should be passed.
                /// </summary>
                private void DrawLine(Graphics g, SchemePurePoint p1, SchemePurePoint p2, PunctureSchemeData info)
                {
                    var dirs = p1.Indices.Y % 3 == (int)PointType.CrossPoint ? crossPointDirs : p1.Indices.Y % 3 == (int)PointType.TypeHorizontal ? type1Dirs : type2Dirs;
                    bool success = false;
                    
                    //Find the actual line
                    for (int i = 0; i < p1.ConnectionsCount; i++)
                    {
                        Point p_1 = p1.GetConnectionIndices(i);

                        for (int j = 0; j < p2.ConnectionsCount; j++)
                        {
                            Point p_2 = p2.GetConnectionIndices(j);
                            Point diff = new Point(p_1.X - p_2.X, p_1.Y - p_2.Y);

                            if (Math.Abs(diff.X) <= 1 && Math.Abs(diff.Y) <= 4)
                            {
                                DrawLine(g, p_1, p_2, info);
                                success = true;
                            }

                        }
                    }

                    if (success == false)
                    {
                        throw new Exception();
                    }
                }
                /// <summary>
                /// The pen is chosen per segment by IsVisibleSegment with both hedra: solid if
                /// visible, dashed otherwise.
                /// </summary>
                private void DrawLine(Graphics g, Point indices1, Point indices2, PunctureSchemeData info)
                {
                    Pen pen = IsVisibleSegment(indices1, indices2, mHedra1, mHedra2) ? info.PenVisibles : info.PenInvisibles;
                    g.DrawLine(pen, Indices2Coordinates(indices1), Indices2Coordinates(indices2));
                }

                /// <summary>
                /// Indices.Y packs row * 3 + PointType. CrossPoints sit on grid crossings,
                /// TypeHorizontal moves half a cell right, and TypeVertical moves half a cell down.
                /// Example: (2,7) gives x = 90 and y = (2 + 1) * 30 = 90. Since 7 % 3 is
                /// TypeHorizontal, x becomes 105, giving (105,90).
                /// </summary>
                public PointF Indices2Coordinates(Point indices)
                {
                    float x = (indices.X + 1) * gapX;
                    float y = (indices.Y / 3 + 1) * gapY;
                    switch (indices.Y % 3)
                    {
                        case (int)PointType.TypeHorizontal:
                            x += gapX / 2;
                            break;
                        case (int)PointType.TypeVertical:
                            y += gapY / 2;
                            break;
                    }
                    return new PointF(x, y);
                }
            }

            /// <summary>
            /// An HLine kept together with the two points that bound it.
            /// </summary>
            public class SegmentTriplet
            {
                public HLine Line;
                public HFinitePoint Point1;
                public HFinitePoint Point2;
                
                public SegmentTriplet(HLine line, HFinitePoint p1, HFinitePoint p2)
                {
                    Line = line;
                    Point1 = p1;
                    Point2 = p2;
                }

                /// <summary>
                /// Builds an unnamed line through both points and converts it to a segment before
                /// wrapping it.
                /// </summary>
                public static SegmentTriplet FromPoints(HFinitePoint p1, HFinitePoint p2, Pen pen)
                {
                    HLine line = new HLine(p1, p2, string.Empty, pen);
                    line.ConvertLine2Segment();
                    return new SegmentTriplet(line, p1, p2);
                }

            }
            #endregion

            /// <summary>
            /// The numeric values 0, 1 and 2 are compared with Indices.Y % 3, so reordering the
            /// members changes how every index decodes.
            /// </summary>
            public enum PointType
                {
                    CrossPoint, TypeHorizontal, TypeVertical
                }
        }

        /// <summary>
        /// One puncture point on a hedron edge. Its visibility and regular flag drive the
        /// hidden-segment styling in VisibilitiesStage1 and VisibilitiesStage2.
        /// </summary>
        private class PunctureInfo
        {
            public bool RegularPuncture;
            public HFinitePoint Puncture;
            /// <summary>
            /// VisibilitiesStage1 reads OtherIndex for punctures on Hedron1 and OwnIndex for those
            /// on Hedron2, in both cases as an index into the other hedron's sides.
            /// </summary>
            public int OwnIndex;
            public int OtherIndex;
            public HFinitePoint BasePuncture;
            public HFinitePoint Base2Puncture;
            public VisibilityState Visibility;
            public HedronAbstract OwnerHedron;
            /// <summary>
            /// The constructors chain; BasePuncture and Base2Puncture stay null unless the longer
            /// overloads are used.
            /// </summary>
            public PunctureInfo(HFinitePoint puncture, HedronAbstract owner, int ownIndex, int otherIndex, VisibilityState vis, bool regular)
            {
                RegularPuncture = regular;
                Puncture = puncture;
                OwnerHedron = owner;
                OwnIndex = ownIndex;
                OtherIndex = otherIndex;
                Visibility = vis;
            }
            public PunctureInfo(HFinitePoint puncture, HedronAbstract owner, int ownIndex, int otherIndex, HFinitePoint basePuncture, VisibilityState vis, bool regular):
                this(puncture, owner, ownIndex, otherIndex, vis, regular)
            {
                this.BasePuncture = basePuncture;
            }

            public PunctureInfo(HFinitePoint puncture, HedronAbstract owner, int ownIndex, int otherIndex, HFinitePoint basePuncture, HFinitePoint base2Puncture, VisibilityState vis, bool regular) :
                this(puncture, owner, ownIndex, otherIndex, basePuncture, vis, regular)
            {
                this.Base2Puncture = base2Puncture;
            }

            /// <summary>
            /// Name and ToString both read Puncture.Label, so Puncture must be set.
            /// </summary>
            public string Name
            {
                get { return Puncture.Label; }
            }

            public override string ToString()
            {
                return Puncture.Label + ", " + Visibility;
            }
        }

        /// <summary>
        /// Holds a hedron's input before solving: Clone results of A0 and each base point, the
        /// hedron type, and the same Pen objects the input holds.
        /// </summary>
        private class HedronStarter 
        {
            public NamedPoint3D A0;
            public List<NamedPoint3D> BasePoints;

            public SolvingInfoCollection.HedraType Type;

            public HedronStarter(SolvingInfoCollection.HedronInfo hedron)
            {
                A0 = hedron.A0.Clone();

                BasePoints = new List<NamedPoint3D>(hedron.BasePoints.Count);
                foreach (var basePoint in hedron.BasePoints)
                {
                    BasePoints.Add(basePoint.Clone());
                }

                Type = hedron.Type;
                PenVisible = hedron.PenVisible;
                PenInvisible = hedron.PenInvisible;
            }
            public int SidesCount
            {
                get { return BasePoints.Count; }
            }
            public Pen PenVisible { get; set; }
            public Pen PenInvisible { get; set; }
            
            /// <summary>
            /// Appends each nonzero coordinate not yet in the matching list, with equality tested
            /// exactly on floats. The lists are supplied by the caller, so calls for several hedra
            /// add to the same lists. A pyramid adds its base points and A0.
            /// </summary>
            public void GetUsedValues(List<float> usingX, List<float> usingY, List<float> usingZ)
            {
                if (Type == SolvingInfoCollection.HedraType.Pyramid)
                {
                    for (int j = 0; j < SidesCount; j++)
                    {
                        float x = BasePoints[j].Coords.X;
                        float y = BasePoints[j].Coords.Y;
                        float z = BasePoints[j].Coords.Z;

                        if (x != 0 && !usingX.Contains(x))
                        {
                            usingX.Add(x);
                        }
                        if (y != 0 && !usingY.Contains(y))
                        {
                            usingY.Add(y);
                        }
                        if (z != 0 && !usingZ.Contains(z))
                        {
                            usingZ.Add(z);
                        }
                    }

                    if (A0.X != 0 && !usingX.Contains(A0.X))
                    {
                        usingX.Add(A0.X);
                    }
                    if (A0.Y != 0 && !usingY.Contains(A0.Y))
                    {
                        usingY.Add(A0.Y);
                    }
                    if (A0.Z != 0 && !usingZ.Contains(A0.Z))
                    {
                        usingZ.Add(A0.Z);
                    }
                }
                else
                {
                    // For other types, the base is repeated at the offset Point3D.Difference gives
                    // between A0 and BasePoints[0], so at least one base point is required.
                    Point3D diff = Point3D.Difference(A0.Coords, BasePoints[0].Coords);
                    float x, y, z;
                    for (int j = 0; j < SidesCount; j++)
                    {
                        x = BasePoints[j].Coords.X;
                        y = BasePoints[j].Coords.Y;
                        z = BasePoints[j].Coords.Z;
                        if (x != 0 && !usingX.Contains(x))
                        {
                            usingX.Add(x);
                        }
                        if (y != 0 && !usingY.Contains(y))
                        {
                            usingY.Add(y);
                        }
                        if (z != 0 && !usingZ.Contains(z))
                        {
                            usingZ.Add(z);
                        }

                        // Coordinates of the shifted copy of base point j.
                        x = BasePoints[j].Coords.X + diff.X;
                        y = BasePoints[j].Coords.Y + diff.Y;
                        z = BasePoints[j].Coords.Z + diff.Z;
                        if (x != 0 && !usingX.Contains(x))
                        {
                            usingX.Add(x);
                        }
                        if (y != 0 && !usingY.Contains(y))
                        {
                            usingY.Add(y);
                        }
                        if (z != 0 && !usingZ.Contains(z))
                        {
                            usingZ.Add(z);
                        }
                    }

                    // A0 is added last in both branches.
                    if (A0.X != 0 && !usingX.Contains(A0.X))
                    {
                        usingX.Add(A0.X);
                    }
                    if (A0.Y != 0 && !usingY.Contains(A0.Y))
                    {
                        usingY.Add(A0.Y);
                    }
                    if (A0.Z != 0 && !usingZ.Contains(A0.Z))
                    {
                        usingZ.Add(A0.Z);
                    }
                }
            }
        }

        private abstract partial class HedronAbstract
        {
            public int SidesCount = 0;

            public FullPoint[] BasePoints ;

            public HLine[] BaseLines;

            public HLine[] PostLines;

            public HLine[] Vestiges;

            /// <summary>
            /// Punctures per post edge j. The visibility stages only act on edges with exactly two
            /// entries.
            /// </summary>
            public List<PunctureInfo>[] EdgePunctures;
            
            /// <summary>
            /// One flag per base edge, read by PrepareImage for the "+"/"-" signs.
            /// </summary>
            public bool[] BaseVisibilities;
            public bool[] PostsVisibilities;
            public bool[] BasePointsVisibilities;

            public List<HFinitePoint> ContourPoints;
            public List<HLine> ContourLines;

            public string[] PostEdgeNames;
            public string[] BaseEdgeNames;

            public string[] PostEdgeNames_Primes;
            public string[] BaseEdgeNames_Primes;

            public string Name;
            public string Name_Prime;
            public string BaseName;
            public string BaseName_Prime;

            
            public Pen PenNormal;
            public Pen PenInvisible;

            public FullPoint this[int index]
            {
                get { return BasePoints[index]; }
                set { BasePoints[index] = value; }
            }

            public abstract int LinesCount { get;}
            internal abstract int IndexOfBaseLine(HLine l1);
            public abstract bool IsHedraPoint(HFinitePoint p);
            public abstract FullPoint GetUpperBasePoint(int index);

            /// <summary>
            /// Each result starts nonzero and is cleared once any base point has a nonzero value in
            /// its coordinate. All z zero gives 1 + 0 + 0 - 1 = 0, all y zero gives 1, and all x
            /// zero gives 2; the cast of that sum is returned.
            /// </summary>
            public Solving_Plane WhichPlane()
            {
                int result = 1;
                int result2 = 2;
                int result3 = 3;

                for (int i = 0; i < BasePoints.Length; i++)
                {
                    if (BasePoints[i].Coords.X != 0f)
                    {
                        result3 = 0;
                    }
                    if (BasePoints[i].Coords.Y != 0)
                    {
                        result2 = 0;
                    }
                    if (BasePoints[i].Coords.Z != 0)
                    {
                        result = 0;
                    }
                }

                return (Solving_Plane)(result + result2 + result3 - 1);
            }

            /// <summary>
            /// For each post edge with two punctures, styles the part between them with
            /// PenInvisible. The segment stays as it is when both punctures are irregular and their
            /// indices are cyclically adjacent among the other hedron's N sides.
            /// </summary>
            public void VisibilitiesStage1()
            {
                for (int j = 0; j < SidesCount; j++)
                {
                    if (EdgePunctures[j].Count == 2)
                    {
                        PunctureInfo p1 = EdgePunctures[j][0];
                        PunctureInfo p2 = EdgePunctures[j][1];

                        if (p1.RegularPuncture == false && p2.RegularPuncture == false)
                        {
                            int index1, index2, N;

                            // The indices always refer to the other hedron's sides, so the field
                            // read and N depend on which hedron this is.
                            if (mSOLVING_DATA.Hedron1 == this)
                            {
                                index1 = p1.OtherIndex;
                                index2 = p2.OtherIndex;
                                N = mSOLVING_DATA.Hedron2.SidesCount;
                            }
                            else
                            {
                                index1 = p1.OwnIndex;
                                index2 = p2.OwnIndex;
                                N = mSOLVING_DATA.Hedron1.SidesCount;
                            }


                            if (Misc.Extensions.IsCyclicAdjacent(index1, index2, N))
                            {
                                continue;
                            }
                        }

                        PostLines[j].SetSegmentStyleBetween(EdgePunctures[j][0].Puncture, EdgePunctures[j][1].Puncture, PenInvisible);
                    }
                }
            }

            /// <summary>
            /// Hides each post-edge segment that runs from an invisible puncture toward its end of
            /// the edge. This needs the other hedron's contour and the shared mSOLVING_DATA.
            /// </summary>
            public void VisibilitiesStage2(HedronAbstract otherHedron, List<HShapeAbstract> allShapes)
            {
                for (int j = 0; j < SidesCount; j++)
                {
                    if (EdgePunctures[j].Count == 2)
                    {
                        bool vertical = PostLines[j].IsVertical();
                        // Swaps the punctures when their order along the edge runs against the
                        // base-to-upper order, so entry 0 is the one nearer the base point.
                        if (Util.Greater(BasePoints[j].P.Location, GetUpperBasePoint(j).P.Location, vertical)
                            != Util.Greater(EdgePunctures[j][0].Puncture.Location, EdgePunctures[j][1].Puncture.Location, vertical))
                        {
                            var t = EdgePunctures[j][0];
                            EdgePunctures[j][0] = EdgePunctures[j][1];
                            EdgePunctures[j][1] = t;
                        }

                        if (EdgePunctures[j][0].Visibility == VisibilityState.Invisible)
                        {
                            HFinitePoint p1 = null;
                            // If the base point lies inside the other hedron's contour, the hidden
                            // part reaches the base point itself.
                            if (Util.IsItInsidePolygon(BasePoints[j].P, otherHedron.ContourPoints))
                            {
                                p1 = BasePoints[j].P;
                            }
                            else
                            {
                                PointF p1_1 = PointF.Empty, p1_2 = PointF.Empty;
                                HLine l1_1 = null, l1_2 = null;
                                Util.IntersectLineWithContour(PostLines[j], otherHedron.ContourLines, otherHedron.ContourPoints, ref p1_1, ref p1_2, ref l1_1, ref l1_2);

                                HLine l1;
                                // Of the two contour crossings, the one whose order matches the
                                // base-to-upper direction lies on the base side and is kept.
                                if (Util.Greater(BasePoints[j].P.Location, GetUpperBasePoint(j).P.Location, vertical) 
                                    == Util.Greater(p1_1, p1_2, vertical))
                                {
                                    l1 = l1_1;
                                }
                                else 
                                {
                                    l1 = l1_2;
                                }

                                var index = mSOLVING_DATA.GetHedraCrossIndex(this, PostLines[j], otherHedron, l1);

                                // The crossing is built and added to allShapes only on the first
                                // request. Later requests for the same line pair, from either
                                // hedron, reuse the cached point.
                                if (mSOLVING_DATA.LineCrosses[index.Y, index.X] == null)
                                {
                                    p1 = new HFinitePoint(PostLines[j], l1, string.Empty, Color.Empty, mINFO.PointSize);
                                    mSOLVING_DATA.LineCrosses[index.Y, index.X] = p1;
                                    allShapes.Add(p1);
                                }
                                else
                                {
                                    p1 = mSOLVING_DATA.LineCrosses[index.Y, index.X];
                                }
                            }
                            PostLines[j].SetSegmentStyleBetween(EdgePunctures[j][0].Puncture, p1, PenInvisible);
                        }

                        if(EdgePunctures[j][1].Visibility == VisibilityState.Invisible)
                        {
                            HFinitePoint p2 = null;
                            // Mirror of the first end, using the upper base point and the crossing
                            // on its side.
                            if (Util.IsItInsidePolygon(GetUpperBasePoint(j).P, otherHedron.ContourPoints))
                            {
                                p2 = GetUpperBasePoint(j).P;
                            }
                            else
                            {
                                PointF p2_1 = PointF.Empty, p2_2 = PointF.Empty;
                                HLine l2_1 = null, l2_2 = null;
                                Util.IntersectLineWithContour(PostLines[j], otherHedron.ContourLines, otherHedron.ContourPoints, ref p2_1, ref p2_2, ref l2_1, ref l2_2);

                                HLine l;
                                if (Util.Greater(GetUpperBasePoint(j).P.Location, BasePoints[j].P.Location, vertical) 
                                    == Util.Greater(p2_1, p2_2, vertical))
                                {
                                    l = l2_1;
                                }
                                else
                                {
                                    l = l2_2;
                                }

                                var index = mSOLVING_DATA.GetHedraCrossIndex(this, PostLines[j], otherHedron, l);


                                // Shares the same LineCrosses cache, so a crossing already found
                                // from the base side or by the other hedron is reused.
                                if (mSOLVING_DATA.LineCrosses[index.Y, index.X] == null)
                                {
                                    p2 = new HFinitePoint(PostLines[j], l, string.Empty, Color.Empty, mINFO.PointSize);
                                    mSOLVING_DATA.LineCrosses[index.Y, index.X] = p2;
                                    allShapes.Add(p2);
                                }
                                else
                                {
                                    p2 = mSOLVING_DATA.LineCrosses[index.Y, index.X];
                                }
                            }
                            PostLines[j].SetSegmentStyleBetween(EdgePunctures[j][1].Puncture, p2, PenInvisible);
                        }
                    }
                }
            }
        }
    }
}
