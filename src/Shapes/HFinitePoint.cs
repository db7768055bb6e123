/*
 * Models a point in a geometric construction that is either free or derived from one or two parent
 * shapes (lines, circles, ellipses or other points). The construction kind in mCreationType
 * decides how ReBuild recomputes the position, how Move and mouse drags reposition it, how many
 * ancestors it reports and how ToString describes it. Points on one curve and ratio points keep a
 * scalar mRel_pos: UpdateRelativePosition derives it from the location, and the Update* methods
 * turn it back into a location, so the two are refreshed together after each drag. Parents live in
 * mAncestors and the point registers itself as their successor. ReBuild recomputes the point,
 * raises LocationChanged on a real change, then rebuilds every successor in turn.
 */
#region Using directives

using System;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Weltalor.Localization;
using Weltalor.CustomControls.PropertyGridX;
using Weltalor.Shapes.GuiVerbs;
using Weltalor.Misc;

#endregion

namespace Weltalor.Shapes
{
    /// <summary>
    /// The brush, size, cached ellipse and event list are NonSerialized. mEllipse is restored in
    /// OnDeserialized, and the Color setter creates a brush when mBrush is null.
    /// </summary>
    [Serializable]
    [CommandVerb(typeof(VerbHFinitePointAttachAsMarker))]
    [CommandVerb(typeof(VerbHFinitePointDetachAsMarker))]
    public class HFinitePoint : HPoint
    {
        #region Types

        /// <summary>
        /// Carries a move's old and new positions plus their difference, computed once in the
        /// constructor. For example, old (10,20) and new (13,16) give Distance (3,-4).
        /// </summary>
        public class LocationEventArgs
        {
            PointF mOldLocation;
            PointF mNewLocation;
            PointF mDistance;

            public LocationEventArgs(PointF oldLoc, PointF newLoc)
            {
                mOldLocation = oldLoc;
                mNewLocation = newLoc;
                mDistance = new PointF(newLoc.X - oldLoc.X, newLoc.Y - oldLoc.Y);
            }

            public PointF OldLocation { get { return mOldLocation; } }
            public PointF NewLocation { get { return mNewLocation; } }
            public PointF Distance { get { return mDistance; } }
        }

        /// <summary>
        /// Fixes the parent count reported by AncestorsCount (Free 0, One* 1, everything else 2)
        /// and the branch ReBuild takes. Paired members such as Left/Right and Plus/Minus pick one
        /// of the two solutions that the same parents produce.
        /// </summary>
        enum CreationType
        {
            Free,

            OneLine,
            TwoLines,

            OneCircle,
            OneEllipse,

            TwoCirclesLeft, TwoCirclesRight,
            CircleLinePlus, CircleLineMinus,
            EllipseLinePlus, EllipseLineMinus,

            EllipseCircleFrontLeft, EllipseCircleFrontRight,
            EllipseCircleBackLeft, EllipseCircleBackRight,

            TwoEllipsesFrontLeft, TwoEllipsesFrontRight,
            TwoEllipsesBackLeft, TwoEllipsesBackRight,

            TangencyEllipseLeft,
            TangencyEllipseRight,

            TangencyCircle,
            TangencyCircleLeft,
            TangencyCircleRight,

            ScalarPoint,
        }

        public delegate void LocationChangedEventHandler(HFinitePoint sender, LocationEventArgs e);

        #endregion

        #region Vars & Props

        /// <summary>
        /// Hit radius in drawing units. HitTest compares squared distances, so the effective limit
        /// is 4*4 = 16.
        /// </summary>
        static float sAcceptableDist = 4;

        /// <summary>
        /// Current position. Drawing, hit testing, transforms and the LocationChanged arguments all
        /// read this field.
        /// </summary>
        PointF mP;
        [NonSerialized]
        SolidBrush mBrush;

        [NonSerialized]
        float mSize = 4;

        /// <summary>
        /// Position relative to the parents, whose meaning depends on the kind. OneLine uses a
        /// ratio of DX/DY measured from P1. OneCircle uses an angle offset from the circle's
        /// orientation angle. OneEllipse uses the ellipse's linear coordinate. ScalarPoint uses the
        /// fraction from the first point to the second, where 0.5 is the middle.
        /// </summary>
        float mRel_pos;

        CreationType mCreationType;
        /// <summary>
        /// Cached copy of ancestor 0 when it is an ellipse. UpdatePoint1Ellipse, Move and
        /// UpdateRelativePosition read it instead of casting.
        /// </summary>
        [NonSerialized]
        HEllipse mEllipse;

        /// <summary>
        /// Resolved once by reflection and handed out by GetGUIProperties. Coordinate is added only
        /// for ratio points.
        /// </summary>
        static PropertyInfo sPropSize = typeof(HFinitePoint).GetProperty("Size");
        static PropertyInfo sPropCoordinate = typeof(HFinitePoint).GetProperty("Coordinate");

        /// <summary>
        /// Backing delegate for LocationChanged. Move and ReBuild invoke it directly, after
        /// checking it for null.
        /// </summary>
        [NonSerialized]
        LocationChangedEventHandler cp;

