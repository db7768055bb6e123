using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing;
using Weltalor.Replaying;
using Weltalor.View3D;
using Weltalor.Shapes;
using Weltalor.Misc;

namespace Weltalor.Solving
{
	/// <summary>
	/// A static solver class.
	/// </summary>
	public static partial class Solver
	{
		#region Intersection Processing
		/// <summary>
		/// Runs one pass of the hedron-hedron intersection. For each side of intersecter_1, it lays
		/// an auxiliary line alpha1 through that side's post point, either parallel to planer_1 or
		/// through it. When a middle axis is given, it carries the line over to alpha2 through the
		/// axis point Xi. It then tests every side of intersectee_2 for a puncture and collects the
		/// results. Finally it writes the step's comments and replay frame and hides that step's
		/// temporary shapes.
		/// </summary>
		static void ProcessOneWayHedraIntersection(HedronAbstract intersecter_1, HedronAbstract intersectee_2,
			HShapeAbstract planer_1, HShapeAbstract planer_2, Pen auxPen, PunctureTable punctureTable, List<HShapeAbstract> allShapes,
			List<HShapeAbstract> toMakeVisible, HLine middleAxis, CoordinatedArray axisPoints, HFinitePoint systemCenter, HLine orientationAxis1, HLine orientationAxis2,
			ref int axisXIntersectionCount, ref int intersectionLabels)
		{
			#region Initialization
			// When intersectee_2 is the table's Hedra1, cross punctures are looked up in
			// punctureTable instead of being created again.
			bool hedron2IsFirstintersectee = punctureTable.Hedra1 == intersectee_2;
			// Null for a pyramid; it is only dereferenced after an `intersectee_2 is Prism` check.
			Prism prism_2 = intersectee_2 as Prism;
			
			HPoint point_plane1 = planer_1 as HPoint;
			HPoint point_plane2 = planer_2 as HPoint;
			
			HLine line_plane1 = planer_1 as HLine;
			HLine line_plane2 = planer_2 as HLine;
			
			List<HShapeAbstract> toMakeInvisible = new List<HShapeAbstract>();
			#endregion
			
			// Declared outside the loop because the predicates below capture these variables, so
			// each call sees the lines of the current iteration.
			HLine alpha1 = null, alpha2 = null;
			
			// Tests whether a vertex of intersectee_2 lies in the current auxiliary plane. Without
			// a middle axis it tests against alpha1, otherwise against the transferred alpha2. A
			// point planer uses an angle-closeness test toward that point; a line planer uses an
			// approximate on-line test.
			Predicate<HFinitePoint> is_hedron2_point_on_plane1;
			if (middleAxis == null)
			{
				if(planer_1 is HFinitePoint) is_hedron2_point_on_plane1 = x => x.Location.IsPointAngleClose(alpha1, ((HFinitePoint)planer_1).Location);
				else is_hedron2_point_on_plane1 = x => x.Location.IsPointOnLine_Approx(alpha1);
			}
			else
			{
				if(planer_2 is HFinitePoint) is_hedron2_point_on_plane1 = x => x.Location.IsPointAngleClose(alpha2, ((HFinitePoint)planer_2).Location);
				else is_hedron2_point_on_plane1 = x => x.Location.IsPointOnLine_Approx(alpha2);
			}
			
			// Same test as above but with the line passed in explicitly; it is handed to
			// CheckForArealIntersection together with alpha1.
			Func<HFinitePoint, HLine, bool> is_point_on_plane_line;
			if(planer_1 is HFinitePoint) is_point_on_plane_line = (x, y) => x.Location.IsPointAngleClose(y, ((HFinitePoint)planer_1).Location);
			else is_point_on_plane_line = (x, y) => x.Location.IsPointOnLine_Approx(y);
			
			HFinitePoint plane2_as_point = planer_2 as HFinitePoint;
			// Chooses how alpha2 is trimmed. For a point planer_2 it becomes a segment when every
			// vertex of intersectee_2 lies on the same side of middleAxis as the point, otherwise
			// a ray from the point. For a line planer_2 one half-plane part is drawn with a
			// transparent copy of auxPen.
			Action<HLine, HFinitePoint> resizeAlpha1;
			if(plane2_as_point != null)
			{
				bool is_point_on_convex_side = true;
				PointF location = plane2_as_point.Location;
					// Stops at the first vertex found on the opposite side of middleAxis from the
					// planer point.
					for (int k = 0, ki = intersectee_2.SidesCount; k < ki; k++)
					{
						if (middleAxis.PointsOppositeSide(location, intersectee_2[k].P.Location))
						{ is_point_on_convex_side = false; break; }
					}
					
				if(is_point_on_convex_side) 
						resizeAlpha1 = (vestige, Xi) => vestige.ConvertLine2Segment();
				else resizeAlpha1 = (vestige, Xi) => vestige.ConvertLine2Ray(plane2_as_point);
			}
			else resizeAlpha1 = (vestige, Xi) => vestige.SetStyleInSemiPlane(Xi, middleAxis, orientationAxis2, true, new PenSpecs(auxPen){ Color = Color.Transparent});
				
			// Each iteration ends by building one replay frame, so the steps are recorded one side
			// at a time.
			for (int i1 = 0; i1 < intersecter_1.SidesCount; i1++)
			{
				if (planer_1 is HLine) alpha1 = HLine.CreateParallel(line_plane1, intersecter_1[i1].P, string.Empty, auxPen);
				else alpha1 = new HLine(point_plane1, intersecter_1[i1].P, string.Empty, auxPen);
				
				// Order of additions matters: the frame below is built from allShapes.Last().
				allShapes.Add(alpha1);
				
				#region Middle Axes
				HFinitePoint Xi = null; //inclusive the xAxis
				
				// With no middle axis alpha2 is alpha1 itself, and Xi stays null.
				if (middleAxis == null)
					alpha2 = alpha1;
				else
				{
					// A post point already on the axis is reused as Xi rather than duplicated.
					if (axisPoints.Contains(intersecter_1[i1].P))
						Xi = intersecter_1[i1].P;
					else
					{
						// Expects a non-empty axis label; for example, an axis labelled "x" gives
						// the point label "X′".
						char label1st = char.ToUpper(middleAxis.Label[0]);
						Xi = new HFinitePoint(alpha1, middleAxis, label1st + "′", mINFO.SystemInfo.Pen.Color, mINFO.PointSize);
						allShapes.Add(Xi);
						// Temporary point: it is hidden at the end of this iteration, after the
						// frame has been built.
						toMakeInvisible.Add(Xi);
					}
					
					#region Adjust the Used/Unused Info Connected to the Segment of the System Axis
					// While the axis is still drawn transparent and Xi falls on its negative side
					// of systemCenter, the axis is restyled from the center with the system colour
					// and the invisible-intersection pen's width and dash.
					if(middleAxis.Styles[0].Color.ColorEquals(Color.Transparent) && middleAxis.IsNegativeSide(Xi, systemCenter))
							middleAxis.SetStyle(systemCenter, false, mINFO.SystemInfo.Pen.Color, mINFO.Intrsctn_Invsbl_Pen.Width, mINFO.Intrsctn_Invsbl_Pen.DashStyle);
					#endregion
					
					
					// alpha2 passes through Xi, either parallel to line_plane2 or through
					// point_plane2.
					if (line_plane2 != null)
						alpha2 = HLine.CreateParallel(line_plane2, Xi, string.Empty, auxPen);
					else
						alpha2 = new HLine(point_plane2, Xi, string.Empty, auxPen);
					
					allShapes.Add(alpha2);
					// alpha1 is cut to a segment for a point planer, otherwise to its part in one
					// half-plane.
					if (planer_1 is HFinitePoint) alpha1.ConvertLine2Segment();
					else alpha1.SetStyleInSemiPlane(Xi, middleAxis, orientationAxis1, true, new PenSpecs(auxPen){ Color = Color.Transparent});
					
					// Trims alpha2 using the rule chosen before the loop.
					resizeAlpha1(alpha2, Xi);
				}
				
				// The vestige stored for the side is alpha2, which is alpha1 when there is no
				// middle axis.
				intersecter_1.Vestiges[i1] = alpha2;
				#endregion
				
				#region Cross Points Identification
				// Capacity 2 matches the two-point case handled below; other counts still work.
				List<PunctureInfo> intersectionPoints = new List<PunctureInfo>(2);
				for (int j1 = 0; j1 < intersectee_2.SidesCount; j1++)
				{
					// Wraps to close the base polygon: with 4 sides, j1 = 3 gives j2 = 0.
					int j2 = (j1 + 1) % intersectee_2.SidesCount;
					
					// A vertex lying in the plane is handled once, as the end j2 of side j1. The
					// else-if then skips side j1 when its start vertex is in the plane, because
					// that vertex was already handled on the previous j1.
					if (is_hedron2_point_on_plane1(intersectee_2[j2].P))
					{
						// The puncture already exists from the earlier pass; only its second-base
						// point is refreshed for a prism.
						if(hedron2IsFirstintersectee)//attention when mixing hedrons, secondInformation will be stacked, so references are kept
						{
							PunctureInfo puncture = punctureTable.GetCrossPunctureInfo(j2, i1);
							if(intersectee_2 is Prism) puncture.Base2Puncture = prism_2.BasePoints2[j2].P;
							intersectionPoints.Add(puncture);
						}
						else
						{
							// Cross Intersection - we know that line segment +alpha1 pierces the i-th edge
							CrossIntersection(auxPen, intersectionLabels++, intersecter_1, intersectee_2, i1, j2, allShapes, toMakeInvisible, toMakeVisible, punctureTable);
							// The newest entry in PunctureInfos is taken as the record that
							// CrossIntersection just added.
							PunctureInfo puncture = punctureTable.PunctureInfos.Last();
							
							//Raise the height of the puncture point to the same height as the cross point, when the prism base vertex is touched by the line
							if(intersectee_2 is Prism) puncture.Base2Puncture = prism_2.BasePoints2[j2].P;
							
							intersectionPoints.Add(puncture);
						}
					}
					else if (!is_hedron2_point_on_plane1(intersectee_2[j1].P))
					{
						PointF test;
						// Checks alpha2 against base line j1, bounded by its two vertices.
						bool intersects = Util.DoesIntersect(alpha2, intersectee_2.BaseLines[j1], intersectee_2[j1].P, intersectee_2[j2].P, out test);
						
						// Regulare Intersection - we know line segment alpha2 pierces the entire +j ребро
						if (intersects)
						{
							// Gets the current label; the counter is advanced only after the call
							// succeeds.
							RegularIntersection(alpha2, auxPen, intersectionLabels, intersectee_2, intersecter_1, i1, j1, 
							                    allShapes, toMakeInvisible, toMakeVisible, punctureTable);
							
							intersectionPoints.Add(punctureTable.PunctureInfos.Last());
							++intersectionLabels;
						}
					}
				}
				#endregion
				string comments = string.Empty;
				
				// With two punctures they are taken in reverse order of discovery. Differing
				// RegularPuncture flags give the P2 comment and matching flags give P1. Each flag
				// is set after its first use, so each comment kind is produced at most once per
				// solve.
				if (intersectionPoints.Count == 2)
				{
					PunctureInfo first = intersectionPoints[1];
					PunctureInfo second = intersectionPoints[0];
					if(intersectee_2 is Prism)
					{
						// For a prism, the two punctures on the second base are joined by a
						// segment.
						HLine aa = new HLine(first.Base2Puncture, second.Base2Puncture, string.Empty, auxPen);
						allShapes.Add(aa);
						toMakeInvisible.Add(aa);
						toMakeVisible.Add(aa);
						aa.ConvertLine2Segment();
					}
					
					if (first.RegularPuncture != second.RegularPuncture)
					{
						if (mSOLVING_DATA.Commenter != null && !mSOLVING_DATA.P2)
							comments = mSOLVING_DATA.Commenter.P2(first, second, i1, Xi);
						mSOLVING_DATA.P2 = true;
					}
					else
					{
						if (mSOLVING_DATA.Commenter != null && !mSOLVING_DATA.P1)
							comments = mSOLVING_DATA.Commenter.P1(first, second, i1, Xi);
						mSOLVING_DATA.P1 = true;
					}
				}
				else if (intersectionPoints.Count == 0)
				{
					// No puncture at all for this side gives the P4 comment, also once per solve.
					if (mSOLVING_DATA.Commenter != null && !mSOLVING_DATA.P4)
						comments = mSOLVING_DATA.Commenter.P4(i1);
					mSOLVING_DATA.P4 = true;
				}
				
				// Only on the second pass; it reads intersectionPoints[0], so that list must be
				// non-empty here.
				if (!hedron2IsFirstintersectee && punctureTable.CheckForPointTangency(i1, alpha1))
				{
					if (!string.IsNullOrWhiteSpace(comments)) comments += Environment.NewLine + Environment.NewLine;
					// Each added comment is separated from earlier text by a blank line.
					comments += Strings.P5Common(intersecter_1, intersectee_2, intersectionPoints[0]);
				}
				
				PunctureInfo[] arealIntersectedBySegment = null;
				
				// An areal intersection is reported only on the second pass and only once the
				// table holds it complete. Otherwise segment tangency is checked instead.
				if (PunctureTable.CheckForArealIntersection(intersecter_1, i1, alpha1, is_point_on_plane_line))
				{
					if (!hedron2IsFirstintersectee)
					{
						arealIntersectedBySegment = punctureTable.GetArealIntersectionIfComplete(i1);
						if (arealIntersectedBySegment != null)
						{
							if (!string.IsNullOrWhiteSpace(comments)) comments += Environment.NewLine + Environment.NewLine;
							comments += Strings.P7Common(intersecter_1, intersectee_2, arealIntersectedBySegment);
						}
					}
				}
				else
				{
					arealIntersectedBySegment = PunctureTable.CheckForSegmentTangency(intersecter_1, intersectee_2, i1);
					if (arealIntersectedBySegment != null)
					{
						if (!string.IsNullOrWhiteSpace(comments)) comments += Environment.NewLine + Environment.NewLine;
						comments += Strings.P6Common(intersecter_1, intersectee_2, arealIntersectedBySegment);
					}
				}
				
				// The frame is created before the visibility changes below are applied.
				Frame frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
				frame.Comments = comments;
				
				#region Shapes display management
				// Temporary shapes are hidden after the frame, and the list is cleared for the
				// next side.
				foreach (HShapeAbstract s in toMakeInvisible)
					s.Visibility = ShapeVisibility.Invisible;
				toMakeInvisible.Clear();
				
				alpha1.Visibility = ShapeVisibility.Invisible;
				alpha2.Visibility = ShapeVisibility.Invisible;
				
				// Both auxiliary lines are queued in the caller's toMakeVisible list.
				toMakeVisible.Add(alpha1, alpha2);
				#endregion
			}
		}
		
