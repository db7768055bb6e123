/*
 * Builds the step-by-step construction for intersecting a pyramid with a prism in a three-view
 * coordinate system. It comes in two variants: one uses the coordinate planes π and μ, the other
 * uses ν and μ. Each variant draws a main line through the pyramid's apex, parallel to the prism's
 * first lateral edge, and finds its traces on the two planes, each either a finite point or a
 * point at infinity. It then records a replay frame with an explanation and hides helper shapes,
 * queuing some in toMakeVisible. Finally it stores shared state in mSOLVING_DATA, runs
 * ProcessOneWayHedraIntersection pyramid-to-prism and then reversed with shared ref counters, and
 * ends with FinishSolvingUp.
 */
using System.Collections.Generic;
using System.Drawing;

using Weltalor.Misc;
using Weltalor.Shapes;
using Weltalor.Replaying;

namespace Weltalor.Solving
{
    public static partial class Solver
    {
        #region Pyramids and Prisms
        /// <summary>
        /// Handles the π–μ variant. Which coordinates differ between the first vertices of the
        /// prism's two bases picks one of three branches. That choice decides whether the π trace
        /// Pt3 is a finite crossing or a point at infinity, and how the μ trace Pt1 is obtained.
        /// </summary>
        private static void Solving_PyramidPrismPiMu(
            Pyramid pyr, Prism prism,
            CoordinateSystem cSystem, List<FullPoint> history,
            List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeVisible)
        {
            Weltalor.Replaying.Frame frame;
            // Direction of the lateral edge, taken from corresponding vertices of the two bases.
            // Only its zero tests are used, so the argument order of Difference cannot change the
            // branch. Example: vertices (2,3,0) and (2,7,5) give an X difference of 0 and a Y
            // difference of 4, so the second branch runs below.
            Point3D delta = Point3D.Difference(prism.BasePoints[0].Coords, prism.BasePoints2[0].Coords);
            // Main line t′ through the apex's main image, parallel to the prism's first edge line;
            // both traces found below lie on this line.
            HLine mainLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P, "t′", mINFO.SystemInfo.Pen);
            allShapes.Add(mainLine);
            // Pt3 is the trace on π and Pt1 the trace on μ; each of the three branches assigns
            // both before the common steps use them.
            HPoint Pt1 = null, Pt3 = null;
            if (delta.X != 0)
            {
                // The third projections of both edge endpoints and of the apex must exist before
                // any line through a P3 point can be built.
                Solving_SetPoint3rdProjection(prism.BasePoints[0], cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(prism.BasePoints2[0], cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(pyr.Apex, cSystem, history, allShapes);

                // Shown for this step; further down they are hidden again unless they belong to
                // one of the two solids.
                prism.BasePoints[0].P3.Visibility = ShapeVisibility.Visible;
                prism.BasePoints2[0].P3.Visibility = ShapeVisibility.Visible;

                // Third projection of the lateral edge, then its parallel t3 through the apex's
                // third projection; crossing t′ with t3 gives the finite π trace.
                HLine baseLine1 = new HLine(prism.BasePoints[0].P3, prism.BasePoints2[0].P3, string.Empty, mINFO.SystemInfo.Pen);
                HLine tLine1 = HLine.CreateParallel(baseLine1, pyr.Apex.P3, "t3", mINFO.SystemInfo.Pen);

                Pt3 = new HFinitePoint(mainLine, tLine1, "P′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                allShapes.Add(baseLine1, tLine1, Pt3);

                // Same construction on the first projections: t1 through the apex's P1, parallel
                // to the edge's first projection, crosses t′ at the μ trace.
                HLine baseLine2 = new HLine(prism.BasePoints[0].P1, prism.BasePoints2[0].P1, string.Empty, mINFO.SystemInfo.Pen);
                HLine tLine2 = HLine.CreateParallel(baseLine2, pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);

                Pt1 = new HFinitePoint(mainLine, tLine2, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                allShapes.Add(baseLine2, tLine2, Pt1);

                // Records the step using the last added shape, Pt1, and the full shape list. The
                // explanation string is concatenated right away, so it uses the labels as they are
                // at this moment.
                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                frame.Comments =
                    "Построяваме правата " + mainLine.Label + " през т. " + pyr.Apex.Name_Prime + ", така че " + mainLine.Label + " ∥ " + prism.PostEdgeNames_Primes[0] +
                    " и намираме стъпките ѝ върху координатните равнини μ и π. " +
                    "Означили сме тези стъпки с " + Pt1.Label + " и " + Pt3.Label + " върху μ и π респективно" +
                    ". Те се намират като се пресекат правата " + mainLine.Label + " с първата и третата ѝ диря - " + tLine2.Label + tLine1.Label + ", съответно за получаване на " + Pt1.Label + " и " + Pt3.Label + ". " +
                    "Правата " + tLine2.Label + " я построяваме през първия вторичен образ на т. " + pyr.Apex.Name_Prime + " - " + pyr.Apex.P1.Label + ", така че " +
                    tLine2.Label + " ∥ " + prism.BasePoints[0].Name + '1' + prism.BasePoints2[0].Name + "1" + ". А правата " + tLine1.Label + " я построяваме през третия вторичен образ на т. " + pyr.Apex.Name_Prime + " - " + pyr.Apex.P3.Label + ", така че " +
                    tLine1.Label + " ∥ " + prism.BasePoints[0].Name + '3' + prism.BasePoints2[0].Name + "3" + '.';

                // Helpers are hidden only after the frame has been created. The two trace lines
                // are queued in toMakeVisible, but the edge projections are not.
                tLine2.Visibility = ShapeVisibility.Invisible;
                tLine1.Visibility = ShapeVisibility.Invisible;
                baseLine1.Visibility = ShapeVisibility.Invisible;
                baseLine2.Visibility = ShapeVisibility.Invisible;

                toMakeVisible.Add(tLine2, tLine1);

                // A projection point is hidden only when it is neither a pyramid point nor a prism
                // point, so projections that are also vertices of either solid stay shown.
                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                {
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }

                if (!pyr.IsPyramidPoint(pyr.Apex.P3) && !prism.IsPrismPoint(pyr.Apex.P3))
                {
                    pyr.Apex.P3.Visibility = ShapeVisibility.Invisible;
                }

                var pt = prism.BasePoints[0].P3;

                if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                {
                    pt.Visibility = ShapeVisibility.Invisible;
                }

                pt = prism.BasePoints2[0].P3;

                if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                {
                    pt.Visibility = ShapeVisibility.Invisible;
                }

                // Applies the same test to the first projections of every vertex of both bases,
                // not only index 0.
                for (int i = 0; i < prism.SidesCount; i++)
                {
                    pt = prism.BasePoints[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }

                    pt = prism.BasePoints2[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }
                }
            }
            else if (delta.Y != 0)
            {
                // Reached when delta.X is zero and delta.Y is not. Here the π trace is represented
                // as a point at infinity on t3, so only the apex needs a third projection.
                Solving_SetPoint3rdProjection(pyr.Apex, cSystem, history, allShapes);

                // t3 passes through the apex's third projection parallel to the prism's edge line
                // rather than through two projected edge points.
                HLine tLine1 = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P3, "t3", mINFO.SystemInfo.Pen);
                PointF loc = pyr.Apex.P3.Location;
                // Anchor for the infinite point: a third of Scale above the apex's P3 on screen,
                // since screen Y grows downward. With Scale 30 the anchor is 10 units up, then
                // rounded to a whole Point.
                loc.Y -= mINFO.SystemInfo.Scale / 3f;
                Pt3 = new HInfinitePoint(tLine1, Point.Round(loc), "P′∞t", mINFO.SystemInfo.Pen.Color);

                allShapes.Add(tLine1, Pt3);

                // The μ trace is still a finite crossing, built from the first projections exactly
                // as in the first branch.
                HLine baseLine2 = new HLine(prism.BasePoints[0].P1, prism.BasePoints2[0].P1, string.Empty, mINFO.SystemInfo.Pen);
                HLine tLine2 = HLine.CreateParallel(baseLine2, pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);

                Pt1 = new HFinitePoint(mainLine, tLine2, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                allShapes.Add(baseLine2, tLine2, Pt1);

                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                // The explanation comes from Strings.PyramidPrism rather than inline text. This
                // branch hides and queues nothing before the common steps.
                frame.Comments = Strings.PyramidPrism.MainLineParallel(mainLine, pyr, prism, tLine1, tLine2, Pt3, Pt1);
            }
            else
            {
                // Reached when delta.X and delta.Y are both zero, so the edge differs only in Z.
                // The π trace is again at infinity, and the apex's own first projection serves as
                // the μ trace.
                Solving_SetPoint3rdProjection(pyr.Apex, cSystem, history, allShapes);

                HLine tLine1 = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P3, "t3", mINFO.SystemInfo.Pen);
                PointF loc = pyr.Apex.P3.Location;
                loc.Y -= mINFO.SystemInfo.Scale / 3f;
                Pt3 = new HInfinitePoint(tLine1, Point.Round(loc), "P′∞t", mINFO.SystemInfo.Pen.Color);

                allShapes.Add(tLine1, Pt3);

                // Pt1 refers to the apex's existing P1 shape, not a new point, so later label and
                // visibility changes on Pt1 act on the apex's first projection itself.
                Pt1 = pyr.Apex.P1;
                // The combined label exists only while the frame text below is built.
                Pt1.Label += " ≡ M′t";

                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                frame.Comments = Strings.PyramidPrism.MainLinePerpendicular(mainLine, pyr, prism, tLine1, null, Pt3, Pt1);

                // The label is then set to M′t rather than back to its earlier text, so later
                // steps and PyramidPrismComments see the point under that name.
                Pt1.Label = "M′t";
                // In this branch t3 is hidden but not queued in toMakeVisible.
                tLine1.Visibility = ShapeVisibility.Invisible;

                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                {
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }

                for (int i = 0; i < prism.SidesCount; i++)
                {
                    var pt = prism.BasePoints[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }

                    pt = prism.BasePoints2[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }
                }
            }

            // Both counters start at 1 and pass by ref through both intersection passes, so
            // numbering continues from the first pass into the reversed one.
            int intersBase_Counter = 1;

            // A single puncture table built from both solids is handed to both passes and also
            // stored in mSOLVING_DATA.
            PunctureTable table = new PunctureTable(pyr, prism);

            // mSOLVING_DATA is static state that must be set before the passes run; its comment
            // helper captures the main line and both traces.
            mSOLVING_DATA = new SolvingData(cSystem, pyr, prism, table, new Strings.PyramidPrismComments(pyr, prism, mainLine, Pt3, Pt1));

            int intersCounter = 1;

            // First pass: pyramid against prism, with the traces in π-then-μ order, Pen_Aux1, and
            // the Z axis before the X axis.
            ProcessOneWayHedraIntersection(pyr, prism,
                Pt3, Pt1, mINFO.Pen_Aux1, table, allShapes, toMakeVisible,
                cSystem.YAxis, cSystem.PtY, cSystem.Center,
                cSystem.ZAxis, cSystem.XAxis, ref intersCounter, ref intersBase_Counter);
            // Reverse must be switched on between the passes. The second pass swaps the solids,
            // the trace order, the pen and the order of the X and Z axes.
            mSOLVING_DATA.Reverse = true;
            ProcessOneWayHedraIntersection(prism, pyr,
                Pt1, Pt3, mINFO.Pen_Aux2, table, allShapes, toMakeVisible,
                cSystem.YAxis, cSystem.PtY, cSystem.Center,
                cSystem.XAxis, cSystem.ZAxis, ref intersCounter, ref intersBase_Counter);

            // After both passes the main line and the μ trace are hidden and queued for later
            // display; Pt3 keeps its current visibility.
            mainLine.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(mainLine);

            Pt1.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(Pt1);

            // The three axes, the centre and the Z tick keyed by 1d are hidden and then queued
            // together.
            cSystem.XAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.YAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.ZAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.Center.Visibility = ShapeVisibility.Invisible;
            cSystem.PtZ[1d].Visibility = ShapeVisibility.Invisible;

            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1d]);

            // Closing step over the complete shape list, after all visibility changes and queuing.
            FinishSolvingUp(allShapes);
        }

