/*
 * Base for closed curves whose outline is split into arcs by marker points, each arc drawn with
 * its own entry of mStyles. Markers that currently exist are kept in mMarkersExisting, sorted by
 * angle along the curve, and mMarkerAngles is a parallel list of angles in [0, 2π) measured from
 * OrientationAngle in the curve's own direction. Adding or dropping a marker inserts or removes a
 * style so the styles keep matching the arcs. Moving a marker recomputes its angle, rotates the
 * first or last style when it passes the zero angle, and re-sorts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;

using Weltalor.Misc;

namespace Weltalor.Shapes
{
    public abstract class AOval : ACurve
    {
        protected AOval(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            this.UpdateExistingMarkerAngles();
        }

        public AOval() { }

        abstract public float OrientationAngle { get; }

        abstract public bool ClockWiseOrientation { get; }

        /// <summary>
        /// Index i belongs to mMarkersExisting[i]; sorting moves both lists together and
        /// UpdateExistingMarkers rebuilds both.
        /// </summary>
        [NonSerialized()]
        protected List<float> mMarkerAngles = new List<float>();//between [0; 2*pi)


        #region Marker Work
        override public void AddMarker(HFinitePoint markerPoint)
        {
            mMarkers.Add(markerPoint);

            // With this as the only marker, no style is added.
            if (mMarkers.Count == 1)
                this.UpdateExistingMarkers();
            else
            {
                // With no existing marker yet the curve is still one arc, so the new style goes
                // at the end as for a marker that doesn't exist.
                if (markerPoint.Exist && this.mMarkersExisting.Count > 0)
                {
                    // The sector is looked up before UpdateExistingMarkers runs, so it is measured
                    // against the markers that existed before this one.
                    int sector = this.GetSector(markerPoint.Location);
                    // Measured from the orientation, as the marker angles are.
                    double phi = ClockWiseOrientation ? OrientationAngle - CalculateAngle(markerPoint.Location) : CalculateAngle(markerPoint.Location) - OrientationAngle;

                    double lastAngle = this.mMarkerAngles[this.mMarkersExisting.Count - 1];
                    // In sector 0 with phi between 0 and the last marker's angle, a copy of style
                    // 0 goes to the end; otherwise the style of the split sector is copied and
                    // inserted right after it.
                    if (sector == 0 && Extensions.IsAngleBetween(phi, 0, lastAngle))
                    {
                        mStyles.Add(mStyles[0].Clone());
                    }
                    else
                    {
                        mStyles.Insert(sector + 1, mStyles[sector].Clone());
                    }
                }
                else // the markerPoint is not Existing
                {
                    int lastStyle = mStyles.Count;
                    mStyles.Insert(lastStyle, mStyles[lastStyle - 1].Clone());
                }

                this.UpdateExistingMarkers();

                this.SortExistingMarkers();
            }
            // Subscribing here lets moves and existence changes of the point reach this curve.
            markerPoint.LocationChanged += this.markerPoint_LocationChanged;
            markerPoint.ExistenceChanged += this.markerPoint_ExistenceChanged;
        }

        override public void DropMarker(HFinitePoint markerPoint)
        {
            // In these cases the last style is the one removed, matching AddMarker, which appends
            // at the end for a non-existing marker; style 0 is never removed.
            if (!markerPoint.Exist || mMarkersExisting.Count == 0 || mMarkersExisting.Count == 1)
            {
                if (mStyles.Count > 1) //The initial, first Style should always be left in its place
                    mStyles.RemoveAt(mStyles.Count - 1); //The last one always represents the empty group if it exists
            } //Now the marker that we are about to delete is guaranteed to exist
            else
            {
                // The style at the marker's sorted index is disposed and removed, so the styles of
                // the remaining arcs keep their order.
                int markerExistinIndex = this.mMarkersExisting.IndexOf(markerPoint);
                mStyles[markerExistinIndex].Pen.Dispose();//for safety
                this.mStyles.RemoveAt(markerExistinIndex);
            }
            this.mMarkers.Remove(markerPoint);
            markerPoint.LocationChanged -= this.markerPoint_LocationChanged;
            markerPoint.ExistenceChanged -= this.markerPoint_ExistenceChanged;

            this.UpdateExistingMarkers();
            this.SortExistingMarkers();
            this.Call_ExistingStylesCountChanged();
        }

        /// <summary>
        /// Returns i when the angle lies in [angle of marker i − 1, angle of marker i), and 0 for
        /// the arc from the last marker back to the first. Example with marker angles 0.5, 1.5 and
        /// 3.0: a point at 1.0 shifts to 0.5, falls between 0 and 1.0, and gives 1; a point at 4.0
        /// shifts to 3.5 and gives 0.
        /// </summary>
        protected int GetSector(PointF p)
        {//returns a unique sector for the point p, based on mMarkerAngles.
            if (mMarkersExisting.Count == 0) return 0;

            double initialSector = this.mMarkerAngles[0];
            // Measured from the orientation, as the marker angles are.
            double angle = ClockWiseOrientation ? OrientationAngle - CalculateAngle(p) : CalculateAngle(p) - OrientationAngle;
            //The angle is shifted correspondingly, for the initial angle to become 0
            angle = (angle - initialSector + 4 * (float)Math.PI) % (2 * (float)Math.PI);

            for (int i = 1; i < this.mMarkersExisting.Count; i++)
            {
                double currentSector = (mMarkerAngles[i - 1] - initialSector + 2 * (float)Math.PI) % (2 * (float)Math.PI);
                double newSector = (mMarkerAngles[i] - initialSector + 2 * (float)Math.PI) % (2 * (float)Math.PI);
                if ((currentSector < angle) == (angle < newSector) || angle == currentSector) return i;
            }
            return 0;
        }

        override public void SortExistingMarkers()
        {//This sorts mMarkersExisting together with mMarkerAngles
            int N = mMarkersExisting.Count;

            // Insertion sort keeps equal angles in their previous order; styles are not moved
            // here.
            for (int pass = 1; pass < N; pass++)//insertion sort
            {
                float tpos = mMarkerAngles[pass];
                HFinitePoint tP = mMarkersExisting[pass];

                int i = pass - 1;
                while (i >= 0 && mMarkerAngles[i] > tpos)
                {
                    mMarkerAngles[i + 1] = mMarkerAngles[i];
                    mMarkersExisting[i + 1] = mMarkersExisting[i];
                    i = i - 1;
                }
                mMarkerAngles[i + 1] = tpos;
                mMarkersExisting[i + 1] = tP;
            }
        }

        /// <summary>
        /// Existing markers come out in mMarkers order, not by angle, so callers run
        /// SortExistingMarkers afterwards.
        /// </summary>
        override protected void UpdateExistingMarkers()
        {//Scan all markers for existing with the current location.  Also calculate the angle of each existing point's location.
            this.mMarkersExisting.Clear();
            this.mMarkerAngles.Clear();

            for (int i = 0; i < mMarkers.Count; i++)
                if (this.mMarkers[i].Exist)
                {
                    mMarkersExisting.Add(this.mMarkers[i]);
                    double angle;
                    // Adding 2π before % maps the difference, which lies in [−2π, 2π], into [0,
                    // 2π).
                    if (ClockWiseOrientation)
                        angle = (OrientationAngle - CalculateAngle(mMarkers[i].Location) + 2 * (float)Math.PI) % (2 * (float)Math.PI);
                    else
                        angle = (this.CalculateAngle(mMarkers[i].Location) - OrientationAngle + 2 * (float)Math.PI) % (2 * (float)Math.PI);
                    mMarkerAngles.Add((float)angle);
                }
        }

        abstract protected float CalculateAngle(PointF pt);

        abstract protected void UpdateExistingMarkerAngles();

        override protected void markerPoint_LocationChanged(HFinitePoint sender, HFinitePoint.LocationEventArgs e)
        {
            // While ReBuild has suspended updates, moves are ignored; ReBuild recomputes all
            // angles itself once it resumes.
            if (!ExistingMarkerSortingAndUpdatingSuspended)
            {
                int markerExistinIndex = this.mMarkersExisting.IndexOf(sender);
                // Markers that do not exist are not in the list and are skipped.
                if (markerExistinIndex != -1)
                {
                    PointF coord = sender.Location;
                    float markerOldAngle = mMarkerAngles[markerExistinIndex];
                    if (ClockWiseOrientation)
                        mMarkerAngles[markerExistinIndex] = (OrientationAngle - (float)this.CalculateAngle(coord) + 2 * (float)Math.PI) % (2 * (float)Math.PI);
                    else
                        mMarkerAngles[markerExistinIndex] = ((float)CalculateAngle(coord) - OrientationAngle + 2 * (float)Math.PI) % (2 * (float)Math.PI);

                    this.HandleMarkerOrientationOverpassing(markerOldAngle, mMarkerAngles[markerExistinIndex]);//shifts Style[0] and Style[mEstyles.Count - 1] accordingly
                    this.SortExistingMarkers();
                }
            }
        }

        /// <summary>
        /// Both angles are mapped from [0, 2π) to (−π, π], so crossing the zero angle shows as a
        /// sign change, while a jump of π or more crosses the ±π seam instead and leaves the styles
        /// alone. Example: a move from 0.1 to 6.2 becomes 0.1 to −0.08, so style 0 moves to index
        /// Count − 1.
        /// </summary>
        private void HandleMarkerOrientationOverpassing(float markerOldAngle, float markerNewAngle)//marker overlaps the zero-angle point
        {
            markerOldAngle = (float)Math.PI - (2 * (float)Math.PI - (markerOldAngle + (float)Math.PI) % (2 * (float)Math.PI)) % (2 * (float)Math.PI);
            markerNewAngle = (float)Math.PI - (2 * (float)Math.PI - (markerNewAngle + (float)Math.PI) % (2 * (float)Math.PI)) % (2 * (float)Math.PI);
            if (Math.Abs(markerNewAngle - markerOldAngle) < Math.PI)
            {
                if (markerOldAngle >= 0 && markerNewAngle < 0)
                {
                    // Inserting at Count before removing index 0 leaves the moved style at index
                    // Count − 1.
                    this.mStyles.Insert(this.mMarkersExisting.Count, mStyles[0]);
                    mStyles.RemoveAt(0);
                }
                else if (markerNewAngle >= 0 && markerOldAngle < 0)
                {
                    ObservablePen lastSt = mStyles[this.mMarkersExisting.Count - 1];

                    this.mStyles.Remove(lastSt);
                    this.mStyles.Insert(0, lastSt);
                }
            }
        }
        #endregion mMarkers

    } // class AOval

} // namespace Weltalor.Shapes