		/// <summary>
		/// Builds a regular puncture. The puncture lies where the auxiliary line meets base side
		/// j_1 of intersectee_1. A rib through it runs parallel to the prism posts or toward the
		/// pyramid apex. Ir is where the rib meets post i_2 of intersecter_2, and a prism also gets
		/// a point on its second base. The result is recorded in the table and in the edge's
		/// puncture list.
		/// </summary>
		static PunctureInfo RegularIntersection(HLine malpha, Pen Pen1, int intersectionLabels,
			HedronAbstract intersectee_1, HedronAbstract intersecter_2, int i_2, int j_1,
			List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeInvisible, List<HShapeAbstract> toMakeVisible, PunctureTable punctureTable)
		{
			// Exactly one of these is non-null; each is used only after a matching type check.
			Pyramid pyramid1 = intersectee_1 as Pyramid;
			Prism prism1 = intersectee_1 as Prism;
			
			//the regular cross point itself: beta1 ∩ I
			HFinitePoint puncture = new HFinitePoint(malpha, intersectee_1.BaseLines[j_1], intersectionLabels + "′", Pen1.Color, mINFO.PointSize);
			
			//set the 2nd line through the newly created point, which forms the rib
			HLine rib = null;
			// A prism rib is parallel to its first post line; a pyramid rib goes through the apex.
			if (intersectee_1 is Prism) rib = HLine.CreateParallel(prism1.PostLines[0], puncture, string.Empty, Pen1);
			else rib = new HLine(puncture, pyramid1.Apex.P, string.Empty, Pen1);
			
			//create the 2nd point Ir at the puncture through the corresponding side
			//of the pyramid above the intersected vertice
			HFinitePoint Ir = new HFinitePoint(rib, intersecter_2.PostLines[i_2], intersectionLabels.ToString(), Pen1.Color, mINFO.PointSize);
			
			allShapes.Add(puncture);
			allShapes.Add(rib);
			allShapes.Add(Ir);
			
			//Define and add 3rd base point of the prism
			HFinitePoint Ir1_b = null;
			if (intersectee_1 is Prism)
			{
				// Labelled with a "°′" suffix; for example, label 5 gives "5°′".
				Ir1_b = new HFinitePoint(rib, prism1.BaseLines2[j_1], intersectionLabels + "°′", Pen1.Color, mINFO.PointSize);
				allShapes.Add(Ir1_b);
			}
			
			//Conversion from whole line to segment line
			rib.ConvertLine2Segment();
			// Starts visible and is downgraded below when either face involved is invisible.
			PunctureInfo pi = new PunctureInfo(Ir, intersecter_2, i_2, j_1, puncture, Ir1_b, VisibilityState.Visibile, true);
			
			// Invisible if either the intersecter's post or the intersectee's base side is
			// invisible.
			if (!intersecter_2.PostsVisibilities[i_2] || !intersectee_1.BaseVisibilities[j_1])
				pi.Visibility = VisibilityState.Invisible;
			// Stored both in the table and on the intersecter's edge.
			punctureTable.HedraRegularIntersection(intersecter_2, i_2, j_1, pi);
			intersecter_2.EdgePunctures[i_2].Add(pi);

			// Shown in this step's frame, then hidden, and later restored through toMakeVisible.
			toMakeInvisible.Add(puncture, rib);
			toMakeVisible.Add(puncture, rib);
			
			if(Ir1_b != null)
			{
				toMakeInvisible.Add(Ir1_b);
				toMakeVisible.Add(Ir1_b);
			}
			
			return pi;
		}
		
