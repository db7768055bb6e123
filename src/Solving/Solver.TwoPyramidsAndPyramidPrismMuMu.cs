/*
 * Builds the step-by-step construction of the intersection of two solids for the three cases in
 * this part of Solver: a pyramid in μ with a pyramid in ν, two pyramids in μ, and a pyramid with a
 * prism in μ. Each method first adds shapes to allShapes for a line t′ through the apex
 * projections and its trace point or points on the coordinate planes, and records frames whose
 * Comments explain the step. Whether a trace point is finite or infinite depends on comparing apex
 * coordinates. It then stores a fresh SolvingData in the shared mSOLVING_DATA and runs
 * ProcessOneWayHedraIntersection twice, with the figures swapped and Reverse set to true between
 * the runs. Helper shapes are hidden and queued in toMakeVisible, and FinishSolvingUp closes the
 * construction.
 */
using System.Drawing;
using System.Collections.Generic;

using Weltalor.Misc;
using Weltalor.Replaying;
using Weltalor.Shapes;
using System.Linq;

namespace Weltalor.Solving
{
    /// <summary>
    /// Provides methods for solving the Homology problem.
    /// </summary>
    public static partial class Solver
    {

        #region Solvers


        #region Solving_2PyramidsMuNu

        /// <summary>
        /// Performs Solving for the case when the intersected figures are two pyramids. 
        /// One of the pyramids lies on the XY-plane, and the other lies on the XZ-plane;
        /// </summary>
        private static void Solving_2PyramidsMuNu(
            Pyramid pyrMu,
            Pyramid pyrNu,
            CoordinateSystem cSystem,
            List<FullPoint> history,
            List<HShapeAbstract> allShapes,
            List<HShapeAbstract> toMakeVisible)
        {
            // Declared up front because every branch below assigns joinApexesLine and both main
            // points before the shared solving stage uses them, apart from the branch that returns
            // early.
            Frame frame;
            HLine joinApexesLine;
            HPoint mainLinePoint1, mainLinePoint2;

            // The 3D apex coordinates only choose the case: equal Y and Z, both different, or
            // exactly one of them equal.
            Point3D pyrMu_Apex = pyrMu.Apex.Coords;
            Point3D pyrNu_Apex = pyrNu.Apex.Coords;

            // If the projections of the apexes
            // lie on one line M->N
            if (pyrMu_Apex.Y == pyrNu_Apex.Y && pyrMu_Apex.Z == pyrNu_Apex.Z)
            {
                // With equal Y and Z the apex projections are joined only to show the line in one
                // frame; no secondary images or trace points are built for it.
                joinApexesLine = new HLine(pyrMu.Apex.P, pyrNu.Apex.P, "t′", mINFO.SystemInfo.Pen);
                allShapes.Add(joinApexesLine);

                // Each frame is tied to the shape added last, so the Add must come before
                // CreateFrame_NoNode. Comments are filled in afterwards.
                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);

                frame.Comments =
                    "Построяваме правата " + joinApexesLine.Label+
                    " ≡ "+pyrNu.Apex.Name +'′'+ pyrMu.Apex.Name+'′'+
                    ", но виждаме, че тя не пресича координатните равнини μ и ν. "+
                    "Това означава, че двете стъпки на "+joinApexesLine.Label+" върху μ и ν "+
                    "са безкрайната точка на "+joinApexesLine.Label+". "+
                    "В този случай пирамидите не се пресичат.";
                // Returns before the solving stage, so for this case no PunctureTable or
                // SolvingData is made, neither pass runs and FinishSolvingUp is not called.
                return;
            }

