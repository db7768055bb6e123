using System.Collections.Generic;
using System.Drawing;

using Weltalor.Misc;
using Weltalor.Replaying;
using Weltalor.Shapes;

namespace Weltalor.Solving
{
    /// <summary>
    /// Solver part, which contains Theorem3, related methods and classes
    /// </summary>
    public static partial class Solver
    {
        #region Method_Solving_2PyramidsMuPi
        /// <summary>
        /// Find intersection between 2 pyramids
        /// </summary>
        /// <param name="pyrMu">First pyramid</param>
        /// <param name="pyrPi">Second pyramid</param>
        /// <param name="cSystem">First pyramid's coordinate system</param>
        private static void Solving_2PyramidsMuPi(Pyramid pyrMu, Pyramid pyrPi, CoordinateSystem cSystem, List<FullPoint> history, List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeVisible)
        {
            Frame frm;
            HLine tPi_Mu = null;
            HPoint pMu_t, pPi_t;

            // The equality checks below compare these coordinates exactly. Apexes only nearly
            // aligned fall into the general branches.
            Point3D ptMu = pyrMu.Apex.Coords;
            Point3D ptPi = pyrPi.Apex.Coords;

            #region OutOfground
            // If the 2 pyramid tops have the same X and Z
            // Example: At first they're standing on the ground
            // But then one's moved Left and the other to the Right
            // In this case, we don't have a third projection, we have to calculate
            // the MAIN LINE from the tops
            // We also don't have to show M'n and P'n, because line MuPi won't
            // intersect any system axis 
            // but they're still the same in point they stay on
            if (ptMu.X == ptPi.X && ptMu.Z == ptPi.Z)
            {
                // The apexes differ only in Y, so t′ meets neither μ nor π and there are no trace
                // points. pMu_t and pPi_t stay unassigned, and the return is required because the
                // solving section below uses both.
                tPi_Mu = new HLine(pyrMu.Apex.P, pyrPi.Apex.P, "t′", mINFO.SystemInfo.Pen);
                allShapes.Add(tPi_Mu);

                //Add comment
                frm = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                frm.Comments = "Построяваме правата " + tPi_Mu.Label + " ≡ " +
                    pyrPi.Apex.Name + "′" + pyrMu.Apex.Name + "′" +
                    ", но виждаме, че тя не пресича координатните равнини μ и π. " +
                    "Това означава, че двете стъпки на " + tPi_Mu.Label + " върху μ и π " +
                    "са безкрайната точка на " + tPi_Mu.Label + ". " +
                    "В този случай пирамидите не се пресичат.";
                
                //All done, no result for now, exit
                return;
            }
            #endregion

            // If both X's and Z's of the pyramid's tops are different
            // This is the general case, where the MAIN LINE has two finite traces
            if (ptMu.X != ptPi.X && ptMu.Z != ptPi.Z)
            {
                #region CommonPoint

                // We have to calculate Point3 and introduce intersection with Y
                // HMU3 & HPI3 - 3rd projection
                tPi_Mu = new HLine(pyrMu.Apex.P, pyrPi.Apex.P, "t′", mINFO.SystemInfo.Pen);
                allShapes.Add(tPi_Mu);

                HLine t1 = new HLine(pyrMu.Apex.P1, pyrPi.Apex.P1, "t1", mINFO.SystemInfo.Pen);
                // M′t is where t′ crosses t1, the line through the first projections of the
                // apexes.
                pMu_t = new HFinitePoint(tPi_Mu, t1, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(t1);
                allShapes.Add(pMu_t);

                // Both third projections must exist before t3 is built from P3 of each apex.
                Solving_SetPoint3rdProjection(pyrMu.Apex, cSystem, history, allShapes);
                Solving_SetPoint3rdProjection(pyrPi.Apex, cSystem, history, allShapes);

                HLine t3 = new HLine(pyrMu.Apex.P3, pyrPi.Apex.P3, "t3", mINFO.SystemInfo.Pen);
                // P′t is where t′ crosses t3, the line through the third projections.
                pPi_t = new HFinitePoint(tPi_Mu, t3, "P′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                allShapes.Add(t3);
                allShapes.Add(pPi_t);

                //Add comment
                frm = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                frm.Comments = Strings.TwoPyramids.MainLine(tPi_Mu, t1, t3, pyrMu, pyrPi, pMu_t, pPi_t);
                
                //Set style
                tPi_Mu.ConvertLine2Segment();
                t1.Visibility = t3.Visibility = ShapeVisibility.Invisible;
                pyrMu.Apex.P3.Visibility = ShapeVisibility.Invisible;
                pyrPi.Apex.P3.Visibility = ShapeVisibility.Invisible;
                // A first projection of an apex is hidden only when it is not a point of either
                // pyramid. A shared vertex stays visible.
                if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrPi.IsPyramidPoint(pyrMu.Apex.P1))
                    pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                if (!pyrMu.IsPyramidPoint(pyrPi.Apex.P1) && !pyrPi.IsPyramidPoint(pyrPi.Apex.P1))
                    pyrPi.Apex.P1.Visibility = ShapeVisibility.Invisible;
                #endregion
            }

            // This is the unbound MAIN LINE, when their X's match, but Z's are different
            else if (ptMu.X == ptPi.X && ptMu.Z != ptPi.Z)
            {
                #region SameAbscissa

                // If Y also different, then we have to calculate 
                // Point1 and introduce intersection with Y
                if (ptMu.Y != ptPi.Y)
                {
                    tPi_Mu = new HLine(pyrMu.Apex.P, pyrPi.Apex.P, "t′", mINFO.SystemInfo.Pen);
                    allShapes.Add(tPi_Mu);

                    HLine t1 = new HLine(pyrMu.Apex.P1, pyrPi.Apex.P1, "t1", mINFO.SystemInfo.Pen);
                    pMu_t = new HFinitePoint(tPi_Mu, t1, "M′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                    allShapes.Add(t1);
                    allShapes.Add(pMu_t);

                    // Now calculate P∞t
                    // Draw a parallel line through Mu/Pi and tPiMu, find where it interhects OY
                    // But, first: make sure we draw the new line up the correct side
                    Point infPtMu;
                    // Pick the apex with the smaller screen Y and step a tenth of t′'s direction
                    // away from it, always toward smaller screen Y (upward, since Windows Forms Y
                    // grows downward). For example, with DX = 40 and DY = 30 the point is apex
                    // minus (4, 3). With DY = -30 it is apex plus (4, -3). Either way the infinite
                    // point is drawn upward along t′.
                    if (pyrMu.Apex.P.Y < pyrPi.Apex.P.Y)
                    {
                        if (tPi_Mu.DY < 0)
                            infPtMu = Point.Round(new PointF(pyrMu.Apex.P.X + tPi_Mu.DX * 0.1f, pyrMu.Apex.P.Y + tPi_Mu.DY * 0.1f));
                        else
                            infPtMu = Point.Round(new PointF(pyrMu.Apex.P.X - tPi_Mu.DX * 0.1f, pyrMu.Apex.P.Y - tPi_Mu.DY * 0.1f));
                    }
                    else
                    {
                        if (tPi_Mu.DY < 0)
                            infPtMu = Point.Round(new PointF(pyrPi.Apex.P.X + tPi_Mu.DX * 0.1f, pyrPi.Apex.P.Y + tPi_Mu.DY * 0.1f));
                        else
                            infPtMu = Point.Round(new PointF(pyrPi.Apex.P.X - tPi_Mu.DX * 0.1f, pyrPi.Apex.P.Y - tPi_Mu.DY * 0.1f));
                    }

                    pPi_t = new HInfinitePoint(tPi_Mu, infPtMu, "P′∞t", mINFO.SystemInfo.Pen.Color);
                    allShapes.Add(pPi_t);

                    //Add comment
                    frm = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                    frm.Comments = Strings.TwoPyramids.MainLineParallel(tPi_Mu, t1, null, pyrMu, pyrPi, pMu_t, pPi_t);
                    
                    //Set style
                    tPi_Mu.SetRayStyle((HFinitePoint)pMu_t, cSystem.ZAxis, System.Drawing.Pens.Transparent, false);
                    t1.Visibility = ShapeVisibility.Invisible;
                    if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrPi.IsPyramidPoint(pyrMu.Apex.P1))
                        pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                    if (!pyrMu.IsPyramidPoint(pyrPi.Apex.P1) && !pyrPi.IsPyramidPoint(pyrPi.Apex.P1))
                        pyrPi.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }
                else
                {
                    //If Y also the same
                    //Then M2 is intersection of t' and X
                    //    and P2 ----- || -------------- Y
                    
                    //Take existing Mu-Pi line, remove it's label and set it's style
                    tPi_Mu = pyrMu.Apex.P.GetAncestorLine(0);
                    tPi_Mu.Label = "t′";
                    tPi_Mu.SetAllStyles(mINFO.SystemInfo.Pen);
                    tPi_Mu.Visibility = ShapeVisibility.Visible;

                    pMu_t = pyrMu.Apex.P1;
                    pMu_t.Label += " ≡ M′t";

                    // This constant point is only the second argument for P′∞t, taken just right
                    // of P1 near the top edge, not a computed trace.
                    pPi_t = new HInfinitePoint(tPi_Mu, new Point((int)pyrMu.Apex.P1.X + 10, 20), "P′∞t", mINFO.SystemInfo.Pen.Color);
                    allShapes.Add(pPi_t);

                    //Add comment
                    frm = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                    frm.Comments = Strings.TwoPyramids.MainLinePerpendicular(tPi_Mu, null, null, pyrMu, pyrPi, pMu_t, pPi_t);

                    // The frame above has already captured the combined "… ≡ M′t" label. From here
                    // on the point shows only "M′t".
                    pMu_t.Label = "M′t";
                    //Set style
                    tPi_Mu.SetRayStyle((HFinitePoint)pMu_t, cSystem.ZAxis, System.Drawing.Pens.Transparent, false);
                    // P1 is reused here as M′t, so it must not be hidden with the other first
                    // projections. Hiding it would also hide the trace point the solving passes
                    // rely on.
                    if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrPi.IsPyramidPoint(pyrMu.Apex.P1) && (pyrMu.Apex.P1 != pMu_t))
                        pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                    if (!pyrMu.IsPyramidPoint(pyrPi.Apex.P1) && !pyrPi.IsPyramidPoint(pyrPi.Apex.P1) && (pyrPi.Apex.P1 != pMu_t))
                        pyrPi.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }
            }
            else
                #endregion

            #region Common
            {
                //Else, means X's are always different
                tPi_Mu = new HLine(pyrMu.Apex.P, pyrPi.Apex.P, "t′", mINFO.SystemInfo.Pen);
                allShapes.Add(tPi_Mu);

                // Now, sort if Ys'are the same
                if (ptMu.Y != ptPi.Y)
                {
                    #region Set-up
                    // The third projections must exist before t3. Second projections are set only
                    // after P′t is found.
                    Solving_SetPoint3rdProjection(pyrMu.Apex, cSystem, history, allShapes);
                    Solving_SetPoint3rdProjection(pyrPi.Apex, cSystem, history, allShapes);

                    HLine t3 = new HLine(pyrMu.Apex.P3, pyrPi.Apex.P3, "t3", mINFO.SystemInfo.Pen);
                    pPi_t = new HFinitePoint(tPi_Mu, t3, "P′t", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
                    allShapes.Add(t3);
                    allShapes.Add(pPi_t);

                    // Now set-up Point2
                    Solving_SetPoint2ndProjection(pyrMu.Apex, cSystem, history, allShapes);
                    Solving_SetPoint2ndProjection(pyrPi.Apex, cSystem, history, allShapes);

                    Point infPtMu;
                    // Same upward direction choice as in the same-abscissa case, here used for
                    // M′∞t instead of P′∞t.
                    if (pyrMu.Apex.P.Y < pyrPi.Apex.P.Y)
                    {
                        if (tPi_Mu.DY < 0)
                            infPtMu = Point.Round(new PointF(pyrMu.Apex.P.X + tPi_Mu.DX * 0.1f, pyrMu.Apex.P.Y + tPi_Mu.DY * 0.1f));
                        else
                            infPtMu = Point.Round(new PointF(pyrMu.Apex.P.X - tPi_Mu.DX * 0.1f, pyrMu.Apex.P.Y - tPi_Mu.DY * 0.1f));
                    }
                    else
                    {
                        if (tPi_Mu.DY < 0)
                            infPtMu = Point.Round(new PointF(pyrPi.Apex.P.X + tPi_Mu.DX * 0.1f, pyrPi.Apex.P.Y + tPi_Mu.DY * 0.1f));
                        else
                            infPtMu = Point.Round(new PointF(pyrPi.Apex.P.X - tPi_Mu.DX * 0.1f, pyrPi.Apex.P.Y - tPi_Mu.DY * 0.1f));
                    }

                    pMu_t = new HInfinitePoint(tPi_Mu, infPtMu, "M′∞t", mINFO.SystemInfo.Pen.Color);
                    allShapes.Add(pMu_t);
                    #endregion

                    //Add comment
                    frm = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                    frm.Comments = Strings.TwoPyramids.MainLineParallel(tPi_Mu, null, t3, pyrMu, pyrPi, pMu_t, pPi_t);
                    
                    //Set styles
                    tPi_Mu.ConvertLine2Segment();
                    t3.Visibility = ShapeVisibility.Invisible;
                    pyrMu.Apex.P3.Visibility = ShapeVisibility.Invisible;
                    pyrPi.Apex.P3.Visibility = ShapeVisibility.Invisible;
                    if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrPi.IsPyramidPoint(pyrMu.Apex.P1))
                        pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                    if (!pyrMu.IsPyramidPoint(pyrPi.Apex.P1) && !pyrPi.IsPyramidPoint(pyrPi.Apex.P1))
                        pyrPi.Apex.P1.Visibility = ShapeVisibility.Invisible;

                }
                else // Y's are the same
                {

                    // MU t Y
                    Solving_SetPoint3rdProjection(pyrMu.Apex, cSystem, history, allShapes);
                    // With equal Y, the third projection of Mu's apex is itself the trace P′t, so
                    // no new point is created and the existing label is extended.
                    pPi_t = pyrMu.Apex.P3;
                    pPi_t.Label += " ≡ P′t";

                    // Same as above, a fixed point given as the second argument for the infinite
                    // M′∞t.
                    pMu_t = new HInfinitePoint(tPi_Mu, new Point(20, 20), "M′∞t", mINFO.SystemInfo.Pen.Color);
                    allShapes.Add(pMu_t);

                    //Add comment
                    frm = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                    frm.Comments = Strings.TwoPyramids.MainLinePerpendicular(tPi_Mu, null, null, pyrMu, pyrPi, pMu_t, pPi_t);

                    // Set the points below
                    if (!pyrMu.IsPyramidPoint(pyrMu.Apex.P1) && !pyrPi.IsPyramidPoint(pyrMu.Apex.P1))
                        pyrMu.Apex.P1.Visibility = ShapeVisibility.Invisible;
                    if (!pyrMu.IsPyramidPoint(pyrPi.Apex.P1) && !pyrPi.IsPyramidPoint(pyrPi.Apex.P1))
                        pyrPi.Apex.P1.Visibility = ShapeVisibility.Invisible;
                }
            }
            #endregion
            
            #region Solving, explaining, frames

            // t′ is hidden during the solving passes and listed in toMakeVisible with the other
            // helpers.
            tPi_Mu.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(tPi_Mu);

            int firstFrame = 1;
            List<HShapeAbstract> MuUsed = new List<HShapeAbstract>();
            List<HShapeAbstract> PiUsed = new List<HShapeAbstract>();

            PunctureTable pTable = new PunctureTable(pyrMu, pyrPi);
            // The solving data must be set before the passes below, which run on the same cSystem,
            // pyramids and puncture table.
            mSOLVING_DATA = new SolvingData(cSystem, pyrMu, pyrPi, pTable, null);

            // sC and firstFrame are passed by ref, so the second pass continues from the values
            // the first pass left.
            int sC = 1;
            Pen Aux1 = mINFO.Pen_Aux1;
            Pen Aux2 = mINFO.Pen_Aux2;
            // From Pi to Mu
            ProcessOneWayHedraIntersection(pyrMu, pyrPi, pMu_t, pPi_t, Aux1, pTable, allShapes, toMakeVisible,
                cSystem.YAxis, cSystem.PtY, cSystem.Center, cSystem.XAxis, cSystem.ZAxis, ref sC, ref firstFrame);
            // From Mu to Pi
            ProcessOneWayHedraIntersection(pyrPi, pyrMu, pPi_t, pMu_t, Aux2, pTable, allShapes, toMakeVisible,
                cSystem.YAxis, cSystem.PtY, cSystem.Center, cSystem.ZAxis, cSystem.XAxis, ref sC, ref firstFrame);

            // Hide the trace points of the MAIN LINE
            pMu_t.Visibility = ShapeVisibility.Invisible;
            pPi_t.Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(pMu_t, pPi_t);

            // Also, hide System points
            cSystem.XAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.YAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.ZAxis.Visibility = ShapeVisibility.Invisible;
            cSystem.Center.Visibility = ShapeVisibility.Invisible;
            cSystem.PtZ[1].Visibility = ShapeVisibility.Invisible;
            toMakeVisible.Add(cSystem.XAxis, cSystem.YAxis, cSystem.ZAxis, cSystem.Center, cSystem.PtZ[1]);

            // Hide arcs, which are already hidden
            foreach (HShapeAbstract h in MuUsed)
                h.Visibility = ShapeVisibility.Invisible;
            foreach (HShapeAbstract h in PiUsed)
                h.Visibility = ShapeVisibility.Invisible;

            FinishSolvingUp(allShapes);
            #endregion

        }

        #endregion
    }
}