		/// <summary>
		/// Handles a vertex of intersectee_2 that lies in the auxiliary plane. That vertex itself
		/// becomes the base point of the puncture, and the puncture is where the two post lines
		/// meet. The puncture is recorded in the table, on both hedra's edges and in the
		/// LineCrosses matrix.
		/// </summary>
		static void CrossIntersection(Pen Pen1, int intersectionLabels,
			HedronAbstract intersecter_1, HedronAbstract intersectee_2, int edgeIndex1, int edgeIndex2,
			List<HShapeAbstract> allShapes, List<HShapeAbstract> toMakeInvisible, List<HShapeAbstract> toMakeVisible, PunctureTable punctureTable)
		{
			HFinitePoint Ir = intersectee_2[edgeIndex2].P;
			// For example, vertex "A" with label 3 becomes "A ≡ 3′".
			Ir.Label += " ≡ " + intersectionLabels + '′';
			
			HFinitePoint puncture = new HFinitePoint(intersecter_1.PostLines[edgeIndex1], intersectee_2.PostLines[edgeIndex2], 
			                                            intersectionLabels.ToString(), Pen1.Color, mINFO.PointSize);
			allShapes.Add(puncture);
			++intersectionLabels;
			
			PunctureInfo pi = new PunctureInfo(puncture, intersecter_1, edgeIndex1, edgeIndex2, Ir, VisibilityState.Visibile, false);
			
			// Invisible when either of the two posts is invisible.
			if (!intersecter_1.PostsVisibilities[edgeIndex1] || !intersectee_2.PostsVisibilities[edgeIndex2])
				pi.Visibility = VisibilityState.Invisible;
			
			// Registered on both edges, since the point belongs to both hedra.
			punctureTable.CrossPoint(edgeIndex1, edgeIndex2, pi);
			intersecter_1.EdgePunctures[edgeIndex1].Add(pi);
			intersectee_2.EdgePunctures[edgeIndex2].Add(pi);
			
			//important for homology!
			mSOLVING_DATA.LineCrosses[edgeIndex1 + intersecter_1.SidesCount, edgeIndex2 + intersectee_2.SidesCount] = puncture;
		}
		#endregion
		
