/*
 * Builds the helper lines for the intersection of two prisms, records them as a replay frame, and
 * then runs the intersection search in both directions. Each method first derives lNormal (and, in
 * the Mu/Pi case, lMoveDir) from the prisms' first base points and post lines. It picks a
 * construction branch by which components of the prisms' direction vectors are zero, and hides the
 * helper shapes once they have been used. Both methods then hide unused base-point shapes, build a
 * PunctureTable, and store a new SolvingData in the shared mSOLVING_DATA. They call
 * ProcessOneWayHedraIntersection once per prism order, setting Reverse between the calls, and end
 * with FinishSolvingUp; shapes hidden during solving but needed again are queued in toMakeVisible.
 */
using System.Collections.Generic;
using System.Linq;
using Weltalor.Misc;
using Weltalor.Shapes;
using Weltalor.Replaying;
using System.Windows.Forms;
using System.Drawing;

namespace Weltalor.Solving
{
    public static partial class Solver
    {
        /// <summary>
        /// Handles two prisms of the Mu kind: only lNormal is derived, and null goes where the
        /// Mu/Pi case passes lMoveDir and the axis shapes.
        /// </summary>
        private static void Solving_2PrismsMuMu(Prism prism1, Prism prism2, CoordinateSystem cSystem, List<FullPoint> history, List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeVisible)
        {
            // A and A1 are the first points of prism1's two bases, taken from BasePoints2[0] and
            // BasePoints[0]; B and B1 are the same pair on prism2.
            FullPoint A = prism1.BasePoints2[0], A1 = prism1.BasePoints[0], B = prism2.BasePoints2[0], B1 = prism2.BasePoints[0];

            // g' runs parallel to prism2's first post line but passes through A, so it carries
            // prism2's direction through a point of prism1.
            HLine lMoveDir = HLine.CreateParallel(prism2.PostLines[0], prism1.BasePoints2[0].P, "g'", mINFO.SystemInfo.Pen);
            allShapes.Add(lMoveDir);

            // l2 joins the P1 shapes of prism2's two base points, l3 copies its direction through
            // A.P1, and Mg is the point where g' meets l3.
            HLine l2 = new HLine(B1.P1, B.P1, string.Empty, mINFO.SystemInfo.Pen);
            HLine l3 = HLine.CreateParallel(l2, A.P1, "g1", mINFO.SystemInfo.Pen);
            HFinitePoint Mg = new HFinitePoint(lMoveDir, l3, "Mg", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

            // lNormal joins A1 to Mg, so it is fixed by A1, A and prism2's direction; it is the
            // one helper line handed to both intersection passes.
            HLine lNormal = new HLine(A1.P, Mg, "m" + 'σ', mINFO.SystemInfo.Pen);
            allShapes.Add(l2, l3, Mg, lNormal);
            // A single replay frame records the whole construction, keyed to lNormal because
            // lNormal was the last shape added.
            Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);

            // l2 and Mg only serve to locate lNormal, so they are hidden after the frame; Mg is
            // queued in toMakeVisible so it can be shown again at the end.
            l2.Visibility = ShapeVisibility.Invisible; Mg.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(Mg);

            // Each P1 shape of prism1's base points is hidden unless IsPrismPoint reports it as a
            // point of either prism; both bases are checked, giving 2×SidesCount shapes.
            for (int i = 0; i < prism1.SidesCount; i++)
            {
                HFinitePoint fp;
                fp = prism1.BasePoints[i].P1;
                if (!prism1.IsPrismPoint(fp) && !prism2.IsPrismPoint(fp))
                { fp.Visibility = ShapeVisibility.Invisible; }
                fp = prism1.BasePoints2[i].P1;
                if (!prism1.IsPrismPoint(fp) && !prism2.IsPrismPoint(fp))
                { fp.Visibility = ShapeVisibility.Invisible; }
            }

            // Same rule for prism2, bounded by its own SidesCount.
            for (int i = 0; i < prism2.SidesCount; i++)
            {
                HFinitePoint fp;
                fp = prism2.BasePoints[i].P1;
                if (!prism1.IsPrismPoint(fp) && !prism2.IsPrismPoint(fp))
                { fp.Visibility = ShapeVisibility.Invisible; }
                fp = prism2.BasePoints2[i].P1;
                if (!prism1.IsPrismPoint(fp) && !prism2.IsPrismPoint(fp))
                { fp.Visibility = ShapeVisibility.Invisible; }
            }

            // FramesCount and tasksCount are passed by ref, so the second pass continues counting
            // from where the first one stopped.
            int FramesCount = 1;
            PunctureTable mPunctures = new PunctureTable(prism1, prism2);
            // mSOLVING_DATA is shared state read by the passes below, so it must be replaced
            // before the first ProcessOneWayHedraIntersection call; the commenter gets null
            // because this case builds no second line.
            mSOLVING_DATA = new SolvingData(cSystem, prism1, prism2, mPunctures, new Strings.TwoPrismsComments(prism1, prism2, lNormal, null));

            int tasksCount = 0;
            ProcessOneWayHedraIntersection(prism1, prism2, lNormal, null, mINFO.Pen_Aux1, mPunctures, allShapes, toMakeVisible,   null, null, cSystem.Center, null, null, ref tasksCount, ref FramesCount);
            // Reverse is set only after the first pass, so the first pass runs with the value a
            // new SolvingData starts with. The second pass, with the prisms swapped and Pen_Aux2,
            // sees Reverse set.
            mSOLVING_DATA.Reverse = true;
            ProcessOneWayHedraIntersection(prism2, prism1, lNormal, null, mINFO.Pen_Aux2, mPunctures, allShapes, toMakeVisible,   null, null, cSystem.Center, null, null, ref tasksCount, ref FramesCount);

            // lNormal stays on screen through both passes; after that it is hidden and queued to
            // be shown again.
            lNormal.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(lNormal);

            // The coordinate system is hidden and its shapes are added to toMakeVisible before
            // FinishSolvingUp runs over all shapes.
            cSystem.Hide(); cSystem.Get_ToMakeVisible(toMakeVisible);
            FinishSolvingUp(allShapes);
        }


