/*
 * Singleton scale tool. SetTarget fixes a pivot at the average of the targets' transformation
 * centers, and each mouse move after MouseDown scales every target about that pivot by how far the
 * pointer moved away from or toward it on each axis.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Weltalor.Misc;
using Weltalor.Shapes;

namespace Weltalor.Transformers
{
    public class TransformerScale : TransformerAbstract
    {
        public static TransformerScale Scaler = new TransformerScale();

        private PointF mCenter;
        private Point oldPoint;

        private TransformerScale() { }


        public override void SetTarget(List<HShapeAbstract> shapes, DrawingArea drArea)
        {
            this.mTargets = shapes;
            this.mCenter = new PointF(0F, 0F);
            foreach (var p in this.mTargets)
                this.mCenter = this.mCenter.Add(p.GetTransformationCenter(drArea.Center));
            // Divides by the target count, so SetTarget expects a non-empty list.
            this.mCenter.X /= this.mTargets.Count;
            this.mCenter.Y /= this.mTargets.Count;
        }

        public override void MouseDown(MouseEventArgs e)
        {
            this.oldPoint = e.Location;
            this.Transforming = true;
        }

        public override void MouseMove(MouseEventArgs e)
        {
            // A new point level with the centre would give a zero factor on an axis with an old
            // offset, so it is skipped.
            if ((PointF)e.Location != mCenter &&
                e.Location != oldPoint &&
                (PointF)oldPoint != this.mCenter &&
                (e.X != mCenter.X || oldPoint.X == mCenter.X) && (e.Y != mCenter.Y || oldPoint.Y == mCenter.Y))
            {
                // The factor on each axis is the new offset over the old offset from the pivot:
                // pivot (100,100), old (150,120) and new (200,110) give kX 2 and kY 0.5; oldPoint
                // then moves, so each step scales incrementally.
                var k = new PointF(1F, 1F);
                if (this.oldPoint.X - this.mCenter.X != 0) k.X = (float)(e.X - this.mCenter.X) / (oldPoint.X - this.mCenter.X);
                if (this.oldPoint.Y - this.mCenter.Y != 0) k.Y = (float)(e.Y - this.mCenter.Y) / (oldPoint.Y - this.mCenter.Y);
                foreach (var p in this.mTargets)
                    p.Scale(k.X, k.Y, this.mCenter);
                this.oldPoint = e.Location;
            }
        }

        public override void MouseUp(MouseEventArgs e)
        {
            this.Transforming = false;
        }
    }
}
