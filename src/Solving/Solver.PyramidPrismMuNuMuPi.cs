/*
 * Solves the intersection of a pyramid and a prism in a drawing that pairs the plane μ with either
 * ν or π. Each method first draws t′ through the apex's main projection, parallel to the prism's
 * first lateral line. It then finds where t′ meets the two planes, choosing the construction by
 * which components of the lateral direction are zero, and records a replay frame with explanatory
 * text. Next it builds a PunctureTable and the static mSOLVING_DATA and runs
 * ProcessOneWayHedraIntersection pyramid-to-prism, then prism-to-pyramid with Reverse set, sharing
 * the order and k counters. Finally it hides the footprints and axes before FinishSolvingUp.
 */
using Weltalor.Misc;
using Weltalor.Replaying;
using Weltalor.Shapes;
using System.Collections.Generic;
using System.Drawing;

namespace Weltalor.Solving {
    public static partial class Solver {

        #region Solving methods

        /// <summary>
        /// Works with μ and ν, using the second projections (P2) of points. The three branches
        /// differ only in how the two footprints of t′ are found; everything after them is shared.
        /// </summary>
        private static void Solving_PyramidPrismMuNu(Pyramid pyr, Prism prism,
            CoordinateSystem cSystem, List<FullPoint> history,
            List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeVisible) {
            // Calculate direction
            Point3D direction;
            // The difference between the first base point and its match on the second base gives
            // the direction of the prism's lateral edges. Only whether each component is zero is
            // used, to pick one of the three branches.
            direction = Point3D.Difference(prism.BasePoints[0].Coords, prism.BasePoints2[0].Coords);

            // Solve main line through Pt
            HLine mainLine;
            // t′ has the same direction as the prism edges, so its meeting points with the two
            // planes are the footprints both later passes use. It is added before every shape
            // built from it.
            mainLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P, "t′", mINFO.SystemInfo.Pen);
            allShapes.Add(mainLine);

            // Solve main line footprints
            #region z != 0