        public event LocationChangedEventHandler LocationChanged
        {
            // Lock-free add. The loop combines the handler with a snapshot of cp and stores it
            // only if cp still equals that snapshot, retrying otherwise, so a concurrent add or
            // remove is not lost.
            add
            {
                LocationChangedEventHandler a;
                LocationChangedEventHandler b = cp;
                do
                {
                    a = b;
                    LocationChangedEventHandler c = (LocationChangedEventHandler)System.Delegate.Combine(a, value);
                    b = System.Threading.Interlocked.CompareExchange(ref cp, c, a);
                }
                while (b != a);
            }
            // Same compare-exchange retry as add. Delegate.Remove drops the last matching
            // occurrence of the handler.
            remove
            {
                LocationChangedEventHandler a;
                LocationChangedEventHandler b = cp;
                do
                {
                    a = b;
                    LocationChangedEventHandler c = (LocationChangedEventHandler)System.Delegate.Remove(a, value);
                    b = System.Threading.Interlocked.CompareExchange(ref cp, c, a);
                }
                while (b != a);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Deserialization path. mEllipse, which is not serialized, is filled afterwards by
        /// OnDeserialized.
        /// </summary>
        protected HFinitePoint(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Shared setup for every constructor and creator. The point brush and label brush are
        /// separate objects created from the same colour.
        /// </summary>
        HFinitePoint(Color color, string label, float size, CreationType type)
        {
            /*
             * Използва се за изграждане на обекта при различните конструктори. 
             */

            mLabel = label;
            mSize = size;

            mLabelBrush = new SolidBrush(color);
            mBrush = new SolidBrush(color);

            // Two slots for every kind. Unused slots stay null, and ReBuild stops scanning at the
            // first null one.
            mAncestors = new HShapeAbstract[2];

            mCreationType = type;
        }

        public HFinitePoint(float ax, float ay, string label, Color col, float size)
            : this(col, label, size, CreationType.Free)
        {
            // A free point has no parents, so it only stores the given coordinates.
            mP.X = ax; mP.Y = ay;
        }

        /// <summary>
        /// The click is snapped onto the line along its dominant axis. The ratio is then captured
        /// so ReBuild can re-place the point whenever the line changes.
        /// </summary>
        public HFinitePoint(HLine line, PointF clickPoint, string label, Color col, float size)
            : this(col, label, size, CreationType.OneLine)
        {
            // Must precede UpdateRelativePosition, which reads the line from mAncestors[0].
            mAncestors[0] = line;
            UpdatePointOnLine(line.P0, line.P1, clickPoint);
            UpdateRelativePosition();
            line.AddSuccessor(this);
        }

        public HFinitePoint(HLine line1, HLine line2, string label, Color col, float size)
            : this(col, label, size, CreationType.TwoLines)
        {
            mAncestors[0] = line1; mAncestors[1] = line2;
            UpdatePoint2Lines();
            line1.AddSuccessor(this);
            line2.AddSuccessor(this);
        }

        /// <summary>
        /// redOne selects the Plus solution of the circle-line intersection, otherwise the Minus
        /// one.
        /// </summary>
        public HFinitePoint(HCircle circle, HLine line, string label, Color col, bool redOne, float size)
            : this(col, label, size, (redOne ? CreationType.CircleLinePlus : CreationType.CircleLineMinus))
        {
            this.mAncestors[0] = circle;
            this.mAncestors[1] = line;
            this.UpdatePointCircleLine();

            circle.AddSuccessor(this);
            line.AddSuccessor(this);
        }

        /// <summary>
        /// redOne selects the Left intersection of the two circles, otherwise the Right one.
        /// </summary>
        public HFinitePoint(HCircle circleA, HCircle circleB, string label, Color col, bool redOne, float size)
            : this(col, label, size, (redOne ? CreationType.TwoCirclesLeft : CreationType.TwoCirclesRight))
        {
            circleA.AddSuccessor(this);
            circleB.AddSuccessor(this);

            mAncestors[0] = circleA; mAncestors[1] = circleB;
            UpdatePoint2Circles();
        }

        /// <summary>
        /// The point is projected radially from the circle's centre toward the click, then its
        /// angle offset is stored.
        /// </summary>
        public HFinitePoint(HCircle circle, Point clickPoint, string label, Color col, float size)
            : this(col, label, size, CreationType.OneCircle)
        {
            mAncestors[0] = circle;
            UpdatePoint1Circle(circle, clickPoint);
            UpdateRelativePosition();

            circle.AddSuccessor(this);
        }

        public HFinitePoint(HEllipse ell, Point clickPoint, string label, Color col, float size)
            : this(col, label, size, CreationType.OneEllipse)
        {
            // Must be set before UpdateRelativePosition, whose OneEllipse branch reads mEllipse.
            mEllipse = ell;
            mAncestors[0] = ell;
            UpdatePoint1Ellipse(ell, clickPoint);
            UpdateRelativePosition();

            ell.AddSuccessor(this);
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Restores the non-serialized cache. The as-cast leaves it null whenever ancestor 0 is
            // not an ellipse.
            mEllipse = mAncestors[0] as HEllipse;
        }

        #endregion
        #region Static creators

        /// <summary>
        /// Places a point at a fraction of the way from p1 to p2: 0 at p1, 1 at p2, and values
        /// outside that range beyond the segment. For example, 0.5 between (0,0) and (10,4) gives
        /// (5,2).
        /// </summary>
        public static HFinitePoint CreateScalar(HFinitePoint p1, HFinitePoint p2, float position, string label, Color col, float size)
        {
            HFinitePoint point = new HFinitePoint(col, label, size, CreationType.ScalarPoint);
            point.mAncestors[0] = p1;
            point.mAncestors[1] = p2;
            p1.AddSuccessor(point);
            p2.AddSuccessor(point);

            // Must be set before ReBuild, whose ScalarPoint branch computes the location from it.
            point.mRel_pos = position;

            point.ReBuild();

            return point;
        }

        /// <summary>
        /// The intersection of an ellipse and a line. positiveOne picks the Plus root from
        /// MathSG.CrossPoints. mEllipse is cached as it is for OneEllipse points.
        /// </summary>
        public static HFinitePoint CreateIntersection(HEllipse ell, HLine line, string label, Color col, float size, bool positiveOne)
        {
            HFinitePoint point = new HFinitePoint(col, label, size, positiveOne ? CreationType.EllipseLinePlus : CreationType.EllipseLineMinus);
            point.mAncestors[0] = ell;
            point.mAncestors[1] = line;

            point.mEllipse = ell;

            point.ReBuild();

            ell.AddSuccessor(point);
            line.AddSuccessor(point);

            return point;
        }

        /// <summary>
        /// The point of tangency on the ellipse for a tangent drawn from pt. positiveOne maps to
        /// TangencyEllipseLeft, which ReBuild solves with sign -1.
        /// </summary>
        public static HFinitePoint CreateTangencyPoint(HEllipse ell, HFinitePoint pt, string label, Color col, float size, bool positiveOne)
        {
            HFinitePoint point = new HFinitePoint(col, label, size, positiveOne ? CreationType.TangencyEllipseLeft : CreationType.TangencyEllipseRight);
            point.mAncestors[0] = ell;
            point.mAncestors[1] = pt;

            point.mEllipse = ell;

            point.ReBuild();

            ell.AddSuccessor(point);
            pt.AddSuccessor(point);

            return point;
        }

        /// <summary>
        /// The circle counterpart. positiveOne maps to TangencyCircleLeft, which ReBuild solves
        /// with sign -1.
        /// </summary>
        public static HFinitePoint CreateTangencyPoint(HCircle circle, HFinitePoint pt, string label, Color col, float size, bool positiveOne)
        {
            HFinitePoint point = new HFinitePoint(col, label, size, positiveOne ? CreationType.TangencyCircleLeft : CreationType.TangencyCircleRight);
            point.mAncestors[0] = circle;
            point.mAncestors[1] = pt;

            point.ReBuild();

            circle.AddSuccessor(point);
            pt.AddSuccessor(point);

            return point;
        }

        #endregion

        /// <summary>
        /// Връща свободна точка със същите параметри. 
        /// </summary>
        /// <returns></returns>
        public HFinitePoint FreeClone()
        {
            // Copies position, label, colour and size but no parents. The copy is a Free point
            // that does not follow the original's ancestors.
            return new HFinitePoint(X, Y, mLabel, Color, Size);
        }

        #region Geometric calculations

        /// <summary>
        /// Връща пресечните точки на кръг и права в променливите positive и negative.
        /// </summary>
        /// <param name="circle"></param>
        /// <param name="line"></param>
        /// <param name="positive">Соординатите на пресечната точка с положителен знак</param>
        /// <param name="negative">Соординатите на пресечната точка с отрицателен знак</param>
        public static void GetCrossPoints_Same(HCircle circle, HLine line, out PointF positive, out PointF negative)
        {
            float circle_x;
            float circle_y;
            float circle_r;             // радиусът на окръжността
            float deltaY;               // изместването в посока Y
            float deltaX;               // изместването в посока X

            float lensqr;               // квадрата на дължината на отсечката
            float num;                  // променлива в което се записва

            float x0;                   // попиляван  x на точка от правата
            float y0;

            float submul = 0;           // допълнителни питагорови изчсления
            double posivie1;
            double posivie2;

            float insquare;             // щом изчежне тя е под корен
            double inroot;              // корен от insquare

            // Writes the line as deltaY*x + deltaX*y = num, which holds at P0. (x0,y0) is the foot
            // of the perpendicular from the centre. submul is the centre's signed distance to the
            // line scaled by sqrt(lensqr). A zero-length line makes lensqr 0, so the results are
            // non-finite.
            circle_x = circle.Center.X;             // х и у на окръжността 
            circle_y = circle.Center.Y;
            circle_r = circle.Radius;
            deltaY = line.DY;            // дължината на отсечката по координати
            deltaX = -line.DX;

            lensqr = deltaY * deltaY + deltaX * deltaX;         //  (dx^2 + dy^2)
            num = deltaY * line.P0.X + deltaX * line.P0.Y;      //  (x2y1 - x1y2)

            x0 = ((deltaY * num) - (deltaX * (deltaY * circle_y - deltaX * circle_x))) / lensqr;
            y0 = ((deltaX * num) + (deltaY * (deltaY * circle_y - deltaX * circle_x))) / lensqr;

            submul = num - circle_x * deltaY - circle_y * deltaX;

            // част с квадират
            insquare = (lensqr * circle_r * circle_r) - (submul * submul);     // това изижда от зависимостта на точките от окръжността

            // частта с корен
            inroot = Math.Sqrt((double)insquare) / lensqr;

            // Moves from the foot along the line direction (deltaX, -deltaY) by half the chord
            // length, sqrt(r² − d²). For example, radius 5 with the centre 3 units from the line
            // gives an offset of 4 each way.
            posivie1 = deltaY * inroot;     // умножаваме корена по смем. в Y
            posivie2 = deltaX * inroot;     // умножаваме корена по смем. в X

            positive = new PointF((float)(x0 + posivie2), (float)(y0 - posivie1));
            negative = new PointF((float)(x0 - posivie2), (float)(y0 + posivie1));
        }

        /// <summary>
        /// Finds the chord of two circles. The point on the centre line lies at link/(2d) from B's
        /// centre, and root equals 2d times half the chord. For example, B at (0,0) with r 5 and A
        /// at (8,0) with r 5 give link 64, linkx 0.0625 and root 48, so right is (4,-3) and left is
        /// (4,3).
        /// </summary>
        public static void GetCrossPoints_Same(HCircle circleA, HCircle circleB, out PointF left, out PointF right)
        {
            float x2;
            float y2;
            float r1;
            float r2sqr;            // R^2
            float dx;               // разстояние между х
            float dy;               // разстояние между y
            float lengthsqr;        // дължина^2 - (d^2) - дължината подопределена от кода която разплита питагоровите зарви

            float link;             // променливи подопределени от кода който разплита питагоровите зави
            float linkx;
            float linky;

            float root;

            x2 = circleB.Center.X;
            y2 = circleB.Center.Y;
            r1 = circleA.Radius;
            r2sqr = circleB.Radius * circleB.Radius;
            dx = circleA.Center.X - circleB.Center.X;
            dy = circleA.Center.Y - circleB.Center.Y;
            lengthsqr = dx * dx + dy * dy;

            link = lengthsqr + r2sqr - (r1 * r1);
            linkx = dx / (2 * lengthsqr);
            linky = dy / (2 * lengthsqr);

            // A negative radicand means the circles do not meet, giving NaN outputs. Concentric
            // circles make lengthsqr 0, and the divisions then yield non-finite values.
            root = (float)Math.Sqrt((4 * lengthsqr * r2sqr) - (link * link));

            right = new PointF(x2 + (linkx * link + linky * root), y2 + (linky * link - linkx * root));
            left = new PointF(x2 + (linkx * link - linky * root), y2 + (linky * link + linkx * root));
        }

        /// <summary>
        /// Intersects the infinite lines through each line's P0 and P1 using Cramer's rule on the
        /// direction differences. For example, (0,0)-(2,2) with (0,2)-(2,0) gives X = 8/8 and Y =
        /// -8/-8, that is (1,1). Parallel lines make both denominators 0, so the result is infinite
        /// or NaN.
        /// </summary>
        public static PointF GetCrossPoint(HLine lineA, HLine lineB)
        {
            float x1;
            float y1;

            float x2;
            float y2;

            float dx1;
            float dx2;

            float dy1;
            float dy2;


            x1 = lineA.P0.X;
            y1 = lineA.P0.Y;

            x2 = lineB.P0.X;
            y2 = lineB.P0.Y;

            dx1 = (x1 - lineA.P1.X);
            dx2 = (x2 - lineB.P1.X);

            dy1 = (y1 - lineA.P1.Y);
            dy2 = (y2 - lineB.P1.Y);

            return new PointF(((dx1 * dx2 * (y2 - y1) + x1 * (dx2 * dy1)) - (x2 * (dx1 * dy2))) / (dx2 * dy1 - dx1 * dy2), ((dy1 * dy2 * (x2 - x1) + y1 * (dx1 * dy2)) - (y2 * (dx2 * dy1))) / (dx1 * dy2 - dx2 * dy1));
        }

        /// <summary>
        /// Same formula as the overload above, with the second line given as two points.
        /// </summary>
        public static PointF GetCrossPoint(HLine lineA, PointF p1, PointF p2)
        {
            float x1;
            float y1;

            float x2;
            float y2;

            float dx1;
            float dx2;

            float dy1;
            float dy2;


            x1 = lineA.P0.X;
            y1 = lineA.P0.Y;

            x2 = p1.X;
            y2 = p1.Y;

            dx1 = (x1 - lineA.P1.X);
            dx2 = (x2 - p2.X);

            dy1 = (y1 - lineA.P1.Y);
            dy2 = (y2 - p2.Y);

            return new PointF(((dx1 * dx2 * (y2 - y1) + x1 * (dx2 * dy1)) - (x2 * (dx1 * dy2))) / (dx2 * dy1 - dx1 * dy2), ((dy1 * dy2 * (x2 - x1) + y1 * (dx1 * dy2)) - (y2 * (dx2 * dy1))) / (dx1 * dy2 - dx2 * dy1));
        }

        #endregion
        /// <summary>
        /// Извиква се да се начертае обекта и се използва от метода DrawingArea.Draw.
        /// </summary>
        /// <param name="drArea">Зона в която обекта се рисува</param>
        public override void Draw(DrawingArea drArea)
        {
            // Points that do not exist are not drawn at all. Selection draws the disc and label
            // even when visibility hides them.
            if (this.Exist)
            {
                if ((mVisible & ShapeVisibility.LineVisible) != 0 || mSelected)
                {
                    // A filled disc of diameter mSize, centred on mP. The selection ring is 4
                    // units wider, which adds 2 on each side.
                    drArea.Graphics.FillEllipse(mBrush, mP.X - mSize / 2, mP.Y - mSize / 2, mSize, mSize);

                    if (mSelected)
                    {
                        float size2 = mSize + 4;
                        drArea.Graphics.DrawEllipse(drArea.HighlightPen, mP.X - size2 / 2, mP.Y - size2 / 2, size2, size2);
                    }
                }

                if (mLabel != string.Empty)
                    if ((mVisible & ShapeVisibility.LabelVisible) != 0 || mSelected)
                    {
                        // The label anchor is offset by mSize − 4 and truncated to int, so the
                        // default size 4 puts it exactly on the point.
                        Point P = new Point((int)(mP.X + mSize - 4), (int)(mP.Y + mSize - 4));
                        drArea.Graphics.DrawString(mLabel, mFont, mLabelBrush, P);
                    }
            }
        }

        /// <summary>
        /// Извиква се при mouse down-събитие върху DrawingArea като се подава местоположението на mouse-a.
        /// В този случай е възможно мотода да бъде извикан и без mouse down-събитие, на противен случай обекта не се избира.
        /// </summary>
        /// <param name="x">x - координата на курсора при последното mouse-събитие</param>
        /// <param name="y">y - координата на курсора при последното mouse-събитие</param>
        public override bool HitTest(float x, float y)
        {
            // Invisible points can never be picked. Otherwise the click must lie within
            // sAcceptableDist; for example, a click 3 units away on both axes gives 18 > 16 and
            // misses.
            if (mVisible == ShapeVisibility.Invisible)
                return false;
            return ((mP.X - x) * (mP.X - x) + (mP.Y - y) * (mP.Y - y)) <= (sAcceptableDist * sAcceptableDist);
        }

        /// <summary>
        /// Този променливи се използват за взаимодействие и проверка с обекта.
        /// </summary>
        #region Properties

        [Browsable(false)]
        public override bool Selected
        {
            get { return mSelected; }
            set { mSelected = value; }
        }

        [Browsable(false)]
        public PointF Location
        {
            // Writing through Location, X or Y sets mP directly, without raising LocationChanged
            // or rebuilding successors.
            get { return mP; }
            set { mP = value; }
        }

        [Browsable(false)]
        public float X
        {
            get { return mP.X; }
            set { mP.X = value; }
        }

        [Browsable(false)]
        public float Y
        {
            get { return mP.Y; }
            set { mP.Y = value; }
        }

        [ForceSerialization]
        public override Color Color
        {
            get
            {
                // Reads mBrush, which is not serialized. The setter below creates it when missing
                // and otherwise changes only the point brush, not mLabelBrush.
                return mBrush.Color;
            }
            set
            {
                if (mBrush == null)
                {
                    mBrush = new SolidBrush(value);
                }
                else
                    mBrush.Color = value;
            }
        }

        [PropertyNameLocalization()]
        [NumericValueEditorType(NumericValueEditorType.PointSizeDropDown)]
        public override float Size
        {
            get
            {
                return mSize;
            }
            set
            {
                mSize = value;
            }
        }

        [Browsable(false)]
        public override int AncestorsCount
        {
            get
            {
                // Derived from the construction kind rather than by counting non-null slots, so
                // every two-parent kind falls into the default branch.
                switch (mCreationType)
                {
                    case CreationType.Free:
                        return 0;

                    case CreationType.OneLine:
                    case CreationType.OneCircle:
                    case CreationType.OneEllipse:
                        return 1;

                    default:
                        return 2;
                }
            }
        }

        // Минава върху един обект.
        [PropertyNameLocalization()]
        [NumericValueEditorType(NumericValueEditorType.UpDown)]
        public float Coordinate { get { return mRel_pos; } set { mRel_pos = value; ReBuild(); } }

        public override bool Drawing
        {
            get { return mDrawing; }
        }

        #endregion

        /// <summary>
        /// Извиква се при mouse down-събитие върху DrawingArea.
        /// Променливата Drawing(mDrawing) се активизира за следващите mouse събития и се деактивизира при настъпване
        /// на mouse up-събитие или случай в който не е нечертае
        /// </summary>
        /// <param name="e">Information about the mouse down event.</param>
        public override void MouseDown(MouseEventArgs e)
        {
            // Only raises the Drawing flag. Positioning happens in MouseMove and MouseUp.
            mDrawing = true;
        }

        /// <summary>
        /// Извиква се при mouse move-събитие когато курсора се движи върху DrawingArea.
        /// Установява координатите на точката ако Drawing(mDrawing) е активирана.
        /// </summary>
        /// <param name="e">Information about the mouse move event.</param>
        public override void MouseMove(MouseEventArgs e)
        {
            // Points on one curve snap to the curve under the cursor, and every other kind simply
            // follows the cursor. Neither path updates mRel_pos, fires LocationChanged or rebuilds
            // successors; MouseUp recaptures the ratio.
            if (mCreationType == CreationType.OneLine)
            {
                HLine line = ((HLine)mAncestors[0]);
                UpdatePointOnLine(line.P0, line.P1, e.Location);
            }
            else if (mCreationType == CreationType.OneCircle)
            {
                UpdatePoint1Circle((HCircle)mAncestors[0], e.Location);
            }
            else if (mCreationType == CreationType.OneEllipse)
            {
                UpdatePoint1Ellipse((HEllipse)mAncestors[0], e.Location);
            }
            else
            {
                mP.X = e.X;
                mP.Y = e.Y;
            }
        }

        /// <summary>
        /// Извиква се при mouse up-събитие върху DrawingArea.
        /// Променливата Drawing(mDrawing) се дективизира до следващото mouse down-събитие. 
        /// </summary>
        /// <param name="e">Information about the mouse up event.</param>
        public override void MouseUp(MouseEventArgs e)
        {
            mDrawing = false;

            // After a drag along its one curve, the position relative to it is captured again.
            if (AncestorsCount == 1)
                UpdateRelativePosition();
        }

        /// <summary>
        /// Зарва обекта на определен ъгъл с определено Sin и Cos във функция на даден център.
        /// </summary>
        public override void Rotate(float angle, float sin, float cos, PointF center)
        {
            // Only free points rotate themselves; derived points follow once their ancestors
            // rebuild them. Successors are rebuilt directly, and no LocationChanged is raised.
            if (mCreationType == CreationType.Free)
            {
                mP = mP.RotatePoint(sin, cos, center);

                foreach (HShapeAbstract h in mSuccessors)
                    h.ReBuild();
            }
        }

        /// <summary>
        /// Low-level преместване на обекта.
        /// </summary>
        public override void Move(float dx, float dy, int mouseX, int mouseY)
        {
            // The previous position is kept to detect a real change and to build the event
            // arguments.
            PointF old = mP;

            switch (mCreationType)
            {
                case CreationType.Free:
                    mP.X += dx;
                    mP.Y += dy;
                    break;

                case CreationType.OneLine:
                    {
                        HLine line = ((HLine)mAncestors[0]);
                        // A line point takes the dragged offset, snaps it back onto the line and
                        // stores the new ratio.
                        UpdatePointOnLine(line.P0, line.P1, new PointF(mP.X + dx, mP.Y + dy));
                        UpdateRelativePosition();
                    }
                    break;

                case CreationType.OneCircle:
                    {
                        HCircle circle = ((HCircle)mAncestors[0]);
                        // A cursor exactly on the centre gives no usable direction, so the point
                        // stays where it is and no event fires.
                        if (mouseX == circle.Center.X && mouseY == circle.Center.Y)
                        {
                            break;
                        }
                        UpdatePoint1Circle(circle, new PointF(mouseX, mouseY));
                        UpdateRelativePosition();
                    }
                    break;
                case CreationType.OneEllipse:
                    {
                        if (mouseX == mEllipse.O.X && mouseY == mEllipse.O.Y)
                        {
                            break;
                        }
                        UpdatePoint1Ellipse(mEllipse, new PointF(mouseX, mouseY));
                        UpdateRelativePosition();
                    }
                    break;
                case CreationType.ScalarPoint:
                    // For example, with ancestors (0,0) and (10,0), dragging to x = 3 snaps to
                    // (3,0), and UpdateRelativePosition stores 0.3.
                    UpdatePointOnLine(((HFinitePoint)mAncestors[0]).Location, ((HFinitePoint)mAncestors[1]).Location, new PointF(mP.X + dx, mP.Y + dy));
                    UpdateRelativePosition();
                    break;
                // Intersection and tangency points cannot be dragged. Returning here skips both
                // the event and the successor rebuild.
                case CreationType.TwoLines:
                    return;
                default:
                    return;
            }

            // Notification and the cascade happen only when the position actually changed.
            if ((mP.X != old.X) || (mP.Y != old.Y))
            {
                if (cp != null)
                    cp.Invoke(this, new LocationEventArgs(old, mP));
                StartSuccessorsRebuilding();
            }
        }

        /// <summary>
        /// High-level зариня обекта.
        /// Предполага се местенето да бъде въздействие извън класа.
        /// </summary>
        public override void HardRotate(float angle, float sin, float cos, PointF center)
        {
            // Unlike Rotate, this moves the point whatever its kind and rebuilds nothing.
            mP = mP.RotatePoint(sin, cos, center);
        }

        /// <summary>
        /// High-level преместване на обекта.
        /// Предполага се местенето да бъде причината за избиране на обекта.
        /// </summary>
        public override void HardMove(float dx, float dy)
        {
            // Shifts the stored position for any kind, with no event and no successor rebuild.
            mP.X += dx;
            mP.Y += dy;
        }

        /// <summary>
        /// Scale an object with specific values of kx and ky over a choosen place - center.
        /// </summary>
        public override void Scale(float kx, float ky, PointF center)
        {
            // Like Rotate, only free points scale themselves, and their successors are then
            // rebuilt.
            if (mCreationType == CreationType.Free)
            {
                mP = mP.ScalePoint(kx, ky, center);

                foreach (HShapeAbstract h in mSuccessors)
                    h.ReBuild();
            }
        }

        /// <summary>
        /// Scales the position for any kind, without rebuilding successors.
        /// </summary>
        public override void HardScale(float kx, float ky, PointF center)
        {
            mP = mP.ScalePoint(kx, ky, center);
        }

        /// <summary>
        /// A point transforms around itself, whatever screen centre is passed in.
        /// </summary>
        public override PointF GetTransformationCenter(PointF screenCenter)
        {
            return mP;
        }

        /// <summary>
        /// Преизчислява положението на точката спрямо родителските обекти.
        /// </summary>
        public override void ReBuild()
        {
            // If an ancestor is still waiting to be rebuilt, the method returns at once, leaving
            // its own flag and its successors untouched. If an ancestor does not exist, neither
            // does this point.
            bool ok = true;
            for (int i = 0; i < mAncestors.Length; i++)
            {
                if (mAncestors[i] == null)
                    break;

                if (mAncestors[i].ToBeRebuilt)
                    return;

                if (!mAncestors[i].Exist)
                {
                    ok = false;
                    break;
                }
            }

            if (!ok)
            {
                Exist = false;
            }
            else
            {
                PointF old = mP;


                // Free has no case, so a free point keeps its location here.
                switch (mCreationType)
                {
                    case CreationType.OneLine:
                        UpdatePoint1Line();
                        break;

                    case CreationType.TwoLines:
                        UpdatePoint2Lines();
                        break;

                    case CreationType.OneCircle:
                        UpdatePoint1Circle();
                        break;
                    case CreationType.OneEllipse:
                        UpdatePoint1Ellipse();
                        break;
                    case CreationType.TwoCirclesLeft:
                    case CreationType.TwoCirclesRight:
                        UpdatePoint2Circles();
                        break;

                    case CreationType.CircleLinePlus:
                    case CreationType.CircleLineMinus:
                        UpdatePointCircleLine();
                        break;

                    // For example, mRel_pos 0.25 between (0,0) and (8,4) gives (2,1).
                    case CreationType.ScalarPoint:
                        HFinitePoint p1 = (HFinitePoint)mAncestors[0];
                        HFinitePoint p2 = (HFinitePoint)mAncestors[1];

                        float dx = p2.X - p1.X;
                        float dy = p2.Y - p1.Y;

                        mP = new PointF(p1.X + mRel_pos * dx, p1.Y + mRel_pos * dy);

                        break;

                    case CreationType.EllipseLinePlus:
                    case CreationType.EllipseLineMinus:
                        UpdateEllipseLine();
                        break;

                    case CreationType.TangencyEllipseLeft:
                        UpdateTangencyPoint_Ellipse(-1);
                        break;

                    case CreationType.TangencyEllipseRight:
                        UpdateTangencyPoint_Ellipse(1);
                        break;

                    case CreationType.TangencyCircleLeft:
                        UpdateTangencyPoint_Circle(-1);
                        break;

                    case CreationType.TangencyCircleRight:
                        UpdateTangencyPoint_Circle(1);
                        break;
                }
                // A point on one curve and a ratio point exist whenever their ancestors do.
                if (AncestorsCount == 1 || mCreationType == CreationType.ScalarPoint)
                    Exist = true;

                // Subscribers hear only about real moves, with the old and new positions.
                if ((mP.X != old.X) || (mP.Y != old.Y))
                {
                    if (cp != null)
                        cp.Invoke(this, new LocationEventArgs(old, mP));
                }
            }
            // Runs even when the point does not exist, so dependants are rebuilt and can see that
            // their parent is gone.
            ToBeRebuilt = false;

            foreach (HShapeAbstract h in mSuccessors)
                h.ReBuild();
        }

        /// <summary>
        ///  Изчислихне единствената точка лежаща на една директриса, когато се извикват от пользователъ.
        /// </summary>
        void UpdatePointOnLine(PointF A, PointF B, PointF p)
        {
            // Keeps the mouse coordinate on the line's dominant axis and computes the other from
            // the slope, which avoids dividing by a near-zero difference. For example, A (0,0), B
            // (10,5) and p (4,9) give (4,2).
            float dx = B.X - A.X;
            float dy = B.Y - A.Y;

            if (Math.Abs(dx) > Math.Abs(dy))
            {
                float k = dy / dx;
                mP.X = p.X;
                mP.Y = k * (mP.X - A.X) + A.Y;
            }
            else
            {
                float k = dx / dy;
                mP.Y = p.Y;
                mP.X = k * (mP.Y - A.Y) + A.X;
            }
        }

        /// <summary>
        /// Inverse of the OneLine case of UpdateRelativePosition: the ratio scales DX/DY starting
        /// from P1. It writes mExist directly when the line is missing.
        /// </summary>
        void UpdatePoint1Line()
        {
            if (!mAncestors[0].Exist)
            {
                mExist = false;
                return;
            }

            HLine line = ((HLine)mAncestors[0]);

            float dx = line.DX;
            float dy = line.DY;

            mP.X = mRel_pos * dx + line.P1.X;
            mP.Y = mRel_pos * dy + line.P1.Y;
        }

        /// <summary>
        /// Radial projection: the point lands on the circle in the direction of mousePos as seen
        /// from the centre.
        /// </summary>
        void UpdatePoint1Circle(HCircle circle, PointF mousePos)
        {
            double angle = MathSG.CalculateAngle(circle.Center, mousePos);
            mP.X = (float)(circle.Radius * Math.Cos(angle) + circle.Center.X);
            mP.Y = (float)(circle.Radius * Math.Sin(angle) + circle.Center.Y);
        }

        /// <summary>
        /// Applies the stored angle offset to the circle's current orientation angle, adding or
        /// subtracting it according to ClockWise, so the point turns with the circle. For example,
        /// orientation 1.0 with offset 0.5 on a clockwise circle gives 1.5 radians.
        /// </summary>
        void UpdatePoint1Circle()
        {
            HCircle circle = ((HCircle)mAncestors[0]);

            double angle = circle.ClockWise ? circle.OrientarionAngle + mRel_pos : circle.OrientarionAngle - mRel_pos;

            mP.X = (float)(circle.Radius * Math.Cos(angle) + circle.Center.X);
            mP.Y = (float)(circle.Radius * Math.Sin(angle) + circle.Center.Y);
        }

        /// <summary>
        /// Takes the direction from the ellipse's centre to the mouse and maps that angle to a
        /// point on the ellipse through MathSG.
        /// </summary>
        void UpdatePoint1Ellipse(HEllipse ell, PointF mousePos)
        {
            double angle = MathSG.CalculateAngle(ell.O.Location, mousePos);
            mP = MathSG.AngleToPointOnEllipse(angle, ell.SinA, ell.CosA, ell.RadA, ell.RadB, ell.O.Location);
        }

        /// <summary>
        /// Depends on mEllipse, which the constructor, CreateIntersection or OnDeserialized fill.
        /// </summary>
        void UpdatePoint1Ellipse()
        {
            mP = mEllipse.GetCoordinatedPoint(mRel_pos);
        }

        /// <summary>
        /// Parallel lines yield a non-finite X, which marks the point as absent. Only X is tested.
        /// </summary>
        void UpdatePoint2Lines()
        {
            mExist = mAncestors[0].Exist && mAncestors[1].Exist;
            if (mExist)
            {
                mP = GetCrossPoint((HLine)mAncestors[0], (HLine)mAncestors[1]);

                if ((float.IsNaN(mP.X)) || (float.IsInfinity(mP.X)))
                    mExist = false;
            }
        }

        /// <summary>
        /// Uses MathSG.CrossPoints rather than GetCrossPoints_Same. mP receives the positive root,
        /// and the Minus kind swaps in the negative one.
        /// </summary>
        void UpdatePointCircleLine()
        {
            PointF pNegative;

            MathSG.CrossPoints((HCircle)mAncestors[0], (HLine)mAncestors[1], out mP, out pNegative);
            if (mCreationType == CreationType.CircleLineMinus)
            {
                mP = pNegative;
            }

            if (float.IsNaN(mP.X))
                Exist = false;
            else
                Exist = true;
        }

        /// <summary>
        /// Either missing circle makes the point absent. The first output is the left solution, and
        /// TwoCirclesRight takes the second.
        /// </summary>
        void UpdatePoint2Circles()
        {
            if ((!mAncestors[0].Exist) || (!mAncestors[1].Exist))
            {
                Exist = false;
                return;
            }
        
            PointF p2;
            GetCrossPoints_Same((HCircle)mAncestors[0], (HCircle)mAncestors[1], out mP, out p2);

            if (mCreationType == CreationType.TwoCirclesRight)
                mP = p2;
                
            Exist = !(float.IsNaN(mP.X));
        }

        void UpdateRelativePosition()
        {
            // Inverts the Update* placement for each kind. Two-parent intersection kinds reach
            // default and throw, so this is called only for free points, points on one curve and
            // ratio points.
            switch (mCreationType)
            {
                case CreationType.OneLine:
                    {
                        HLine line = ((HLine)mAncestors[0]);

                        float dx = line.DX;
                        float dy = line.DY;

                        // Divides along the dominant axis to avoid a near-zero denominator. For
                        // example, P1 (0,0), DX 10, DY 2 and a point at (5,1) give 0.5.
                        if (System.Math.Abs(dx) > System.Math.Abs(dy))
                            mRel_pos = (mP.X - line.P1.X) / dx;
                        else
                            mRel_pos = (mP.Y - line.P1.Y) / dy;
                    }
                    break;

                case CreationType.OneCircle:
                    {
                        HCircle circle = ((HCircle)mAncestors[0]);
                        mRel_pos = (float)MathSG.CalculateAngle(circle.Center, mP);
                        // Stores the angle as an offset whose sign follows ClockWise, so
                        // UpdatePoint1Circle() adds it back and reproduces the same angle.
                        mRel_pos = (float)(circle.ClockWise ? mRel_pos - circle.OrientarionAngle : circle.OrientarionAngle - mRel_pos);
                    }
                    break;
                case CreationType.OneEllipse:
                    {
                        mRel_pos = mEllipse.PointToLinearCoord(mP);
                    }
                    break;
                case CreationType.ScalarPoint:
                    {
                        PointF p1 = ((HFinitePoint)mAncestors[0]).Location;
                        PointF p2 = ((HFinitePoint)mAncestors[1]).Location;

                        float dx = p2.X - p1.X;
                        float dy = p2.Y - p1.Y;

                        // Same dominant-axis division as the line case, measured from the first
                        // ancestor point.
                        if (System.Math.Abs(dx) > System.Math.Abs(dy))
                            mRel_pos = (mP.X - p1.X) / dx;
                        else
                            mRel_pos = (mP.Y - p1.Y) / dy;
                    }
                    break;
                case CreationType.Free:
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Ellipse counterpart of UpdatePointCircleLine. mP gets the positive root, the Minus kind
        /// takes the negative one, and NaN means no intersection.
        /// </summary>
        void UpdateEllipseLine()
        {
            PointF pNegative;

            MathSG.CrossPoints((HEllipse)mAncestors[0], (HLine)mAncestors[1], out mP, out pNegative);
            if (mCreationType == CreationType.EllipseLineMinus)
            {
                mP = pNegative;
            }

            if (float.IsNaN(mP.X))
                Exist = false;
            else
                Exist = true;
        }

        /// <summary>
        /// Moves the external point into the ellipse's own frame by translating to the centre and
        /// rotating by the ellipse angle. It solves the tangency for the axis-aligned ellipse, then
        /// rotates and translates back. redOne (±1) picks one of the two tangents.
        /// </summary>
        void UpdateTangencyPoint_Ellipse(double redOne)
        {
            HEllipse ell = (HEllipse)mAncestors[0];
            PointF center = ell.O.Location;

            if (mAncestors[1] is HFinitePoint)
            {
                PointF pt = ((HFinitePoint)mAncestors[1]).Location;
                pt.X -= center.X;
                pt.Y -= center.Y;

                PointF rPt = new PointF(
                    (float)(pt.X * ell.CosA + pt.Y * ell.SinA),
                    (float)(-pt.X * ell.SinA + pt.Y * ell.CosA)
                    );

                double r1 = ell.RadA;
                double r2 = ell.RadB;

                double r1_sqr_r2_sqr = r1 * r1 * r2 * r2;
                double r2_sqr_X_sqr_r1_sqr_Y_sqr = r1 * r1 * rPt.Y * rPt.Y + r2 * r2 * rPt.X * rPt.X;

                // A point inside the ellipse makes the radicand negative, and the resulting NaN
                // marks the point absent. If ancestor 1 is not a point, nothing in this method
                // runs.
                double something = redOne * Math.Sqrt(r2_sqr_X_sqr_r1_sqr_Y_sqr - r1_sqr_r2_sqr);

                PointF res = new PointF(
                    (float)((r1_sqr_r2_sqr * rPt.X - r1 * r1 * rPt.Y * something) / r2_sqr_X_sqr_r1_sqr_Y_sqr),
                    (float)((r1_sqr_r2_sqr * rPt.Y + r2 * r2 * rPt.X * something) / r2_sqr_X_sqr_r1_sqr_Y_sqr)
                    );

                mP = new PointF(
                    (float)(res.X * ell.CosA - res.Y * ell.SinA) + center.X,
                    (float)(res.X * ell.SinA + res.Y * ell.CosA) + center.Y
                    );
                Exist = !(float.IsNaN(mP.X));
            }
        }

        /// <summary>
        /// Tangent point from an external point to a circle, relative to the centre: (r²P ±
        /// r·s·perp)/d² with s = sqrt(d² − r²). For example, r 3 and a relative point (5,0) give
        /// (1.8, 2.4) for +1 and (1.8, -2.4) for -1.
        /// </summary>
        void UpdateTangencyPoint_Circle(double redOne)
        {
            HCircle cir = (HCircle)mAncestors[0];
            PointF center = cir.Center;

            if (mAncestors[1] is HFinitePoint)
            {
                PointF pt = ((HFinitePoint)mAncestors[1]).Location;
                pt.X -= center.X;
                pt.Y -= center.Y;

                double r1 = (double)cir.Radius;
                double r1_r2 = r1 * r1;

                double xi_sqr_yi_sqr = pt.Y * pt.Y + pt.X * pt.X;

                // A point inside the circle gives a negative radicand, so the result is NaN and
                // the point is marked absent.
                double something = redOne * Math.Sqrt(xi_sqr_yi_sqr - r1_r2);

                mP = new PointF(
                    (float)((r1_r2 * pt.X - r1 * pt.Y * something) / xi_sqr_yi_sqr) + center.X,
                    (float)((r1_r2 * pt.Y + r1 * pt.X * something) / xi_sqr_yi_sqr) + center.Y
                    );

                Exist = !(float.IsNaN(mP.X));
            }
        }

        public override void AddSuccessor(HShapeAbstract succ)
        {
            // List.Add allows duplicates, and List.Remove in DropSuccessor removes only the first
            // match.
            mSuccessors.Add(succ);
        }

        public override void DropSuccessor(HShapeAbstract succ)
        {
            mSuccessors.Remove(succ);
        }

        /// <summary>
        /// Връща родителската права с посочения индекс.
        /// </summary>
        /// <param name="index">Посочете индеск. Той се увеличава към броя на родителите</param>
        /// <returns></returns>
        public HLine GetAncestorLine(int index)
        {
            // The index counts only line ancestors, starting at zero. For example,
            // GetAncestorLine(0) on a circle-line point returns the line in slot 1, and the method
            // returns null when there are not enough lines.
            int count = -1;

            for (int i = 0; i < mAncestors.Length; i++)
            {
                if (mAncestors[i] is HLine)
                {
                    count++;
                    if (count == index)
                    {
                        return (HLine)mAncestors[i];
                    }
                }
            }
            return null;
        }

        public override HShapeAbstract GetAncestor(int n)
        {
            // An empty slot throws the same exception that array indexing raises for n outside
            // 0..1.
            if (mAncestors[n] == null)
                throw new IndexOutOfRangeException();

            return mAncestors[n];
        }

        protected override void UpdateToStringVarCache()
        {
            base.UpdateToStringVarCache();

            // The cached fixed-point text is refreshed only when the ratio differs from the last
            // value written.
            if (tostr_OldRelPos != mRel_pos)
            {
                tostr_OldRelPos = mRel_pos;
                tostr_VarCache[@"@relpos@"] = mRel_pos.ToString("F");
            }
        }

        /// <summary>
        /// The last mRel_pos written to the string cache.
        /// </summary>
        [NonSerialized]
        private float tostr_OldRelPos;

        /// <summary>
        /// Извиква се от GUI елементите, за да визуализира обекта.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            UpdateToStringVarCache();

            // @name@ is always filled with the free-point text first, so the other templates can
            // embed the name.
            tostr_VarCache[@"@name@"] = Localizer.HFinitePoint.Text.Free.FormatString(tostr_VarCache);

            switch (mCreationType)
            {
                case CreationType.Free:
                    return tostr_VarCache[@"@name@"];

                case CreationType.OneCircle:
                case CreationType.OneEllipse:
                case CreationType.OneLine:
                    return Localizer.HFinitePoint.Text.OnCurve.FormatString(tostr_VarCache);

                case CreationType.TwoCirclesLeft:
                case CreationType.TwoCirclesRight:

                case CreationType.TwoLines:
                case CreationType.CircleLinePlus:
                case CreationType.CircleLineMinus:

                case CreationType.EllipseLinePlus:
                case CreationType.EllipseLineMinus:
                    return Localizer.HFinitePoint.Text.Intersection.FormatString(tostr_VarCache);

                case CreationType.ScalarPoint:
                    // An exact float match on 0.5 chooses the Middle text; any other ratio uses
                    // the Scalar text.
                    if (mRel_pos == 0.5f)
                        return Localizer.HFinitePoint.Text.Middle.FormatString(tostr_VarCache);
                    else return Localizer.HFinitePoint.Text.Scalar.FormatString(tostr_VarCache);

                case CreationType.TangencyEllipseLeft:
                case CreationType.TangencyEllipseRight:
                    return Localizer.HFinitePoint.Text.TangencyEllipse.FormatString(tostr_VarCache);

                case CreationType.TangencyCircleLeft:
                case CreationType.TangencyCircleRight:
                    return Localizer.HFinitePoint.Text.TangencyCircle.FormatString(tostr_VarCache);

                // Kinds with no case above throw instead of returning text.
                default:
                    throw new System.Exception();
            }
        }

        public override void PrepareForDeletion()
        {
            // Disposes the point brush, then detaches from both parents and clears their slots.
            mBrush.Dispose();

            if (mAncestors[0] != null)
            {
                mAncestors[0].DropSuccessor(this);
                mAncestors[0] = null;

                if (mAncestors[1] != null)
                {
                    mAncestors[1].DropSuccessor(this);
                    mAncestors[1] = null;
                }
            }

            for (int i = 0; i < mAncestors.Length; i++)
            {
                if (mAncestors[i] != null)
                {
                    mAncestors[i].DropSuccessor(this);
                }
            }

            int count = mSuccessors.Count;
            // Walks backwards because a successor that is an HFinitePoint calls DropSuccessor on
            // this point and removes itself from mSuccessors during the call.
            for (int i = count - 1; i >= 0; i--)
            {
                mSuccessors[i].PrepareForDeletion();
            }

            IsPreparedForDeletion = true;
        }

        public override List<PropertyInfo> GetGUIProperties()
        {
            // Adds Size for every point. Coordinate is offered only for ratio points, where
            // setting it reruns ReBuild.
            List<PropertyInfo> list = base.GetGUIProperties();

            list.Add(sPropSize);
            if (mCreationType == CreationType.ScalarPoint)
                list.Add(sPropCoordinate);

            return list;
        }

        public override bool IsRubberBandCaught(Rectangle rect)
        {
            // Checks both coordinates against the rectangle's bounds, with a 0.0001 tolerance
            // passed to IsBetweenEpsilon.
            return mP.X.IsBetweenEpsilon(rect.Left, rect.Right, 0.0001f) && mP.Y.IsBetweenEpsilon(rect.Top, rect.Bottom, 0.0001f);
        }
    }
}
