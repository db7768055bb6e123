using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Weltalor.Misc;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using Weltalor.CustomControls.PropertyGridX;
using Weltalor.Localization;

namespace Weltalor.Shapes {
	/// <summary>
	/// Represents an abstract curve, decorated with markers, that keeps track of the markers that exist.
	/// </summary>
	[Serializable]
	public abstract class ACurve : HShapeAbstract {
		/// <summary>
		/// The collection maintains the styles of the curve.
		/// </summary>
		protected List<ObservablePen> mStyles = new List<ObservablePen>();

		/// <summary>
		/// The collection maintains the marks of the figure.
		/// </summary>
		protected List<HFinitePoint> mMarkers = new List<HFinitePoint>();

		/// <summary>
		/// This collection maintains only those marks that exist.
		/// </summary>
		[NonSerialized]
		protected List<HFinitePoint> mMarkersExisting = new List<HFinitePoint>();

		/// <summary>
		/// Gives access to the styles of the curve.
		/// </summary>
		[PropertyNameLocalization]
		public List<ObservablePen> Styles
		{
			get { return mStyles; }
		}
		
		/// <summary>
		/// Contains the color of the figure.
		/// </summary>
		[Browsable(false)]
		public override Color Color
		{
			get
			{
				// Only the first NumberOfActiveStyles pens count; fully transparent pens are
				// skipped as if they were not there.
				int assumedNum = NumberOfActiveStyles;
				int color = 0;
				int i = 0;
				for (; i < assumedNum; i++)
				{
					if (mStyles[i].Color.A != 0)
					{
						color = mStyles[i].Color.ToArgb();
						break;
					}
				}
				// Returns Empty when visible pens disagree, the shared color when they agree, and
				// Transparent when no pen is visible.
				if (i != assumedNum)
				{
					for (int j = i; j < assumedNum; j++)
					{
						Color c = mStyles[j].Color;
						if (c.A != 0 && c.ToArgb() != color)
						{
							return Color.Empty;
						}
					}
					return Color.FromArgb(color);
				}
				else
				{
					return Color.Transparent;
				}
			}
			set
			{
				int j = mStyles.Count;
				int i = 0;
				for (; i < j; i++)
				{
					if (mStyles[i].Color.A != 0)
					{
						int col = mStyles[i].Color.ToArgb();
						break;
					}
				}
				// Recolors only the visible pens so hidden segments stay hidden; if every pen is
				// transparent, all pens take the new color.
				if (i != j)
				{
					mStyles[i].Color = value;
					for (int k = i + 1; k < j; k++)
					{
						ObservablePen styled = mStyles[k];
						Color c = styled.Color;
						if (c.A != 0)
						{
							styled.Color = value;
						}
					}
				}
				else
				{
					int newColor = value.ToArgb();
					foreach (ObservablePen pen in mStyles)
					{
						if (pen.Color.ToArgb() != newColor)
						{
							pen.Color = value;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the properties shown in the GUI.
		/// </summary>
		/// <returns>The properties shown in the GUI.</returns>
		public override List<PropertyInfo> GetGUIProperties()
		{
			List<PropertyInfo> props = base.GetGUIProperties();

			Type type = this.GetType();

			props.Add(type.GetProperty("Styles"));

			return props;
		}

		/// <summary>
		/// Returns as true if the list of the figure contains this mark.
		/// </summary>
		/// <param name="marker">The mark we want to check for</param>
		/// <returns>True if it contains the mark. Otherwise, false.</returns>
		public bool ContainsMarker(HFinitePoint marker)
		{
			return mMarkers.Contains(marker);
		}

		/// <summary>
		/// Raised when the number of existing styles changes.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler ExistingStylesCountChanged;

		/// <summary>
		/// Applies the given styles to the segments of the curve.
		/// </summary>
		/// <param name="visuals">Styles of the curve.</param>
		/// <param name="markers">Marks of the curve.</param>
		public void SetStyles(List<PenSpecs> visuals, List<HFinitePoint> markers)
		{
			// A line has one more style than existing markers, because it has an open segment
			// before the first marker; index 0 holds that leading segment.
			if (this is HLine)
			{
				mStyles[0].SetPenSpecs(visuals[0].Color, visuals[0].Width, visuals[0].DashStyle);
				int i = 0, j = 0;
				while (i < mMarkersExisting.Count)
				{
					// A marker in the given list starts a new style, so j moves to the next entry
					// before the segment after that marker is styled.
					if (markers.Contains(mMarkersExisting[i])) j++;
					mStyles[i + 1].SetPenSpecs(visuals[j].Color, visuals[j].Width, visuals[j].DashStyle);
					i++;
				}
			}
			else
			{
				int i = 0, j = 0;
				while (i < mMarkersExisting.Count)
				{
					mStyles[i].SetPenSpecs(visuals[j].Color, visuals[j].Width, visuals[j].DashStyle);
					// On closed curves the segment before a listed marker keeps the current style
					// and the next one moves on, so visuals needs one entry per listed marker plus
					// the start.
					if (markers.Contains(mMarkersExisting[i])) j++;
					i++;
				}
			}
		}

		/// <summary>
		/// Raises the event that signals a change in the number of existing styles.
		/// </summary>
		protected void Call_ExistingStylesCountChanged()
		{
			if (ExistingStylesCountChanged != null) ExistingStylesCountChanged(this, null);
		}

		protected ACurve(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ACurve()
		{
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Restores the marker and style lists kept back by the base constructor; the base
			// handler has already restored the successors.
			HFinitePoint[] markersA = GetDeserializedArray<HFinitePoint>("mMarkers");
			mMarkers = new List<HFinitePoint>(markersA);

			PenSpecs[] stylesA = GetDeserializedArray<PenSpecs>("mStyles");
			mStyles = new List<ObservablePen>(stylesA.Length);
			for (int i = 0, to = stylesA.Length; i < to; i++)
			{
				mStyles.Add(new ObservablePen(stylesA[i].CreatePen()));
			}

			// The existing-marker list is not serialized, so it is rebuilt and sorted before any
			// handler can use it.
			UpdateExistingMarkers();
			SortExistingMarkers();

			IList<HShapeAbstract> anc = mAncestors;

			foreach (HFinitePoint markerPoint in mMarkers)
			{
				// Markers that are also ancestors are not subscribed here; only the other markers
				// get the existence and location handlers.
				if (!anc.Contains(markerPoint))
				{
					markerPoint.ExistenceChanged += markerPoint_ExistenceChanged;
					markerPoint.LocationChanged += markerPoint_LocationChanged;
				}
			}
		}

		/// <summary>
		/// Set marks in collection.
		/// </summary>
		/// <param name="markerPoint">A collection of marks for the figure.</param>
		public abstract void AddMarker(HFinitePoint markerPoint);

		/// <summary>
		/// Delete mark of the collection.
		/// </summary>
		/// <param name="markerPoint">A mark, we want to remove.</param>
		public abstract void DropMarker(HFinitePoint markerPoint);

		/// <summary>
		/// Contains the number of styles in the active list.
		/// </summary>
		[Browsable(false)]
		public abstract int NumberOfActiveStyles { get; }

		/// <summary>
		/// Updates the list of existing marks.
		/// </summary>
		protected abstract void UpdateExistingMarkers();
		/// <summary>
		/// Sorts all the shape marks.
		/// </summary>
		public abstract void SortExistingMarkers();		

		/// <summary>
		/// Get all marks of the figure.
		/// </summary>
		/// <param name="points">Collection of marks.</param>
		public void GetMarkers(out List<HFinitePoint> points)
		{
			points = new List<HFinitePoint>(mMarkers);
		}

		/// <summary>
		/// Called when the existence of a mark changes.
		/// </summary>
		/// <param name="sender">The mark sender.</param>
		/// <param name="e">Event arguments.</param>
		protected void markerPoint_ExistenceChanged(object sender, EventArgs e)
		{
			// While suspended, the list is left stale, but listeners are still told the style
			// count may have changed.
			if (!ExistingMarkerSortingAndUpdatingSuspended)
			{
				UpdateExistingMarkers();
				SortExistingMarkers();
			}
			Call_ExistingStylesCountChanged();
		}

		/// <summary>
		/// Called when the location of a mark changes.
		/// </summary>
		/// <param name="sender">The mark sender.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void markerPoint_LocationChanged(HFinitePoint sender, HFinitePoint.LocationEventArgs e)
		{
			if (!ExistingMarkerSortingAndUpdatingSuspended)
			{
				SortExistingMarkers();
			}
		}

		/// <summary>
		/// Indicates whether sorting and updating of the existing marks is suspended.
		/// </summary>
		protected bool ExistingMarkerSortingAndUpdatingSuspended
		{
			get { return mSuspendExistingMarkerSortingAndUpdating; }
		}
		
		[NonSerialized]
		private bool mSuspendExistingMarkerSortingAndUpdating = false;

		/// <summary>
		/// Suspends sorting and updating of the existing marks.
		/// </summary>
		protected void SuspendExistingMarkerSortingAndUpdating()
		{
			mSuspendExistingMarkerSortingAndUpdating = true;
		}

		/// <summary>
		/// Resumes sorting and updating of the existing marks.
		/// </summary>
		protected void ResumeExistingMarkerSortingAndUpdating()
		{
			mSuspendExistingMarkerSortingAndUpdating = false;
		}

		/// <summary>
		/// Returns a segment defined by the shape and mark i.
		/// </summary>
		/// <param name="i">The sequence number of the mark.</param>
		/// <returns>The name of the segment.</returns>
		public string GetSegmentName(int i)
		{
			if (this is HLine)
			{
				// Line segments at the ends are open, so their names use ∞ on the side that has no
				// marker.
				if (i == 0) return '∞' + mMarkersExisting[0].Label;
				else if (i == mMarkersExisting.Count) return mMarkersExisting[i - 1].Label + '∞';
			}
			// Wraps around for closed curves: segment 0 runs from the last marker to the first,
			// for example with 3 markers j is 2.
			int j = (i - 1 + mMarkersExisting.Count) % mMarkersExisting.Count;
			return mMarkersExisting[j].Label + "-" + mMarkersExisting[i].Label;
		}

		/// <summary>
		/// Represents comparer objects for mark sorting based on their locations and contains special data for sorting in line and circle.
		/// </summary>
		protected static class Comparer
		{
			/// <summary>
			/// Settings are static and shared, so PrepareCompare must be called just before each
			/// sort and sorts must not overlap.
			/// </summary>
			private static PointF sLinePt1, sLinePt2;
			private static double sOrientationAngle;
			private static HCircle.SweepDirection sSweepDirection;
			private static PointF sCenter;
			private const double c2PI = 2 * Math.PI;

			/// <summary>
			/// Prepare Comparer for line sorting.
			/// </summary>
			/// <param name="linePt1">First line point.</param>
			/// <param name="linePt2">Second line point.</param>
			public static void PrepareCompare(PointF linePt1, PointF linePt2)
			{
				sLinePt1 = linePt1; sLinePt2 = linePt2;
			}

			/// <summary>
			/// Prepare Comparer for circle sorting.
			/// </summary>
			/// <param name="center">Circle center.</param>
			/// <param name="angle">Circle orientation angle.</param>
			/// <param name="dir">Circle arcs sweep direction.</param>
			public static void PrepareCompare(PointF center, double angle, HCircle.SweepDirection dir)
			{
				sCenter = center; sOrientationAngle = angle; sSweepDirection = dir;
			}

			/// <summary>
			/// Compare two points by their location in respect to the given line.
			/// </summary>
			/// <param name="p1">First point.</param>
			/// <param name="p2">Second point.</param>
			/// <returns>-1: p1 &lt; p2; 0: p1 == p2; 1: p1 &gt; p2.</returns>
			public static int CompareLineMarkPoints(HFinitePoint p1, HFinitePoint p2)
			{
				// Compares along whichever axis the line spans more, so nearly vertical lines
				// still order their points reliably.
				bool firstCriteriaByY = Math.Abs(sLinePt1.X - sLinePt2.X) < Math.Abs(sLinePt2.Y - sLinePt1.Y);

				// Points at the same location compare equal; any other pair gets -1 or 1 depending
				// on the line's direction.
				if (p1.X == p2.X && p1.Y == p2.Y)
					return 0;

				// use linear epression X=X(Y) or Y=Y(X)
				return (firstCriteriaByY
					? (p1.Y < p2.Y) == (sLinePt1.Y < sLinePt2.Y)
					: (p1.X < p2.X) == (sLinePt1.X < sLinePt2.X))
					// now test if points are before or after the line
					? -1 : 1;
			}

			/// <summary>
			/// Compare two points by their location in respect to the circle rotation.
			/// </summary>
			/// <param name="p1">First point.</param>
			/// <param name="p2">Secod point.</param>
			/// <returns>-1: p1 &lt; p2; 0: p1 == p2; 1: p1 &gt; p2.</returns>
			public static int CompareCircleMarkPoints(HFinitePoint p1, HFinitePoint p2)
			{
				double a1 = MathSG.CalculateAngle(sCenter, p1.Location), a2 = MathSG.CalculateAngle(sCenter, p2.Location);

				// Angles are measured from the circle's orientation, so the marker at that angle
				// sorts first.
				a1 -= sOrientationAngle; a2 -= sOrientationAngle;

				if (sSweepDirection == HCircle.SweepDirection.CounterClockWise)
				{
					// Folds the angle into [0, 2π); clockwise circles negate it first, for example
					// π/2 becomes 3π/2.
					a1 = (a1 + c2PI) % c2PI;
					a2 = (a2 + c2PI) % c2PI;
				}
				else
				{
					a1 = (-a1 + c2PI) % c2PI;
					a2 = (-a2 + c2PI) % c2PI;
				}

				return a1 > a2 ? 1 : a1 < a2 ? -1 : 0;
			}
		}
	}
}