        /// <summary>
        /// Handles the ν–μ variant with the same pattern, using second projections and the ν trace
        /// Pt2 in place of third projections and Pt3. Here delta.Y decides whether the ν trace is a
        /// finite crossing.
        /// </summary>
        private static void Solving_PyramidPrismNuMu(
            Pyramid pyr, Prism prism,
            CoordinateSystem cSystem, List<FullPoint> history,
            List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeVisible)
        {
            Weltalor.Replaying.Frame frame;
            // Example: base vertices (2,3,0) and (6,3,5) give a Y difference of 0 and an X
            // difference of 4. So the second branch runs, with the ν trace at infinity and the μ
            // trace finite.
            Point3D delta = Point3D.Difference(prism.BasePoints[0].Coords, prism.BasePoints2[0].Coords);
            HLine mainLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P, "t′", mINFO.SystemInfo.Pen);
            allShapes.Add(mainLine);
            HPoint Pt1 = null, Pt2 = null;
            if (delta.Y != 0)
            {
                // Only the first base's P1 is explicitly made visible before the edge's first
                // projection is drawn through it.
                prism.BasePoints[0].P1.Visibility = ShapeVisibility.Visible;

                HLine baseLine1 = new HLine(prism.BasePoints[0].P1, prism.BasePoints2[0].P1, string.Empty, mINFO.SystemInfo.Pen);
                // t1 passes through the apex's P1 parallel to the edge's first projection; its
                // crossing with t′ is the μ trace.
                HLine tLine1 = HLine.CreateParallel(baseLine1, pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);

                Pt1 = new HFinitePoint(mainLine, tLine1, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                allShapes.Add(baseLine1, tLine1, Pt1);

                // Second projections of both edge endpoints and the apex are needed before the ν
                // construction.
                Solving_SetPoint2ndProjection(prism.BasePoints[0], cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(prism.BasePoints2[0], cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(pyr.Apex, cSystem, history, allShapes);

                prism.BasePoints[0].P2.Visibility = ShapeVisibility.Visible;
                prism.BasePoints2[0].P2.Visibility = ShapeVisibility.Visible;

                HLine baseLine2 = new HLine(prism.BasePoints[0].P2, prism.BasePoints2[0].P2, string.Empty, mINFO.SystemInfo.Pen);
                // t2 passes through the apex's P2 parallel to the edge's second projection; its
                // crossing with t′ is the ν trace N′t.
                HLine tLine2 = HLine.CreateParallel(baseLine2, pyr.Apex.P2, "t2", mINFO.SystemInfo.Pen);

                Pt2 = new HFinitePoint(mainLine, tLine2, "N′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                allShapes.Add(baseLine2, tLine2, Pt2);

                // The frame takes Pt2 as the last added shape, and the explanation is built from
                // labels as they stand now.
                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);

                frame.Comments =
                    "Построяваме правата " + mainLine.Label + " през т. " + pyr.Apex.Name_Prime + ", така че " + mainLine.Label + " ∥ " + prism.PostEdgeNames_Primes[0] +
                    " и намираме стъпките ѝ върху координатните равнини μ и ν. " +
                    "Означили сме тези стъпки с " + Pt1.Label + " и " + Pt2.Label + " върху μ и ν респективно" +
                    ". Те се намират като се пресекат правата " + mainLine.Label + " с първата и втората ѝ диря - " + tLine1.Label + tLine2.Label + ", съответно за получаване на " + Pt1.Label + " и " + Pt2.Label + ". " +
                    "Правата " + tLine1.Label + " я построяваме през първия вторичен образ на т. " + pyr.Apex.Name_Prime + " - " + pyr.Apex.P1.Label + ", така че " +
                    tLine1.Label + " ∥ " + prism.BasePoints[0].Name + '1' + prism.BasePoints2[0].Name + "1" + ". А правата " + tLine2.Label + " я построяваме през втория вторичен образ на т. " + pyr.Apex.Name_Prime + " - " + pyr.Apex.P2.Label + ", така че " +
                    tLine2.Label + " ∥ " + prism.BasePoints[0].Name + '2' + prism.BasePoints2[0].Name + "2" + '.';

                // Only after the frame text is built does the first base vertex's main image take
                // its primed name as label.
                prism.BasePoints[0].P.Label = prism.BasePoints[0].Name_Prime;

                // Helpers are hidden after the frame; only the two trace lines are queued.
                tLine1.Visibility = ShapeVisibility.Invisible;
                tLine2.Visibility = ShapeVisibility.Invisible;
                baseLine1.Visibility = ShapeVisibility.Invisible;
                baseLine2.Visibility = ShapeVisibility.Invisible;

                toMakeVisible.Add(tLine1, tLine2);

                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                {
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }

                if (!pyr.IsPyramidPoint(pyr.Apex.P2) && !prism.IsPrismPoint(pyr.Apex.P2))
                {
                    pyr.Apex.P2.Visibility = ShapeVisibility.Invisible;
                }

                var pt = prism.BasePoints[0].P2;

                if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                {
                    pt.Visibility = ShapeVisibility.Invisible;
                }

                pt = prism.BasePoints2[0].P2;

                if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                {
                    pt.Visibility = ShapeVisibility.Invisible;
                }

                // Hides the first projections of all base vertices that belong to neither solid.
                for (int i = 0; i < prism.SidesCount; i++)
                {
                    pt = prism.BasePoints[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }

                    pt = prism.BasePoints2[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }
                }
            }
            else if (delta.X != 0)
            {
                // Reached when delta.Y is zero and delta.X is not. The μ trace stays finite
                // through first projections, while the ν trace becomes a point at infinity on t2.
                HLine baseLine1 = new HLine(prism.BasePoints[0].P1, prism.BasePoints2[0].P1, string.Empty, mINFO.SystemInfo.Pen);
                HLine tLine1 = HLine.CreateParallel(baseLine1, pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);

                Pt1 = new HFinitePoint(mainLine, tLine1, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                allShapes.Add(baseLine1, tLine1, Pt1);

                Solving_SetPoint2ndProjection(pyr.Apex, cSystem, history, allShapes);

                // t2 passes through the apex's second projection parallel to the prism's edge
                // line.
                HLine tLine2 = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P2, "t2", mINFO.SystemInfo.Pen);

                // Same anchor offset as the π–μ variant: a third of Scale above the apex's P2,
                // rounded to a Point.
                PointF loc = pyr.Apex.P2.Location;
                loc.Y -= mINFO.SystemInfo.Scale / 3f;
                Pt2 = new HInfinitePoint(tLine2, Point.Round(loc), "N′∞t", mINFO.SystemInfo.Pen.Color);

                allShapes.Add(tLine2, Pt2);

                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                // The ν line and ν point are passed before the μ ones, matching the argument order
                // used in the π–μ variant.
                frame.Comments = Strings.PyramidPrism.MainLineParallel(mainLine, pyr, prism, tLine2, tLine1, Pt2, Pt1);

                tLine1.Visibility = ShapeVisibility.Invisible;
                tLine2.Visibility = ShapeVisibility.Invisible;
                // baseLine1 is hidden but not queued, while t1 and t2 are queued.
                baseLine1.Visibility = ShapeVisibility.Invisible;

                toMakeVisible.Add(tLine1, tLine2);

                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                {
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }

                if (!pyr.IsPyramidPoint(pyr.Apex.P2) && !prism.IsPrismPoint(pyr.Apex.P2))
                {
                    pyr.Apex.P2.Visibility = ShapeVisibility.Invisible;
                }

                for (int i = 0; i < prism.SidesCount; i++)
                {
                    var pt = prism.BasePoints[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }

                    pt = prism.BasePoints2[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }
                }
            }
            else
            {
                // Reached when delta.X and delta.Y are both zero. The ν trace is at infinity, and
                // the apex's first projection stands in as the μ trace.
                Solving_SetPoint2ndProjection(pyr.Apex, cSystem, history, allShapes);

                HLine tLine2 = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P2, "t2", mINFO.SystemInfo.Pen);
                
                PointF loc = pyr.Apex.P2.Location;
                loc.Y -= mINFO.SystemInfo.Scale / 3f;
                Pt2 = new HInfinitePoint(tLine2, Point.Round(loc), "N′∞t", mINFO.SystemInfo.Pen.Color);

                allShapes.Add(tLine2, Pt2);

                // Pt1 refers to the apex's P1 shape itself, so later changes to it act on that
                // projection.
                Pt1 = pyr.Apex.P1;
                Pt1.Label += " ≡ M′t";

                frame = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                frame.Comments = Strings.PyramidPrism.MainLinePerpendicular(mainLine, pyr, prism, tLine2, null, Pt2, Pt1);

                // Set to M′t after the frame text is built, replacing the label the apex
                // projection had before.
                Pt1.Label = "M′t";

                // t2 is hidden and not queued in this branch.
                tLine2.Visibility = ShapeVisibility.Invisible;


                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                {
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }

                if (!pyr.IsPyramidPoint(pyr.Apex.P2) && !prism.IsPrismPoint(pyr.Apex.P2))
                {
                    pyr.Apex.P2.Visibility = ShapeVisibility.Invisible;
                }

                for (int i = 0; i < prism.SidesCount; i++)
                {
                    var pt = prism.BasePoints[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }

                    pt = prism.BasePoints2[i].P1;

                    if (!pyr.IsPyramidPoint(pt) && !prism.IsPrismPoint(pt))
                    {
                        pt.Visibility = ShapeVisibility.Invisible;
                    }
                }
            }

            // Counters start at 1 and are shared by ref across both passes.
            int intersBase_Counter = 1;

            PunctureTable table = new PunctureTable(pyr, prism);

            // Static solving state must be set before the passes; it keeps the ν trace in the slot
            // the π–μ variant uses for the π trace.
            mSOLVING_DATA = new SolvingData(cSystem, pyr, prism, table, new Strings.PyramidPrismComments(pyr, prism, mainLine, Pt2, Pt1));

            int intersCounter = 1;

            // First pass uses Pen_Aux2 and the X axis with PtX, where the π–μ variant uses the Y
            // axis with PtY.
            ProcessOneWayHedraIntersection(pyr, prism,
                Pt2, Pt1, mINFO.Pen_Aux2, table, allShapes, toMakeVisible,
                cSystem.XAxis, cSystem.PtX, cSystem.Center,
                cSystem.ZAxis, cSystem.YAxis, ref intersCounter, ref intersBase_Counter);
            // Reverse is set between passes; the second pass swaps solids, traces, pen and the
            // order of the Y and Z axes.
            mSOLVING_DATA.Reverse = true;
            ProcessOneWayHedraIntersection(prism, pyr,
                Pt1, Pt2, mINFO.Pen_Aux1, table, allShapes, toMakeVisible,
                cSystem.XAxis, cSystem.PtX, cSystem.Center,
                cSystem.YAxis, cSystem.ZAxis, ref intersCounter, ref intersBase_Counter);

            // The main line and both traces are hidden and queued, including the ν trace Pt2,
            // which the π–μ variant leaves as is.
            mainLine.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(mainLine);

            Pt1.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(Pt1);

            Pt2.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(Pt2);

            // Axes, centre and the Z tick keyed by 1d are hidden and queued for later display.
            cSystem.XAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.YAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.ZAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.Center.Visibility = ShapeVisibility.Invisible;
            cSystem.PtZ[1d].Visibility = ShapeVisibility.Invisible;

            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1d]);

            // Closing step over the full shape list once every visibility change is done.
            FinishSolvingUp(allShapes);
        }
        #endregion
    }
}