        /// <summary>
        /// Handles one Mu prism and one Pi prism, building both lNormal and lMoveDir through the Y
        /// axis of cSystem; the branch taken depends on which components of the two direction
        /// vectors are zero.
        /// </summary>
        private static void Solving_2PrismsMuPi(Prism prismMu, Prism prismPi, CoordinateSystem cSystem, List<FullPoint> history, List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeVisible)
        {
            // gDir and mDir are the coordinate differences between the first points of each
            // prism's two bases, so a zero component means both points share that coordinate. For
            // example, prismPi points (1,2,4) and (3,5,4) give mDir.Z = 0 whichever way Difference
            // subtracts.
            Point3D
                gDir = Point3D.Difference(prismMu.BasePoints[0].Coords, prismMu.BasePoints2[0].Coords),
                mDir = Point3D.Difference(prismPi.BasePoints[0].Coords, prismPi.BasePoints2[0].Coords);

            FullPoint A = prismMu.BasePoints2[0], A1 = prismMu.BasePoints[0],
                B = prismPi.BasePoints2[0], B1 = prismPi.BasePoints[0];

            HLine lNormal, lMoveDir;

            Frame Frame;
            // When mDir.Z is zero, lNormal can be drawn directly parallel to prismPi's post line
            // through A1, and Yα is where it crosses the Y axis; the inner branches only decide
            // how lMoveDir is found.
            if (mDir.Z == 0)
            {
                lNormal = HLine.CreateParallel(prismPi.PostLines[0], A1.P, "m" + 'α', mINFO.SystemInfo.Pen);
                allShapes.Add(lNormal);

                HFinitePoint yAlpha = new HFinitePoint(lNormal, cSystem.YAxis, "Y" + 'α', mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(yAlpha);

                // When gDir.X is zero, lMoveDir is simply parallel to prismMu's post line through
                // Yα, so both lines come straight from the post lines.
                if (gDir.X == 0)
                {
                    lMoveDir = HLine.CreateParallel(prismMu.PostLines[0], yAlpha, "p" + 'α', mINFO.SystemInfo.Pen);
                    allShapes.Add(lMoveDir);

                    Frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    Frame.Comments = Strings.TwoPrisms.SigmaPlaneFoundBothParallel("" + 'α', prismMu, prismPi, lNormal, lMoveDir, cSystem.YAxis, yAlpha);
                }
                else if (mDir.Y == 0)
                {
                    // -- Solving p shape.

                    Solving_SetPoint3rdProjection(A, cSystem, history, allShapes);
                    // When mDir.Y is zero, A.P3, which Solving_SetPoint3rdProjection sets up,
                    // serves as the second point of lMoveDir, and its label is extended to mark
                    // that role.
                    HFinitePoint A3 = A.P3;
                    A3.Label += " ≡ P" + '′' + "g";

                    lMoveDir = new HLine(yAlpha, A3, "p" + 'α', mINFO.SystemInfo.Pen);
                    allShapes.Add(lMoveDir);

                    Frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    Frame.Comments = Strings.TwoPrisms.SigmaPlaneFoundOneParallel(null, null, "" + 'α', prismPi, prismMu, A3, lMoveDir, lNormal, cSystem.YAxis, yAlpha);
                }
                else
                {
                    // Otherwise g' is drawn parallel to prismPi's post line through A.P, and P3
                    // shapes are set up for B1, B and A.
                    HLine gPrime = HLine.CreateParallel(prismPi.PostLines[0], prismMu.BasePoints2[0].P, "g" + '′', mINFO.SystemInfo.Pen);
                    allShapes.Add(gPrime);

                    Solving_SetPoint3rdProjection(B1, cSystem, history, allShapes);
                    Solving_SetPoint3rdProjection(B, cSystem, history, allShapes);
                    Solving_SetPoint3rdProjection(A, cSystem, history, allShapes);

                    // l joins B1.P3 and B.P3, and g3 copies its direction through A.P3. PgPrime,
                    // where g' meets g3, fixes lMoveDir together with Yα.
                    HLine l = new HLine(B1.P3, B.P3, string.Empty, mINFO.SystemInfo.Pen);
                    HLine lGPrime = HLine.CreateParallel(l, A.P3, "g3", mINFO.SystemInfo.Pen);
                    HFinitePoint PgPrime = new HFinitePoint(gPrime, lGPrime, Misc.Chars.Primify("P'g"), mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                    allShapes.Add(lGPrime, PgPrime);

                    lMoveDir = new HLine(PgPrime, yAlpha, "p" + 'α', mINFO.SystemInfo.Pen);
                    allShapes.Add(lMoveDir);

                    Frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    // The frame comments receive gPrime and lGPrime here, whereas the shorter
                    // branch passes null for both.
                    Frame.Comments = Strings.TwoPrisms.SigmaPlaneFoundOneParallel(gPrime, lGPrime, "" + 'α', prismPi, prismMu, PgPrime, lMoveDir, lNormal, cSystem.YAxis, yAlpha);

                    // The helpers are hidden once the frame is recorded, and HideIfUnused is
                    // applied to the three P3 shapes this branch set up.
                    gPrime.Visibility = ShapeVisibility.Invisible; lGPrime.Visibility = ShapeVisibility.Invisible;
                    PgPrime.Visibility = ShapeVisibility.Invisible;

                    HideIfUnused(A.P3, prismMu, prismPi);
                    HideIfUnused(B.P3, prismMu, prismPi);
                    HideIfUnused(B1.P3, prismMu, prismPi);
                }
            }
            else if (gDir.X == 0)
            {
                // -- Shape of p

                lMoveDir = HLine.CreateParallel(prismMu.PostLines[0], B1.P, "p" + 'α', mINFO.SystemInfo.Pen);
                allShapes.Add(lMoveDir);

                // With mDir.Z nonzero but gDir.X zero, the roles turn around: lMoveDir comes
                // straight from prismMu's post line through B1.P, and Yα is read off lMoveDir
                // rather than off lNormal.
                HFinitePoint yAlpha = new HFinitePoint(lMoveDir, cSystem.YAxis, "Y" + 'α', mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(yAlpha);

                if (gDir.Y == 0)
                {
                    // When gDir.Y is also zero, B.P1 serves directly as the second point of
                    // lNormal, and its label is extended to mark that role.
                    HFinitePoint A11 = B.P1;
                    A11.Label += " ≡ M" + '′' + "g";

                    lNormal = new HLine(yAlpha, A11, "m" + 'α', mINFO.SystemInfo.Pen);
                    allShapes.Add(lNormal);

                    Frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    Frame.Comments = Strings.TwoPrisms.SigmaPlaneFoundOneParallel(null, null, "" + 'α', prismMu, prismPi, A11, lNormal, lMoveDir, cSystem.YAxis, yAlpha);
                }
                else
                {
                    // -- Solving m shape.

                    HLine gPrime = HLine.CreateParallel(prismMu.PostLines[0], B.P, "g" + '′', mINFO.SystemInfo.Pen);
                    // Otherwise g' runs parallel to prismMu's post line through B.P. l joins A1.P1
                    // and A.P1, g1 copies it through B.P1, and their crossing M1gPrime fixes
                    // lNormal together with Yα.
                    allShapes.Add(gPrime);

                    HLine l = new HLine(A1.P1, A.P1, string.Empty, mINFO.SystemInfo.Pen);
                    HLine lGPrime = HLine.CreateParallel(l, B.P1, "g1", mINFO.SystemInfo.Pen);
                    HFinitePoint M1gPrime = new HFinitePoint(gPrime, lGPrime, Misc.Chars.Primify("M'g"), mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                    allShapes.Add(lGPrime, M1gPrime);

                    lNormal = new HLine(M1gPrime, yAlpha, "m" + 'α', mINFO.SystemInfo.Pen);
                    allShapes.Add(lNormal);

                    Frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                    Frame.Comments = Strings.TwoPrisms.SigmaPlaneFoundOneParallel(gPrime, lGPrime, "" + 'α', prismMu, prismPi, M1gPrime, lNormal, lMoveDir, cSystem.YAxis, yAlpha);

                    // This branch sets up no P3 shapes, so only its three helpers need hiding.
                    gPrime.Visibility = ShapeVisibility.Invisible; lGPrime.Visibility = ShapeVisibility.Invisible;
                    M1gPrime.Visibility = ShapeVisibility.Invisible;
                }
            }
            else
            {
                // -- Solving mAlpha and pAlpha shapes.

                HLine lProjGPrime = HLine.CreateParallel(prismPi.PostLines[0], A.P, Misc.Chars.Primify("g'"), mINFO.SystemInfo.Pen);
                // In the general case neither shortcut applies. lNormal is built as in
                // Solving_2PrismsMuMu from A1 and Mg, and lMoveDir then comes from Yα and a second
                // crossing, Pg2, found with P3 shapes.
                allShapes.Add(lProjGPrime);

                HLine l2 = new HLine(B1.P1, B.P1, string.Empty, mINFO.SystemInfo.Pen);
                HLine l3 = HLine.CreateParallel(l2, A.P1, "g1", mINFO.SystemInfo.Pen);
                HFinitePoint Mg = new HFinitePoint(lProjGPrime, l3, Misc.Chars.Primify("M'g"), mINFO.SystemInfo.Pen.Color, mINFO.PointSize);

                lNormal = new HLine(A1.P, Mg, "m" + 'α', mINFO.SystemInfo.Pen);
                allShapes.Add(l2, l3, Mg, lNormal);

                // Yα, where lNormal crosses the Y axis, is the point shared by both lines.
                HFinitePoint YAlpha = new HFinitePoint(lNormal, cSystem.YAxis, "Y" + 'α', mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(YAlpha);

                Solving_SetPoint3rdProjection(A, cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(B, cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(B1, cSystem, history, allShapes);

                // l and g3 repeat the l2/l3 step on the P3 shapes, and Pg2 is where g3 meets the
                // same line lProjGPrime that gave Mg.
                HLine l = new HLine(B1.P3, B.P3, string.Empty, mINFO.SystemInfo.Pen);
                HLine lGPrime = HLine.CreateParallel(l, A.P3, "g3", mINFO.SystemInfo.Pen);
                HFinitePoint Pg2 = new HFinitePoint(lProjGPrime, lGPrime, "Pg2", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(l, lGPrime, Pg2);

                lMoveDir = new HLine(YAlpha, Pg2, "p" + 'α', mINFO.SystemInfo.Pen);
                allShapes.Add(lMoveDir);

                Frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
                Frame.Comments = Strings.TwoPrisms.MainLine(lProjGPrime, l3, lGPrime, "" + 'α', prismMu, prismPi, Mg, Pg2, lNormal, lMoveDir, cSystem.YAxis, YAlpha);

                // A.P3 is hidden unless it is a point of either prism.
                if (!prismMu.IsPrismPoint(A.P3) && !prismPi.IsPrismPoint(A.P3))
                { A.P3.Visibility = ShapeVisibility.Invisible; }

                lGPrime.Visibility = ShapeVisibility.Invisible; Pg2.Visibility = ShapeVisibility.Invisible;
                B1.P.Label = B1.Name_Prime;

                l.Visibility = ShapeVisibility.Invisible;
                lProjGPrime.Visibility = ShapeVisibility.Invisible; l2.Visibility = ShapeVisibility.Invisible; l3.Visibility = ShapeVisibility.Invisible; Mg.Visibility = ShapeVisibility.Invisible;
            }


            // As in Solving_2PrismsMuMu, each base point's P1 shape is hidden unless either prism
            // claims it; the four loops cover both bases of both prisms.
            for (int i = 0; i < prismMu.SidesCount; i++)
            {
                var fp = prismMu.BasePoints[i].P1;
                if (!prismMu.IsPrismPoint(fp) && !prismPi.IsPrismPoint(fp))
                {
                    fp.Visibility = ShapeVisibility.Invisible;
                }
            }
            for (int i = 0; i < prismMu.SidesCount; i++)
            {
                var fp = prismMu.BasePoints2[i].P1;
                if (!prismMu.IsPrismPoint(fp) && !prismPi.IsPrismPoint(fp))
                {
                    fp.Visibility = ShapeVisibility.Invisible;
                }
            }
            for (int i = 0; i < prismPi.SidesCount; i++)
            {
                var fp = prismPi.BasePoints[i].P1;
                if (!prismMu.IsPrismPoint(fp) && !prismPi.IsPrismPoint(fp))
                {
                    fp.Visibility = ShapeVisibility.Invisible;
                }
            }
            for (int i = 0; i < prismPi.SidesCount; i++)
            {
                var fp = prismPi.BasePoints2[i].P1;
                if (!prismMu.IsPrismPoint(fp) && !prismPi.IsPrismPoint(fp))
                {
                    fp.Visibility = ShapeVisibility.Invisible;
                }
            }


            // FramesCount and fraIni are passed by ref through both passes, so counting continues
            // across them.
            int FramesCount = 1;
            List<HShapeAbstract> XAuxShapes = new List<HShapeAbstract>(), YAuxShapes = new List<HShapeAbstract>();
            PunctureTable mPunctures;
            mPunctures = new PunctureTable(prismMu, prismPi);
            mSOLVING_DATA = new SolvingData(cSystem, prismMu, prismPi, mPunctures, new Strings.TwoPrismsComments(prismMu, prismPi, lNormal, lMoveDir));

            int fraIni = 1;
            mSOLVING_DATA.Commenter = new Strings.TwoPrismsComments(prismMu, prismPi, lNormal, lMoveDir);
            // The first pass takes prismMu with lNormal first and X before Z. The second swaps the
            // prisms, the two lines and the X/Z axes, and uses Pen_Aux2, with Reverse set in
            // between.
            ProcessOneWayHedraIntersection(prismMu, prismPi, lNormal, lMoveDir, mINFO.Pen_Aux1, mPunctures, allShapes, toMakeVisible,   cSystem.YAxis, cSystem.PtY, cSystem.Center,   cSystem.XAxis, cSystem.ZAxis, ref fraIni, ref FramesCount);
            mSOLVING_DATA.Reverse = true;
            ProcessOneWayHedraIntersection(prismPi, prismMu, lMoveDir, lNormal, mINFO.Pen_Aux2, mPunctures, allShapes, toMakeVisible,   cSystem.YAxis, cSystem.PtY, cSystem.Center,   cSystem.ZAxis, cSystem.XAxis, ref fraIni, ref FramesCount);

            // The axes, the centre and PtZ[1d] are hidden and queued to be shown again only after
            // the passes that take them as arguments.
            cSystem.XAxis.Visibility = ShapeVisibility.Invisible; cSystem.YAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.ZAxis.Visibility = ShapeVisibility.Invisible; cSystem.Center.Visibility = ShapeVisibility.Invisible;
            cSystem.PtZ[1d].Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1d]);

            foreach (HShapeAbstract shape in XAuxShapes)
            { shape.Visibility = ShapeVisibility.Invisible; }
            foreach (HShapeAbstract shape in YAuxShapes)
            { shape.Visibility = ShapeVisibility.Invisible; }
            // lNormal and lMoveDir are hidden and queued last, and then FinishSolvingUp runs over
            // every shape.
            lNormal.Visibility = ShapeVisibility.Invisible; lMoveDir.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(lNormal, lMoveDir);

            FinishSolvingUp(allShapes);
        }
    }
}