		/// <summary>
		/// Seals the puncture table with the visible and invisible pens and adds the intersection
		/// lines. It then builds the 3D scene XML and a frame holding the scheme image and
		/// explanation. Next it runs the four visibility stages, alternating the two hedra in each
		/// stage. A second frame is created only if those stages added shapes.
		/// </summary>
		static void FinishSolvingUp(List<HShapeAbstract> allShapes)
		{
			PunctureTable punctureTable = mSOLVING_DATA.PunctureTable;
			HedronAbstract hedron1 = mSOLVING_DATA.Hedron1;
			HedronAbstract hedron2 = mSOLVING_DATA.Hedron2;
			
			// Sealing comes before GetIntersectionLines and the XML, which read the table.
			punctureTable.Seal(mINFO.IntersectionPen, mINFO.Intrsctn_Invsbl_Pen);
			
			punctureTable.GetIntersectionLines(allShapes);
			
			string resulting3DScene = GenerateXmlString(hedron1, hedron2, punctureTable);
			
			Frame frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
			#region Images
			frame.Images.Add(new Frame.TaggedImage(punctureTable.GetIntersectionSchemeImage(), "Прободна схема"));

			frame.XmlDataV3D = resulting3DScene;
			#endregion
			frame.Comments = Strings.PunctureTableUnwinded(mSOLVING_DATA.Hedron1, mSOLVING_DATA.Hedron2);
			
			// The count taken here lets the code detect whether the visibility stages added
			// shapes.
			int shapesCount = allShapes.Count;

			//Finalization - define visibility of the egdes in four stages
			hedron1.VisibilitiesStage1();
			// Each stage runs on both hedra before the next stage begins.
			hedron2.VisibilitiesStage1();
			
			hedron1.VisibilitiesStage2(hedron2, allShapes);
			hedron2.VisibilitiesStage2(hedron1, allShapes);
			
			hedron1.VisibilitiesStage3(hedron2, allShapes);
			hedron2.VisibilitiesStage3(hedron1, allShapes);
			
			hedron1.VisibilitiesStage4_BaseLines(hedron2, allShapes);
			hedron2.VisibilitiesStage4_BaseLines(hedron1, allShapes);
			
			//Generate commenting Frame
			if(shapesCount != allShapes.Count)
			{
				// Created only when the stages added shapes; its comment explains the visibility
				// rules.
				frame = Replayer.CreateFrame_NoNode(allShapes.Last(), allShapes);
				frame.Comments = Strings.VisibilitiesComments();
			}
		}
		