                // If the projections of the apexes
                // are in the general case
            else if (pyrMu_Apex.Y != pyrNu_Apex.Y && pyrMu_Apex.Z != pyrNu_Apex.Z)
            {
                #region Main Line

                // General case: t′ meets both secondary lines t1 and t2 at finite points, giving a
                // finite trace on μ (M′t) and on ν (N′t).
                joinApexesLine = new HLine(pyrMu.Apex.P, pyrNu.Apex.P, "t′", mINFO.SystemInfo.Pen);
                allShapes.Add(joinApexesLine);

                // t1 joins the first secondary images P1 of the two apexes; its crossing with t′
                // is the trace on μ.
                HLine mainLine1 = new HLine(pyrMu.Apex.P1, pyrNu.Apex.P1, "t1", mINFO.SystemInfo.Pen);

                // M′t is built from the two lines themselves, so both must already exist; the
                // lines are added to allShapes after the point is constructed.
                mainLinePoint1 = new HFinitePoint(joinApexesLine, mainLine1, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                allShapes.Add(mainLine1);
                allShapes.Add(mainLinePoint1);

                // P2 images are set here, before t2 is built from them. The same call order is
                // needed wherever a P2 is read.
                Solving_SetPoint2ndProjection(pyrMu.Apex, cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(pyrNu.Apex, cSystem, history, allShapes);

                // t2 joins the second secondary images; its crossing with t′ gives N′t.
                HLine mainLine2 = new HLine(pyrMu.Apex.P2, pyrNu.Apex.P2, "t2", mINFO.SystemInfo.Pen);

                mainLinePoint2 = new HFinitePoint(joinApexesLine, mainLine2, "N′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                allShapes.Add(mainLine2);
                allShapes.Add(mainLinePoint2);



                // The frame hangs on N′t, the last shape added, and its text comes from
                // Strings.TwoPyramids.MainLine using both lines and both trace points.
                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                frame.Comments = Strings.TwoPyramids.MainLine(
                    joinApexesLine, mainLine1, mainLine2, pyrMu, pyrNu, mainLinePoint1, mainLinePoint2);

                // After the frame the helper lines and P2 images are hidden. The two ifs below
                // hide an apex's P1 only when IsPyramidPoint is false for both pyramids.
                joinApexesLine.ConvertLine2Segment(); // Visualize the vector M->S
                mainLine1.Visibility = mainLine2.Visibility = ShapeVisibility.Invisible; // Make lines t1 and t2 invisible;
                pyrMu.Apex.P2.Visibility = ShapeVisibility.Invisible; // Make point M2_ invisible
                pyrNu.Apex.P2.Visibility = ShapeVisibility.Invisible; // Makr point N2_ invisible

                // Make images M1_ and N1_ invisible if apexes are not a part of the pyramids
                if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrMu.Apex.P1))
                {
                    pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }
                if (!pyrMu.IsPyramidPoint(pyrNu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrNu.Apex.P1))
                {
                    pyrNu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }

                #endregion
            }

                // If the projections of the apexes
                // are in one of the special cases
            else
            {
                #region Same X - Parallel vectors; infinite or limited main point

                // Equal Y with different Z. The line between the 3D apexes is then parallel to ν,
                // so N′t becomes an infinite point while M′t stays finite.
                if (pyrMu_Apex.Y == pyrNu_Apex.Y && pyrMu_Apex.Z != pyrNu_Apex.Z)
                {

                    #region Different X

                    // With different X the projections still give two distinct lines t′ and t1, so
                    // M′t is their ordinary crossing.
                    if (pyrMu_Apex.X != pyrNu_Apex.X)
                    {

                        joinApexesLine = new HLine(pyrMu.Apex.P, pyrNu.Apex.P, "t′", mINFO.SystemInfo.Pen);
                        allShapes.Add(joinApexesLine);

                        HLine mainLine1 = new HLine(pyrMu.Apex.P1, pyrNu.Apex.P1, "t1", mINFO.SystemInfo.Pen);

                        mainLinePoint1 = new HFinitePoint(joinApexesLine, mainLine1, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                        allShapes.Add(mainLine1);
                        allShapes.Add(mainLinePoint1);

                        // Picks the apex with the smaller screen Y and moves it by a tenth of (DX,
                        // DY), choosing the sign so Y never grows. Example: apex (200,120) with
                        // DX=30, DY=-60 adds to give (203,114); with DX=30, DY=60 it subtracts to
                        // give (197,114). This point is passed to the HInfinitePoint constructor.
                        Point point;
                        if (pyrMu.Apex.P.Y < pyrNu.Apex.P.Y)
                        {
                            if (joinApexesLine.DY < 0)
                                point = Point.Round(new PointF(pyrMu.Apex.P.X + joinApexesLine.DX * 0.1f, pyrMu.Apex.P.Y + joinApexesLine.DY * 0.1f));
                            else
                                point = Point.Round(new PointF(pyrMu.Apex.P.X - joinApexesLine.DX * 0.1f, pyrMu.Apex.P.Y - joinApexesLine.DY * 0.1f));
                        }
                        else
                        {
                            if (joinApexesLine.DY < 0)
                                point = Point.Round(new PointF(pyrNu.Apex.P.X + joinApexesLine.DX * 0.1f, pyrNu.Apex.P.Y + joinApexesLine.DY * 0.1f));
                            else
                                point = Point.Round(new PointF(pyrNu.Apex.P.X - joinApexesLine.DX * 0.1f, pyrNu.Apex.P.Y - joinApexesLine.DY * 0.1f));
                        }

                        // N′∞t lies on t′ but has no crossing to be computed from, so it takes the
                        // offset point instead of a second line.
                        mainLinePoint2 = new HInfinitePoint(joinApexesLine, point, "N′∞t", mINFO.SystemInfo.Pen.Color);
                        allShapes.Add(mainLinePoint2);

                        frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                        frame.Comments = Strings.TwoPyramids.MainLineParallel(
                            joinApexesLine, mainLine1, null, pyrMu, pyrNu, mainLinePoint1, mainLinePoint2);

                        // Only one finite trace exists, so t′ is drawn as a ray starting at M′t,
                        // with cSystem.ZAxis and a transparent pen as the other arguments.
                        joinApexesLine.SetRayStyle((HFinitePoint)mainLinePoint1, cSystem.ZAxis, Pens.Transparent, false); // Set ray style for M->S (M->M∞ in this particular case)
                        mainLine1.Visibility = ShapeVisibility.Invisible; // Make line t1 invisible;

                        // Make images M1_ and N1_ invisible if apexes are not a part of the pyramids
                        if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrMu.Apex.P1))
                        {
                            pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                        }
                        if (!pyrMu.IsPyramidPoint(pyrNu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrNu.Apex.P1))
                        {
                            pyrNu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                        }
                    }

                    #endregion

                    #region Equal X - NS perpendicular to mu

                    else
                    {
                        // Equal X as well: both apexes share one projection line. The first
                        // ancestor line of pyrMu's apex projection is reused as t′, restyled and
                        // made visible instead of creating a new line.
                        joinApexesLine = pyrMu.Apex.P.GetAncestorLine(0);
                        joinApexesLine.Label = "t′";
                        joinApexesLine.SetAllStyles(mINFO.SystemInfo.Pen);
                        joinApexesLine.Visibility = ShapeVisibility.Visible;


                        // Here the trace on μ coincides with pyrMu's first image, so that point
                        // object is reused. Its label is extended with " ≡ M′t" only for the
                        // coming frame.
                        mainLinePoint1 = pyrMu.Apex.P1;
                        mainLinePoint1.Label += " ≡ M′t";

                        // The infinite point gets a fixed placement 10 pixels right of P1 and at
                        // Y=20, not a point derived from the line direction.
                        mainLinePoint2 = new HInfinitePoint(joinApexesLine,
                            new Point((int)pyrMu.Apex.P1.X + 10, 20), "N′∞t", mINFO.SystemInfo.Pen.Color);

                        allShapes.Add(mainLinePoint2);

                        frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                        frame.Comments = Strings.TwoPyramids.MainLinePerpendicular(
                            joinApexesLine, null, null, pyrMu, pyrNu, mainLinePoint1, mainLinePoint2);

                        // After the frame has been created, the label is set to plain "M′t", not
                        // back to the point's earlier label.
                        mainLinePoint1.Label = "M′t";

                        joinApexesLine.SetRayStyle((HFinitePoint)mainLinePoint1, cSystem.ZAxis, Pens.Transparent, false); // Set ray style for M->S (M->M∞ in this particular case)

                        // Make images M1_ and N1_ invisible if apexes are not a part of the pyramids
                        if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrMu.Apex.P1) && pyrMu.Apex.P1 != mainLinePoint1)
                        {
                            // The extra check against mainLinePoint1 keeps the point serving as
                            // M′t visible. For pyrMu this is the same object, so its P1 is never
                            // hidden in this branch.
                            pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                        }
                        if (!pyrMu.IsPyramidPoint(pyrNu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrNu.Apex.P1) && pyrNu.Apex.P1 != mainLinePoint1)
                        {
                            pyrNu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                        }
                    }
                    #endregion

                }

