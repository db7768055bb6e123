/*
 * Builds the coordinate base for one of five projections, then builds two hedra and solves the
 * lines between them, adding every shape it makes to the caller's list. SolveIt stores its input
 * and the drawing centre in static fields, because the Create*Base builders read those fields
 * rather than taking them as parameters. It fixes both hedra against the chosen system, creates
 * them, records a replay frame and labels shared prime points. It then asks each hedron which
 * plane it rests on and sends the pair to a routine that fills a list of lines. Those lines are
 * made visible once the routine returns.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using Weltalor.Shapes;
using Weltalor.Misc;
using Weltalor.Replaying;

namespace Weltalor.Solving
{

    public static partial class Solver
    {
        private const char mMainPlaneName = 'α';

        /// <summary>
        /// Set at the start of each SolveIt call and read by every base builder for pen, colour and
        /// point size; because it is static, a later call replaces it.
        /// </summary>
        private static SolvingInfoCollection mINFO;
        /// <summary>
        /// Drawing-area centre from the latest SolveIt call; every base builder places the origin O
        /// here.
        /// </summary>
        private static PointF mCENTER;
        private static SolvingData mSOLVING_DATA;

        /// <summary>
        /// allShapes grows in creation order throughout, and each replay frame below is anchored on
        /// its last element at that moment.
        /// </summary>
        public static void SolveIt(SolvingInfoCollection info, PointF drAreaCenter, List<HShapeAbstract> allShapes)
        {
            // Both assignments must come before the switch, since the Create*Base methods read
            // these fields and would otherwise see the values from the previous call.
            mINFO = info;
            mCENTER = drAreaCenter;

            //create coordinate system
            CoordinateSystem system;
            // A projection with no case reaches default and throws before either hedron is
            // touched; with a matching case, the base shapes are already in allShapes when the
            // hedra are fixed.
            switch(info.SystemInfo.Projection)
            {
                case Projection.Cabinet:
                    system = CreateCabinetBase(info.SystemInfo.Scale, allShapes);
                    break;

                case Projection.Cavalier:
                    system = CreateCavalierBase(info.SystemInfo.Scale, allShapes);
                    break;

                case Projection.Isometric:
                    system = CreateIsometryBase(info.SystemInfo.Scale, allShapes);
                    break;

                case Projection.Military:
                    system = CreateMilitaryBase(info.SystemInfo.Scale, allShapes);
                    break;

                case Projection.Dimetry:
                    system = CreateDimetryBase(info.SystemInfo.Scale, allShapes);
                    break;

                default:
                    throw new Exception();
            }
            // Both starters are fixed against the system before either hedron is created, so the
            // axis adjustments from both are in place when CreatePyramid or CreatePrism runs.
            HedronStarter hedron1 = new HedronStarter(mINFO.Hedron1);
            HedronStarter hedron2 = new HedronStarter(mINFO.Hedron2);

            //FIX AND ACQUIRE HEIGHT (fix and acquire height)
            system.FixAndAcquireHedronAndFixAxesNegativeSides(hedron1, allShapes);
            system.FixAndAcquireHedronAndFixAxesNegativeSides(hedron2, allShapes);

            // Start points filled by the create calls and handed on to the solving routine; 40 is
            // only the initial capacity.
            List<FullPoint> lineStarts = new List<FullPoint>(40);

            //common declarations
            Frame fr;

            // The three branches cover two pyramids, one of each kind, and two prisms; if a type
            // matches neither value, no branch runs and only the base and fixing steps take
            // effect.
            if (hedron1.Type == SolvingInfoCollection.HedraType.Pyramid && hedron2.Type == SolvingInfoCollection.HedraType.Pyramid)
            {
                #region BOTH PYRAMIDS

                Pyramid pyramid1 = CreatePyramid(hedron1, system, allShapes, lineStarts);
                Pyramid pyramid2 = CreatePyramid(hedron2, system, allShapes, lineStarts);

                // Taken after both pyramids are created, so the frame is anchored on the last
                // shape their creation appended.
                fr = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                fr.Comments = Strings.HedraCreatedComment();

                #region set label to prime points of side 1 of pyramid 1

                // A point gets its prime name only when P and P1 are the same instance; when they
                // differ, the label stays as the create call left it.
                if (object.ReferenceEquals(pyramid1.Apex.P, pyramid1.Apex.P1))
                    pyramid1.Apex.P.Label = pyramid1.Apex.Name_Prime;

                for (int i = 0; i < pyramid1.SidesCount; i++)
                {
                    if (object.ReferenceEquals(pyramid1[i].P, pyramid1[i].P1))
                        pyramid1[i].P.Label = pyramid1[i].Name_Prime;
                }
                #endregion

                #region set label to prime points of side 1 of pyramid 2

                if (object.ReferenceEquals(pyramid2.Apex.P, pyramid2.Apex.P1))
                    pyramid2.Apex.P.Label = pyramid2.Apex.Name_Prime;

                for (int i = 0; i < pyramid2.SidesCount; i++)
                {
                    if (object.ReferenceEquals(pyramid2[i].P, pyramid2[i].P1))
                        pyramid2[i].P.Label = pyramid2[i].Name_Prime;
                }
                #endregion

                // Coordinate helper points are hidden only once both hedra exist, and after the
                // labels are set.
                system.HideCoordinatePoints(pyramid1, pyramid2);

                system.HotSpot.Visibility = ShapeVisibility.LineVisible;

                //solving lines for every pair of hedra is different and depends on the position of the hedron
                List<HShapeAbstract> lines = new List<HShapeAbstract>(16);

                // The plane each pyramid rests on picks the routine; for example, pyramid1 on Nu
                // with pyramid2 on Mu calls the MuNu routine with the arguments swapped, so the Mu
                // pyramid always comes first.
                var hplane1 = pyramid1.WhichPlane();
                var hplane2 = pyramid2.WhichPlane();

                // Pairs with no matching call, such as Nu with Nu or Pi with Nu, do nothing and
                // leave lines empty, so nothing is made visible below.
                switch (hplane1)
                {
                    case Solving_Plane.Mu:
                        if (hplane2 == Solving_Plane.Pi)
                            Solving_2PyramidsMuPi(pyramid1, pyramid2, system, lineStarts, allShapes, lines);

                        if (hplane2 == Solving_Plane.Nu)
                            Solving_2PyramidsMuNu(pyramid1, pyramid2, system, lineStarts, allShapes, lines);

                        if (hplane2 == Solving_Plane.Mu)
                            Solving_2PyramidsMuMu(pyramid1, pyramid2, system, lineStarts, allShapes, lines);
                        break;

                    case Solving_Plane.Nu:
                        if (hplane2 == Solving_Plane.Mu)
                            Solving_2PyramidsMuNu(pyramid2, pyramid1, system, lineStarts, allShapes, lines);
                        break;

                    case Solving_Plane.Pi:
                        if (hplane2 == Solving_Plane.Mu)
                            Solving_2PyramidsMuPi(pyramid2, pyramid1, system, lineStarts, allShapes, lines);
                        break;
                }

                // Whatever the solving routine added is shown only here, after it returns.
                foreach (var item in lines)
                    item.Visibility = ShapeVisibility.Visible;

                #endregion
            }
            else if (hedron1.Type == SolvingInfoCollection.HedraType.Pyramid || hedron2.Type == SolvingInfoCollection.HedraType.Pyramid) //one is pyramid one the other is prism
            {

                #region ONE PYRAMID ONE PRISM

                // Orders the pair so the pyramid is the first argument of the mixed routines,
                // whichever slot it came from.
                HedronStarter prism, pyramid;
                if (hedron1.Type == SolvingInfoCollection.HedraType.Pyramid)
                {
                    pyramid = hedron1;
                    prism = hedron2;
                }
                else
                {
                    pyramid = hedron2;
                    prism = hedron1;
                }

                // Prism first, then pyramid: this order decides which shape ends up last in
                // allShapes and so anchors the frame below.
                Prism pPrism = CreatePrism(prism, system, allShapes, lineStarts);
                Pyramid pPyramid = CreatePyramid(pyramid, system, allShapes, lineStarts);

                fr = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                fr.Comments = Strings.HedraCreatedComment();

                #region set label to prime points of side 1, apex was created in CreatePyramid()

                if (object.ReferenceEquals(pPyramid.Apex.P, pPyramid.Apex.P1))
                    pPyramid.Apex.P.Label = pPyramid.Apex.Name_Prime;

                for (int i = 0; i < pPyramid.SidesCount; i++)
                {
                    if (object.ReferenceEquals(pPyramid[i].P, pPyramid[i].P1))
                        pPyramid[i].P.Label = pPyramid[i].Name_Prime;
                }
                #endregion

                #region set label to prime points of side 1 of prism

                // Prism sides are labeled by the same same-instance rule; there is no apex to
                // check.
                for (int i = 0; i < pPrism.SidesCount; i++)
                {
                    if (object.ReferenceEquals(pPrism[i].P, pPrism[i].P1))
                        pPrism[i].P.Label = pPrism[i].Name_Prime;
                }
                #endregion

                system.HideCoordinatePoints(pPyramid, pPrism);

                system.HotSpot.Visibility = ShapeVisibility.LineVisible;

                //solving lines for every pair of hedra is different and depends on the position of the hedron
                List<HShapeAbstract> lines = new List<HShapeAbstract>(16);

                var hplane1 = pPyramid.WhichPlane();
                var hplane2 = pPrism.WhichPlane();

                // Here Nu-Mu and Pi-Mu have their own routines instead of swapping arguments,
                // which keeps the pyramid first; any pair where neither is Mu calls nothing.
                switch(hplane1)
                {
                    case Solving_Plane.Mu:
                        switch(hplane2)
                        {
                            case Solving_Plane.Mu:
                                Solving_PyramidPrismMuMu(pPyramid, pPrism, system, lineStarts, allShapes, lines);
                                break;
                            case Solving_Plane.Nu:
                                Solving_PyramidPrismMuNu(pPyramid, pPrism, system, lineStarts, allShapes, lines);
                                break;
                            case Solving_Plane.Pi:
                                Solving_PyramidPrismMuPi(pPyramid, pPrism, system, lineStarts, allShapes, lines);
                                break;
                        }
                        break;

                    case Solving_Plane.Nu:
                        if (hplane2 == Solving_Plane.Mu)
                            Solving_PyramidPrismNuMu(pPyramid, pPrism, system, lineStarts, allShapes, lines);
                        break;

                    case Solving_Plane.Pi:
                        if (hplane2 == Solving_Plane.Mu)
                            Solving_PyramidPrismPiMu(pPyramid, pPrism, system, lineStarts, allShapes, lines);
                        break;
                }

                foreach (var item in lines)
                    item.Visibility = ShapeVisibility.Visible;
                #endregion
            }
            else if (hedron1.Type == SolvingInfoCollection.HedraType.Prism && hedron2.Type == SolvingInfoCollection.HedraType.Prism)
            {
                #region BOTH PRISMS

                Prism prism1 = CreatePrism(hedron1, system, allShapes, lineStarts);
                Prism prism2 = CreatePrism(hedron2, system, allShapes, lineStarts);

                fr = Replayer.CreateFrame_NoNode(allShapes[allShapes.Count - 1], allShapes);
                fr.Comments = Strings.HedraCreatedComment();

                #region set label to prime points of side 1 of prism 1

                for (int i = 0; i < prism1.SidesCount; i++)
                {
                    if (object.ReferenceEquals(prism1[i].P, prism1[i].P1))
                        prism1[i].P.Label = prism1[i].Name_Prime;
                }
                #endregion

                #region set label to prime points of side 1 of prism 2

                for (int i = 0; i < prism2.SidesCount; i++)
                {
                    if (object.ReferenceEquals(prism2[i].P, prism2[i].P1))
                        prism2[i].P.Label = prism2[i].Name_Prime;
                }
                #endregion 
                    
                system.HideCoordinatePoints(prism1, prism2);

                system.HotSpot.Visibility = ShapeVisibility.LineVisible;

                //solving lines for every pair of hedra is different and depends on the position of the hedron
                List<HShapeAbstract> lines = new List<HShapeAbstract>(16);

                var hplane1 = prism1.WhichPlane();
                var hplane2 = prism2.WhichPlane();

                // When prism1 is on Mu, every value of hplane2 other than Mu or Pi goes to MuNu,
                // so MuNu is the fallback on this side.
                switch (hplane1)
                {
                    case Solving_Plane.Mu:
                        if (hplane2 == Solving_Plane.Mu)
                            Solving_2PrismsMuMu(prism1, prism2, system, lineStarts, allShapes, lines);

                        else if (hplane2 == Solving_Plane.Pi)
                            Solving_2PrismsMuPi(prism1, prism2, system, lineStarts, allShapes, lines);
                        else
                            Solving_2PrismsMuNu(prism1, prism2, system, lineStarts, allShapes, lines);

                        break;

                    // Swapped arguments keep the Mu prism first, as in the two-pyramid case.
                    case Solving_Plane.Nu:
                        if (hplane2 == Solving_Plane.Mu)
                            Solving_2PrismsMuNu(prism2, prism1, system, lineStarts, allShapes, lines);

                        break;

                    case Solving_Plane.Pi:
                        if (hplane2 == Solving_Plane.Mu)
                            Solving_2PrismsMuPi(prism2, prism1, system, lineStarts, allShapes, lines);
                        break;
                }

                foreach (var item in lines)
                    item.Visibility = ShapeVisibility.Visible;

                #endregion
            }
        }

        #region CreateBase
        /// <summary>
        /// Places O at the centre, draws a vertical z′ and a perpendicular x′, and puts a unit
        /// point on each axis at distance scale from O, since all of them lie on the hidden circle
        /// arcZ. For example, with centre (200, 150) and scale 40, z1 lands at (200, 110), because
        /// screen y grows downward. The trailing factors 1, 0.5, 1 are the only difference from the
        /// cavalier base.
        /// </summary>
        private static CoordinateSystem CreateCabinetBase(float scale, List<HShapeAbstract> allShapes)
        {
            Pen temp = mINFO.SystemInfo.Pen;

            HFinitePoint o = new HFinitePoint(mCENTER.X, mCENTER.Y, "O", temp.Color, mINFO.PointSize);
            // The second point sits one pixel above O and only gives the line its vertical
            // direction.
            HLine z = new HLine(o, new PointF(o.X, o.Y - 1), "z′", temp);

            HLine x = HLine.CreatePerpendicular(z, o, "x′", temp);

            // Unit point scale pixels above O; its distance from O also becomes arcZ's radius.
            HFinitePoint z1 = new HFinitePoint(z, new PointF(o.X, o.Y - scale), "1", temp.Color, mINFO.PointSize);

            HCircle arcZ = new HCircle(o, z1, temp, String.Empty);
            arcZ.Visibility = ShapeVisibility.Invisible;

            // One of the two crossings of arcZ with x′, with the flag choosing which one.
            HFinitePoint x1 = new HFinitePoint(arcZ, x, "1", temp.Color, true, mINFO.PointSize);
            // y′ is built from O, x1 and z1, so its direction follows the other two unit points.
            HLine y = new HLine(o, x1, z1, "y′", temp);

            HFinitePoint y1 = new HFinitePoint(arcZ, y, "1", temp.Color, true, mINFO.PointSize);

            // Each array maps an integer unit to the point on one axis; index 0 holds the shared
            // origin.
            CoordinatedArray oX1 = new CoordinatedArray();
            CoordinatedArray oY1 = new CoordinatedArray();
            CoordinatedArray oZ1 = new CoordinatedArray();
            oX1[0] = oY1[0] = oZ1[0] = o;
            oX1[1] = x1;
            oY1[1] = y1;
            oZ1[1] = z1;

            // Each shape is added after the shapes it is built from: o, then z, x, z1, arcZ, x1,
            // y, y1.
            allShapes.Add(o, z, x, z1, arcZ, x1, y, y1);

            return new CoordinateSystem(oX1[0], x, y, z, oX1, oY1, oZ1, z1, 1f, 0.5f, 1f);
        }
        /// <summary>
        /// Same construction as the cabinet base, step for step; only the second trailing factor
        /// differs, 1 instead of 0.5.
        /// </summary>
        private static CoordinateSystem CreateCavalierBase(float scale, List<HShapeAbstract> allShapes)
        {
            Pen temp = mINFO.SystemInfo.Pen;          

            HFinitePoint o = new HFinitePoint(mCENTER.X, mCENTER.Y, "O", temp.Color, mINFO.PointSize);
            HLine z = new HLine(o, new PointF(o.X, o.Y - 1), "z′", temp);

            HLine x = HLine.CreatePerpendicular(z, o, "x′", temp);

            HFinitePoint z1 = new HFinitePoint(z, new PointF(o.X, o.Y - scale), "1", temp.Color, mINFO.PointSize);

            HCircle arcZ = new HCircle(o, z1, temp, String.Empty);
            arcZ.Visibility = ShapeVisibility.Invisible;

            HFinitePoint x1 = new HFinitePoint(arcZ, x, "1", temp.Color, true, mINFO.PointSize);
            HLine y = new HLine(o, x1, z1, "y′", temp);

            HFinitePoint y1 = new HFinitePoint(arcZ, y, "1", temp.Color, true, mINFO.PointSize);

            CoordinatedArray oX1 = new CoordinatedArray();
            CoordinatedArray oY1 = new CoordinatedArray();
            CoordinatedArray oZ1 = new CoordinatedArray();
            oX1[0] = oY1[0] = oZ1[0] = o;
            oX1[1] = x1;
            oY1[1] = y1;
            oZ1[1] = z1;

            allShapes.Add(o, z, x, z1, arcZ, x1, y, y1);

            return new CoordinateSystem(oX1[0], x, y, z, oX1, oY1, oZ1, z1, 1f, 1f, 1f);
        }
        /// <summary>
        /// Derives both horizontal axes from z′ alone: a point at factor -1 along O→z1 and an arc
        /// built from it cross arcZ twice, and those two crossings become the x and y unit points.
        /// </summary>
        private static CoordinateSystem CreateIsometryBase(float scale, List<HShapeAbstract> allShapes)
        {
            Pen temp = mINFO.SystemInfo.Pen;

            HFinitePoint o = new HFinitePoint(mCENTER.X, mCENTER.Y, "O", temp.Color, mINFO.PointSize);
            HLine z = new HLine(o, new PointF(o.X, o.Y - 1), "z′", temp);

            HFinitePoint z1 = new HFinitePoint(z, new PointF(o.X, o.Y - scale), "1", temp.Color, mINFO.PointSize);

            HCircle arcZ = new HCircle(o, z1, temp, String.Empty); ;

            // z0 and z2 are only other names for O and z1, not new points.
            HFinitePoint z0 = o, z2 = z1;
            float k = -1f;
            // Labeled -1 and later stored at oZ1[-1]; unlike the helper arcs, it is not hidden.
            HFinitePoint z_1 = HFinitePoint.CreateScalar(z0, z2, k, (-1).ToString(), mINFO.SystemInfo.Color, mINFO.PointSize);

            // arcM1 is built from z_1, O and z1; its crossings with arcZ, picked by true and
            // false, give x1 and y1, so both lie at distance scale from O.
            HCircle arcM1 = new HCircle(z_1, o, z1, mINFO.SystemInfo.Pen, "");

            HFinitePoint x1 = new HFinitePoint(arcM1, arcZ, 1.ToString(), mINFO.SystemInfo.Color, true, mINFO.PointSize);
            HFinitePoint y1 = new HFinitePoint(arcM1, arcZ, 1.ToString(), mINFO.SystemInfo.Color, false, mINFO.PointSize);

            // The axes run from O through the unit points, so their directions come entirely from
            // the arc crossings.
            HLine x = new HLine(o, x1, "x′", temp);
            HLine y = new HLine(o, y1, "y′", temp);

            arcZ.Visibility = ShapeVisibility.Invisible;
            arcM1.Visibility = ShapeVisibility.Invisible;

            allShapes.Add(o, z, z1, arcZ, z_1, arcM1, x1, y1, x, y);

            CoordinatedArray oX1 = new CoordinatedArray();
            CoordinatedArray oY1 = new CoordinatedArray();
            CoordinatedArray oZ1 = new CoordinatedArray();
            oX1[0] = oY1[0] = oZ1[0] = o;

            oX1[1] = x1;
            oY1[1] = y1;
            oZ1[1] = z1;
            // The isometric z array also keeps unit -1.
            oZ1[-1] = z_1;

            return new CoordinateSystem(oX1[0], x, y, z, oX1, oY1, oZ1, z1, 1f, 1f, 1f);
        }
        /// <summary>
        /// Starts like the isometric base with z_1 and arcM1, but crosses arcM1 with a
        /// perpendicular to z′ through z_1. The two crossings, _x and _y, give the directions of x′
        /// and y′, and the unit points xu and yr are where arcZ meets those axes.
        /// </summary>
        private static CoordinateSystem CreateMilitaryBase(float scale, List<HShapeAbstract> allShapes)
        {
            Pen temp = mINFO.SystemInfo.Pen;

            HFinitePoint o = new HFinitePoint(mCENTER.X, mCENTER.Y, "O", temp.Color, mINFO.PointSize);
            HLine z = new HLine(o, new PointF(o.X, o.Y - 1), "z′", temp);

            HFinitePoint z1 = new HFinitePoint(z, new PointF(o.X, o.Y - scale), "1", temp.Color, mINFO.PointSize);

            HCircle arcZ = new HCircle(o, z1, temp, String.Empty);     

            HFinitePoint z0 = o, z2 = z1;
            float k = -1f;
            HFinitePoint z_1 = HFinitePoint.CreateScalar(z0, z2, k, (-1).ToString(), mINFO.SystemInfo.Color, mINFO.PointSize);

            HCircle arcM1 = new HCircle(z_1, o, z1, mINFO.SystemInfo.Pen, "");

            HLine z0z_1 = HLine.CreatePerpendicular(z, z_1, "", mINFO.SystemInfo.Pen);

            // Both crossings are used: true for _x and false for _y.
            HFinitePoint _x = new HFinitePoint(arcM1, z0z_1, "", mINFO.SystemInfo.Color, true, mINFO.PointSize);
            HFinitePoint _y = new HFinitePoint(arcM1, z0z_1, "", mINFO.SystemInfo.Color, false, mINFO.PointSize);
            HLine x = new HLine(o, _x, "x′", temp);
            HLine y = new HLine(o, _y, "y′", temp);

            // Each unit point takes the true crossing of arcZ with its axis; these stay visible
            // while the construction helpers below are hidden.
            HFinitePoint xu = new HFinitePoint(arcZ, x, 1.ToString(), mINFO.SystemInfo.Color, true, mINFO.PointSize);
            HFinitePoint yr = new HFinitePoint(arcZ, y, 1.ToString(), mINFO.SystemInfo.Color, true, mINFO.PointSize);

            arcZ.Visibility = ShapeVisibility.Invisible;
            arcM1.Visibility = ShapeVisibility.Invisible;
            z0z_1.Visibility = ShapeVisibility.Invisible;
            _x.Visibility = ShapeVisibility.Invisible;
            _y.Visibility = ShapeVisibility.Invisible;

            // As in the other builders, each shape is added after the shapes it depends on.
            allShapes.Add(o, z, z1, arcZ, z_1, arcM1, z0z_1, _x, _y, x, y, xu, yr);

            CoordinatedArray oX1 = new CoordinatedArray();
            CoordinatedArray oY1 = new CoordinatedArray();
            CoordinatedArray oZ1 = new CoordinatedArray();
            oX1[0] = oY1[0] = oZ1[0] = o;

            oX1[1] = xu;
            oY1[1] = yr;
            oZ1[1] = z1;
            // Unit -1 is kept on z, matching the isometric base.
            oZ1[-1] = z_1;

            return new CoordinateSystem(oX1[0], x, y, z, oX1, oY1, oZ1, z1, 1f, 1f, 1f);
        }
        /// <summary>
        /// Builds x′ and y′ from points seven and eight units up z′. Each axis direction comes from
        /// an arc crossed with a line parallel to z′, and the unit points x7 and y7 are where arcZ
        /// meets the axes. The trailing factors match the cabinet base.
        /// </summary>
        private static CoordinateSystem CreateDimetryBase(float scale, List<HShapeAbstract> allShapes)
        {
            Pen temp = mINFO.SystemInfo.Pen;

            HFinitePoint o = new HFinitePoint(mCENTER.X, mCENTER.Y, "O", temp.Color, mINFO.PointSize);
            HLine z = new HLine(o, new PointF(o.X, o.Y - 1), "z′", temp);

            HFinitePoint z1 = new HFinitePoint(z, new PointF(o.X, o.Y - scale), "1", temp.Color, mINFO.PointSize);
            // Made by CreateScalar with factors 7 and 8 on O→z1, labeled with those numbers and
            // stored at oZ1[7] and oZ1[8].
            HFinitePoint z7 = HFinitePoint.CreateScalar(o, z1, 7, 7.ToString(), mINFO.SystemInfo.Color, mINFO.PointSize);
            HFinitePoint z8 = HFinitePoint.CreateScalar(o, z1, 8, 8.ToString(), mINFO.SystemInfo.Color, mINFO.PointSize);

            HCircle arcZ = new HCircle(o, z1, temp, String.Empty);
            arcZ.Visibility = ShapeVisibility.Invisible;

            allShapes.Add(o, z, z1, z7, z8, arcZ);

            // Hidden horizontal through O, perpendicular to z′; arcZ8 crosses it on both sides of
            // O.
            HLine O_z7 = HLine.CreatePerpendicular(z, o, "", mINFO.SystemInfo.Pen);
            HCircle arcZ8 = new HCircle(o, z8, mINFO.SystemInfo.Pen, "");

            O_z7.Visibility = ShapeVisibility.Invisible;
            arcZ8.Visibility = ShapeVisibility.Invisible;

            allShapes.Add(O_z7, arcZ8);

            // The true-side crossing starts the construction that ends in the point named y1,
            // through which x′ is drawn.
            HFinitePoint z8u = new HFinitePoint(arcZ8, O_z7, "", mINFO.SystemInfo.Color, true, mINFO.PointSize);
            HLine z8_y1 = HLine.CreateParallel(z, z8u, "", mINFO.SystemInfo.Pen);
            // arcO is built from z8u, O and z1; its false-side crossing with the parallel through
            // z8u is y1.
            HCircle arcO = new HCircle(z8u, o, z1, mINFO.SystemInfo.Pen, "");
            HFinitePoint y1 = new HFinitePoint(arcO, z8_y1, "", mINFO.SystemInfo.Color, false, mINFO.PointSize);

            // x′ is drawn from O through y1.
            HLine x = new HLine(o, y1, "x′", temp);

            z8u.Visibility = ShapeVisibility.Invisible;
            z8_y1.Visibility = ShapeVisibility.Invisible;
            arcO.Visibility = ShapeVisibility.Invisible;
            y1.Visibility = ShapeVisibility.Invisible;

            allShapes.Add(z8u, z8_y1, arcO, y1);
            allShapes.Add(x);

            // The false-side crossing of arcZ8 starts the second construction, whose arc uses z7
            // where the first used z1.
            HFinitePoint z7_l = new HFinitePoint(arcZ8, O_z7, "", mINFO.SystemInfo.Color, false, mINFO.PointSize);
            HLine z7_x1 = HLine.CreateParallel(z, z7_l, "", mINFO.SystemInfo.Pen);
            HCircle arcO_x1 = new HCircle(z7_l, o, z7, mINFO.SystemInfo.Pen, "");
            // x1 is the false-side crossing of arcO_x1 with the parallel through z7_l, and y′ runs
            // from O through it.
            HFinitePoint x1 = new HFinitePoint(arcO_x1, z7_x1, "", mINFO.SystemInfo.Color, false, mINFO.PointSize);

            HLine y = new HLine(o, x1, "y′", temp);

            // Every construction helper on this side is hidden, including x1 itself; only the axis
            // y stays visible.
            z7_l.Visibility = ShapeVisibility.Invisible;
            z7_x1.Visibility = ShapeVisibility.Invisible;
            arcO_x1.Visibility = ShapeVisibility.Invisible;
            x1.Visibility = ShapeVisibility.Invisible;

            allShapes.Add(z7_l, z7_x1, arcO_x1, x1);
            allShapes.Add(y);

            // Unit points at distance scale from O on each axis, both taking the true crossing
            // with arcZ, and both labeled 1.
            HFinitePoint x7 = new HFinitePoint(arcZ, x, "1", temp.Color, true, mINFO.PointSize);
            HFinitePoint y7 = new HFinitePoint(arcZ, y, "1", temp.Color, true, mINFO.PointSize);

            allShapes.Add(x7, y7);

            CoordinatedArray oX1 = new CoordinatedArray();
            CoordinatedArray oY1 = new CoordinatedArray();
            CoordinatedArray oZ1 = new CoordinatedArray();
            oX1[0] = oY1[0] = oZ1[0] = o;

            // The arrays hold x7 and y7 as unit 1, not the hidden construction points x1 and y1.
            oX1[1] = x7;
            oY1[1] = y7;
            oZ1[1] = z1;

            oZ1[7] = z7;
            oZ1[8] = z8;
            // Same trailing factors as the cabinet base: 1, 0.5, 1.
            return new CoordinateSystem(oX1[0], x, y, z, oX1, oY1, oZ1, z1, 1f, 0.5f, 1f);
        }
        #endregion
    }
}