            HPoint footprint_Mu, footprint_Pi;
            Frame current;
            // A nonzero Z component means t′ is not parallel to μ, so both footprints are finite
            // points where t′ crosses a helper line.
            if (direction.Z != 0) {
                HLine trace, trace2;
                HLine footprint12, footprint22;

                // First footprint - t′ ∩ Mu
                prism.BasePoints[0].P1.Visibility = ShapeVisibility.Visible;
                // trace joins the first projections of the two matching base points, giving the
                // direction of an edge's first projection. t1 is drawn through Apex.P1 parallel to
                // it, and its crossing with t′ is M′t.
                trace = new HLine(prism.BasePoints[0].P1, prism.BasePoints2[0].P1,
                    string.Empty, mINFO.SystemInfo.Pen);
                footprint12 = HLine.CreateParallel(trace, pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);
                footprint_Mu = new HFinitePoint(mainLine, footprint12, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(trace, footprint12, footprint_Mu);

                // Main projections
                Solving_SetPoint2ndProjection(prism.BasePoints[0], cSystem, history, allShapes);
                // All three second projections are set here, before trace2 and t2 read any P2 of
                // these points below.
                Solving_SetPoint2ndProjection(prism.BasePoints2[0], cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(pyr.Apex, cSystem, history, allShapes);

                // Second footprint - t′ ∩ Nu
                prism.BasePoints[0].P2.Visibility = ShapeVisibility.Visible;
                prism.BasePoints2[0].P2.Visibility = ShapeVisibility.Visible;
                // Same construction in ν: t2 runs through Apex.P2 parallel to the second
                // projection of the edge, and its crossing with t′ gives N′t.
                trace2 = new HLine(prism.BasePoints[0].P2, prism.BasePoints2[0].P2,
                    string.Empty, mINFO.SystemInfo.Pen);
                footprint22 = HLine.CreateParallel(trace2, pyr.Apex.P2, "t2", mINFO.SystemInfo.Pen);
                footprint_Pi = new HFinitePoint(mainLine, footprint22, "N′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(trace2, footprint22, footprint_Pi);

                // The frame is keyed to N′t, the last shape added, and covers everything in
                // allShapes so far, including the helper lines hidden right after it.
                current = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                current.Comments = "Построяваме правата "
                    + mainLine.Label + " през т. " + pyr.Apex.Name_Prime
                    + ", така че " + mainLine.Label + " ∥ " + prism.PostEdgeNames_Primes[0]
                    + " и намираме стъпките ѝ върху координатните равнини μ и ν. "
                    + "Означили сме тези стъпки с " + footprint_Mu.Label + " и " + footprint_Pi.Label + " върху μ и ν респективно. "
                    + "Те се намират като се пресекат правата " + mainLine.Label
                    + " с първата и втората ѝ диря - " + footprint12.Label + footprint22.Label
                    + ", съответно за получаване на " + footprint_Mu.Label + " и " + footprint_Pi.Label + ". "
                    + "Правата " + footprint12.Label + " я построяваме през първия вторичен образ на т. " + pyr.Apex.Name_Prime + " - " + pyr.Apex.P1.Label
                    + ", така че " + footprint12.Label + " ∥ " + prism.BasePoints[0].Name + '1' + prism.BasePoints2[0].Name + "1. "
                    + "А правата " + footprint22.Label + " я построяваме през втория вторичен образ на т. " + pyr.Apex.Name_Prime + " - " + pyr.Apex.P2.Label
                    + ", така че " + footprint22.Label + " ∥ " + prism.BasePoints[0].Name + '2' + prism.BasePoints2[0].Name + "2.";

                // Make visible
                prism.BasePoints[0].P.Label = prism.BasePoints[0].Name_Prime;
                // The helper lines stay in allShapes for the frame just recorded but are hidden
                // now. t1 and t2 are queued in toMakeVisible; the two unnamed traces are not.
                footprint12.Visibility = ShapeVisibility.Invisible;
                footprint22.Visibility = ShapeVisibility.Invisible;
                trace.Visibility = ShapeVisibility.Invisible;
                trace2.Visibility = ShapeVisibility.Invisible;
                toMakeVisible.Add(footprint12, footprint22);
                // A projection is hidden only when it is not a point of either solid, so one that
                // lands on a vertex stays drawn.
                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;
                if (!pyr.IsPyramidPoint(pyr.Apex.P2) && !prism.IsPrismPoint(pyr.Apex.P2))
                    pyr.Apex.P2.Visibility = ShapeVisibility.Invisible;

                HFinitePoint point2;
                point2 = prism.BasePoints[0].P2;
                if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                    point2.Visibility = ShapeVisibility.Invisible;
                point2 = prism.BasePoints2[0].P2;
                if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                    point2.Visibility = ShapeVisibility.Invisible;
                // Every base point's first projection on both bases is checked, while only the two
                // P2 points that built trace2 were checked above.
                for (int i = 0; i < prism.SidesCount; i++) {
                    point2 = prism.BasePoints[i].P1;
                    if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                        point2.Visibility = ShapeVisibility.Invisible;
                    point2 = prism.BasePoints2[i].P1;
                    if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                        point2.Visibility = ShapeVisibility.Invisible;
                }
            }
            #endregion
            #region z == 0 ^ x != 0
            else if (direction.X != 0) {
                // With Z zero, t′ is parallel to μ. t1 through Apex.P1 parallel to the prism line
                // stands for its first projection, and the footprint on μ becomes a point at
                // infinity along t1.
                HLine threatLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);
                PointF infiniteLocation;

                // First footprint - t′ ∩ Mu
                infiniteLocation = pyr.Apex.P1.Location;
                // The infinite point still needs a screen position. It is drawn a third of the
                // scale above Apex.P1, since screen Y grows downward; with a Scale of 90 it sits
                // 30 units higher, rounded to whole pixels.
                infiniteLocation.Y -= mINFO.SystemInfo.Scale / 3;
                footprint_Mu = new HInfinitePoint(threatLine, Point.Round(infiniteLocation),
                    "M′∞t", mINFO.SystemInfo.Pen.Color);
                allShapes.Add(threatLine, footprint_Mu);

                // Main projections
                Solving_SetPoint2ndProjection(prism.BasePoints[0], cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(prism.BasePoints2[0], cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(pyr.Apex, cSystem, history, allShapes);

                // Second footprint - t′ ∩ Nu
                HLine trace, footprint22;
                trace = new HLine(prism.BasePoints[0].P2, prism.BasePoints2[0].P2,
                    string.Empty, mINFO.SystemInfo.Pen);
                footprint22 = HLine.CreateParallel(trace, pyr.Apex.P2, "t2", mINFO.SystemInfo.Pen);
                // N′t is still finite because X is nonzero. It is built as in the first branch,
                // from t2 parallel to the edge's second projection, but without making the trace
                // points visible first.
                footprint_Pi = new HFinitePoint(mainLine, footprint22, "N′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(trace, footprint22, footprint_Pi);

                current = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                // The text comes from a shared string builder instead of being composed inline. It
                // receives t1 and t2 so it can name both.
                current.Comments = Strings.PyramidPrism.MainLineParallel(mainLine, pyr, prism,
                    threatLine, footprint22, footprint_Mu, footprint_Pi);
            }
            #endregion
            #region z == 0 ^ x == 0 ^ y != 0
            else {
                // Only Y is nonzero here. The code treats t′ as meeting ν in a single point that
                // coincides with the apex's second projection, so no t2 is built.
                HLine threatLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);
                PointF infiniteLocation;

                // First footprint - t′ ∩ Mu
                infiniteLocation = pyr.Apex.P1.Location;
                infiniteLocation.Y -= mINFO.SystemInfo.Scale / 3;
                footprint_Mu = new HInfinitePoint(threatLine, Point.Round(infiniteLocation),
                    "M′∞t", mINFO.SystemInfo.Pen.Color);
                allShapes.Add(threatLine, footprint_Mu);

                // Main projections
                Solving_SetPoint2ndProjection(prism.BasePoints[0], cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(prism.BasePoints2[0], cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(pyr.Apex, cSystem, history, allShapes);

                // Second footprint - t′ ∩ Nu
                footprint_Pi = pyr.Apex.P2;

                // Make visible
                footprint_Pi.Label = footprint_Pi.Label + " ≡ N′t";
                // The label was extended just for this frame, so the drawn point reads as both the
                // apex's second projection and N′t.
                current = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                current.Comments = Strings.PyramidPrism.MainLinePerpendicular(mainLine, pyr, prism,
                    threatLine, null, footprint_Mu, footprint_Pi);
                // After the frame, the label is replaced outright. From here on, the apex's second
                // projection carries the name N′t, including in the comments object built below.
                footprint_Pi.Label = "N′t";
                // t1 is hidden without being queued in toMakeVisible, unlike t1 and t2 in the
                // first branch.
                threatLine.Visibility = ShapeVisibility.Invisible;
                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;

                HFinitePoint point2;
                point2 = prism.BasePoints[0].P2;
                if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                    point2.Visibility = ShapeVisibility.Invisible;
                point2 = prism.BasePoints2[0].P2;
                if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                    point2.Visibility = ShapeVisibility.Invisible;
                for (int i = 0; i < prism.SidesCount; i++) {
                    point2 = prism.BasePoints[i].P1;
                    if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                        point2.Visibility = ShapeVisibility.Invisible;
                    point2 = prism.BasePoints2[i].P1;
                    if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                        point2.Visibility = ShapeVisibility.Invisible;
                }
            }
            #endregion

            // Main algorithm
            int k = 1;
            // One PunctureTable is shared by both passes. mSOLVING_DATA is assigned before the
            // first pass and only its Reverse flag changes between passes, so both see the same
            // static state.
            PunctureTable punctures = new PunctureTable(pyr, prism);
            mSOLVING_DATA = new SolvingData(cSystem, pyr, prism, punctures,
                new Strings.PyramidPrismComments(pyr, prism, mainLine, footprint_Mu, footprint_Pi));
            // order and k start at 1 and are passed by reference, so the second pass continues the
            // numbering where the first stopped instead of restarting.
            int order = 1;

            // First pass: pyramid against prism, drawn with Pen_Aux1, with the μ footprint before
            // the ν one and the axis arguments ending in YAxis, ZAxis.
            ProcessOneWayHedraIntersection(pyr, prism, footprint_Mu, footprint_Pi, mINFO.Pen_Aux1, punctures,
                allShapes, toMakeVisible,
                cSystem.XAxis, cSystem.PtX, cSystem.Center, cSystem.YAxis, cSystem.ZAxis, ref order, ref k);
            mSOLVING_DATA.Reverse = true;
            // Second pass swaps the solids, the two footprints and the last two axes, and draws
            // with Pen_Aux2. Reverse is set just before it so the shared data tells the passes
            // apart.
            ProcessOneWayHedraIntersection(prism, pyr, footprint_Pi, footprint_Mu, mINFO.Pen_Aux2, punctures,
                allShapes, toMakeVisible,
                cSystem.XAxis, cSystem.PtX, cSystem.Center, cSystem.ZAxis, cSystem.YAxis, ref order, ref k);

            // Final things
            MakeInvisible_ToMakeVisible(mainLine, toMakeVisible);
            // The main line and both footprints go through the same toMakeVisible list only after
            // both passes have used them.
            MakeInvisible_ToMakeVisible(footprint_Mu, toMakeVisible);
            MakeInvisible_ToMakeVisible(footprint_Pi, toMakeVisible);

            // Make visible projection axes
            cSystem.XAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.YAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.ZAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.Center.Visibility = ShapeVisibility.Invisible;
            cSystem.PtZ[1].Visibility = ShapeVisibility.Invisible;
            // The axes, centre and PtZ[1] are hidden and queued together. This has to precede
            // FinishSolvingUp, which receives the finished allShapes.
            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1]);

            FinishSolvingUp(allShapes);
        }

        /// <summary>
        /// Counterpart of the μ–ν method for μ and π. Third projections (P3) replace second ones,
        /// the π footprint is named P′t, and the passes take YAxis and PtY where the other method
        /// passes XAxis and PtX.
        /// </summary>
        private static void Solving_PyramidPrismMuPi(Pyramid pyr, Prism prism,
            CoordinateSystem cSystem, List<FullPoint> history,
            List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeVisible) {
            // Calculate direction
            Point3D direction;
            direction = Point3D.Difference(prism.BasePoints[0].Coords, prism.BasePoints2[0].Coords);

            // Solve main line through Pt
            HLine mainLine;
            mainLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P, "t′", mINFO.SystemInfo.Pen);
            allShapes.Add(mainLine);

            // Solve main line footprints
            #region z != 0

            HPoint footprint_Mu, footprint_Pi;
            Frame current;
            // Same branch rule with roles moved. Nonzero Z gives two finite footprints. With Z
            // zero, the μ footprint is at infinity, and the π footprint is finite when Y is
            // nonzero but is Apex.P3 itself when only X is.
            if (direction.Z != 0) {
                HLine trace, trace2;
                HLine footprint13, footprint23;

                // First footprint - t′ ∩ Mu
                prism.BasePoints[0].P1.Visibility = ShapeVisibility.Visible;
                trace = new HLine(prism.BasePoints[0].P1, prism.BasePoints2[0].P1,
                    string.Empty, mINFO.SystemInfo.Pen);
                footprint13 = HLine.CreateParallel(trace, pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);
                footprint_Mu = new HFinitePoint(mainLine, footprint13, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(trace, footprint13, footprint_Mu);

                // Main projections
                Solving_SetPoint3rdProjection(prism.BasePoints[0], cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(prism.BasePoints2[0], cSystem, history, allShapes);
                // Third projections of both matching base points and the apex are set here, ahead
                // of every P3 read below.
                Solving_SetPoint3rdProjection(pyr.Apex, cSystem, history, allShapes);

                // Second footprint - t′ ∩ Pi
                prism.BasePoints[0].P3.Visibility = ShapeVisibility.Visible;
                prism.BasePoints2[0].P3.Visibility = ShapeVisibility.Visible;
                // trace2 joins the third projections of the matching base points. t3 through
                // Apex.P3 parallel to it crosses t′ at P′t.
                trace2 = new HLine(prism.BasePoints[0].P3, prism.BasePoints2[0].P3,
                    string.Empty, mINFO.SystemInfo.Pen);
                footprint23 = HLine.CreateParallel(trace2, pyr.Apex.P3, "t3", mINFO.SystemInfo.Pen);
                footprint_Pi = new HFinitePoint(mainLine, footprint23, "P′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(trace2, footprint23, footprint_Pi);

                // Keyed to P′t, the last shape added, so the frame covers t′, both traces, t1, t3
                // and both footprints.
                current = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                current.Comments = "Построяваме правата "
                    + mainLine.Label + " през т. " + pyr.Apex.Name_Prime
                    + ", така че " + mainLine.Label + " ∥ " + prism.PostEdgeNames_Primes[0]
                    + " и намираме стъпките ѝ върху координатните равнини μ и π. "
                    + "Означили сме тези стъпки с " + footprint_Mu.Label + " и " + footprint_Pi.Label + " върху μ и π респективно. "
                    + "Те се намират като се пресекат правата " + mainLine.Label
                    + " с първата и третата ѝ диря - " + footprint13.Label + footprint23.Label
                    + ", съответно за получаване на " + footprint_Mu.Label + " и " + footprint_Pi.Label + ". "
                    + "Правата " + footprint13.Label + " я построяваме през първия вторичен образ на т. " + pyr.Apex.Name_Prime + " - " + pyr.Apex.P1.Label
                    + ", така че " + footprint13.Label + " ∥ " + prism.BasePoints[0].Name + '1' + prism.BasePoints2[0].Name + "1. "
                    + "А правата " + footprint23.Label + " я построяваме през третия вторичен образ на т. " + pyr.Apex.Name_Prime + " - " + pyr.Apex.P3.Label
                    + ", така че " + footprint23.Label + " ∥ " + prism.BasePoints[0].Name + '3' + prism.BasePoints2[0].Name + "3.";

                // Make visible
                prism.BasePoints[0].P.Label = prism.BasePoints[0].Name_Prime;
                footprint13.Visibility = ShapeVisibility.Invisible;
                footprint23.Visibility = ShapeVisibility.Invisible;
                trace.Visibility = ShapeVisibility.Invisible;
                trace2.Visibility = ShapeVisibility.Invisible;
                // As in the μ–ν method, t1 and t3 are hidden and queued, while the traces are only
                // hidden.
                toMakeVisible.Add(footprint13, footprint23);
                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;
                if (!pyr.IsPyramidPoint(pyr.Apex.P3) && !prism.IsPrismPoint(pyr.Apex.P3))
                    pyr.Apex.P3.Visibility = ShapeVisibility.Invisible;

                HFinitePoint point2;
                point2 = prism.BasePoints[0].P3;
                if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                    point2.Visibility = ShapeVisibility.Invisible;
                point2 = prism.BasePoints2[0].P3;
                if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                    point2.Visibility = ShapeVisibility.Invisible;
                // Hides the first projection of every base point on both bases unless it belongs
                // to either solid; the third projections checked above are only those of the first
                // matching pair.
                for (int i = 0; i < prism.SidesCount; i++) {
                    point2 = prism.BasePoints[i].P1;
                    if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                        point2.Visibility = ShapeVisibility.Invisible;
                    point2 = prism.BasePoints2[i].P1;
                    if (!pyr.IsPyramidPoint(point2) && !prism.IsPrismPoint(point2))
                        point2.Visibility = ShapeVisibility.Invisible;
                }
            }
            #endregion
            #region z == 0 ^ y != 0
            else if (direction.Y != 0) {
                HLine threatLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);
                PointF infiniteLocation;

                // First footprint - t′ ∩ Mu
                infiniteLocation = pyr.Apex.P1.Location;
                // Same placement as in the μ–ν method: the marker for M′∞t sits a third of the
                // scale above Apex.P1.
                infiniteLocation.Y -= mINFO.SystemInfo.Scale / 3;
                footprint_Mu = new HInfinitePoint(threatLine, Point.Round(infiniteLocation),
                    "M′∞t", mINFO.SystemInfo.Pen.Color);
                allShapes.Add(threatLine, footprint_Mu);

                // Main projections
                Solving_SetPoint3rdProjection(prism.BasePoints[0], cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(prism.BasePoints2[0], cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(pyr.Apex, cSystem, history, allShapes);

                // Second footprint - t′ ∩ Pi
                HLine trace, footprint23;
                trace = new HLine(prism.BasePoints[0].P3, prism.BasePoints2[0].P3,
                    string.Empty, mINFO.SystemInfo.Pen);
                footprint23 = HLine.CreateParallel(trace, pyr.Apex.P3, "t3", mINFO.SystemInfo.Pen);
                // Y is nonzero, so t′ still has a finite crossing with t3 and P′t is an ordinary
                // point.
                footprint_Pi = new HFinitePoint(mainLine, footprint23, "P′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(trace, footprint23, footprint_Pi);

                current = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                current.Comments = Strings.PyramidPrism.MainLineParallel(mainLine, pyr, prism,
                    threatLine, footprint23, footprint_Mu, footprint_Pi);
            }
            #endregion
            #region z == 0 ^ y == 0 ^ x != 0
            else {
                // Only X is nonzero here, and the π footprint is taken to be the apex's third
                // projection, so no t3 is built.
                HLine threatLine = HLine.CreateParallel(prism.PostLines[0], pyr.Apex.P1, "t1", mINFO.SystemInfo.Pen);
                PointF infiniteLocation;

                // First footprint - t′ ∩ Mu
                infiniteLocation = pyr.Apex.P1.Location;
                infiniteLocation.Y -= mINFO.SystemInfo.Scale / 3;
                footprint_Mu = new HInfinitePoint(threatLine, Point.Round(infiniteLocation),
                    "M′∞t", mINFO.SystemInfo.Pen.Color);
                allShapes.Add(threatLine, footprint_Mu);

                // Main projections
                Solving_SetPoint3rdProjection(prism.BasePoints[0], cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(prism.BasePoints2[0], cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(pyr.Apex, cSystem, history, allShapes);

                // Second footprint - t′ ∩ Pi
                footprint_Pi = pyr.Apex.P3;

                // Make visible
                footprint_Pi.Label = footprint_Pi.Label + " ≡ P′t";
                current = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                current.Comments = Strings.PyramidPrism.MainLinePerpendicular(mainLine, pyr, prism,
                    threatLine, null, footprint_Mu, footprint_Pi);
                // The temporary double label served only the frame above. The apex's third
                // projection now keeps the name P′t for the passes and the comments object.
                footprint_Pi.Label = "P′t";
                threatLine.Visibility = ShapeVisibility.Invisible;
                if (!pyr.IsPyramidPoint(pyr.Apex.P1) && !prism.IsPrismPoint(pyr.Apex.P1))
                    pyr.Apex.P1.Visibility = ShapeVisibility.Invisible;

                HFinitePoint point3;
                // The apex's third projection doubles as footprint_Pi here, so it stays visible
                // through both passes and is hidden with the footprints at the end.
                point3 = prism.BasePoints[0].P3;
                if (!pyr.IsPyramidPoint(point3) && !prism.IsPrismPoint(point3))
                    point3.Visibility = ShapeVisibility.Invisible;
                point3 = prism.BasePoints2[0].P3;
                if (!pyr.IsPyramidPoint(point3) && !prism.IsPrismPoint(point3))
                    point3.Visibility = ShapeVisibility.Invisible;
                // The loop checks first projections of all base points, even though the point3
                // variable above held third projections.
                for (int i = 0; i < prism.SidesCount; i++) {
                    point3 = prism.BasePoints[i].P1;
                    if (!pyr.IsPyramidPoint(point3) && !prism.IsPrismPoint(point3))
                        point3.Visibility = ShapeVisibility.Invisible;
                    point3 = prism.BasePoints2[i].P1;
                    if (!pyr.IsPyramidPoint(point3) && !prism.IsPrismPoint(point3))
                        point3.Visibility = ShapeVisibility.Invisible;
                }
            }
            #endregion

            // Main algorithm
            int k = 1;
            // Shared by both passes, exactly as in the μ–ν method.
            PunctureTable punctures = new PunctureTable(pyr, prism);
            mSOLVING_DATA = new SolvingData(cSystem, pyr, prism, punctures,
                new Strings.PyramidPrismComments(pyr, prism, mainLine, footprint_Mu, footprint_Pi));
            int order = 1;

            // Axis arguments here are YAxis, PtY, Center, XAxis, ZAxis. The second pass keeps the
            // first three and swaps the last two.
            ProcessOneWayHedraIntersection(pyr, prism, footprint_Mu, footprint_Pi, mINFO.Pen_Aux1, punctures,
                allShapes, toMakeVisible,
                cSystem.YAxis, cSystem.PtY, cSystem.Center, cSystem.XAxis, cSystem.ZAxis, ref order, ref k);
            // Set between the passes, never before the first, so the first pass runs with the
            // default Reverse value of the new SolvingData.
            mSOLVING_DATA.Reverse = true;
            ProcessOneWayHedraIntersection(prism, pyr, footprint_Pi, footprint_Mu, mINFO.Pen_Aux2, punctures,
                allShapes, toMakeVisible,
                cSystem.YAxis, cSystem.PtY, cSystem.Center, cSystem.ZAxis, cSystem.XAxis, ref order, ref k);

            // Final things
            MakeInvisible_ToMakeVisible(mainLine, toMakeVisible);
            MakeInvisible_ToMakeVisible(footprint_Mu, toMakeVisible);
            MakeInvisible_ToMakeVisible(footprint_Pi, toMakeVisible);

            // Make visible projection axes
            cSystem.XAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.YAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.ZAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.Center.Visibility = ShapeVisibility.Invisible;
            // PtZ[1] is hidden and queued here too, the same as in the μ–ν method.
            cSystem.PtZ[1].Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1]);

            // Runs last, after every visibility change and toMakeVisible entry has been made.
            FinishSolvingUp(allShapes);
        }

        #endregion

    }

}
