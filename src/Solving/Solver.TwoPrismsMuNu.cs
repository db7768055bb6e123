/*
 * For two prisms, builds two auxiliary lines m and n from the difference vectors between the first
 * and second base points of each prism, and records an explanatory frame for them. The
 * construction is one of five, chosen by exact zero tests on components of those vectors. Base
 * points and helper shapes that are not prism points are then hidden. The same puncture table, the
 * static solving data and two ref counters are shared by two passes of the one-way hedra
 * intersection: Mu against Nu, then Nu against Mu with Reverse set. Finally m, n and the
 * coordinate system are hidden and the solve is finished.
 */
using System.Collections.Generic;
using System.Linq;
using Weltalor.Misc;
using Weltalor.Replaying;
using Weltalor.Shapes;

using Vis = Weltalor.Shapes.ShapeVisibility;

namespace Weltalor.Solving
{
    public static partial class Solver
    {
        /// <summary>
        /// Adds every constructed shape to allShapes and queues shapes that must be shown again
        /// later in toMakeVisible; history is passed on to the second-projection helper. Assigns
        /// the static mSOLVING_DATA before the intersection passes, which read it.
        /// </summary>
        private static void Solving_2PrismsMuNu(Prism prismMu, Prism prismNu, CoordinateSystem cSystem, List<FullPoint> history, List<HShapeAbstract> allShapes,
            List<HShapeAbstract> toMakeVisible)
        {
            HLine m;
            HLine n;

            // Both vectors are taken only from index 0 of BasePoints and BasePoints2, so each
            // prism's direction is derived from its first base-point pair. The tests below compare
            // components with exact float equality, so a component such as 1e-7 counts as nonzero
            // and falls through to the general construction.
            var M = Point3D.Difference(prismMu.BasePoints[0].Coords, prismMu.BasePoints2[0].Coords);
            var N = Point3D.Difference(prismNu.BasePoints[0].Coords, prismNu.BasePoints2[0].Coords);

            // Naming: Mg and Ng are the two index-0 base points of prismMu, and Mag and Nag are
            // the two of prismNu.
            var Ng = prismMu.BasePoints2[0];
            var Mg = prismMu.BasePoints[0];
            var Nag = prismNu.BasePoints2[0];
            var Mag = prismNu.BasePoints[0];

            // Example: N = (0, 2, 0) and M = (1, 3, 4) enter here, fail M.Y == 0 and take the N.X
            // == 0 branch. With N = (1, 2, 3) and M = (1, 0, 4), the next else-if is taken
            // instead.
            if (N.Z == 0f)
            {
                m = HLine.CreateParallel(prismNu.PostLines[0], Mg.P, "m" + Chars.Alpha, mINFO.SystemInfo.Pen);
                allShapes.Add(m);

                // Xα is where m meets the X axis. Every sub-branch below draws n through this
                // point.
                var point_Xa = new HFinitePoint(m, cSystem.XAxis, "X" + Chars.Alpha, mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(point_Xa);

                if (M.Y == 0f)
                {
                    n = HLine.CreateParallel(prismMu.PostLines[0], point_Xa, "n" + Chars.Alpha, mINFO.SystemInfo.Pen);
                    allShapes.Add(n);

                    // The frame is created after the last line has been added, so allShapes.Last()
                    // is n.
                    Frame initialComments = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    initialComments.Comments = Solver.Strings.TwoPrisms.SigmaPlaneFoundBothParallel(Chars.Alpha.ToString(), prismMu, prismNu, m,
                        n, cSystem.XAxis, point_Xa);
                }
                else if (N.X == 0f)
                {
                    // Ng needs a second projection before P2 can be used as n's second point.
                    Solving_SetPoint2ndProjection(Ng, cSystem, history, allShapes);
                    HFinitePoint M2_ = Ng.P2;
                    // Appends a second name, so the same point is labelled for both base points.
                    M2_.Label += " ≡ N" + '′' + "g";

                    n = new HLine(point_Xa, M2_, "n" + Chars.Alpha, mINFO.SystemInfo.Pen);
                    allShapes.Add(n);

                    Frame initialComments = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    initialComments.Comments = Solver.Strings.TwoPrisms.SigmaPlaneFoundOneParallel(null, null, Chars.Alpha.ToString(), prismMu, prismNu,
                        M2_, m, n, cSystem.XAxis, point_Xa);
                }
                else
                {
                    // g′ is parallel to prismNu's first post line and passes through Ng.P; the new
                    // point N′g is found on it.
                    var line_n_ag = HLine.CreateParallel(prismNu.PostLines[0], prismMu.BasePoints2[0].P, "g" + '′', mINFO.SystemInfo.Pen);
                    allShapes.Add(line_n_ag);

                    // The second projections are needed to build the helper line and g2 on the
                    // next lines.
                    Solving_SetPoint2ndProjection(Mag, cSystem, history, allShapes);
                    Solving_SetPoint2ndProjection(Nag, cSystem, history, allShapes);
                    Solving_SetPoint2ndProjection(Ng, cSystem, history, allShapes);

                    // This unnamed helper line is never added to allShapes. Only its parallel g2
                    // through Ng.P2 is kept.
                    var line = new HLine(Mag.P2, Nag.P2, string.Empty, mINFO.SystemInfo.Pen);
                    var line_g2 = HLine.CreateParallel(line, Ng.P2, "g2", mINFO.SystemInfo.Pen);
                    // N′g is the intersection of g′ and g2. Together with Xα, it fixes n.
                    var point_N_ag_TransformTo_Y = new HFinitePoint(line_n_ag, line_g2, Chars.Primify("N'g"), mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                    allShapes.Add(line_g2, point_N_ag_TransformTo_Y);

                    n = new HLine(point_N_ag_TransformTo_Y, point_Xa, "n" + Chars.Alpha, mINFO.SystemInfo.Pen);
                    allShapes.Add(n);

                    Frame initialComments = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    // The prisms and the lines n and m are passed in swapped order here, unlike
                    // the sibling branch.
                    initialComments.Comments = Solver.Strings.TwoPrisms.SigmaPlaneFoundOneParallel(
                        line_n_ag, line_g2, Chars.Alpha.ToString(), prismNu, prismMu, point_N_ag_TransformTo_Y, n, m,
                        cSystem.XAxis, point_Xa);
                }
            }
            else if (M.Y == 0f)
            {
                // Mirrors the N.Z branch. Here n is built first, parallel to prismMu's first post
                // line through Mag.P, and m is derived from the Xα point on it.
                n = HLine.CreateParallel(prismMu.PostLines[0], Mag.P, "n" + Chars.Alpha, mINFO.SystemInfo.Pen);
                allShapes.Add(n);

                var point_Xa = new HFinitePoint(n, cSystem.XAxis, "X" + Chars.Alpha, mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(point_Xa);

                // This tests M.X, not N.X. No second projection is needed in this branch, because
                // it works with first projections (P1).
                if (M.X == 0f)
                {
                    HFinitePoint N2ag = Nag.P1;
                    N2ag.Label += " ≡ M" + '′' + "g";

                    m = new HLine(point_Xa, N2ag, "m" + Chars.Alpha, mINFO.SystemInfo.Pen);
                    allShapes.Add(m);

                    Frame initialComments = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    initialComments.Comments = Solver.Strings.TwoPrisms.SigmaPlaneFoundOneParallel(null, null, Chars.Alpha.ToString(), prismMu, prismNu,
                        N2ag, m, n, cSystem.XAxis, point_Xa);
                }
                else
                {
                    // g′ runs parallel to prismMu's first post line through Nag.P. g1 runs
                    // parallel to line Mg.P1–Ng.P1 through Nag.P1. Their intersection, together
                    // with Xα, gives m.
                    var line_m = HLine.CreateParallel(prismMu.PostLines[0], Nag.P, "g" + '′', mINFO.SystemInfo.Pen);
                    allShapes.Add(line_m);

                    var line = new HLine(Mg.P1, Ng.P1, string.Empty, mINFO.SystemInfo.Pen);
                    var line_g1 = HLine.CreateParallel(line, Nag.P1, "g1", mINFO.SystemInfo.Pen);
                    var point_M_ag_TransformTo_X = new HFinitePoint(line_m, line_g1, Chars.Primify("M'g"), mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                    allShapes.Add(line_g1, point_M_ag_TransformTo_X);

                    m = new HLine(point_M_ag_TransformTo_X, point_Xa, "m" + Chars.Alpha, mINFO.SystemInfo.Pen);
                    allShapes.Add(m);

                    Frame initialComments = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    initialComments.Comments = Solver.Strings.TwoPrisms.SigmaPlaneFoundOneParallel(line_m, line_g1,
                        Chars.Alpha.ToString(), prismMu, prismNu, point_M_ag_TransformTo_X, m, n, cSystem.XAxis,
                        point_Xa);

                    // ths whole line is invisible, but we have to mention it since
                    // the solver works with variables date determined by it
                    line_m.Visibility = Vis.Invisible;
                    // Like line_m, these are hidden only after the frame has been created, while
                    // remaining in allShapes.
                    line_g1.Visibility = Vis.Invisible;
                    point_M_ag_TransformTo_X.Visibility = Vis.Invisible;
                }
            }
            else
            {
                // General case: no tested component is zero. m is found with first projections and
                // n with second projections. Both use the same g′, parallel to prismNu's first
                // post line through Ng.P.
                var line_g_Prim = HLine.CreateParallel(prismNu.PostLines[0], Ng.P, Chars.Primify("g'"),
                    mINFO.SystemInfo.Pen);
                allShapes.Add(line_g_Prim);

                var line_ = new HLine(Mag.P1, Nag.P1, string.Empty, mINFO.SystemInfo.Pen);
                var line_g1_ = HLine.CreateParallel(line_, Ng.P1, "g1", mINFO.SystemInfo.Pen);
                // M′g is g′ ∩ g1, where g1 is parallel to Mag.P1–Nag.P1 through Ng.P1. m joins
                // Mg.P to it.
                var PointM1 = new HFinitePoint(line_g_Prim, line_g1_, Chars.Primify("M'g"), mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                m = new HLine(Mg.P, PointM1, "m" + Chars.Alpha, mINFO.SystemInfo.Pen);
                allShapes.Add(line_, line_g1_, PointM1, m);

                // Xa depends on m, so m must exist before it. n is then anchored at Xa.
                var Xa = new HFinitePoint(m, cSystem.XAxis, "X" + Chars.Alpha, mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(Xa);

                // The second projections of Ng, Nag and Mag must exist before line_2 and g2 read
                // their P2 points.
                Solving_SetPoint2ndProjection(Ng, cSystem, history, allShapes);
                Solving_SetPoint2ndProjection(Nag, cSystem, history, allShapes);

                Solving_SetPoint2ndProjection(Mag, cSystem, history, allShapes);

                var line_2 = new HLine(Mag.P2, Nag.P2, string.Empty, mINFO.SystemInfo.Pen);
                var line_g2_ = HLine.CreateParallel(line_2, Ng.P2, "g2", mINFO.SystemInfo.Pen);
                // Ng2 is g′ ∩ g2, the second-projection counterpart of M′g.
                var PointN2 = new HFinitePoint(line_g_Prim, line_g2_, "Ng2", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(line_2, line_g2_, PointN2);

                n = new HLine(Xa, PointN2, "n" + Chars.Alpha, mINFO.SystemInfo.Pen);
                allShapes.Add(n);

                Frame initialComments = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                initialComments.Comments = Solver.Strings.TwoPrisms.MainLine(line_g_Prim, line_g1_, line_g2_, Chars.Alpha.ToString(),
                    prismMu, prismNu, PointM1, PointN2, m, n, cSystem.XAxis, Xa);

                // auxiliary shapes are only used for calculations, so they are hidden
                if (!prismMu.IsPrismPoint(Ng.P2) && !prismNu.IsPrismPoint(Ng.P2))
                {
                    // Ng.P2 stays visible when it coincides with a point of either prism.
                    Ng.P2.Visibility = Vis.Invisible;
                }
                line_g2_.Visibility = Vis.Invisible;
                PointN2.Visibility = Vis.Invisible;
                // Relabels Mag's point with its primed name.
                Mag.P.Label = Mag.Name_Prime;
                line_2.Visibility = Vis.Invisible;
                line_g_Prim.Visibility = Vis.Invisible;
                line_.Visibility = Vis.Invisible;
                line_g1_.Visibility = Vis.Invisible;
                PointM1.Visibility = Vis.Invisible;
            }

            // Points of base polygons are extra and unwanted, so we make them "invisible"
            for (int i = 0; i < prismMu.SidesCount; i++)
            {
                // For each side index, checks both base points of prismMu. A point is hidden only
                // if neither prism claims it.
                HFinitePoint pt = prismMu.BasePoints[i].P1;
                if (!prismMu.IsPrismPoint(pt) && !prismNu.IsPrismPoint(pt))
                {
                    pt.Visibility = Vis.Invisible;
                }

                pt = prismMu.BasePoints2[i].P1;
                if (!prismMu.IsPrismPoint(pt) && !prismNu.IsPrismPoint(pt))
                {
                    pt.Visibility = Vis.Invisible;
                }
            }
            // The same check for prismNu, using its own SidesCount, so prisms with different side
            // counts are both fully covered.
            for (int i = 0; i < prismNu.SidesCount; i++)
            {
                HFinitePoint pt = prismNu.BasePoints[i].P1;
                if (!prismMu.IsPrismPoint(pt) && !prismNu.IsPrismPoint(pt))
                {
                    pt.Visibility = Vis.Invisible;
                }

                pt = prismNu.BasePoints2[i].P1;
                if (!prismMu.IsPrismPoint(pt) && !prismNu.IsPrismPoint(pt))
                {
                    pt.Visibility = Vis.Invisible;
                }
            }
            // ----------------------------------------------------------------

            // ----------------------------------------------------------------      
            int counter = 1;
            var punctureTable = new PunctureTable(prismMu, prismNu);
            // mSOLVING_DATA is static shared state read by the passes below, so it must be
            // assigned before them.
            mSOLVING_DATA = new SolvingData(cSystem, prismMu, prismNu, punctureTable, new Solver.Strings.TwoPrismsComments(prismMu, prismNu, m, n));

            // numerator and counter are passed by ref, so the second pass continues the numbering
            // where the first one stopped.
            int numerator = 1;
            ProcessOneWayHedraIntersection(prismMu, prismNu, m, n, mINFO.Pen_Aux1, punctureTable,
                allShapes, toMakeVisible, cSystem.XAxis, cSystem.PtX, cSystem.Center, cSystem.YAxis, cSystem.ZAxis, ref numerator, ref counter);
            // Set between the passes, so the first pass runs with Reverse as set here at
            // construction and the second with true. The second pass swaps the prisms, m and n,
            // the auxiliary pens, and the order of the Y and Z axes.
            mSOLVING_DATA.Reverse = true;
            ProcessOneWayHedraIntersection(prismNu, prismMu, n, m, mINFO.Pen_Aux2, punctureTable,
                allShapes, toMakeVisible, cSystem.XAxis, cSystem.PtX, cSystem.Center, cSystem.ZAxis, cSystem.YAxis, ref numerator, ref counter);
            // ----------------------------------------------------------------


            // make these two lines invisible
            m.Visibility = Vis.Invisible;
            // After the passes, m and n are hidden and queued in toMakeVisible.
            n.Visibility = Vis.Invisible;
            toMakeVisible.Add(m, n);
            // ----------------------------------------------------------------

            cSystem.Hide();
            // The coordinate system is hidden, then adds its own shapes to toMakeVisible.
            cSystem.Get_ToMakeVisible(toMakeVisible);
            // Called last, after all shapes have been added to allShapes and their visibility set.
            FinishSolvingUp(allShapes);
        }
    }
}