                #endregion

                #region Same Z - Degenerated main lines; infinite main point

                else
                {
                    // Equal Z with different Y: the line between the 3D apexes is parallel to μ,
                    // so M′t is infinite and the trace on ν is finite.
                    joinApexesLine = new HLine(pyrMu.Apex.P, pyrNu.Apex.P, "t′", mINFO.SystemInfo.Pen);
                    allShapes.Add(joinApexesLine);

                    #region Degenerated main line in M

                    // With different X, t2 through the P2 images is a real line and N′t is its
                    // crossing with t′.
                    if (pyrMu_Apex.X != pyrNu_Apex.X)
                    {
                        // Both apexes need their P2 images before t2 is built from them.
                        Solving_SetPoint2ndProjection(pyrMu.Apex, cSystem, history, allShapes);
                        Solving_SetPoint2ndProjection(pyrNu.Apex, cSystem, history, allShapes);

                        HLine mainLine2 = new HLine(pyrMu.Apex.P2, pyrNu.Apex.P2, "t2", mINFO.SystemInfo.Pen);

                        mainLinePoint2 = new HFinitePoint(joinApexesLine, mainLine2, "N′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                        allShapes.Add(mainLine2);
                        allShapes.Add(mainLinePoint2);

                        Solving_SetPoint2ndProjection(pyrMu.Apex, cSystem, history, allShapes);
                        Solving_SetPoint2ndProjection(pyrNu.Apex, cSystem, history, allShapes);

                        // Same placement rule as for N′∞t above: a tenth of (DX, DY) from the
                        // upper apex, moving toward smaller Y.
                        Point point;
                        if (pyrMu.Apex.P.Y < pyrNu.Apex.P.Y)
                        {
                            if (joinApexesLine.DY < 0)
                                point = Point.Round(new PointF(pyrMu.Apex.P.X + joinApexesLine.DX * 0.1f, pyrMu.Apex.P.Y + joinApexesLine.DY * 0.1f));
                            else
                                point = Point.Round(new PointF(pyrMu.Apex.P.X - joinApexesLine.DX * 0.1f, pyrMu.Apex.P.Y - joinApexesLine.DY * 0.1f));
                        }
                        else
                        {
                            if (joinApexesLine.DY < 0)
                                point = Point.Round(new PointF(pyrNu.Apex.P.X + joinApexesLine.DX * 0.1f, pyrNu.Apex.P.Y + joinApexesLine.DY * 0.1f));
                            else
                                point = Point.Round(new PointF(pyrNu.Apex.P.X - joinApexesLine.DX * 0.1f, pyrNu.Apex.P.Y - joinApexesLine.DY * 0.1f));
                        }

                        // This point is only added to allShapes, after N′t, so the frame below
                        // attaches to M′∞t.
                        mainLinePoint1 = new HInfinitePoint(joinApexesLine, point, "M′∞t", mINFO.SystemInfo.Pen.Color);

                        allShapes.Add(mainLinePoint1);

                        frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                        frame.Comments = Strings.TwoPyramids.MainLineParallel(
                            joinApexesLine, null, mainLine2, pyrMu, pyrNu, mainLinePoint1, mainLinePoint2);

                        // Unlike the ray used when N′t is infinite, t′ is made a plain segment
                        // here, and t2 and both P2 images are hidden after the frame.
                        joinApexesLine.ConvertLine2Segment();
                        mainLine2.Visibility = ShapeVisibility.Invisible; // Make line t2 invisible;

                        pyrMu.Apex.P2.Visibility = pyrNu.Apex.P2.Visibility = ShapeVisibility.Invisible;

                        // Make images M1_ and N1_ invisible if apexes are not a part of the pyramids
                        if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrMu.Apex.P1))
                        {
                            pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                        }
                        if (!pyrMu.IsPyramidPoint(pyrNu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrNu.Apex.P1))
                        {
                            pyrNu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                        }

                    }
                    #endregion

