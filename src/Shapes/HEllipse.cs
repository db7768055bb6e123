/*
 * An ellipse given by a centre O and two points A and B on it, whose offsets from O act as
 * conjugate semi-diameters: the curve is O + cos t·(A − O) + sin t·(B − O). ReBuild turns the
 * three points into an implicit conic, then into a main-axis direction (CosA, SinA) and semi-axes
 * RadA and RadB. It also records the parametric angle of A and the turning sense from A to B,
 * which AOval uses to measure marker angles. Drawing, hit testing and rubber-band selection work
 * in that axis frame, and the derived fields are rebuilt from the ancestors after loading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Weltalor.Localization;
using System.Windows.Forms;
using System.Runtime.Serialization; 

using Weltalor.Misc;

namespace Weltalor.Shapes
{
    [Serializable()]
    public class HEllipse : AOval
    {
        [NonSerialized()]
        HFinitePoint A, B;
        [NonSerialized()]
        public HFinitePoint O;
        /// <summary>
        /// RadA is the semi-axis along (CosA, SinA) and RadB the one across it; all four come from
        /// CalculateAngleAndRadii.
        /// </summary>
        [NonSerialized()]
        public float RadA, RadB, SinA, CosA;
        /// <summary>
        /// True when the cross product of A − O and B − O is negative.
        /// </summary>
        [NonSerialized()]
        public bool mClockWiseOrientation; //Precalculated date
        /// <summary>
        /// Parametric angle of A in the axis frame, as CalculateAngle gives it; marker angles are
        /// measured from it.
        /// </summary>
        [NonSerialized()]
        private float mOrientationAngle;

        /// <summary>
        /// Copy of O.Location taken on rebuild, scale and rotate; CalculateAngle measures from it.
        /// </summary>
        [NonSerialized()]
        private PointF mCenter;
        /// <summary>
        /// x², xy, y², x, y and constant terms of the implicit equation with the quadratic part
        /// negated; filled by CalculateCoefficients.
        /// </summary>
        [NonSerialized()]
        public double[] Coefs = new double[6];

        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // mAncestors holds {O, A, B} in that order.
            this.O = (HFinitePoint)mAncestors[0];
            this.A = (HFinitePoint)mAncestors[1];
            this.B = (HFinitePoint)mAncestors[2];

            this.RebuildOnly();
            // The marker angles were first taken before the axes and radii were back.
            this.UpdateExistingMarkers();
            this.SortExistingMarkers();
        }

        protected HEllipse(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }

        /// <summary>
        /// Starts with one style; the factory adds a second, so the two initial markers A and B
        /// each have a style.
        /// </summary>
        private HEllipse(Pen pen, string label)
        {
            mAncestors = new HShapeAbstract[3];//{O, A, B}

            mStyles.Add(new ObservablePen((Pen)pen.Clone()));

            base.mLabel = label;
            base.mLabelBrush = new SolidBrush(pen.Color);
        }

        /// <summary>
        /// The markers A and B go straight into mMarkers, not through AddMarker, so their styles
        /// come from the constructor and the line after.
        /// </summary>
        public static HEllipse TwoPointCenterEllipse(HFinitePoint center, HFinitePoint a, HFinitePoint b, Pen pen, string label)
        {
            HEllipse res = new HEllipse(pen, label);
            res.mAncestors[0] = center;
            res.mAncestors[1] = a;
            res.mAncestors[2] = b;

            res.A = a;
            res.B = b;
            res.O = center;
            res.mMarkers.Add(a, b);
            res.mStyles.Add(new ObservablePen((Pen)pen.Clone()));

            res.ReBuild();
            res.UpdateExistingMarkers();

            res.BindWithAncestors();
            return res;
        }

        #region Mcode

        override public int NumberOfActiveStyles
        {
            // N existing markers split the closed curve into N arcs; with none, one style still
            // applies.
            get { return Math.Max(1, this.mMarkersExisting.Count); }
        }

        #endregion Mcode

        #region Mincident

        override public void AddSuccessor(HShapeAbstract succ)
        {
            // Each successor is a point on this curve and becomes a marker; a successor of another
            // type throws on the cast.
            this.mSuccessors.Add((HFinitePoint)succ);
            AddMarker((HFinitePoint)succ);
        }

        override public void DropSuccessor(HShapeAbstract succ)
        {
            this.mSuccessors.Remove((HFinitePoint)succ);
            DropMarker((HFinitePoint)succ);
        }
        #endregion Mincident

        #region Mdrawing

        override public void Draw(DrawingArea drArea)
        {
            PointF Cen = O.Location;//
            // Draws the main axis from O out to RadA along (CosA, SinA).
            drArea.Graphics.DrawLine(Pens.Red, Cen.X, Cen.Y, Cen.X + CosA * RadA, Cen.Y + SinA * RadA); //main oval axis

            if (Selected)
            {
                // Two ellipses at SelectionDistance outside and inside the curve show the band
                // that HitTest accepts.
                HEllipse.DrawEllipse(drArea, O.Location, RadA + SelectionDistance, RadB + SelectionDistance, SinA, CosA, drArea.HighlightPen);
                HEllipse.DrawEllipse(drArea, O.Location, RadA - SelectionDistance, RadB - SelectionDistance, SinA, CosA, drArea.HighlightPen);
            }

            int N = this.mMarkersExisting.Count;
            // Arc k runs from marker k − 1 to marker k and uses mStyles[k]; arc 0 wraps from the
            // last marker to the first.
            for (int k = 0; k < N; k++)
            {
                float angle1, angle2, sweepAngle;
                if (mClockWiseOrientation)
                {
                    angle1 = -mMarkerAngles[(k - 1 + N) % N];
                    angle2 = -mMarkerAngles[k];

                    // Clockwise: the angles are negated and the sweep lands in (−2π, 0], so the
                    // arc is traced backwards.
                    sweepAngle = (angle2 - angle1 - 2 * (float)Math.PI) % (2 * (float)Math.PI);
                }
                else
                {
                    angle1 = mMarkerAngles[(k - 1 + N) % N];
                    angle2 = -mMarkerAngles[k];

                    // Unary minus binds before %, so this is (m_k − m_(k−1) + 2π) % 2π: with
                    // angles 1.0 and 2.5 the sweep is 1.5, and from the last marker at 5.0 to the
                    // first at 1.0 it is about 2.28.
                    sweepAngle = -(angle2 + angle1 - 2 * (float)Math.PI) % (2 * (float)Math.PI);
                }
                // The four products are the main and second semi-axis vectors split into
                // components, as DrawEllipticArc expects.
                HEllipse.DrawEllipticArc(drArea, mCenter,
                    RadA * SinA, RadA * CosA, RadB * SinA, RadB * CosA, angle1 + mOrientationAngle, sweepAngle, mStyles[k].Pen);
            }
        }

        /// <summary>
        /// Approximates the full ellipse with 64 points at steps of π/32: one quarter is computed
        /// by rotating (cos, sin) with the angle-sum formulas, and the other three quarters are the
        /// same points turned by π/2, π and 3π/2.
        /// </summary>
        public static void DrawEllipse(DrawingArea drArea, PointF center, float radA, float radB, float sinA, float cosA, Pen pen)
        {
            float radA_cos = radA * cosA;
            float radA_sin = radA * sinA;

            float radB_cos = radB * cosA;  // vectors a and b
            float radB_sin = radB * sinA;

            // 65 entries: 4 × 16 points plus a closing copy of the first.
            PointF[] pts = new PointF[4 * 15 + 5];

            float prevCos;

            float pi16cos = (float)Math.Sin(Math.PI / 32);
            float pi16sin = (float)Math.Cos(Math.PI / 32);
            // Starts one step before 0, so the first rotation in the loop lands on angle 0.
            float sin = -pi16cos;
            float cos = pi16sin;
            for (int t = 0, i1 = 16, i2 = 32, i3 = 48; t < 16; ++t, ++i1, ++i2, ++i3)
            {
                prevCos = cos;
                cos = prevCos * pi16sin - sin * pi16cos;
                sin = sin * pi16sin + prevCos * pi16cos;//rotates by Pi/32

                float xA2 = radA_cos * cos - radB_sin * sin;
                float yA2 = radA_sin * cos + radB_cos * sin;
                // The point π/2 further on, using cos(t + π/2) = −sin t and sin(t + π/2) = cos t.
                float xB2 = -radA_cos * sin - radB_sin * cos;
                float yB2 = -radA_sin * sin + radB_cos * cos;

                pts[t].X = center.X + xA2;
                pts[t].Y = center.Y + yA2;

                pts[i1].X = center.X + xB2;
                pts[i1].Y = center.Y + yB2;

                pts[i2].X = center.X - xA2;
                pts[i2].Y = center.Y - yA2;

                pts[i3].X = center.X - xB2;
                pts[i3].Y = center.Y - yB2;
            }
            pts[pts.Length - 1] = pts[0];
            drArea.Graphics.DrawLines(pen, pts);
        }

        /// <summary>
        /// Traces center + cos t·(acos, asin) + sin t·(−bsin, bcos) from startAngle over
        /// sweepAngle.
        /// </summary>
        public static void DrawEllipticArc(DrawingArea drArea, PointF center, float asin, float acos, float bsin, float bcos,
            float startAngle, float sweepAngle, Pen pen)
        {

            // About 32 points per π of sweep, with at least 2: a full turn gives 64 points, a
            // quarter turn 16.
            int nPoints = Math.Max(2, (int)Math.Ceiling(Math.Abs(sweepAngle) * 2 * 16 / Math.PI));
            // Dividing by nPoints − 1 puts the last point exactly on the end angle.
            float angleStep = sweepAngle / (nPoints - 1);
            PointF[] pts = new PointF[nPoints];

            float currAngle = startAngle;
            for (int t = 0; t < nPoints; ++t)
            {
                double sin = Math.Sin(currAngle);
                double cos = Math.Cos(currAngle);

                float radcV0 = (float)(acos * cos - bsin * sin);
                float radcV1 = (float)(asin * cos + bcos * sin);
                pts[t].X = center.X + radcV0;
                pts[t].Y = center.Y + radcV1;

                currAngle += angleStep;
            }
            drArea.Graphics.DrawLines(pen, pts);
        }

        #endregion Mdrawing

        public override bool Selected
        {
            get { return mSelected; }
            set { mSelected = value; }
        }
        public override int AncestorsCount
        {
            get { return 3; }
        }

        public override bool Drawing
        {
            get { return mDrawing; }
        }

        public override float OrientationAngle { get { return mOrientationAngle; } }

        public override bool ClockWiseOrientation { get { return mClockWiseOrientation; } }

        #region Mupdate

        /// <summary>
        /// Rotates (x, y) into the axis frame around O, then accepts it when it lies inside the
        /// ellipse widened by margin and outside the one shrunk by it. Example with a circle of
        /// radius 10 and margin 3: a point 12 away gives 144/169 ≤ 1 and 144/49 ≥ 1, so it is a
        /// hit.
        /// </summary>
        override public bool HitTest(float x, float y)//returns true if (x, y) lies near the hum (a little bit farther or a little bit closer
        {
            float margin = SelectionDistance; //in pixels

            x -= O.X;
            y -= O.Y;
            double x1 = x * CosA + y * SinA;
            double y1 = -x * SinA + y * CosA;
            x1 *= x1;
            y1 *= y1;

            float RadAFar = (RadA + margin) * (RadA + margin);
            float RadBFar = (RadB + margin) * (RadB + margin);

            float RadANear = (RadA - margin) * (RadA - margin);
            float RadBNear = (RadB - margin) * (RadB - margin);

            return x1 / RadAFar + y1 / RadBFar <= 1 && x1 / RadANear + y1 / RadBNear >= 1;
        }

        override public void Move(float dx, float dy, int mouseX, int mouseY)
        {
        }

        /// <summary>
        /// Refreshes the conic from the current points and shifts mCenter by (dx, dy); the axes and
        /// radii are left as they are.
        /// </summary>
        override public void HardMove(float dx, float dy)
        {
            this.CalculateCoefficients();

            this.mCenter.X += dx;
            this.mCenter.Y += dy;
        }

        /// <summary>
        /// Uses the angle-sum formulas with the given sin and cos; the radii are left unchanged and
        /// the centre follows O.
        /// </summary>
        override public void HardRotate(float angle, float sin, float cos, PointF center)
        {
            float sin_prev = this.SinA;
            float cos_prev = this.CosA;
            this.CosA = cos * cos_prev - sin * sin_prev;
            this.SinA = sin * cos_prev + cos * sin_prev;
            this.mCenter = O.Location;
        }

        override public void Scale(float kx, float ky, PointF center)
        {
        }

        override public void Rotate(float angle, float sin, float cos, PointF center)
        {
        }

        public override void MouseDown(MouseEventArgs e)
        {
            mDrawing = true;
        }

        public override void MouseMove(MouseEventArgs e)
        {
        }

        public override void MouseUp(MouseEventArgs e)
        {
            mDrawing = false;
        }

        /// <summary>
        /// Unlike HardMove, this also recomputes the axes and radii, because scaling changes them.
        /// </summary>
        override public void HardScale(float kx, float ky, PointF center)
        {
            this.CalculateCoefficients();
            this.CalculateAngleAndRadii();
            this.mCenter = O.Location;
        }

        #endregion Mupdate

        #region Mdatasupport

        override public PointF GetTransformationCenter(PointF screenCenter)
        {
            return this.O.Location;
        }
        /// <summary>
        /// Does the same as the first part of ReBuild, but without rebuilding successors or
        /// clearing ToBeRebuilt.
        /// </summary>
        private void RebuildOnly()
        {//is used in deserialization
            bool allExist = true;
            for (int i = 0; i < this.mAncestors.Length; i++)
            {
                // The loop stops at the first empty ancestor slot; if any ancestor still waits to
                // be rebuilt, nothing changes until a later call.
                if (mAncestors[i] == null) break;
                if (mAncestors[i].ToBeRebuilt) return;
                if (!mAncestors[i].Exist)
                {
                    allExist = false;
                    break;
                }
            }
            this.Exist = allExist;

            if (this.Exist)
            {
                // As in ReBuild, the orientation angle needs the axes and radii first.
                this.CalculateCoefficients();
                this.CalculateAngleAndRadii();

                this.mCenter = O.Location;
                float r_ax = A.X - mCenter.X;
                float r_ay = A.Y - mCenter.Y;
                // The sign of the cross product of A − O and B − O gives the direction in which
                // the parameter runs from A to B.
                this.mClockWiseOrientation = 0 > MathSG.VectorProduct(new PointF(r_ax, r_ay), new PointF(B.X - mCenter.X, B.Y - mCenter.Y));
                // Atan2 of A's axis-frame coordinates divided by the radii: the parametric angle
                // of A, not its polar angle.
                this.mOrientationAngle = (float)Math.Atan2((r_ay * CosA - r_ax * SinA) / RadB, (r_ay * SinA + r_ax * CosA) / RadA);
            }
        }

        override public void ReBuild()
        {
            bool allExist = true;
            for (int i = 0; i < this.mAncestors.Length; i++)
            {
                // As in RebuildOnly, an ancestor still waiting to be rebuilt makes this return at
                // once, leaving Exist, the derived values and ToBeRebuilt untouched.
                if (mAncestors[i] == null) break;
                if (mAncestors[i].ToBeRebuilt) return;
                if (!mAncestors[i].Exist)
                {
                    allExist = false;
                    break;
                }
            }
            this.Exist = allExist;

            if (this.Exist)
            {
                // The coefficients come first because the axes and radii are read from them, and
                // the orientation angle needs both.
                this.CalculateCoefficients();
                this.CalculateAngleAndRadii();

                this.mCenter = O.Location;
                float r_ax = A.X - mCenter.X;
                float r_ay = A.Y - mCenter.Y;
                this.mClockWiseOrientation = 0 > MathSG.VectorProduct(new PointF(r_ax, r_ay), new PointF(B.X - mCenter.X, B.Y - mCenter.Y));
                this.mOrientationAngle = (float)Math.Atan2((r_ay * CosA - r_ax * SinA) / RadB, (r_ay * SinA + r_ax * CosA) / RadA);
            }

            // Successor points are rebuilt with marker updates suspended, so their LocationChanged
            // events don't recompute angles one at a time; the full update and sort after resuming
            // cover all of them.
            SuspendExistingMarkerSortingAndUpdating();
            this.ToBeRebuilt = false;
            foreach (HFinitePoint it in this.mSuccessors)
                it.ReBuild();
            ResumeExistingMarkerSortingAndUpdating();
            UpdateExistingMarkers();
            SortExistingMarkers();
        }

        /// <summary>
        /// With u = A − O and v = B − O, the curve satisfies cross(P − O, v)² + cross(u, P − O)² =
        /// cross(u, v)², and the coefficients are that equation expanded in x and y and negated.
        /// Example: O = (0, 0), A = (2, 0) and B = (0, 2) give −4, 0, −4, 0, 0, 16, that is −4x² −
        /// 4y² + 16 = 0.
        /// </summary>
        private void CalculateCoefficients()
        {
            float ax = this.A.X;
            float ay = this.A.Y;
            float bx = this.B.X;
            float by = this.B.Y;
            float Ox = this.O.X;
            float Oy = this.O.Y;
            Coefs[0] = -(by - Oy) * (by - Oy) - (ay - Oy) * (ay - Oy);
            Coefs[1] = 2 * ((ax - Ox) * (ay - Oy) + (bx - Ox) * (by - Oy));
            Coefs[2] = -(bx - Ox) * (bx - Ox) - (ax - Ox) * (ax - Ox);
            Coefs[3] = 2 * ((Ox * ay - Oy * ax) * (ay - Oy) + (Ox * by - Oy * bx) * (by - Oy));
            Coefs[4] = 2 * ((Oy * ax - Ox * ay) * (ax - Ox) + (Oy * bx - Ox * by) * (bx - Ox));
            Coefs[5] = (ax * by - ay * bx + Ox * (ay - by) - Oy * (ax - bx)) * (ax * by - ay * bx + Ox * (ay - by) - Oy * (ax - bx)) -
                (ay * Ox - ax * Oy) * (ay * Ox - ax * Oy) - (by * Ox - bx * Oy) * (by * Ox - bx * Oy);
        }

        /// <summary>
        /// Reads the rotation and semi-axes off the conic. B ≠ 0 is the rotated case; B = 0 with A
        /// ≠ C is axis-aligned and picks (1, 0) when A &gt; C and (0, 1) otherwise; A = C with B =
        /// 0 is a circle and keeps angle 0.
        /// </summary>
        private void CalculateAngleAndRadii()
        {
            double A = Coefs[0];
            double B = Coefs[1];
            double C = Coefs[2];
            double sA = A - C;
            double D = Coefs[3];
            double E = Coefs[4];
            double F = Coefs[5];

            double z2 = sA * sA + B * B;
            double z1 = -Math.Sqrt(z2);
            if (B != 0)
            {
                double div = 1 / Math.Sqrt(2 * (z2 + sA * z1));
                this.SinA = (float)((sA + z1) * div);
                this.CosA = (float)(-B * div);
            }
            else if (A != C)
            {
                double firstX = B - sA - z1, firstY = B + sA - z1;
                double div = 1 / Math.Sqrt(firstX * firstX + firstY * firstY);
                this.SinA = (float)(firstX * div);
                this.CosA = (float)(firstY * div);
            }
            else
            {
                this.SinA = 0;
                this.CosA = 1;
            }

            double _4AC_B2 = 4 * A * C - B * B; //non-negative number
            double _F_4AC_B2 = F * _4AC_B2;
            double _1 = _F_4AC_B2 + (B * E * D - C * D * D - A * E * E);
            // For the circle with coefficients −4, 0, −4, 0, 0, 16: _1 = 1024 and 4AC − B² = 64,
            // so RadA = RadB = √(−2048 / (−8 · 64)) = 2.
            this.RadA = (float)Math.Sqrt(-2 * _1 / ((A + C - z1) * _4AC_B2));
            this.RadB = (float)Math.Sqrt(-2 * _1 / ((A + C + z1) * _4AC_B2));
        }
        #endregion Mdatasupport

        #region MsupportAnalyzingAndHitTesting

        /// <summary>
        /// t = 0 gives A and t = π/2 gives B.
        /// </summary>
        public PointF GetCoordinatedPoint(float linearCoord)
        {//returns a Real Space RealPoint determined by it's Root Space representations.  This is just like the Affine Space analysis
            float sin = (float)Math.Sin(linearCoord);
            float cos = (float)Math.Cos(linearCoord);
            PointF vE = new PointF(A.X - O.X, A.Y - O.Y);
            PointF vF = new PointF(B.X - O.X, B.Y - O.Y);
            return new PointF(vE.X * cos + vF.X * sin + O.X,
                              vE.Y * cos + vF.Y * sin + O.Y);
        }
        /// <summary>
        /// Inverse of GetCoordinatedPoint: solves M − O = c·(A − O) + s·(B − O) by Cramer's rule.
        /// The local cos receives s and sin receives c, and Atan2 takes them in that order.
        /// Example: M = A gives 0 and 1, so it returns 0.
        /// </summary>
        public float PointToLinearCoord(PointF M)
        {
            PointF vE = new PointF(A.X - O.X, A.Y - O.Y);
            PointF vF = new PointF(B.X - O.X, B.Y - O.Y);
            PointF vM = new PointF(M.X - O.X, M.Y - O.Y);

            float det = vE.X * vF.Y - vF.X * vE.Y;
            float cos = (vE.X * vM.Y - vE.Y * vM.X) / det;
            float sin = -(vF.X * vM.Y - vF.Y * vM.X) / det;

            return (float)Math.Atan2(cos, sin);
        }

        /// <summary>
        /// Parametric angle of pt in [−π, π]: its axis-frame coordinates around mCenter, divided by
        /// RadB and RadA, go to Atan2. For a circle this is the polar angle from the main axis.
        /// </summary>
        override protected float CalculateAngle(PointF pt)
        {
            float ptx = pt.X - mCenter.X;//mCenter = O.Location
            float pty = pt.Y - mCenter.Y;
            return (float)Math.Atan2((pty * CosA - ptx * SinA) / RadB, (pty * SinA + ptx * CosA) / RadA);
        }

        /// <summary>
        /// Unlike UpdateExistingMarkers, this stores the raw Atan2 value without subtracting
        /// OrientationAngle or wrapping into [0, 2π), and it writes into existing slots, so
        /// mMarkerAngles must already hold one entry per existing marker.
        /// </summary>
        override protected void UpdateExistingMarkerAngles()
        {
            int N = mMarkersExisting.Count;
            for (int i = 0; i < N; i++)
            {
                PointF pt = mMarkersExisting[i].Location;
                float ptX = pt.X - mCenter.X;
                float ptY = pt.Y - mCenter.Y;
                mMarkerAngles[i] = (float)Math.Atan2((ptY * CosA - ptX * SinA) / RadB, (ptY * SinA + ptX * CosA) / RadA);
            }
        }

        #endregion MhitTesting

        #region Modell

        public override void PrepareForDeletion()
        {
            // Detaches from O, A and B first, stopping at the first empty slot.
            for (int i = 0; i < mAncestors.Length; i++)
            {
                if (mAncestors[i] == null) break;
                mAncestors[i].DropSuccessor(this);
            }

            // Walks successors back to front, so entries removed while the loop runs don't shift
            // the ones still to visit.
            for (int i = mSuccessors.Count - 1; i >= 0; i--)
                mSuccessors[i].PrepareForDeletion(); //a successor's recursive call handles its own part of the deletion

            this.IsPreparedForDeletion = true;
        }

        #endregion Modell

        #region Mget&Set

        override public HShapeAbstract GetAncestor(int n)
        {
            return mAncestors[n];
        }

        override public void SetAncestor(int n, HShapeAbstract newAncestor)
        {
            HFinitePoint hnew = (HFinitePoint)newAncestor;
            HFinitePoint hprev = (HFinitePoint)mAncestors[n];
            // O is not a marker; a new A or B takes the old point's place in mMarkers, and the
            // existing list is rebuilt.
            if (n != 0)
            {
                this.mMarkers[mMarkers.IndexOf(hprev)] = hnew;
                UpdateExistingMarkers();
            }
            base.SetAncestor(n, newAncestor);
            switch (n)
            {
                case 0:
                    O = hnew;
                    break;
                case 1:
                    A = hnew;
                    break;
                case 2:
                    B = hnew;
                    break;
            }
        }
        #endregion Mget&Set

        /// <summary>
        /// Tests whether the rubber-band rectangle touches the curve. Its corners are rotated into
        /// the axis frame around O and scaled by 1/RadA and 1/RadB, which turns the ellipse into
        /// the unit circle.
        /// </summary>
        public override bool IsRubberBandCaught(Rectangle rect)
        {
            PointF recCenter = O.Location;
            float x1 = rect.Left - recCenter.X;
            float x2 = rect.Right - recCenter.X;
            float y2 = rect.Top - recCenter.Y;
            float y1 = rect.Bottom - recCenter.Y;
            bool contains = x1 <= 0 && 0 <= x2 && y2 <= 0 && 0 <= y1; // the center lies within the rectangle
            PointF A = new PointF(x1, y2), B = new PointF(x2, y1), C = new PointF(x2, y2);

            float temp1;//rotate to cancel the rotation of the ellipse
            temp1 = A.X * CosA + A.Y * SinA;
            A.Y = A.Y * CosA - A.X * SinA;
            A.X = temp1;

            temp1 = B.X * CosA + B.Y * SinA;
            B.Y = B.Y * CosA - B.X * SinA;
            B.X = temp1;

            temp1 = C.X * CosA + C.Y * SinA;
            C.Y = C.Y * CosA - C.X * SinA;
            C.X = temp1;

            float FradA = 1 / RadA;
            float FradB = 1 / RadB;

            A.X *= FradA;
            A.Y *= FradB;
            B.X *= FradA;
            B.Y *= FradB;
            C.X *= FradA;
            C.Y *= FradB;

            // Parallelogram rule: A + B − C, the bottom-left corner.
            PointF D = new PointF(A.X + B.X - C.X, A.Y + B.Y - C.Y); // the fourth corner of the rectangle

            float dirx = A.X - D.X;
            float diry = A.Y - D.Y;
            // For each edge, differing signs of the two dot products put the origin's foot point
            // between the ends. cross² ≤ |dir|² means the edge's line lies within distance 1 of
            // the origin, so it reaches the unit circle.
            bool AC = (-A.Y * diry + -A.X * dirx < 0) != (-D.Y * diry + -D.X * dirx < 0);
            temp1 = A.X * diry - A.Y * dirx;
            AC = AC && temp1 * temp1 <= (dirx * dirx + diry * diry);//if lies outside diameter of the circle - ignore

            dirx = C.X - B.X;
            diry = C.Y - B.Y;
            bool BC = (-C.Y * diry + -C.X * dirx < 0) != (-B.Y * diry + -B.X * dirx < 0);
            temp1 = C.X * diry - C.Y * dirx;
            BC = BC && temp1 * temp1 <= (dirx * dirx + diry * diry);//if lies outside diameter of the circle - ignore

            dirx = A.X - C.X;
            diry = A.Y - C.Y;
            bool AB = (-A.Y * diry + -A.X * dirx < 0) != (-C.Y * diry + -C.X * dirx < 0);
            temp1 = C.X * diry - C.Y * dirx;
            AB = AB && temp1 * temp1 <= (dirx * dirx + diry * diry);//if lies outside diameter of the circle - ignore

            dirx = D.X - B.X;
            diry = D.Y - B.Y;
            bool BD = (-D.Y * diry + -D.X * dirx < 0) != (-B.Y * diry + -B.X * dirx < 0);
            temp1 = B.X * diry - B.Y * dirx;
            BD = BD && temp1 * temp1 <= (dirx * dirx + diry * diry);//if lies outside diameter of the circle - ignore

            bool AinCircle = (A.X * A.X + A.Y * A.Y) <= 1;
            bool DinCircle = (D.X * D.X + D.Y * D.Y) <= 1;
            bool CinCircle = (C.X * C.X + C.Y * C.Y) <= 1;
            bool BinCircle = (B.X * B.X + B.Y * B.Y) <= 1;

            bool edgeSituationA = AinCircle && CinCircle && DinCircle && BinCircle;
            bool edgeSituationB = AinCircle || CinCircle || DinCircle || BinCircle;

            // Some but not all corners inside the circle means an edge crosses the curve; all
            // inside means the rectangle lies within the ellipse and misses the curve.
            bool edgeSituation = edgeSituationA ? false : edgeSituationB;

            // With every corner outside, the rectangle catches the curve if it contains the centre
            // or an edge reaches the circle.
            return edgeSituation || (contains || AC || BC || AB || BD) && !edgeSituationB;
        }

        public override string ToString()
        {
            // Refreshes tostr_VarCache before it is formatted.
            UpdateToStringVarCache();
            return Extensions.FormatString(Localizer.HEllipse.Text.Center2P, this.tostr_VarCache);
        }
    }
}
