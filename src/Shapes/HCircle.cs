/*
 * A serializable circle that draws either as one ellipse or as arcs between marker points on it,
 * each arc with its own pen in mStyles. CreationType decides which ancestors set the center and
 * radius: none, a center plus a point on the circle, or a center plus two points whose distance is
 * the radius. Existing markers are sorted by angle from mOrientationAngle in the sweep direction.
 * mStyles[i] is the pen for the arc that ends at existing marker i. When a marker or the
 * orientation crosses another, pens are rotated within mStyles so each arc keeps its look. ReBuild
 * recomputes the geometry from the ancestors and then rebuilds every successor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Weltalor.Misc;

namespace Weltalor.Shapes
{
	[Serializable]
	public class HCircle : ACurve
	{
		#region Enums

		/// <summary>
		/// AncestorsCount reports 0, 1, 2, 3 and 3 ancestors for these values, in order.
		/// </summary>
		private enum CreationType
		{
			Independent,
			Center,
			CenterPlusPoint,
			CenterPlusRadius,
			ThreePoints,
		}

		public enum SweepDirection
		{
			ClockWise,
			CounterClockWise
		}

		#endregion
		/// <summary>
		/// Pixel tolerance on either side of the radius used by HitTest. It also sizes the
		/// highlight end caps.
		/// </summary>
		private const int sAcceptableDist = 4;
		public const double PIx2 = 2 * Math.PI;

		private float mRadius;
		private PointF mCenter;
		private SweepDirection mSweepDirection;
		private double mOrientationAngle;

		private CreationType mCreationType;

		protected HCircle(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Shared by the public constructors. Three ancestor slots cover the largest creation type.
		/// The pen is cloned, so the circle's first style does not share the caller's Pen object.
		/// </summary>
		private HCircle(Pen pen, string label, CreationType type)
		{
			mCreationType = type;

			mAncestors = new HShapeAbstract[3];
			mLabel = label;
			mLabelBrush = new SolidBrush(pen.Color);

			mStyles.Add(new ObservablePen((Pen)pen.Clone()));
		}

		public HCircle(HFinitePoint center, HFinitePoint p2, Pen pen, string label)
			: this(pen, label, CreationType.CenterPlusPoint)
		{
			mAncestors[0] = center;
			mAncestors[1] = p2;

			mCenter = center.Location;
			// The radius is the distance from the center to p2. For example, center (0,0) and p2
			// (3,4) give 5.
			mRadius = (float)Math.Sqrt(Math.Pow(center.Location.X - p2.Location.X, 2)
				+ Math.Pow(center.Location.Y - p2.Location.Y, 2));

			// p2 lies on the circle, so it is recorded as a marker. One marker still leaves a
			// single arc, so the single style remains.
			mMarkers.Add(p2);
			UpdateExistingMarkers();
			
			FinishSetup();
			// Needs ancestor 1 to be set already, because the orientation is the direction from
			// the center to p2.
			CalculateAngle();
		}

		public HCircle(Point center, Point point2, Pen pen, string label)
			: this(pen, label, CreationType.Independent)
		{
			mCenter = new PointF(center.X, center.Y);
			mRadius = (float)Math.Sqrt(Math.Pow(center.X - point2.X, 2)
				+ Math.Pow(center.Y - point2.Y, 2));

			FinishSetup();
			CalculateAngle();
		}

		/// <summary>
		/// The radius is the distance between p1 and p2. ReBuild derives both center and radius
		/// from the ancestors, so the ancestors must be assigned before it runs.
		/// </summary>
		public HCircle(HFinitePoint center, HFinitePoint p1, HFinitePoint p2, Pen pen, string label)
			: this(pen, label, CreationType.CenterPlusRadius)
		{
			mAncestors[0] = center;
			mAncestors[1] = p1;
			mAncestors[2] = p2;

			FinishSetup();
			ReBuild();
		}

		#region Constructer Helpers

		private void FinishSetup()
		{
			BindWithAncestors();
		}

		#endregion

		#region Instance Methods

		public override void Draw(DrawingArea drArea)
		{
			if (mExist)
			{
				if ((mVisible & ShapeVisibility.LineVisible) != 0 || mSelected)
				{
					RectangleF bounds = new RectangleF(
						mCenter.X - mRadius, mCenter.Y - mRadius,
						2 * mRadius, 2 * mRadius);

					// With fewer than two existing markers there is one arc, so the whole ellipse
					// is drawn with style 0.
					if (mMarkersExisting.Count < 2)
					{
						drArea.Graphics.DrawEllipse(mStyles[0].Pen, bounds);

						if (mSelected)
						{
							RectangleF hlBounds = bounds;
							// Inflating by 4 and then by -8 gives highlight rings 4 px outside and
							// 4 px inside the circle.
							hlBounds.Inflate(4, 4);
							drArea.Graphics.DrawEllipse(drArea.HighlightPen, hlBounds);
							hlBounds.Inflate(-8, -8);
							drArea.Graphics.DrawEllipse(drArea.HighlightPen, hlBounds);
						}
					}
					else
					{
						int count = mMarkersExisting.Count;

						if (mSelected)
						{
							RectangleF hlBounds = bounds;
							RectangleF hlBoundsInner = bounds;
							hlBounds.Inflate(4, 4);
							hlBoundsInner.Inflate(-4, -4);

							for (int i = 0; i < count; i++)
							{
								// prev wraps around. For i = 0, prev is count - 1, so arc 0 runs
								// from the last marker to the first.
								int prev = ((i - 1) + count) % count;
								int next = (i + 1) % count;

								PointF p1 = mMarkersExisting[prev].Location;
								PointF p2 = mMarkersExisting[i].Location;

								// Atan2 in y-down screen coordinates gives degrees that increase
								// clockwise on screen, matching DrawArc's angle convention.
								float startAngle = (float)(Math.Atan2(p1.Y - mCenter.Y, p1.X - mCenter.X) * 180 / Math.PI);
								float stopAngle = (float)(Math.Atan2(p2.Y - mCenter.Y, p2.X - mCenter.X) * 180 / Math.PI);
								float sweepAngle;
								if (mSweepDirection == SweepDirection.ClockWise)
								{
									// Example: start 170 and stop -170 give (-340 + 360) % 360 =
									// 20, a short clockwise arc.
									sweepAngle = (stopAngle - startAngle + 360) % 360;

									if (sweepAngle == 0 && i == count - 1)  // if circle
										sweepAngle = 360;  // make sure not to round to zero
									else if (sweepAngle < 1.0f)  // if arc is too small
										sweepAngle = 1.0f; // keep from disappearing, the approximation is abt 1 deg
								}
								else
									sweepAngle = (stopAngle - startAngle - 360) % 360;

								drArea.Graphics.DrawArc(mStyles[i].Pen, bounds, startAngle, sweepAngle);

								// Only visible arcs get the highlight band.
								if (mStyles[i].Color != Color.Transparent)
								{
									drArea.Graphics.DrawArc(drArea.HighlightPen, hlBounds, startAngle, sweepAngle);
									drArea.Graphics.DrawArc(drArea.HighlightPen, hlBoundsInner, startAngle, sweepAngle);

									// Next to a hidden arc, a Bezier closes the band at the start
									// angle between the outer and inner ring points. Its control
									// points are offset 1.5 * sAcceptableDist = 6 px along the
									// tangent, which with a clockwise sweep points past the start
									// of the arc.
									if (mStyles[prev].Color == Color.Transparent)
									{
										float cos = (float)Math.Cos(startAngle * PIx2 / 360);
										float sin = (float)Math.Sin(startAngle * PIx2 / 360);

										PointF start1 = new PointF(cos * (mRadius + 4) + mCenter.X, sin * (mRadius + 4) + mCenter.Y);
										PointF start2 = new PointF(cos * (mRadius - 4) + mCenter.X, sin * (mRadius - 4) + mCenter.Y);
										float coeff = sin * sAcceptableDist * 1.5f;
										float coeffX = -cos * sAcceptableDist * 1.5f;

										PointF midPt1 = new PointF(start1.X + coeff, start1.Y + coeffX);
										PointF midPt2 = new PointF(start2.X + coeff, start2.Y + coeffX);

										drArea.Graphics.DrawBezier(drArea.HighlightPen, start1, midPt1, midPt2, start2);
									}

									if (mStyles[next].Color == Color.Transparent)
									{
										float cos = (float)Math.Cos(stopAngle * PIx2 / 360);
										float sin = (float)Math.Sin(stopAngle * PIx2 / 360);

										PointF end1 = new PointF(cos * (mRadius + 4) + mCenter.X, sin * (mRadius + 4) + mCenter.Y);
										PointF end2 = new PointF(cos * (mRadius - 4) + mCenter.X, sin * (mRadius - 4) + mCenter.Y);
										// Uses the literal 4, the same value as sAcceptableDist,
										// so with a clockwise sweep the cap bulges 6 px past the
										// arc's end.
										float coeff = -sin * 4 * 1.5f;
										float coeffX = cos * 4 * 1.5f;

										PointF midPt1 = new PointF(end1.X + coeff, end1.Y + coeffX);
										PointF midPt2 = new PointF(end2.X + coeff, end2.Y + coeffX);

										drArea.Graphics.DrawBezier(drArea.HighlightPen, end1, midPt1, midPt2, end2);
									}
								}
							}
						}
						else
							for (int i = 0; i < count; i++)
							{
								int prev = ((i - 1) + count) % count;

								PointF p1 = mMarkersExisting[prev].Location;
								PointF p2 = mMarkersExisting[i].Location;

								float startAngle = (float)(Math.Atan2(p1.Y - mCenter.Y, p1.X - mCenter.X) * 180 / Math.PI);
								float stopAngle = (float)(Math.Atan2(p2.Y - mCenter.Y, p2.X - mCenter.X) * 180 / Math.PI);
								float sweepAngle;
								if (mSweepDirection == SweepDirection.ClockWise)
								{
									sweepAngle = (stopAngle - startAngle + 360) % 360;

									if (sweepAngle == 0 && i == count - 1)  // if circle
										sweepAngle = 360;  // make sure not to round to zero
									else if (sweepAngle < 1.0f)  // if arc is too small
										sweepAngle = 1.0f; // keep from disappearing, the approximation is abt 1 deg
								}
								else
									sweepAngle = (stopAngle - startAngle - 360) % 360;

								drArea.Graphics.DrawArc(mStyles[i].Pen, bounds, startAngle, sweepAngle);
							}
					}
				}
				if ((mVisible & ShapeVisibility.LabelVisible) != 0 || mSelected)
				{
					// 0.7071067 is cos 45°, so the label sits on the circle down-right of the
					// center. A radius of 100 gives an offset of about 70 on each axis.
					Point p = new Point(
						(int)(mCenter.X + .7071067f * mRadius),
						(int)(mCenter.Y + .7071067f * mRadius));
					drArea.Graphics.DrawString(mLabel, mFont, mLabelBrush, p);
				}
			}
		}

		/// <summary>
		/// Splitting an arc clones the style of the sector the new marker falls in, so both halves
		/// keep their look. The first marker adds no style because the circle is still one arc.
		/// </summary>
		public override void AddMarker(HFinitePoint markerPoint)
		{
			mMarkers.Add(markerPoint);

			if (mMarkers.Count == 1)
			{
				UpdateExistingMarkers();
				markerPoint.LocationChanged += markerPoint_LocationChanged;
				markerPoint.ExistenceChanged += markerPoint_ExistenceChanged;
				return;
			}

			// With no existing marker yet the circle is still one arc, so the new style goes at the
			// end as for a marker that doesn't exist.
			if (markerPoint.Exist && mMarkersExisting.Count > 0)
			{
				int sectorInd = GetSector(markerPoint.Location);

				double angle = MathSG.CalculateAngle(mCenter, markerPoint.Location);
				double startAngle = MathSG.CalculateAngle(mCenter, mMarkersExisting[mMarkersExisting.Count - 1].Location);

				// Sector 0 is the arc that wraps from the last existing marker to the first.
				// Compared with the orientation angle, the new marker either sorts after the last
				// marker (style appended) or before the first (clone inserted at 1).
				if (sectorInd == 0 && angle.IsAngleBetween(mOrientationAngle, startAngle))
					mStyles.Add(mStyles[0].Clone());
				else
					mStyles.Insert(sectorInd + 1, mStyles[sectorInd].Clone());
			}
			else // new marker is added at the end of collection (when loading for example)
			{
				int c = mStyles.Count;
				mStyles.Insert(c, mStyles[c - 1].Clone());
			}

			UpdateExistingMarkers();
			// UpdateExistingMarkers rebuilds the list in mMarkers order, so it must run before the
			// sort.
			SortExistingMarkers(); // new marker might exist between two others

			markerPoint.LocationChanged += markerPoint_LocationChanged;
			markerPoint.ExistenceChanged += markerPoint_ExistenceChanged;
		}

		/// <summary>
		/// Mirrors AddMarker. Removing style i deletes the arc ending at the marker, and the merged
		/// arc keeps the following arc's style. For example, markers A, B, C with styles s0, s1,
		/// s2: dropping B removes s1, and the arc A→C keeps s2.
		/// </summary>
		public override void DropMarker(HFinitePoint markerPoint)
		{
			if (!markerPoint.Exist || mMarkersExisting.Count == 0 || mMarkersExisting.Count == 1)
			{
				if (mStyles.Count > 1)
				{
					mStyles[mStyles.Count - 1].Pen.Dispose();
					mStyles.RemoveAt(mStyles.Count - 1);
				}
			}
			else
			{
				// The index is taken from the sorted list before it is rebuilt, while it still
				// holds the marker.
				int i = mMarkersExisting.IndexOf(markerPoint);
				mStyles[i].Pen.Dispose();
				mStyles.RemoveAt(i);
			}

			mMarkers.Remove(markerPoint);
			markerPoint.LocationChanged -= markerPoint_LocationChanged;
			markerPoint.ExistenceChanged -= markerPoint_ExistenceChanged;
			
			UpdateExistingMarkers();
			SortExistingMarkers();

			Call_ExistingStylesCountChanged();
		}

		/// <summary>
		/// Angles are measured relative to marker 0 and wrapped to [0, 2π). The method returns i
		/// when p lies between markers i-1 and i, and 0 for the wrap-around arc or when there are
		/// no markers. Comparing the two booleans for equality accepts angle1 and angle2 in either
		/// order, so both sweep directions work. The angle == angle1 test places a point on a
		/// marker in the arc starting there.
		/// </summary>
		private int GetSector(PointF p)
		{
			if (mMarkersExisting.Count == 0)
				return 0;

			double start = Math.Atan2(mMarkersExisting[0].Y - mCenter.Y, mMarkersExisting[0].X - mCenter.X);
			double angle = Math.Atan2(p.Y - mCenter.Y, p.X - mCenter.X);
			angle = (angle - start + PIx2) % PIx2;

			for (int i = 1; i < mMarkersExisting.Count; i++)
			{
				PointF p1 = mMarkersExisting[i - 1].Location;
				PointF p2 = mMarkersExisting[i].Location;

				double angle1 = (Math.Atan2(p1.Y - mCenter.Y, p1.X - mCenter.X) - start + PIx2) % PIx2;
				double angle2 = (Math.Atan2(p2.Y - mCenter.Y, p2.X - mCenter.X) - start + PIx2) % PIx2;

				if ((angle1 < angle) == (angle < angle2)
					|| angle == angle1)
					return i;
			}

			return 0;
		}

		/// <summary>
		/// Keeps mMarkers order. Callers sort afterwards when order matters.
		/// </summary>
		protected override void UpdateExistingMarkers()
		{
			mMarkersExisting.Clear();
			for (int i = 0; i < mMarkers.Count; i++)
				if (mMarkers[i].Exist)
					mMarkersExisting.Add(mMarkers[i]);
		}

		protected override void markerPoint_LocationChanged(HFinitePoint sender, HFinitePoint.LocationEventArgs e)
		{
			// The marker in ancestor slot 1 is skipped. For CenterPlusPoint that is the point the
			// orientation is measured from.
			if (sender != mAncestors[1])
				HandleMarkerOrientationOverpassing(e.OldLocation, e.NewLocation, mCenter);
			
			base.markerPoint_LocationChanged(sender, e);
		}

		#endregion

		#region Properties

		public override bool Selected
		{
			get { return mSelected; }
			set { mSelected = value; }
		}

		public PointF Center
		{
			get { return mCenter; }
			set { mCenter = value; }
		}

		public float Radius
		{
			get { return mRadius; }
			set { mRadius = value; }
		}

		public double OrientarionAngle
		{
			get { return mOrientationAngle; }
		}

		public bool ClockWise
		{
			get { return mSweepDirection == SweepDirection.ClockWise; }
			set { mSweepDirection = value ? SweepDirection.ClockWise : SweepDirection.CounterClockWise; }
		}

		public override int NumberOfActiveStyles
		{
			// At least one style is active even when no marker exists.
			get { return Math.Max(1, mMarkersExisting.Count); }
		}

		public override int AncestorsCount
		{
			get
			{
				switch (mCreationType)
				{
					case CreationType.Independent:
						return 0;
					case CreationType.Center:
						return 1;
					case CreationType.CenterPlusPoint:
						return 2;
					case CreationType.CenterPlusRadius:
						return 3;
					case CreationType.ThreePoints:
						return 3;
					default:
						return -1;
				}
			}
		}

		public override bool Drawing
		{
			get { return mDrawing; }
		}

		#endregion

		#region Class Methods

		private HFinitePoint GetAncestorPoint(int n)
		{
			return (HFinitePoint)mAncestors[n];
		}

		/// <summary>
		/// angle is in radians, measured in screen coordinates.
		/// </summary>
		public PointF PointOnCircle(double angle)
		{
			return new PointF(
				(float)Math.Cos(angle) * mRadius + mCenter.X,
				(float)Math.Sin(angle) * mRadius + mCenter.Y
				);
		}

		public override void SortExistingMarkers()
		{
			// Comparer holds static state set by PrepareCompare, so the prepare call must come
			// before the sort.
			Comparer.PrepareCompare(mCenter, mOrientationAngle, mSweepDirection);
			mMarkersExisting.Sort(Comparer.CompareCircleMarkPoints);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// For CenterPlusPoint, the orientation is the direction to p2. For example, center (0,0)
		/// and p2 (0,5) give π/2. Every other handled type gets 0.
		/// </summary>
		private void CalculateAngle()
		{
			if (mCreationType == CreationType.CenterPlusPoint)
			{
				HFinitePoint p2 = GetAncestorPoint(1);
				mOrientationAngle = Math.Atan2(p2.Y - mCenter.Y, p2.X - mCenter.X);
				return;
			}

			if (mCreationType == CreationType.ThreePoints)
			{
				throw new NotImplementedException();
			}

			// default
			mOrientationAngle = 0;
		}

		/// <summary>
		/// Both angles are taken relative to the orientation, wrapped to [0, 2π), then mapped into
		/// (-π, π]. For example, 3π/2 becomes -π/2 and π stays π. A sign change means the marker
		/// crossed the orientation direction.
		/// </summary>
		private void HandleMarkerOrientationOverpassing(PointF markerOld, PointF markerNew, PointF centerOld)
		{
			double oldAngle = MathSG.CalculateAngle(centerOld, markerOld);
			double newAngle = MathSG.CalculateAngle(mCenter, markerNew);

			oldAngle = (oldAngle - mOrientationAngle + PIx2) % PIx2;
			newAngle = (newAngle - mOrientationAngle + PIx2) % PIx2;

			oldAngle = Math.PI - (PIx2 - (((oldAngle + Math.PI) % PIx2))) % PIx2;
			newAngle = Math.PI - (PIx2 - (((newAngle + Math.PI) % PIx2))) % PIx2;

			// Only moves smaller than π count, so passing the opposite side at ±π is not taken as
			// crossing the orientation.
			if (Math.Abs(newAngle - oldAngle) < Math.PI)
			{
				if (oldAngle >= 0 && newAngle < 0)
				{
					// Rotates mStyles one step so the first pen becomes last: it is inserted at
					// Count and index 0 is removed, landing at Count-1. This assumes one style per
					// existing marker.
					mStyles.Insert(mMarkersExisting.Count, mStyles[0]);
					mStyles.RemoveAt(0);
				}
				else if (newAngle >= 0 && oldAngle < 0)
				{
					// The opposite rotation: the last pen moves to the front.
					ObservablePen toMove = mStyles[mMarkersExisting.Count - 1];
					mStyles.Remove(toMove);
					mStyles.Insert(0, toMove);
				}
			}
		}

		#endregion

		#region Interface implementation

		public override void MouseDown(MouseEventArgs e)
		{
			mDrawing = true;
		}

		/// <summary>
		/// While drawing interactively, the radius follows the cursor's distance from the center.
		/// </summary>
		public override void MouseMove(MouseEventArgs e)
		{
			mRadius = (float)Math.Sqrt(Math.Pow(mCenter.X - e.X, 2) + Math.Pow(mCenter.Y - e.Y, 2));
		}

		public override void MouseUp(MouseEventArgs e)
		{
			mDrawing = false;
		}

		public override void ReBuild()
		{
			bool ancestorsExist = true;

			// Ancestors fill slots from 0, so the first null slot ends the scan. If any ancestor
			// still awaits rebuild, the method returns without changes and leaves ToBeRebuilt as
			// is.
			for (int i = 0; i < mAncestors.Length; i++)
			{
				if (mAncestors[i] == null)
					break;

				if (mAncestors[i].ToBeRebuilt)
					return;

				if (!mAncestors[i].Exist)
				{
					ancestorsExist = false;
					break;
				}
			}

			// When an ancestor is missing, Exist becomes false and the geometry keeps its last
			// values.
			Exist = ancestorsExist;

			var center = (mAncestors[0] as HFinitePoint);
			double oldAngle = mOrientationAngle;

			if (ancestorsExist)
			{
				switch (mCreationType)
				{
					case CreationType.Independent:
						// do nothing
						break;
					case CreationType.Center:
						mCenter = center.Location;
						break;
					case CreationType.CenterPlusPoint:
						{
							mCenter = center.Location;
							var p2 = mAncestors[1] as HFinitePoint;
							mRadius = (float)Math.Sqrt(Math.Pow(mCenter.X - p2.X, 2)
								+ Math.Pow(mCenter.Y - p2.Y, 2));
							CalculateAngle();
						}
						break;
					case CreationType.CenterPlusRadius:
						{
							mCenter = center.Location;
							var p1 = mAncestors[1] as HFinitePoint;
							var p2 = mAncestors[2] as HFinitePoint;
							// For this type CalculateAngle gives 0, so the orientation stays fixed
							// here.
							mRadius = (float)Math.Sqrt(Math.Pow(p2.X - p1.X, 2)
								+ Math.Pow(p2.Y - p1.Y, 2));
							CalculateAngle();
						}
						break;
					case CreationType.ThreePoints:
						throw new NotImplementedException();
					default: // problem
						throw new ArgumentException();
				}
			}

			List<Tuple<HFinitePoint, double>> mExistingMarkerAngles
				= new List<Tuple<HFinitePoint, double>>();
			if (oldAngle != mOrientationAngle)
			{
				// The orientation change is wrapped to [-π, π). For example, old 0.1 and new 2π -
				// 0.1 give delta -0.2.
				double delta = (Math.PI + ((PIx2 + ((mOrientationAngle - oldAngle) % PIx2)) % PIx2)) % PIx2 - Math.PI;

				int count = mMarkersExisting.Count;
				foreach (HFinitePoint m in mMarkersExisting)
					if (m.AncestorsCount != 1 || !mSuccessors.Contains(m))
					{
						double a = MathSG.CalculateAngle(mCenter, m.Location) - mOrientationAngle;
						// Maps a into (-π, π] with its sign reversed. For example, π/2 becomes
						// -π/2.
						a = Math.PI - (Math.PI + ((PIx2 + (a % PIx2)) % PIx2)) % PIx2;
						mExistingMarkerAngles.Add(new Tuple<HFinitePoint, double>(m, a));

						// A marker whose mapped angle lies between 0 and delta was crossed by the
						// orientation change. Each crossing rotates mStyles one step, in the
						// direction given by delta's sign.
						if (delta < a && a < 0)
						{
							// After the insert, the old last pen sits at index count, so
							// RemoveAt(count) completes a rotation to the right.
							mStyles.Insert(0, mStyles[count - 1]);
							mStyles.RemoveAt(count);
						}
						else if (0 < a && a < delta)
						{
							ObservablePen toMove = mStyles[0];
							mStyles.RemoveAt(0);
							mStyles.Insert(count - 1, toMove);
						}
					}
			}

			// Cleared before successors rebuild, because a ReBuild like this one returns early
			// while an ancestor still has ToBeRebuilt set.
			ToBeRebuilt = false;
			foreach (HFinitePoint s in mSuccessors)
				s.ReBuild();
		}

		/// <summary>
		/// A point over a transparent arc, or on an invisible circle, is a miss. Otherwise it hits
		/// within sAcceptableDist of the radius; a radius of 50 accepts distances 46 to 54.
		/// </summary>
		public override bool HitTest(float x, float y)
		{
			int sectorInd = GetSector(new PointF(x, y));
			if (mStyles[sectorInd].Color == Color.Transparent || mVisible == 0)
				return false;

			float relX = x - mCenter.X;
			float relY = y - mCenter.Y;
			float curR = (float)Math.Sqrt(relX * relX + relY * relY);

			return (mRadius - sAcceptableDist <= curR) && (curR <= mRadius + sAcceptableDist);
		}

		/// <summary>
		/// Only Independent circles shift their own center, then they join the shared branch
		/// through goto. For ancestor-driven types the center is unchanged here, so the equality
		/// check skips the update.
		/// </summary>
		public override void Move(float dx, float dy, int mX, int mY)
		{
			PointF oldPos = mCenter;

			switch (mCreationType)
			{
				case CreationType.Independent:
					mCenter.X += dx;
					mCenter.Y += dy;
					goto case CreationType.CenterPlusPoint;
				case CreationType.Center:
					throw new NotImplementedException();
				case CreationType.CenterPlusPoint:
				case CreationType.CenterPlusRadius:
					if (!mCenter.PointFEquals(oldPos))
					{
						foreach (HFinitePoint m in mMarkersExisting)
							HandleMarkerOrientationOverpassing(m.Location, m.Location, oldPos);

						foreach (HFinitePoint s in mSuccessors)
							s.ReBuild();
					}
					break;

				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Applies only to Independent circles or when rotating about the circle's own center. The
		/// % wrap can leave a negative angle.
		/// </summary>
		public override void Rotate(float angle, float sin, float cos, PointF center)
		{
			// if has independent center or ZeroDotPoint selected
			if (mCreationType == CreationType.Independent || center == mCenter)
			{
				mOrientationAngle = (mOrientationAngle + angle) % PIx2;
				mCenter = mCenter.RotatePoint(sin, cos, center);

				foreach (HFinitePoint s in mSuccessors)
					s.ReBuild();
			}
		}

		/// <summary>
		/// Unlike Rotate, this neither wraps the angle nor rebuilds successors.
		/// </summary>
		public override void HardRotate(float angle, float sin, float cos, PointF center)
		{
			mOrientationAngle += angle;
			mCenter = mCenter.RotatePoint(sin, cos, center);
		}

		public override void HardMove(float dx, float dy)
		{
			mCenter.X += dx;
			mCenter.Y += dy;
		}

		/// <summary>
		/// A circle cannot scale unevenly, so differing factors are averaged: kx 2 and ky 1 give
		/// 1.5. Only Independent circles move their center. Center-type circles rescale the radius
		/// only.
		/// </summary>
		public override void Scale(float kx, float ky, PointF center)
		{
			bool scaled = false;
			
			// Rescale center
			if (mCreationType == CreationType.Independent)
			{
				mCenter = mCenter.ScalePoint(kx, ky, center);
				scaled = true;
			}

			// Rescale radius
			if (mCreationType == CreationType.Independent || mCreationType == CreationType.Center)
			{
				if (kx != ky)
					kx = (kx + ky) * 0.5f;
				mRadius *= kx;
				scaled = true;
			}

			if (scaled)
			{
				foreach (HFinitePoint s in mSuccessors)
					s.ReBuild();
			}
		}

		public override void HardScale(float kx, float ky, PointF center)
		{
			switch (mCreationType)
			{
				case CreationType.Independent:
					mCenter = mCenter.ScalePoint(kx, ky, center);
					if (kx != ky)
						kx = (kx + ky) * 0.5f;
					mRadius *= kx;
					break;
				case CreationType.Center:
					throw new NotImplementedException();
				case CreationType.CenterPlusPoint:
				case CreationType.CenterPlusRadius:
				case CreationType.ThreePoints:
					ReBuild();
					break;
				default:
					break;
			}
		}

		public override PointF GetTransformationCenter(PointF screenCenter)
		{
			return mCenter;
		}

		/// <summary>
		/// Detaches from ancestors first. Successors are visited from the end so indexes stay valid
		/// if a successor removes itself from mSuccessors during the call.
		/// </summary>
		public override void PrepareForDeletion()
		{
			for (int i = 0; i < mAncestors.Length; i++)
			{
				if (mAncestors[i] == null)
					break;

				mAncestors[i].DropSuccessor(this);
			}

			for (int i = mSuccessors.Count - 1; i >= 0; i--)
				mSuccessors[i].PrepareForDeletion();

			IsPreparedForDeletion = true;
		}

		/// <summary>
		/// Successors must be points, and each one also becomes a marker on the circle.
		/// </summary>
		public override void AddSuccessor(HShapeAbstract succ)
		{
			mSuccessors.Add((HFinitePoint)succ);
			AddMarker((HFinitePoint)succ);
		}

		public override void DropSuccessor(HShapeAbstract succ)
		{
			mSuccessors.Remove((HFinitePoint)succ);
			DropMarker((HFinitePoint)succ);
		}

		public override HShapeAbstract GetAncestor(int n)
		{
			return mAncestors[n];
		}

		public override string ToString()
		{
			UpdateToStringVarCache();

			switch (mCreationType)
			{
				case CreationType.Independent:
					return Localization.Localizer.HCircle.Text.Independent.FormatString(tostr_VarCache);
				case CreationType.CenterPlusPoint:
					return Localization.Localizer.HCircle.Text.CenterPlusPoint.FormatString(tostr_VarCache);
				case CreationType.CenterPlusRadius:
					return Localization.Localizer.HCircle.Text.CenterPlusRadius.FormatString(tostr_VarCache);
				default:
					return base.ToString();
			}
		}

		/// <summary>
		/// For CenterPlusRadius, or the center slot of CenterPlusPoint, the change goes straight to
		/// base. In other cases a point ancestor is also a marker, so the marker list swaps or
		/// drops it first.
		/// </summary>
		public override void SetAncestor(int n, HShapeAbstract newAncestor)
		{
			if (mCreationType == CreationType.CenterPlusRadius || (mCreationType == CreationType.CenterPlusPoint && n == 0))
			{
				base.SetAncestor(n, newAncestor);
				return;
			}

			HShapeAbstract prevAnc = mAncestors[n];

			if (newAncestor is HFinitePoint)
			{
				if (prevAnc is HFinitePoint)
				{
					mMarkers[mMarkers.IndexOf(prevAnc as HFinitePoint)] = newAncestor as HFinitePoint;
				}
				else
				{
					mMarkers.Add(newAncestor as HFinitePoint);
				}
			}
			else if (prevAnc is HFinitePoint)
			{
				DropMarker(prevAnc as HFinitePoint);
			}

			UpdateExistingMarkers();
			base.SetAncestor(n, newAncestor);
		}

		/// <summary>
		/// Works with squared integer distances from the center to the rectangle's edges, against
		/// the squared radius truncated to int. A corner lies inside the circle when dx + dy &lt;=
		/// r. The shape is caught when some but not all corners lie inside the circle. When no
		/// corner lies inside, it is caught if the center is in the rectangle, or the center's x
		/// (or y) falls within the rectangle and a horizontal (or vertical) edge is within the
		/// radius. A rectangle lying wholly inside the circle is not caught.
		/// </summary>
		public override bool IsRubberBandCaught(Rectangle rect)
		{
			int dy1 = rect.Top - (int)mCenter.Y; dy1 *= dy1;
			int dx1 = rect.Left - (int)mCenter.X; dx1 *= dx1;
			int dy2 = rect.Bottom - (int)mCenter.Y; dy2 *= dy2;
			int dx2 = rect.Right - (int)mCenter.X; dx2 *= dx2;
			int r = (int)(mRadius * mRadius);

			bool bxCtInside = rect.Left <= mCenter.X && mCenter.X <= rect.Right;
			bool byCtInside = rect.Top <= mCenter.Y && mCenter.Y <= rect.Bottom;

			bool bxC1Lower = dx1 <= r;
			bool bxC2Lower = dx2 <= r;
			bool byC1Lower = dy1 <= r;
			bool byC2Lower = dy2 <= r;

			bool bxC1yC1Lower = dx1 + dy1 <= r;
			bool bxC2yC1Lower = dx2 + dy1 <= r;
			bool bxC1yC2Lower = dx1 + dy2 <= r;
			bool bxC2yC2Lower = dx2 + dy2 <= r;
			
			bool mostlyInside = bxC1yC1Lower && bxC2yC1Lower
				&& bxC1yC2Lower && bxC2yC2Lower;
			bool mostlyOutside = bxC1yC1Lower || bxC2yC1Lower
				|| bxC1yC2Lower || bxC2yC2Lower;
			bool intersects = !mostlyInside && mostlyOutside;
			bool caught = intersects
				|| (bxCtInside && byCtInside && !mostlyOutside)
				|| (bxCtInside && (byC1Lower || byC2Lower) && !mostlyOutside)
				|| (byCtInside && (bxC1Lower || bxC2Lower) && !mostlyOutside);
			return caught;
		}
		#endregion
	}
}