		/// <summary>
		/// Hides a point that belongs to neither hedron.
		/// </summary>
		static void HideIfUnused(HFinitePoint p, HedronAbstract hedra1, HedronAbstract hedra2)
		{
			if (!hedra1.IsHedraPoint(p) && !hedra2.IsHedraPoint(p))
				p.Visibility = ShapeVisibility.Invisible;
		}
		
		/// <summary>
		/// Hides a shape now and queues it for showing later.
		/// </summary>
		static void MakeInvisible_ToMakeVisible(HShapeAbstract shape, List<HShapeAbstract> toMakeVisible)
		{
			shape.Visibility = ShapeVisibility.Invisible;
			toMakeVisible.Add(shape);
		}
		
		#region ShapesIndexing

		#region View3D
		/// <summary>
		/// Serializes a View3DInfo with two scenes. The first holds both hedra and the intersection
		/// segments. The second holds only the segments plus segments between paired edge
		/// punctures.
		/// </summary>
		static string GenerateXmlString(HedronAbstract hedron1, HedronAbstract hedron2, PunctureTable punctureTable)
		{
			View3DSceneInfo scene_All = new View3DSceneInfo("Всичко");
			View3DSceneInfo scene_Base = new View3DSceneInfo("Само общата част");
			View3DInfo v3d = new View3DInfo();
			v3d.Scenes.Add(scene_All, scene_Base);
			
			if(hedron1 is Pyramid)
				View3D_AddPyramid(v3d, scene_All, (Pyramid)hedron1);
			else
				View3D_AddPrism(v3d, scene_All, (Prism)hedron1);
			
			if(hedron2 is Pyramid)
				View3D_AddPyramid(v3d, scene_All, (Pyramid)hedron2);
			else
				View3D_AddPrism(v3d, scene_All, (Prism)hedron2);

			#region Punctures
			var segments = punctureTable.GetIntersectionSegments();
			// Maps a puncture to 3D through its table indices. Y is split by 3: for example, Y = 7
			// gives remainder 1 and Y = 2, so hedron2 post 2 is used. Remainders 0 and 2 use
			// hedron1 post X.
			Func<HFinitePoint, NamedPoint3D> make3DPoint = puncture =>
			{
				NamedPoint3D point3D;
				
				Point puncTableIndices = punctureTable.IndicesOf(puncture);
				int remainder = puncTableIndices.Y % 3; puncTableIndices.Y /= 3;
				if(remainder == 0) point3D = View3D_Calculate3D(hedron1, puncTableIndices.X, puncture);
				else if(remainder == 1) point3D = View3D_Calculate3D(hedron2, puncTableIndices.Y, puncture);
				else point3D = View3D_Calculate3D(hedron1, puncTableIndices.X, puncture);
				
				point3D.Name = puncture.Label;
				
				return point3D;
			};
			// One 3D point is added per recorded puncture, named by its label so segments can
			// refer to it.
			foreach (var punctureInfo in punctureTable.PunctureInfos)
				v3d.Points.Add(make3DPoint(punctureInfo.Puncture));
			
			foreach (var segment in segments)
				scene_All.Segments.Add(new List<string> { segment.Point1.Label, segment.Point2.Label });
			// The base scene starts with a copy of the full scene's segments.
			scene_Base.Segments.AddRange(scene_All.Segments);
			#endregion
			
			#region Seg punctures
			// An edge with exactly two punctures gives a segment between them, in the base scene
			// only.
			for (int edgeIndex = 0; edgeIndex < hedron1.SidesCount; edgeIndex++)
			{
				var edgePunctures = punctureTable.GetPuncturesForEdge(edgeIndex, hedron1);
				if(edgePunctures.Count == 2)
					scene_Base.Segments.Add(new List<string>{ edgePunctures[0].Name, edgePunctures[1].Name });
			}
			for (int edgeIndex = 0; edgeIndex < hedron2.SidesCount; edgeIndex++)
			{
				var edgePunctures = punctureTable.GetPuncturesForEdge(edgeIndex, hedron2);
				if(edgePunctures.Count == 2)
					scene_Base.Segments.Add(new List<string>{ edgePunctures[0].Name, edgePunctures[1].Name });
			}
			#endregion
			
			// Both scenes share one PenSpecs instance.
			scene_All.PenSegments = scene_Base.PenSegments = new PenSpecs(mINFO.IntersectionPen);
			v3d.BackColor = mINFO.SystemInfo.BackColor.ToHtmlColor();
			
			// The XML text is written to an in-memory StringWriter and returned as a string.
			var xmlser = new XmlSerializer(typeof(View3DInfo));
			StringWriter sww = new StringWriter();
			xmlser.Serialize(sww, v3d);
			
			string str = sww.ToString();
			
			sww.Close();
			
			return str;
		}
		
