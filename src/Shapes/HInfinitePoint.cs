/*
 * Models a point at infinity, drawn as a fixed-length arrow from mPos along the unit direction
 * mDir, with a label placed beside it. The point is either free, with mAncestors[0] null and a
 * direction set by mouse drags, rotation or scaling, or bound to an HLine, in which case the
 * direction follows the line and dragging moves only mPos. DetermineLabelPos recomputes mLabelPos
 * whenever the position or direction changes through these paths, while Move and HardMove shift
 * the label directly. The point takes part in the shape dependency graph: the line lists it as a
 * successor, ReBuild pulls the line's direction and cascades to successors, and PrepareForDeletion
 * unlinks it from its line and deletes its successors.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Weltalor.CustomControls.PropertyGridX;
using Weltalor.Misc;

namespace Weltalor.Shapes
{
    /// <summary>
    /// The only ancestor slot, mAncestors[0], holds the bound line. Lines that depend on this point
    /// are kept in mSuccessors.
    /// </summary>
    [Serializable]
    public class HInfinitePoint : HPoint
    {
        /// <summary>
        /// Arrow length in drawing units. It also sets the hit-test box and the label offset.
        /// </summary>
        private const int cArrowLen = 24;
        
        private PointF mDir;
        private PointF mPos;
        private PointF mLabelPos;
        private Color mColor;
        
        /// <summary>
        /// Not serialized, so the Color and Size setters create a pen whenever mPen is null.
        /// </summary>
        [NonSerialized]
        private Pen mPen;

        protected HInfinitePoint(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// The direction is the line's (DX, DY) normalized; for example, (3,4) becomes (0.6,0.8). A
        /// zero-length direction gives NaN. Init must run first because DetermineLabelPos measures
        /// mLabel. Registering as the line's successor lets the line's rebuilds reach this point.
        /// </summary>
        public HInfinitePoint(HLine line, Point pos, string label, Color col)
        {
            Init(col, label);
            var dx = line.DX;
            var dy = line.DY;
            var l = (float)Math.Sqrt(dx * dx + dy * dy);
            mDir = new PointF(dx / l, dy / l);
            mPos = pos;
            mLabelPos = new PointF();
            DetermineLabelPos();
            
            mAncestors[0] = line;
            line.AddSuccessor(this);
        }
        /// <summary>
        /// A free point starts with direction (0,1), which points down the screen.
        /// </summary>
        public HInfinitePoint(float x, float y, string label, Color col)
        {
            Init(col, label);
            mPos = new PointF(x, y);
            mDir = new PointF(0, 1);
            DetermineLabelPos();
        }
        private void Init(Color col, string label)
        {
            mColor = col;
            mPen = new Pen(mColor, 1);
            mLabelBrush = new SolidBrush(mColor);
            mLabel = label;
            mAncestors = new HShapeAbstract[1];
        }

        /// <summary>
        /// The shaft is cArrowLen + 1.5·width − 1 long, so it is 24.5 at width 1. The wings st and
        /// nd are v and v turned by 90°, which sweeps them 45° back from the tip. Example:
        /// direction (1,0), width 1 gives v=(−6.125, 6.125), so the wings end 6.125 back and 6.125
        /// to either side of p2.
        /// </summary>
        public override void Draw(DrawingArea drArea)
        {
            if ((mVisible & ShapeVisibility.LineVisible) != 0 || mSelected)
            {
                var widthDiff = 1.5f * mPen.Width - 1;
                var penLen = cArrowLen + widthDiff;
                var v1 = new PointF(mDir.X * penLen, mDir.Y * penLen);
                var p2 = new PointF(mPos.X + v1.X, mPos.Y + v1.Y);
                var len = 0.25f + 0.025f * (mPen.Width - 1);
                var v = new PointF(-len * (v1.X + v1.Y), -len * (v1.Y - v1.X));
                var st = new PointF(p2.X + v.X, p2.Y + v.Y);
                var nd = new PointF(p2.X - v.Y, p2.Y + v.X);

                // The highlight is a closed outline around the shaft and both wings. It is offset
                // sideways by xxa (half the pen width plus the highlight width) and backwards by
                // xxb. tan(π/8) and sin(π/4) fit the outline to the 45° wing corners. The
                // highlight is drawn before the arrow so the arrow paints over it.
                if (mSelected)
                {
                    var xxa = 1 + drArea.HighlightPen.Width + (mPen.Width - 1) / 2;
                    var xxb = 1 + drArea.HighlightPen.Width;
                    var p8 = new PointF(mPos.X + (mDir.Y * xxa - mDir.X * xxb), mPos.Y + (-mDir.X * xxa - mDir.Y * xxb));
                    var p9 = new PointF(mPos.X + (-mDir.Y * xxa - mDir.X * xxb), mPos.Y + (mDir.X * xxa - mDir.Y * xxb));
                    var tanPiDiv8 = (float)Math.Tan(0.5 * 0.5 * Math.PI * 0.5);
                    float q = xxa / tanPiDiv8;
                    var p10 = new PointF(p2.X + (-mDir.X * q + mDir.Y * xxa), p2.Y + (-mDir.Y * q - mDir.X * xxa));
                    var p11 = new PointF(p2.X + (-mDir.X * q - mDir.Y * xxa), p2.Y + (-mDir.Y * q + mDir.X * xxa));

                    var sinPiDiv4 = (float)Math.Sin(0.5 * Math.PI * 0.5);
                    var t = xxa / sinPiDiv4;
                    var p16 = new PointF(p2.X + mDir.X * t, p2.Y + mDir.Y * t);

                    var f1 = (xxa + xxb) * sinPiDiv4;
                    var f2 = (xxa - xxb) * sinPiDiv4;
                    var f1dy = f1 * mDir.Y;
                    var f2dy = f2 * mDir.Y;
                    var f1dx = f1 * mDir.X;
                    var f2dx = f2 * mDir.X;

                    var p12 = new PointF(nd.X - (f2dy + f1dx), nd.Y - (f1dy - f2dx));
                    var p13 = new PointF(st.X + (f2dy - f1dx), st.Y - (f1dy + f2dx));
                    var p14 = new PointF(nd.X + (f1dy + f2dx), nd.Y + (f2dy - f1dx));
                    var p15 = new PointF(st.X - (f1dy - f2dx), st.Y + (f2dy + f1dx));

                    drArea.Graphics.DrawLines(drArea.HighlightPen, new[] { p16, p14, p12, p10, p8, p9, p11, p13, p15, p16 });
                }

                drArea.Graphics.DrawLine(mPen, mPos, p2);
                drArea.Graphics.DrawLines(mPen, new[] { st, p2, nd });
            }
            if ((mVisible & ShapeVisibility.LabelVisible) != 0 || mSelected)
            {
                drArea.Graphics.DrawString(mLabel, mFont, mLabelBrush, mLabelPos);
            }
        }
        /// <summary>
        /// An axis-aligned box around the shaft of length cArrowLen with a margin of 2; pen width
        /// is ignored and the bounds are exclusive. A horizontal arrow is therefore hit only within
        /// 2 units above or below the shaft.
        /// </summary>
        public override bool HitTest(float x, float y)
        {
            var dMaxX = Math.Max(mPos.X + mDir.X * cArrowLen, mPos.X) + 2;
            var dMinX = Math.Min(mPos.X + mDir.X * cArrowLen, mPos.X) - 2;
            var dMaxY = Math.Max(mPos.Y + mDir.Y * cArrowLen, mPos.Y) + 2;
            var dMinY = Math.Min(mPos.Y + mDir.Y * cArrowLen, mPos.Y) - 2;

            return (dMinX < x) && (x < dMaxX) && (dMinY < y) && (y < dMaxY);
        }

        public override bool Selected { get { return mSelected; } set { mSelected = value; } }
        public override string Label
        {
            get
            {
                return base.Label;
            }
            set
            {
                base.Label = value;
                DetermineLabelPos();
            }
        }
        public PointF Direction { get { return mDir; } }
        [ForceSerialization]
        public override Color Color
        { 
            get { return mPen.Color; }
            set { 
                if (mPen == null) mPen = new Pen(value);
                else mPen.Color = value;
            }
        }
        [PropertyNameLocalization]
        [NumericValueEditorType(NumericValueEditorType.LineWidthDropDown)]
        public override float Size
        { 
            // The width is truncated to an integer when read.
            get { return (int)mPen.Width; }
            set
            {
                if (mPen == null) mPen = new Pen(Color.Empty, value);
                else mPen.Width = value;
            }
        }

        public override int AncestorsCount
        {
            get
            {
                return (mAncestors[0] != null) ? 1 : 0;
            }
        }
        public override bool Drawing { get { return mDrawing; } }
        public override void MouseDown(MouseEventArgs e)
        {
            mDrawing = true;
        }
        /// <summary>
        /// A free point turns its direction toward the cursor; the zero-offset check avoids
        /// dividing by zero. A bound point keeps the line's direction and moves its base to the
        /// cursor instead.
        /// </summary>
        public override void MouseMove(MouseEventArgs e)
        {
            if (mAncestors[0] == null)
            {
                float dx = e.X - mPos.X;
                float dy = e.Y - mPos.Y;
                if (dx != 0 || dy != 0)
                {
                    float l = (float)Math.Sqrt(dx * dx + dy * dy);
                    mDir.X = dx / l;
                    mDir.Y = dy / l;
                    DetermineLabelPos();
                }
            }
            else
            {
                mPos = e.Location;
                DetermineLabelPos();
            }
        }
        public override void MouseUp(MouseEventArgs e)
        {
            mDrawing = false;
        }

        /// <summary>
        /// Only free points respond. Direction and position turn by the same sin/cos, and each
        /// successor is cast to HLine before it is rebuilt.
        /// </summary>
        public override void Rotate(float angle, float sin, float cos, PointF center)
        {
            if (mAncestors[0] == null)
            {
                var x = mDir.X * cos - mDir.Y * sin;
                var y = mDir.Y * cos + mDir.X * sin;
                mDir.X = x;
                mDir.Y = y;
                DetermineLabelPos();

                mPos = mPos.RotatePoint(sin, cos, center);
                foreach (HLine l in mSuccessors) l.ReBuild();
            }
        }
        /// <summary>
        /// Shifting the label together with the point is enough, because the direction and
        /// therefore the label offset do not change.
        /// </summary>
        public override void Move(float dx, float dy, int mX, int mY)
        {
            mPos.X += dx;
            mPos.Y += dy;
            mLabelPos.X += dx;
            mLabelPos.Y += dy;
        }
        public override void HardRotate(float angle, float sin, float cos, PointF center)
        {
            mPos = mPos.RotatePoint(sin, cos, center);
            var x = mDir.X * cos - mDir.Y * sin;
            var y = mDir.Y * cos + mDir.X * sin;
            mDir.X = x;
            mDir.Y = y;
            DetermineLabelPos();
        }
        public override void HardMove(float dx, float dy)
        {
            mPos.X += dx;
            mPos.Y += dy;
            mLabelPos.X += dx;
            mLabelPos.Y += dy;
        }
        /// <summary>
        /// The position is always scaled, but the direction is rescaled and renormalized only for a
        /// free point. Example: (0.6,0.8) with kx=2, ky=1 becomes (1.2,0.8)/1.442 ≈ (0.832,0.555).
        /// </summary>
        public override void Scale(float kx, float ky, PointF center)
        {
            if (mAncestors[0] == null)
            {
                float x = mDir.X * kx;
                float y = mDir.Y * ky;
                float l = (float)Math.Sqrt(x * x + y * y);
                mDir.X = x / l;
                mDir.Y = y / l;
                foreach (HShapeAbstract s in mSuccessors) s.ReBuild();
            }
            mPos = mPos.ScalePoint(kx, ky, center);
            DetermineLabelPos();
        }
        /// <summary>
        /// Unlike Scale, this method transforms the direction even when the point is bound to a
        /// line.
        /// </summary>
        public override void HardScale(float kx, float ky, PointF center)
        {
            mPos = mPos.ScalePoint(kx, ky, center);
            mDir.X *= kx;
            mDir.Y *= ky;
            NormalizeDir();
            DetermineLabelPos();
        }
        public override PointF GetTransformationCenter(PointF screenCenter)
        {
            return mPos;
        }

        /// <summary>
        /// The ancestor loop stops at the first empty slot. If an ancestor is still waiting to be
        /// rebuilt, the method returns with ToBeRebuilt unchanged so the point is rebuilt later. A
        /// missing ancestor marks this point as non-existent. A bound point copies the line's
        /// direction and rebuilds its HLine successors there, and every successor is rebuilt again
        /// once ToBeRebuilt is cleared.
        /// </summary>
        public override void ReBuild()
        {
            var b = true;
            for (int i = 0; i < mAncestors.Length; i++) 
            {
                if (mAncestors[i] == null) break;
                if (mAncestors[i].ToBeRebuilt) return;
                if (!mAncestors[i].Exist) { b = false; break; }
            }
            if (!b) Exist = false;
            else if (mAncestors[0] != null)
            {
                var l = (HLine)mAncestors[0];
                mDir.X = l.DX;
                mDir.Y = l.DY;
                NormalizeDir();
                DetermineLabelPos();
                foreach (HLine l0 in mSuccessors) l0.ReBuild();
            }
            ToBeRebuilt = false;
            foreach (HShapeAbstract s in mSuccessors) s.ReBuild();
        }
        /// <summary>
        /// A zero-length direction yields NaN components.
        /// </summary>
        private void NormalizeDir()
        {
            var len = (float)Math.Sqrt(mDir.X * mDir.X + mDir.Y * mDir.Y);
            mDir.X /= len;
            mDir.Y /= len;
        }
        /// <summary>
        /// The label is offset half an arrow length along the direction and a quarter length across
        /// it, then placed by the signs of mDir; zero components fall into the else branches.
        /// Example: direction (1,0) with length 24 gives p=(12,6); Y is not &gt; 0, so the label
        /// sits at X = mPos.X + 12 − width and Y = mPos.Y − 6 − height (quadrant 4). The returned
        /// quadrant is not used by the callers shown.
        /// </summary>
        private int DetermineLabelPos()
        {
            int quadrant;
            var mSize = TextRenderer.MeasureText(mLabel, mFont);
            PointF p = new PointF();
            p.X = 0.5f * Math.Abs(mDir.X) * cArrowLen - 0.25f * Math.Abs(mDir.Y) * cArrowLen;
            p.Y = 0.5f * Math.Abs(mDir.Y) * cArrowLen + 0.25f * Math.Abs(mDir.X) * cArrowLen;
            if (mDir.X > 0)
            {
                if (mDir.Y > 0)
                {
                    mLabelPos.X = mPos.X + p.X - mSize.Width;
                    mLabelPos.Y = mPos.Y + p.Y;
                    quadrant = 1;
                }
                else
                {
                    mLabelPos.X = mPos.X + p.X - mSize.Width;
                    mLabelPos.Y = mPos.Y - p.Y - mSize.Height;
                    quadrant = 4;
                }
            }
            else
            {
                if (mDir.Y > 0)
                {
                    mLabelPos.X = mPos.X - p.X;
                    mLabelPos.Y = mPos.Y + p.Y;
                    quadrant = 2;
                }
                else
                {
                    mLabelPos.X = mPos.X - p.X;
                    mLabelPos.Y = mPos.Y - p.Y - mSize.Height;
                    quadrant = 3;
                }
            }
            return quadrant;
        }

        public override void AddSuccessor(HShapeAbstract succ)
        {
            mSuccessors.Add(succ);
        }
        public override void DropSuccessor(HShapeAbstract succ)
        {
            mSuccessors.Remove(succ);
        }

        public override string ToString()
        {
            UpdateToStringVarCache();
            tostr_VarCache["@name@"] = Localization.Localizer.HInfinitePoint.Text.Free.FormatString(tostr_VarCache);
            if (mAncestors[0] != null) return Localization.Localizer.HInfinitePoint.Text.OnLine.FormatString(tostr_VarCache);
            else return tostr_VarCache["@name@"];
        }

        /// <summary>
        /// Successors are walked from the end, which keeps the indices valid if a successor removes
        /// itself from mSuccessors while it is being prepared.
        /// </summary>
        public override void PrepareForDeletion()
        {
            if (mAncestors[0] != null)
            {
                mAncestors[0].DropSuccessor(this);
            }

            var cnt = mSuccessors.Count;
            for (var i = cnt - 1; i >= 0; i--)
            {
                mSuccessors[i].PrepareForDeletion();
            }

            IsPreparedForDeletion = true;
        }

        public override HShapeAbstract GetAncestor(int n)
        {
            if (n != 0) throw new IndexOutOfRangeException();
            return mAncestors[n];
        }

        public override System.Collections.Generic.List<System.Reflection.PropertyInfo> GetGUIProperties()
        {
            var t = base.GetGUIProperties();
            t.Add(GetType().GetProperty("Size"));
            return t;
        }

        /// <summary>
        /// Only the base point mPos, truncated to integers, is tested; the arrow body does not
        /// count.
        /// </summary>
        public override bool IsRubberBandCaught(Rectangle rect)
        {
            return rect.Contains(Point.Truncate(mPos));
        }
    }
}
