/*
 * Serializable set of named 3D points with a scene list and background color, plus operations that
 * fit the points into a drawing area and move or rotate all of them together. The center field
 * tracks the middle of the points' bounding box. ScaleAndCenter and UpdateCenter set it, the move
 * methods shift it with the points, and the rotations use it as the pivot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Weltalor.Shapes;
using Weltalor.Misc;

namespace Weltalor.View3D
{
    [Serializable]
    public class View3DInfo
    {
        private List<NamedPoint3D> mPoints = new List<NamedPoint3D>();
        private Point3D center = new Point3D();
        public List<View3DSceneInfo> Scenes = new List<View3DSceneInfo>();
        public string BackColor;

        public View3DInfo()
        {

        }
        public List<NamedPoint3D> Points
        {
            get
            {
                return this.mPoints;
            }
            set
            {
                this.mPoints = value;
            }
        }

        /// <summary>
        /// it is important to note that Name is immutable
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public NamedPoint3D GetPointByName(string name)
        {
            // Returns the first point with that name, or null when none matches.
            return mPoints.Find(x => x.Name == name);
        }

        public void ScaleAndCenter(DrawingArea drArea)
        {
            // Requires at least one point, since mPoints[0] seeds the bounding box; the fit uses
            // only the X and Z extents against the area's width and height, and Y is scaled by the
            // same factor.
            const float k = 0.7F;
            Point3D minp = new Point3D(), maxp = new Point3D();
            minp.X = maxp.X = mPoints[0].X;
            minp.Y = maxp.Y = mPoints[0].Y;
            minp.Z = maxp.Z = mPoints[0].Z;
            for (int i = 1; i < mPoints.Count; i++)
            {
                if (mPoints[i].X < minp.X)
                    minp.X = mPoints[i].X;
                else if (mPoints[i].X > maxp.X)
                    maxp.X = mPoints[i].X;
                if (mPoints[i].Y < minp.Y)
                    minp.Y = mPoints[i].Y;
                else if (mPoints[i].Y > maxp.Y)
                    maxp.Y = mPoints[i].Y;
                if (mPoints[i].Z < minp.Z)
                    minp.Z = mPoints[i].Z;
                else if (mPoints[i].Z > maxp.Z)
                    maxp.Z = mPoints[i].Z;
            }
            var dx = maxp.X - minp.X;
            var dz = maxp.Z - minp.Z;
            var C = new Point3D((maxp.X + minp.X) / 2, (maxp.Y + minp.Y) / 2, (maxp.Z + minp.Z) / 2);
            float s;
            // Whichever axis fills the area first sets the scale, so the box takes 70% of that
            // dimension: for dx 10 and dz 20 in a 400 by 300 area, 0.5 is below 1.33, so s is 0.7
            // * 300 / 20 = 10.5, giving a 105 by 210 footprint.
            if (dx / dz < (float)drArea.Size.Width / drArea.Size.Height)
                s = k * drArea.Size.Height / dz;
            else
                s = k * drArea.Size.Width / dx;
            foreach (var p in mPoints)
            {
                p.X = (p.X - C.X) * s;
                p.Y = (p.Y - C.Y) * s;
                p.Z = (p.Z - C.Z) * s;
            }

            // The points were shifted so the box middle sits at the origin, so this sets center to
            // about (0, 0, 0) for later rotations.
            UpdateCenter();
        }

        /// <summary>
        /// The pivot is center's X and Z, so rotation is about the bounding-box middle only while
        /// center is kept up to date.
        /// </summary>
        public void RotateAllXZ(float rad)
        {
            foreach (var p in mPoints)
                p.RotateXZ(rad, center.X, center.Z);
        }

        public void RotateAllXY(float rad)
        {
            foreach (var p in mPoints)
                p.RotateXY(rad, center.X, center.Y);
        }

        public void RotateAllYZ(float rad)
        {
            foreach (var p in mPoints)
                p.RotateYZ(rad, center.Y, center.Z);
        }

        public void MoveAllXZ(float dx, float dz)
        {
            foreach (var p in mPoints)
            {
                p.X += dx;
                p.Z += dz;
            }
            // center is shifted by the same amount instead of being recomputed, which keeps it at
            // the box middle without another pass over the points.
            center.X += dx;
            center.Z += dz;
        }
        public void MoveAllXYZ(float dx, float dy, float dz)
        {
            foreach (var p in mPoints)
            {
                p.X += dx;
                p.Y += dy;
                p.Z += dz;
            }
            center.X += dx;
            center.Y += dy;
            center.Z += dz;
        }

        private void UpdateCenter()
        {
            Point3D minp = new Point3D(), maxp = new Point3D();
            minp.X = maxp.X = mPoints[0].X;
            minp.Y = maxp.Y = mPoints[0].Y;
            minp.Z = maxp.Z = mPoints[0].Z;
            for (int i = 1; i < mPoints.Count; i++)
            {
                if (mPoints[i].X < minp.X)
                    minp.X = mPoints[i].X;
                else if (mPoints[i].X > maxp.X)
                    maxp.X = mPoints[i].X;
                if (mPoints[i].Y < minp.Y)
                    minp.Y = mPoints[i].Y;
                else if (mPoints[i].Y > maxp.Y)
                    maxp.Y = mPoints[i].Y;
                if (mPoints[i].Z < minp.Z)
                    minp.Z = mPoints[i].Z;
                else if (mPoints[i].Z > maxp.Z)
                    maxp.Z = mPoints[i].Z;
            }
            center.X = (maxp.X + minp.X) / 2;
            center.Y = (maxp.Y + minp.Y) / 2;
            center.Z = (maxp.Z + minp.Z) / 2;
        }
    }
}