		/// <summary>
		/// Adds the apex and base points to the point list and lists their names, apex first, as
		/// the pyramid's entry in the scene.
		/// </summary>
		static void View3D_AddPyramid(View3DInfo v3d, View3DSceneInfo scene, Pyramid pyr)
		{
			v3d.Points.Add(pyr.Apex.GenerateNamed3DPoint());
			foreach (var item in pyr.BasePoints)
				v3d.Points.Add(item.GenerateNamed3DPoint());
			
			var lst = new List<string>(pyr.SidesCount + 1);
				lst.Add(pyr.Apex.Name);
				foreach (var item in pyr.BasePoints)
					lst.Add(item.Name);
			
			scene.Pyramids.Add(lst);
			scene.PyramidPens.Add(new PenSpecs(pyr.PenNormal));
		}
		
		/// <summary>
		/// Adds first-base then second-base points, and lists their names in the same order as the
		/// prism entry.
		/// </summary>
		static void View3D_AddPrism(View3DInfo v3d, View3DSceneInfo scene, Prism prism)
		{
			foreach (var item in prism.BasePoints)
				v3d.Points.Add(item.GenerateNamed3DPoint());
			foreach (var item in prism.BasePoints2)
				v3d.Points.Add(item.GenerateNamed3DPoint());
			
			var lst = new List<string>(prism.SidesCount + 1);
				foreach (var item in prism.BasePoints)
					lst.Add(item.Name);
				foreach (var item in prism.BasePoints2)
					lst.Add(item.Name);
				
			scene.Prisms.Add(lst);
			scene.PrismPens.Add(new PenSpecs(prism.PenNormal));
		}
		
