/*
 * Builds the drawable projections of 3D points for a descriptive-geometry construction, then
 * builds pyramids and prisms from them. Each point gets a first projection (name plus '1') and a
 * primed projection (name plus '′'). Points already recorded in the shared history list, or lying
 * on a coordinate-system axis, are reused instead of redrawn, and each reuse appends a " ≡ name"
 * alias to the existing label. Any new helper lines or circles are hidden and appended to
 * allShapes. Second and third projections are filled in later, and only on request, on a
 * FullPoint. The solid builders run every vertex through the point creator before constructing the
 * solid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Weltalor.Shapes;
using Weltalor.Misc;

namespace Weltalor.Solving
{
    public static partial class Solver
    {
		/// <summary>
		/// Returns exactly two objects: index 0 is the primed projection and index 1 is the first
		/// projection, which the callers cast to HFinitePoint. It first tries an exact x, y, z
		/// match in history, then a match on x and y only, and finally builds the point from the
		/// axis points. Coordinates are compared with exact float equality.
		/// </summary>
		private static List<object> Solving_Create3DPoint(	float x, float y, float z, string name, CoordinateSystem cSystem,
															Color color, List<FullPoint> history, List<HShapeAbstract> allShapes)
		{
			Pen pen = mINFO.SystemInfo.Pen;
			List<object> createdPoints = new List<object>(2);
			HFinitePoint pointToAdd, pt2;
			int i;
			Point3D pointInHistory;
            HLine parallel1, parallel2, perp;
			HCircle parallel3;

			// On an exact match the existing points are only relabelled and recoloured, and
			// nothing is added to history or allShapes.
			for (i = 0; i < history.Count; i++)				//find point in history
			{
				pointInHistory = history[i].Coords;
				if (x == pointInHistory.X && y == pointInHistory.Y && z == pointInHistory.Z)
				{
                    history[i].P1.Label += " ≡ " + name + '1';
                    history[i].P.Label += " ≡ " + name + '′';
					history[i].P.Color = history[i].P.LabelColor = color;
					createdPoints.Add(history[i].P);
					createdPoints.Add(history[i].P1);
					//no need to add to shapes
					return createdPoints;
				}
			}

			// Points with equal x and y share the same first projection, so only the primed
			// projection can differ.
			for (i = 0; i < history.Count; i++)				//find point 1st 2nd coordinates in history
			{
				pointInHistory = history[i].Coords;
				if (x == pointInHistory.X && y == pointInHistory.Y)
				{
					pt2 = history[i].P1;
					history[i].P1.Label += " ≡ " + name + '1';
					// When z is 0 the primed projection coincides with the first projection, so no
					// construction is needed.
					if (z != 0)
					{
						//use it over point from history
						if (history[i].P == history[i].P1)
						{
                            perp = HLine.CreateParallel(cSystem.ZAxis, pt2, String.Empty, pen);
							allShapes.Add(perp);
							perp.Visibility = ShapeVisibility.Invisible;
						}
						else
							perp = history[i].P.GetAncestorLine(0);

						// The primed projection is the intersection of the circle and the vertical
						// line, on the side that the sign of z gives.
						pointToAdd = new HFinitePoint(
										parallel3 = new HCircle(pt2, cSystem.Center, cSystem.PtZ[z], pen, String.Empty),
										perp,
										name + '′', color, z > 0, mINFO.PointSize);

						// The circle is hidden and added to allShapes ahead of the point that
						// depends on it.
						parallel3.Visibility = ShapeVisibility.Invisible;
						allShapes.Add(parallel3);
						allShapes.Add(pointToAdd);
					}
					else
					{
						pointToAdd = pt2;
                        pt2.Label += " ≡ " + name + '′';
						pointToAdd.Color = pointToAdd.LabelColor = color;
					}

					// This records a new history entry, so a later call with these exact
					// coordinates returns through the first loop.
					history.Add(new FullPoint(x, y, z, pointToAdd, pt2, name));
					createdPoints.Add(pointToAdd);
					createdPoints.Add(pt2);
					return createdPoints;
				}
			}

            // With no match in history, the projections are built from the axis points PtX, PtY
            // and PtZ, which are indexed by the coordinate value. For example, with x = 2 and y =
            // 3, the line through PtY[3] parallel to the X axis crosses the line through PtX[2]
            // parallel to the Y axis at pt2.
            if (x != 0)
			{
				if (y != 0)
				{
                    parallel1 = HLine.CreateParallel(cSystem.XAxis, cSystem.PtY[y], String.Empty, pen);
                    parallel2 = HLine.CreateParallel(cSystem.YAxis, cSystem.PtX[x], String.Empty, pen);
					pt2 = new HFinitePoint(parallel1, parallel2, name + '1', pen.Color, mINFO.PointSize);
					parallel1.Visibility = ShapeVisibility.Invisible;
					parallel2.Visibility = ShapeVisibility.Invisible;
					allShapes.Add(parallel1);
					allShapes.Add(parallel2);
					allShapes.Add(pt2);

					if (z != 0)
					{
                        // This is the same circle-and-vertical-line construction as in the history
                        // branch, but here the vertical line is always new and hidden.
                        perp = HLine.CreateParallel(cSystem.ZAxis, pt2, String.Empty, pen);
						parallel3 = new HCircle(pt2, cSystem.Center, cSystem.PtZ[z], pen, String.Empty);
						pointToAdd = new HFinitePoint(parallel3, perp, name + '′', color, z > 0, mINFO.PointSize);
						perp.Visibility = ShapeVisibility.Invisible;
						parallel3.Visibility = ShapeVisibility.Invisible;
						allShapes.Add(perp);
						allShapes.Add(parallel3);
						allShapes.Add(pointToAdd);
					}
					else
					{
						pointToAdd = pt2;
                        pt2.Label += " ≡ " + name + '′';
						pointToAdd.Color = pointToAdd.LabelColor = color;
					}
				}
				else
				{
					// When y is 0 the first projection lies on the X axis, so the axis point
					// PtX[x] itself is used and only relabelled.
					pt2 = cSystem.PtX[x];
                    pt2.Label += " ≡ " + name + '1';
					if (z != 0)
					{
                        perp = HLine.CreateParallel(cSystem.ZAxis, pt2, String.Empty, pen);
						parallel3 = new HCircle(pt2, cSystem.Center, cSystem.PtZ[z], pen, String.Empty);
						pointToAdd = new HFinitePoint(parallel3, perp, name + '′', color, z > 0, mINFO.PointSize);
						perp.Visibility = ShapeVisibility.Invisible;
						parallel3.Visibility = ShapeVisibility.Invisible;
						allShapes.Add(perp);
						allShapes.Add(parallel3);
						allShapes.Add(pointToAdd);
					}
					else
					{
						pointToAdd = pt2;
                        pt2.Label += " ≡ " + name + '′';
						pointToAdd.Color = pointToAdd.LabelColor = color;
					}
				}
			}
			else
			{
				if (y != 0)
				{
					// When x is 0 the first projection is the Y axis point PtY[y].
					pt2 = cSystem.PtY[y];
                    pt2.Label += " ≡ " + name + '1';
					if (z != 0)
					{
                        perp = HLine.CreateParallel(cSystem.ZAxis, pt2, String.Empty, pen);
						parallel3 = new HCircle(pt2, cSystem.Center, cSystem.PtZ[z], pen, String.Empty);
						pointToAdd = new HFinitePoint(parallel3, perp, name + '′', color, z > 0, mINFO.PointSize);
						perp.Visibility = ShapeVisibility.Invisible;
						parallel3.Visibility = ShapeVisibility.Invisible;
						allShapes.Add(perp);
						allShapes.Add(parallel3);
						allShapes.Add(pointToAdd);
					}
					else
					{
						pointToAdd = pt2;
                        pt2.Label += " ≡ " + name + '′';
						pointToAdd.Color = pointToAdd.LabelColor = color;
					}
				}
				else
				{
					// At the origin the first projection is the system centre. A nonzero z then
					// makes the axis point PtZ[z] the primed projection, so both of these shared
					// points accumulate aliases.
					pt2 = cSystem.Center;
                    pt2.Label += " ≡ " + name + '1';
					if (z != 0)
					{
						pointToAdd = cSystem.PtZ[z];
                        pointToAdd.Label += " ≡ " + name + '′';
						pointToAdd.Color = pointToAdd.LabelColor = color;
					}
					else
					{
						pointToAdd = pt2;
                        pt2.Label += " ≡ " + name + '′';
						pointToAdd.Color = pointToAdd.LabelColor = color;
					}
				}
			}

			// Every axis-built case ends here, so each such point gets exactly one history entry.
			history.Add(new FullPoint(x, y, z, pointToAdd, pt2, name));
			createdPoints.Add(pointToAdd);
			createdPoints.Add(pt2);
			return createdPoints;
		}

		/// <summary>
		/// Fills fp.P3, the third projection, which depends only on y and z, and does nothing if P3
		/// is already set. When x is 0, the primed projection also serves as the third projection.
		/// </summary>
		private static void Solving_SetPoint3rdProjection(FullPoint fp, CoordinateSystem cSystem, List<FullPoint> history, List<HShapeAbstract> allShapes)
		{
			Pen pen = mINFO.SystemInfo.Pen;

			if (fp.P3 != null)
				return;

			if (fp.Coords.X == 0)
		   	{
				fp.P3 = fp.P;
                fp.P3.Label += " ≡ " + fp.Name + '3';
				return;
			}

			// Reuses the third projection of any history entry with the same y and z. Entries
			// whose P3 is still null are skipped, and that includes fp itself if it is in the
			// list.
			for (int i = 0; i < history.Count; i++)
			{
				Point3D pointInHistory = history[i].Coords;
				Point3D point = fp.Coords;
				if (point.Y == pointInHistory.Y && point.Z == pointInHistory.Z && history[i].P3 != null)
				{
                    history[i].P3.Label += " ≡ " + fp.Name + '3';
					fp.P3 = history[i].P3;
					return;
				}
			}

			// The same axis rules as for the first projection apply, using the Y and Z axes. For
			// example, y = 3 and z = 1 gives the crossing of a line through PtZ[1] parallel to the
			// Y axis with a line through PtY[3] parallel to the Z axis.
			if (fp.Coords.Y != 0)
			{
				if (fp.Coords.Z != 0)
				{
					HLine parallel1, parallel2;
                    parallel1 = HLine.CreateParallel(cSystem.YAxis, cSystem.PtZ[fp.Coords.Z], String.Empty, pen);
                    parallel2 = HLine.CreateParallel(cSystem.ZAxis, cSystem.PtY[fp.Coords.Y], String.Empty, pen);
					fp.P3 = new HFinitePoint(parallel1, parallel2, fp.Name + '3', pen.Color, mINFO.PointSize);
					parallel1.Visibility = ShapeVisibility.Invisible;
					parallel2.Visibility = ShapeVisibility.Invisible;
					allShapes.Add(parallel1);
					allShapes.Add(parallel2);
					allShapes.Add(fp.P3);
				}
				else
				{
					fp.P3 = cSystem.PtY[fp.Coords.Y];
					fp.P3.Label += " ≡ " + fp.Name + '3';
				}
			}
			else
			{
				if (fp.Coords.Z != 0)
				{
					fp.P3 = cSystem.PtZ[fp.Coords.Z];
					fp.P3.Label += " ≡ " + fp.Name + '3';
				}
				else
				{
					fp.P3 = cSystem.Center;
					fp.P3.Label += " ≡ " + fp.Name + '3';
				}
			}
		}

		/// <summary>
		/// Fills fp.P2, the second projection, which depends only on x and z, and does nothing if
		/// P2 is already set. When y is 0, the primed projection also serves as the second
		/// projection.
		/// </summary>
		private static void Solving_SetPoint2ndProjection(FullPoint fp, CoordinateSystem cSystem, List<FullPoint> history, List<HShapeAbstract> allShapes)
		{
			Pen pen = mINFO.SystemInfo.Pen;

			if (fp.P2 != null)
				return;

			if (fp.Coords.Y == 0)
		   	{
				fp.P2 = fp.P;
				fp.P2.Label += " ≡ " + fp.Name + '2';
				return;
			}

			// Looks for another history entry with the same x and z. fp itself is skipped by
			// reference.
			for (int i = 0; i < history.Count; i++)
			{
				FullPoint pointInHistory = history[i];
				Point3D point = fp.Coords;
				if (point.X == pointInHistory.Coords.X && point.Z == pointInHistory.Coords.Z && pointInHistory != fp)
				{
					if (pointInHistory.P2 != null)
					{
                        pointInHistory.P2.Label += " ≡ " + fp.Name + '2';
						fp.P2 = history[i].P2;
						return;
					}
					else if (pointInHistory.Coords.Y == 0)
					{
						fp.P2 = pointInHistory.P2 = pointInHistory.P;
                        pointInHistory.P.Label += " ≡ " + pointInHistory.Name + '2' + " ≡ " + fp.Name + '2';
						return;
					}
				}
			}

            // The same axis rules apply, using the X and Z axes.
            if (fp.Coords.X != 0)
			{
				if (fp.Coords.Z != 0)
				{
					HLine parallel1, parallel2;
					parallel1 = HLine.CreateParallel(cSystem.XAxis, cSystem.PtZ[fp.Coords.Z], String.Empty, pen);
					parallel2 = HLine.CreateParallel(cSystem.ZAxis, cSystem.PtX[fp.Coords.X], String.Empty, pen);
					fp.P2 = new HFinitePoint(parallel1, parallel2, fp.Name + '2', pen.Color, mINFO.PointSize);
					parallel1.Visibility = ShapeVisibility.Invisible;
					parallel2.Visibility = ShapeVisibility.Invisible;
					allShapes.Add(parallel1);
					allShapes.Add(parallel2);
					allShapes.Add(fp.P2);
				}
				else
				{
					fp.P2 = cSystem.PtX[fp.Coords.X];
					fp.P2.Label += " ≡ " + fp.Name + '2';
				}
			}
			else
			{
				if (fp.Coords.Z != 0)
				{
					fp.P2 = cSystem.PtZ[fp.Coords.Z];
					fp.P2.Label += " ≡ " + fp.Name + '2';
				}
				else
				{
					fp.P2 = cSystem.Center;
					fp.P2.Label += " ≡ " + fp.Name + '2';
				}
			}
		}

        /// <summary>
        /// Creates the apex A0 first and then each base vertex, SidesCount in all, through
        /// Solving_Create3DPoint. BasePoints must hold at least SidesCount entries. The FullPoint
        /// objects built here are separate from the ones stored in history, so P2 or P3 set on them
        /// later is not seen through the history entries.
        /// </summary>
        private static Pyramid CreatePyramid(HedronStarter pyrInfo, CoordinateSystem cSystem, List<HShapeAbstract> allShapes, List<FullPoint> history)
        {
			List<object> createdPoints = Solving_Create3DPoint(	pyrInfo.A0.X, pyrInfo.A0.Y, pyrInfo.A0.Z, pyrInfo.A0.Name, cSystem,
																pyrInfo.PenVisible.Color, history, allShapes);
			FullPoint a0 = new FullPoint(	pyrInfo.A0.X, pyrInfo.A0.Y, pyrInfo.A0.Z,
											(HFinitePoint)createdPoints[0], (HFinitePoint)createdPoints[1], pyrInfo.A0.Name);
			FullPoint[] points = new FullPoint[pyrInfo.SidesCount];

            for (int i = 0; i < pyrInfo.SidesCount; i++)			//create vertices
            {
				float x = pyrInfo.BasePoints[i].X;
				float y = pyrInfo.BasePoints[i].Y;
				float z = pyrInfo.BasePoints[i].Z;

				createdPoints = Solving_Create3DPoint(x, y, z, pyrInfo.BasePoints[i].Name, cSystem,
														pyrInfo.PenVisible.Color, history, allShapes);

				points[i] = new FullPoint(	x, y, z,
											(HFinitePoint)createdPoints[0], (HFinitePoint)createdPoints[1], pyrInfo.BasePoints[i].Name);
            }

            return new Pyramid(a0, points, pyrInfo.PenVisible, pyrInfo.PenInvisible, allShapes);
        }

        private static Prism CreatePrism(HedronStarter prismInfo, CoordinateSystem cSystem, List<HShapeAbstract> allShapes, List<FullPoint> history)
        {
            FullPoint[] basePts = new FullPoint[prismInfo.SidesCount];
            FullPoint[] hPts = new FullPoint[prismInfo.SidesCount];
            List<object> createdPoints;
            // The offset comes from A0 and the first base vertex via Point3D.Difference. Adding it
            // to each base vertex gives the matching top vertex, so all lateral edges are
            // parallel.
            Point3D deltaPt = Point3D.Difference(prismInfo.A0.Coords, prismInfo.BasePoints[0].Coords);

            for (int i = 0; i < prismInfo.SidesCount; i++)			    //create vertices
            {
				float x = prismInfo.BasePoints[i].X;
				float y = prismInfo.BasePoints[i].Y;
				float z = prismInfo.BasePoints[i].Z;
                createdPoints = Solving_Create3DPoint(  x, y, z, prismInfo.BasePoints[i].Name,
														cSystem, prismInfo.PenVisible.Color, history, allShapes);

				basePts[i] = new FullPoint( x, y, z,
											(HFinitePoint)createdPoints[0], (HFinitePoint)createdPoints[1], prismInfo.BasePoints[i].Name);

				// For example, an offset of (0, 0, 4) takes base vertex (1, 2, 0) to top vertex
				// (1, 2, 4), named with a trailing '°'.
				x = prismInfo.BasePoints[i].X + deltaPt.X;
				y = prismInfo.BasePoints[i].Y + deltaPt.Y;
				z = prismInfo.BasePoints[i].Z + deltaPt.Z;
				createdPoints = Solving_Create3DPoint(  x, y, z, prismInfo.BasePoints[i].Name + '°',
														cSystem, prismInfo.PenVisible.Color, history, allShapes);

				hPts[i] = new FullPoint(x, y, z,
										(HFinitePoint)createdPoints[0], (HFinitePoint)createdPoints[1], prismInfo.BasePoints[i].Name + '°');
            }

            // basePts and hPts are paired by index, so top vertex i lies above base vertex i.
            return new Prism(basePts, hPts, prismInfo.PenVisible, prismInfo.PenInvisible, allShapes);
        }
	}//Solver
}//namespace