                    #region Degenerated main line in N

                    else
                    {
                        // With equal X only pyrMu's P2 is set, because that point itself serves as
                        // the trace N′t.
                        Solving_SetPoint2ndProjection(pyrMu.Apex, cSystem, history, allShapes);

                        // The existing P2 object is reused as N′t, and its label keeps the
                        // appended " ≡ N′t".
                        mainLinePoint2 = pyrMu.Apex.P2;
                        mainLinePoint2.Label += " ≡ N′t";

                        // M′∞t gets the fixed screen point (20,20) as its placement.
                        mainLinePoint1 = new HInfinitePoint(joinApexesLine, new Point(20, 20),
                            "M′∞t", mINFO.SystemInfo.Pen.Color);
                        allShapes.Add(mainLinePoint1);

                        frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                        frame.Comments = Strings.TwoPyramids.MainLinePerpendicular(
                            joinApexesLine, null, null, pyrMu, pyrNu, mainLinePoint1, mainLinePoint2);

                        // Make images M1_ and N1_ invisible if apexes are not a part of the pyramids
                        if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrMu.Apex.P1))
                        {
                            pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                        }
                        if (!pyrMu.IsPyramidPoint(pyrNu.Apex.P1) && !pyrNu.IsPyramidPoint(pyrNu.Apex.P1))
                        {
                            pyrNu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                        }
                    }
                    #endregion

                }
                #endregion
            }
            // Whichever branch ran, t′ is hidden for the solving passes and recorded in
            // toMakeVisible.
            joinApexesLine.Visibility = ShapeVisibility.Invisible; // Make SM line invisible
            toMakeVisible.Add(joinApexesLine);

            #region Solving

            // pairCounter and lineCounter are passed by ref to both passes, so numbering continues
            // from the first pass into the second. In this method lines start at 1.
            int pairCounter = 1;

            var coincidentLines = new List<HShapeAbstract>();
            var aggregatedPoints = new List<HShapeAbstract>();

            // One PunctureTable for the pair is shared by both passes and by SolvingData.
            var punctureTable = new PunctureTable(pyrMu, pyrNu);

            // mSOLVING_DATA is shared static state. It is replaced here and then changed between
            // the passes, so a second solve started in the meantime would overwrite it.
            mSOLVING_DATA = new SolvingData(cSystem, pyrMu, pyrNu, punctureTable, null);

            // The two passes draw their auxiliary shapes with different pens, Aux1 for the first
            // and Aux2 for the second.
            int lineCounter = 1;
            Pen Aux1 = mINFO.Pen_Aux1;
            Pen Aux2 = mINFO.Pen_Aux2;

            // Solve Pyramid/Pyramid from left to right
            ProcessOneWayHedraIntersection(pyrMu, pyrNu, mainLinePoint1, mainLinePoint2, Aux1, punctureTable,
                                           allShapes, toMakeVisible,
                                           cSystem.XAxis, cSystem.PtX, cSystem.Center, cSystem.YAxis, cSystem.ZAxis,
                                           ref lineCounter, ref pairCounter);

            // Set reverse flag to true
            mSOLVING_DATA.Reverse = true;

            // Solve Pyramid/Pyramid from right to left
            ProcessOneWayHedraIntersection(pyrNu, pyrMu, mainLinePoint2, mainLinePoint1, Aux2, punctureTable,
                                           allShapes, toMakeVisible,
                                           cSystem.XAxis, cSystem.PtX, cSystem.Center, cSystem.ZAxis, cSystem.YAxis,
                                           ref lineCounter, ref pairCounter);

            // The trace points are hidden and queued only after both passes have been given them.
            mainLinePoint1.Visibility = ShapeVisibility.Invisible;
            mainLinePoint2.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(mainLinePoint1, mainLinePoint2);

            // Axes, centre and PtZ[1] are hidden the same way. PtZ must have at least two entries
            // here.
            cSystem.XAxis.Visibility = cSystem.YAxis.Visibility = cSystem.ZAxis.Visibility =
                cSystem.Center.Visibility = cSystem.PtZ[1].Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1]);


            foreach (var pair in coincidentLines)
            {
                pair.Visibility = ShapeVisibility.Invisible;
            }
            foreach (var points in aggregatedPoints)
            {
                points.Visibility = ShapeVisibility.Invisible;
            }

            #endregion

            // FinishSolvingUp receives allShapes after all passes have added their shapes.
            FinishSolvingUp(allShapes);
        }
        #endregion

        #region Solving_2PyramidsMuMu

        /// <summary>
        /// Performs Solving for the case when the intersected figures are two pyramids. 
        /// Both of the pyramids lies on the XY-plane;
        /// </summary>
        private static void Solving_2PyramidsMuMu(
            Pyramid pyrMu1,
            Pyramid pyrMu2,
            CoordinateSystem cSystem,
            List<FullPoint> history,
            List<HShapeAbstract> allShapes,
            List<HShapeAbstract> toMakeVisible)
        {
            // All construction lines in this case share the system pen.
            Pen line_straight = mINFO.SystemInfo.Pen;

            Frame frame;

            // Only the Z coordinates decide the case: different heights give a finite trace of t′
            // on μ, equal heights give an infinite one.
            Point3D pyr1_Apex = pyrMu1.Apex.Coords;
            Point3D pyr2_Apex = pyrMu2.Apex.Coords;

            #region Point M calculation (in 2nd case)

            // Only one trace point is used in this case. Both passes get null in place of a second
            // point and in place of the axis arguments.
            HLine main_Line;
            HPoint mainPoint;

            // If apexes lie on different Height
            if (pyr1_Apex.Z != pyr2_Apex.Z)
            {

                #region Main line

                // t′ joins the main projections of the two apexes.
                main_Line = new HLine(pyrMu1.Apex.P, pyrMu2.Apex.P, "t′", line_straight);
                allShapes.Add(main_Line);

                // t1 joins the first secondary images of the apexes; for different heights it is
                // not parallel to t′, so M′t is their crossing.
                HLine main_Line1 = new HLine(pyrMu1.Apex.P1, pyrMu2.Apex.P1, "t1", line_straight);

                // As in the other methods, the crossing is built before the lines are added, and
                // then added last so the frame is tied to it.
                mainPoint = new HFinitePoint(main_Line, main_Line1, "M′t", line_straight.Color, mINFO.PointSize);

                allShapes.Add(main_Line1);
                allShapes.Add(mainPoint);

                // The frame text is built inline here rather than from Strings; it names t1 and t′
                // and defines Mt′ = t′ ∩ t1.
                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                frame.Comments = "Построява се първия вторичен образ " + main_Line1.Label + " на правата " + main_Line.Label + ". " +
                          "Определят се главния образ на първата стъпка " + " Mt на правата " + main_Line.Label +
                          ", а именно Mt′ = t′ ∩ t1.";

                main_Line.ConvertLine2Segment();
                main_Line1.Visibility = ShapeVisibility.Invisible;

                // Make images M1_ and N1_ invisible if apexes are not a part of the pyramids
                if (!pyrMu1.IsPyramidPoint(pyrMu1.Apex.P1) && !pyrMu2.IsPyramidPoint(pyrMu1.Apex.P1))
                {
                    pyrMu1.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }
                if (!pyrMu1.IsPyramidPoint(pyrMu2.Apex.P1) && !pyrMu2.IsPyramidPoint(pyrMu2.Apex.P1))
                {
                    pyrMu2.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }
                #endregion
            }

            // If apexes lie on the same Height
            else
            {
                #region Same main point

                // Equal heights: t′ is parallel to μ, so no t1 is built and the trace is taken as
                // t′'s infinite point.
                main_Line = new HLine(pyrMu1.Apex.P, pyrMu2.Apex.P, "t′", line_straight);
                allShapes.Add(main_Line);

                // Same rule as in Solving_2PyramidsMuNu: a tenth of (DX, DY) from the apex with
                // the smaller screen Y, with the sign chosen so Y never grows.
                Point Numerator;

                if (pyrMu1.Apex.P.Y < pyrMu2.Apex.P.Y)
                {
                    if (main_Line.DY < 0)
                        Numerator = Point.Round(new PointF(pyrMu1.Apex.P.X + main_Line.DX * 0.1f, pyrMu1.Apex.P.Y + main_Line.DY * 0.1f));
                    else
                        Numerator = Point.Round(new PointF(pyrMu1.Apex.P.X - main_Line.DX * 0.1f, pyrMu1.Apex.P.Y - main_Line.DY * 0.1f));
                }
                else
                {
                    if (main_Line.DY < 0)
                        Numerator = Point.Round(new PointF(pyrMu2.Apex.P.X + main_Line.DX * 0.1f, pyrMu2.Apex.P.Y + main_Line.DY * 0.1f));
                    else
                        Numerator = Point.Round(new PointF(pyrMu2.Apex.P.X - main_Line.DX * 0.1f, pyrMu2.Apex.P.Y - main_Line.DY * 0.1f));
                }

                // The infinite trace M′∞t uses the computed point as its placement.
                mainPoint = new HInfinitePoint(main_Line, Numerator, "M′∞t", line_straight.Color);

                allShapes.Add(mainPoint);

                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                frame.Comments = "Построяваме правата "+main_Line.Label+
                                 " ≡ "+pyrMu2.Apex.Name_Prime+pyrMu1.Apex.Name_Prime+
                                 " и намираме стъпката ѝ върху координатната равнина μ. "+
                                 "Означили сме тази стъпка с "+mainPoint.Label+". "+
                                 "В конкретния случай "+ main_Line.Label+
                                 " не пресича равнината μ и затова стъпката ѝ е безкрайната точка на " +
                                 main_Line.Label+" - "+ mainPoint.Label+"."
                                 ;

                #endregion
                // Make images M1_ and N1_ invisible if apexes are not a part of the pyramids
                if (!pyrMu1.IsPyramidPoint(pyrMu1.Apex.P1) && !pyrMu2.IsPyramidPoint(pyrMu1.Apex.P1))
                {
                    pyrMu1.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }
                if (!pyrMu1.IsPyramidPoint(pyrMu2.Apex.P1) && !pyrMu2.IsPyramidPoint(pyrMu2.Apex.P1))
                {
                    pyrMu2.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }
            }
            // t′ is hidden and queued in both height cases before solving starts.
            main_Line.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(main_Line);

            #endregion

            #region Solving

            int pairCounter = 1;

            var coincidentLines = new List<HShapeAbstract>();
            var aggregatedPoints = new List<HShapeAbstract>();

            // The table is created fresh for this pair and shared by both passes.
            var punctureTable = new PunctureTable(pyrMu1, pyrMu2);

            // No comment helper is passed here (last argument null), unlike the pyramid-prism
            // case.
            mSOLVING_DATA = new SolvingData(cSystem, pyrMu1, pyrMu2, punctureTable, null);

            // Line numbering starts at 0 here, not at 1 as in the pyramid-pyramid μ/ν case.
            int lineCounter = 0;

            // Solve Pyramid/Pyramid from left to right
            ProcessOneWayHedraIntersection(pyrMu1, pyrMu2, mainPoint, null, mINFO.Pen_Aux1, punctureTable,
                                           allShapes, toMakeVisible,
                                           null, null, cSystem.Center, null, null, ref lineCounter, ref pairCounter);

            // Set reverse flag to true
            mSOLVING_DATA.Reverse = true;

            // Solve Pyramid/Pyramid from right to left
            ProcessOneWayHedraIntersection(pyrMu2, pyrMu1, mainPoint, null, mINFO.Pen_Aux2, punctureTable,
                                           allShapes, toMakeVisible,
                                           null, null, cSystem.Center, null, null, ref lineCounter, ref pairCounter);

            // The single main point is passed unchanged to both passes, since both apexes lie over
            // the same plane μ.
            mainPoint.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(mainPoint);

            cSystem.XAxis.Visibility = cSystem.YAxis.Visibility = cSystem.ZAxis.Visibility =
                cSystem.Center.Visibility = cSystem.PtZ[1].Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1]);

            // Only this method also hides every puncture point recorded in the table during the
            // passes and queues each one in toMakeVisible.
            foreach (var info in punctureTable.PunctureInfos)
            {
                info.Puncture.Visibility = ShapeVisibility.Invisible;
                toMakeVisible.Add(info.Puncture);
            }

            foreach (var pair in coincidentLines)
            {
                pair.Visibility = ShapeVisibility.Invisible;
            }
            foreach (var points in aggregatedPoints)
            {
                points.Visibility = ShapeVisibility.Invisible;
            }

            #endregion

            // FinishSolvingUp runs last, after all helper shapes have been hidden or queued.
            FinishSolvingUp(allShapes);
        }

        #endregion

        #region Solving_PyramidPrismMuMu

        /// <summary>
        /// Performs Solving for the case when the intersected figures are
        /// Pyramid and Prism. Both of them lies on the XY-plane;
        /// </summary>
        private static void Solving_PyramidPrismMuMu(
            Pyramid pyr,
            Prism prism,
            CoordinateSystem cSystem,
            List<FullPoint> history, 
            List<HShapeAbstract> allShapes,
            List<HShapeAbstract> toMakeVisible)
        {
            Frame frame;

            #region Point M calculation

            // t′ is drawn through the pyramid apex parallel to the prism's first post line, so its
            // direction follows the prism's edges.
            var mainLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P, "t′", mINFO.SystemInfo.Pen);
            

            // The helper line joins the first secondary images of the first vertex of each base,
            // giving the direction of the prism's edges in the first image. It has no label and is
            // hidden after the frame.
            HLine mainLine1 = new HLine(prism.BasePoints[0].P1, prism.BasePoints2[0].P1, string.Empty, mINFO.SystemInfo.Pen);

            // t1 runs through the apex's first image parallel to that helper line; its crossing
            // with t′ is the trace M′t on μ.
            var mainLine1_prime = HLine.CreateParallel(mainLine1, pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);

            allShapes.Add(mainLine, mainLine1, mainLine1_prime);

            // Only one finite trace is made here; the second main point passed on is null.
            HFinitePoint mainPoint = new HFinitePoint(mainLine, mainLine1_prime, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

            allShapes.Add(mainPoint);

            // The frame is tied to M′t, the last shape added, and Strings.PyramidPrism.MainLine
            // gets t′ and t1 with null for a second line and second point.
            frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
            frame.Comments = Strings.PyramidPrism.MainLine(
                mainLine, mainLine1_prime, null, pyr, prism, mainPoint, null);

            mainLine1_prime.Visibility = ShapeVisibility.Invisible; // Make line t1 invisible;

            mainLine1.Visibility = ShapeVisibility.Invisible;

            // Make image M1_ invisible if the apex is not a part of the pyramid
            if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
            {
                pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;
            }

            // Loops over SidesCount, hiding the P1 image of each vertex of both bases unless that
            // point belongs to the pyramid or the prism. Both base arrays must hold at least
            // SidesCount points.
            for (int i = 0; i < prism.SidesCount; i++)
            {
                var P1_temp = prism.BasePoints[i].P1;
                if (!pyr.IsPyramidPoint(P1_temp) && !prism.IsPrismPoint(P1_temp))
                {
                    P1_temp.Visibility = ShapeVisibility.Invisible;
                }

                P1_temp = prism.BasePoints2[i].P1;
                if (!pyr.IsPyramidPoint(P1_temp) && !prism.IsPrismPoint(P1_temp))
                {
                    P1_temp.Visibility = ShapeVisibility.Invisible;
                }
            }

            #endregion

            #region Solving

            int pairCounter = 1;

            var coincidentLines = new List<HShapeAbstract>();
            var aggregatedPoints = new List<HShapeAbstract>();

            // The table pairs the pyramid with the prism in this order. The second pass swaps the
            // figures but reuses the same table.
            var punctureTable = new PunctureTable(pyr, prism);

            // Unlike the two-pyramid cases, SolvingData also gets a PyramidPrismComments object
            // built from the figures, t′ and M′t.
            mSOLVING_DATA = new SolvingData(cSystem, pyr, prism, punctureTable,
                new Strings.PyramidPrismComments(pyr, prism, mainLine, mainPoint, null));

            // Counting starts at 0, and both counters carry on across the two passes through ref.
            int lineCounter = 0;

            // Solve Pyramid/Prism from left to right
            ProcessOneWayHedraIntersection(pyr, prism, mainPoint, null, mINFO.Pen_Aux1, punctureTable,
                                           allShapes, toMakeVisible,
                                           null, null, cSystem.Center, null, null, 
                                           ref lineCounter, ref pairCounter);

            // Set reverse flag to true
            mSOLVING_DATA.Reverse = true;

            // Solve Pyramid/Prism from right to left
            ProcessOneWayHedraIntersection(prism, pyr, mainPoint, null, mINFO.Pen_Aux2, punctureTable,
                                           allShapes, toMakeVisible,
                                           null, null, cSystem.Center, null, null,
                                           ref lineCounter, ref pairCounter);

            // t′ stays visible through both passes here and is hidden and queued only afterwards.
            mainLine.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(mainLine);

            mainPoint.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(mainPoint);

            cSystem.XAxis.Visibility = cSystem.YAxis.Visibility = cSystem.ZAxis.Visibility =
                cSystem.Center.Visibility = cSystem.PtZ[1].Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1]);

            foreach (var pair in coincidentLines)
            {
                pair.Visibility = ShapeVisibility.Invisible;
            }
            foreach (var points in aggregatedPoints)
            {
                points.Visibility = ShapeVisibility.Invisible;
            }

            #endregion

            // Finishes the construction with all shapes gathered in allShapes.
            FinishSolvingUp(allShapes);
        }
        #endregion

        #endregion
    }
}