		/// <summary>
		/// Lifts a puncture onto post postIndex in 3D. The ratio t is the 2D distance from Ai to
		/// the puncture over the length of Ai–Gi, and the point is interpolated between their 3D
		/// coordinates. For example, a post of length 10 and a puncture 4 away give t = 0.4, so the
		/// result is 0.6·A + 0.4·B.
		/// </summary>
		static NamedPoint3D View3D_Calculate3D(HedronAbstract hedra, int postIndex, HFinitePoint puncture)
		{
			FullPoint Ai = hedra[postIndex];
			FullPoint Gi;
			// The post ends at the apex for a pyramid and at the matching second-base point for a
			// prism.
			if(hedra is Pyramid)
				Gi = ((Pyramid)hedra).Apex;
			else
				Gi = ((Prism)hedra).BasePoints2[postIndex];
			
			float t = (float)Ai.P.Location.Distance(Gi.P.Location);
			t = (float)Ai.P.Location.Distance(puncture.Location) / t;
			
			Point3D A = Ai.Coords;
			Point3D B = Gi.Coords;
			
			return new NamedPoint3D
			{
				X = (t*B.X) + ((1-t)*A.X),
				Y = (t*B.Y) + ((1-t)*A.Y),
				Z = (t*B.Z) + ((1-t)*A.Z)
			};
		}
		#endregion
		#endregion
		
