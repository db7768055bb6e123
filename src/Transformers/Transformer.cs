/*
 * Defines a mouse-driven transform contract for lists of shapes and one shared rotation
 * implementation. The caller must call SetTarget first, which fixes the pivot for the whole drag.
 * MouseDown records the start point. Each MouseMove rotates every target by the angle swept around
 * the pivot since the previous mouse point. MouseUp only clears Transforming.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Weltalor.Shapes;
using Weltalor.Misc;
using System.Drawing;

namespace Weltalor.Transformers
{
    public abstract class TransformerAbstract
    {
        protected List<HShapeAbstract> mTargets;
        public abstract void SetTarget(List<HShapeAbstract> shapes, DrawingArea drArea);
        public abstract void MouseDown(MouseEventArgs e);
        public abstract void MouseMove(MouseEventArgs e);
        public abstract void MouseUp(MouseEventArgs e);
        public bool Transforming { get; protected set; }
    }
    public class TransformerRotate : TransformerAbstract
    {
        /*
         *                    y=mx+n
        b
        |                   c
        |               .
        |         (cntr) 
        |             . 
        |          a 
        -----------------------
        left top
         * 
         */
        #region class specific
        static public TransformerRotate Rotator = new TransformerRotate();
        //hide constructor
        private TransformerRotate() { }
        #endregion

        Point oldPoint;
        PointF mCenter;
        
        public override void SetTarget(List<HShapeAbstract> shapes, DrawingArea drArea)
        {
            mTargets = shapes;
            mCenter = new PointF(0.0f,0.0f);
            // The pivot is the mean of each shape's transformation centre. An empty list makes
            // both coordinates NaN, because 0/0 in float gives NaN.
            foreach(HShapeAbstract sh in mTargets){mCenter = mCenter.Add(sh.GetTransformationCenter(drArea.Center));}
            mCenter.X /= mTargets.Count;
            mCenter.Y /= mTargets.Count;
        }

        public override void MouseDown(MouseEventArgs e)
        {
            oldPoint = e.Location;
            Transforming = true;
        }
        public override void MouseMove(MouseEventArgs e)
        {
            // Returns early when either arm from the pivot would have zero length or the mouse has
            // not moved.
            if (e.Location == mCenter || e.Location == oldPoint || oldPoint == mCenter)
                return;
            float dxa = oldPoint.X - mCenter.X;
            float dya = oldPoint.Y - mCenter.Y;
            float dxc = e.X - mCenter.X;
            float dyc = e.Y - mCenter.Y;

            // sin1 is the cross product and cosd is the dot product of arm a (old point) and arm c
            // (new point). Both are scaled by |a||c|, so their ratio is the tangent of the swept
            // angle.
            float sin1 = dyc * dxa - dya * dxc;
            float cosd = dxa * dxc + dyc * dya;

            double angle = Math.Atan(sin1 / cosd);
            // Atan only covers -π/2 to π/2, so adding π corrects angles past a right angle.
            // Example: a=(1,0) and c=(-1,0) give sin1=0 and cosd=-1, so atan returns 0 and the
            // angle becomes π.
            if (cosd < 0)
                angle += Math.PI;
            float fAngle = (float)angle;
            float Sin = (float)Math.Sin(angle);
            float Cos = (float)Math.Cos(angle);

            foreach (HShapeAbstract sh in mTargets)
                sh.Rotate(fAngle, Sin, Cos, mCenter);
            // Each move rotates relative to the previous mouse point, so the rotations accumulate
            // during a drag.
            oldPoint = e.Location;
        }
        public override void MouseUp(MouseEventArgs e)
        {
            Transforming = false;
        }
    }
}