		#region Strings
		static partial class Strings
		{
			/// <summary>
			/// Returns fixed text stating the visibility rules.
			/// </summary>
			public static string HedraCreatedComment()
			{
				return "Правила за определяне на видимостта на ръбовете на всеки многостен поотделно. В1. Контурните ръбове са видими.\n" +
					"В2. Ако два кръстосани ръба се пресичат в точка, вътрешна за контура, то точно единият от тях е видим.\n" +
						"В3. Ако един връх е вътрешен за контура, то всички ръбове, излизащиот него са едновременно видими или невидими.";
			}
			
			/// <summary>
			/// Picks wording for two pyramids, two prisms or mixed hedra. firstType fills each {0},
			/// and secondType is joined into the format string directly.
			/// </summary>
			public static string PunctureTableUnwinded(HedronAbstract hedron1, HedronAbstract hedron2)
			{
				string firstType, secondType;
				if(hedron1.GetType() == hedron2.GetType())
				{
					if(hedron1 is Pyramid) { firstType = "двете пирамиди"; secondType = "пирамидите"; }
					else { firstType = "двете призми"; secondType = "призмите"; }
				}
				else { firstType = "двата многостена"; secondType = "многостените"; }
				
				return string.Format("Мрежата от хоризонтални и вертикални линии е образувана от околните ръбове съответно на {0} след разгъване на околните им повърхнини. Отбелязана е с + и – съответно видимостта и невидимостта на околните стени на всеки от " + secondType + ". Нанесени са прободните точки на всеки от околните ръбове на {0}." + Environment.NewLine + "Прободната схема посочва:" + Environment.NewLine + "  1. Последователността на свързване на прободните точки. Два пробода определят отсечка от начупената линия на пресичане на {0}, когато лежат едновременно в една и съща стена за {0}, т.е. когато лежат върху страните на една и съща клетка от мрежата." + Environment.NewLine + "  2. Видимостта на всяка отсечка от начупената линия. Отсечката е видима, когато лежи едновременно в две видими стени.",
				                     firstType);
			}
		}
		#endregion
	}
}
