/*
 * Holds the program-wide shape list in drawing order, the current selection and the active
 * transformer, all as static state shared by every caller. Mouse events go first to the
 * transformer while a transform is running, and otherwise to the last shape in the list while any
 * shape is still being drawn. StartDrawing appends and selects a new shape before passing on its
 * first press. The StartTransforming methods give a singleton transformer a copy of the selection
 * and a synthetic press at the start point. MoveSelected acts on the first entry of the selection
 * list, while the SelectedShapes_ methods manage the rest.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using Weltalor.Shapes;
using Weltalor.Transformers;

namespace Weltalor
{
    public static class ListWrapper
    {
        /// <summary>
        /// Index 0 is drawn first, so later shapes are painted over earlier ones, and a newly drawn
        /// shape is appended at the end.
        /// </summary>
        public static List<HShapeAbstract> mShapes = new List<HShapeAbstract>(200);
        public static List<HShapeAbstract> mSelectedShapes = new List<HShapeAbstract>();
        /// <summary>
        /// Null when no transform is running; Transforming and MouseUp set it back to null once the
        /// transformer reports it has finished.
        /// </summary>
        private static TransformerAbstract mTransformer;

        public static void Add_WithSelect(HShapeAbstract act)
        {
            mShapes.Add(act);
            // Assigning SelectedShape replaces the primary selection rather than adding to it.
            SelectedShape = act;
        }
        public static void Add_NoSelect(HShapeAbstract act)
        {
            mShapes.Add(act);
        }
        public static List<HShapeAbstract> Shapes
        {
            get { return mShapes; }
        }

        public static void Draw(DrawingArea drArea, HShapeAbstract lastOneToDraw)
        {
            int itemsToDraw;
            // Draws up to and including lastOneToDraw: with shapes [A, B, C] and lastOneToDraw B,
            // only A and B are drawn. A shape that is not in the list gives IndexOf -1, so nothing
            // is drawn.
            if (lastOneToDraw != null)
                itemsToDraw = (mShapes.IndexOf(lastOneToDraw) + 1);
            else
                itemsToDraw = mShapes.Count;

            for (int i = 0; i < itemsToDraw; i++)
                mShapes[i].Draw(drArea);
        }
        //for Animation purposes
        public static void Draw(DrawingArea drArea, HShapeAbstract lastOneToDraw, List<HShapeAbstract> extraShapes)
        {
            int itemsToDraw;
            if (lastOneToDraw != null)
                itemsToDraw = (mShapes.IndexOf(lastOneToDraw) + 1);
            else
                itemsToDraw = mShapes.Count;

            for (int i = 0; i < itemsToDraw; i++)
                mShapes[i].Draw(drArea);

            // Extra shapes are drawn last, so they are painted over the stored ones without being
            // added to the list.
            for (int i = 0, l = extraShapes.Count; i < l; i++)
                extraShapes[i].Draw(drArea);
        }


        internal static void MouseDown(MouseEventArgs e)
        {
            // A running transform takes precedence over drawing.
            if (Transforming)
            {
                mTransformer.MouseDown(e);
            }
            else if (Drawing)
            {
                // The shape being drawn is taken to be the last one, because StartDrawing appends
                // it.
                mShapes[mShapes.Count - 1].MouseDown(e);
            }

        }
        /// <summary>
        /// Returns true when a transform or a drawing in progress consumed the move, and false when
        /// neither is active.
        /// </summary>
        internal static bool MouseMove(MouseEventArgs e)
        {
            if (Transforming)
                mTransformer.MouseMove(e);
            else if (Drawing)
                mShapes[mShapes.Count - 1].MouseMove(e);
            else
                return false;
            return true;
        }
        internal static void MouseUp(MouseEventArgs e)
        {
            if (Transforming)
            {
                mTransformer.MouseUp(e);
                // Dropping the finished transformer lets the next press start drawing or a new
                // transform.
                if (!mTransformer.Transforming)
                    mTransformer = null;
            }
            else if (Drawing)
            {
                mShapes[mShapes.Count - 1].MouseUp(e);
            }
        }

        internal static void StartDrawing(HShapeAbstract uds, MouseEventArgs e)
        {
            // The shape is added before its MouseDown, so the Drawing check and the routing to the
            // last shape both see it.
            Add_WithSelect(uds);
            uds.MouseDown(e);
        }

        public static void StartTransforming_Move(Point initPt, DrawingArea drArea)
        {
            mTransformer = TransformerMove.Mover;
            // The transformer gets its own list, so later changes to mSelectedShapes do not change
            // the list handed to it.
            var l = new List<HShapeAbstract>();
            l.AddRange(mSelectedShapes);
            mTransformer.SetTarget(l, drArea);
            // A press with no button at initPt starts the transform as if the user had pressed
            // there.
            mTransformer.MouseDown(new MouseEventArgs(MouseButtons.None, 0, initPt.X, initPt.Y, 0));
        }
        public static void StartTransforming_Rotate(Point initPt, DrawingArea drArea)
        {
            mTransformer = TransformerRotate.Rotator;
            var l = new List<HShapeAbstract>();
            l.AddRange(mSelectedShapes);
            mTransformer.SetTarget(l, drArea);
            mTransformer.MouseDown(new MouseEventArgs(MouseButtons.None, 0, initPt.X, initPt.Y, 0));
        }
        public static void StartTransforming_Scale(Point initPt, DrawingArea drArea)
        {
            mTransformer = TransformerScale.Scaler;
            var l = new List<HShapeAbstract>();
            l.AddRange(mSelectedShapes);
            mTransformer.SetTarget(l, drArea);
            mTransformer.MouseDown(new MouseEventArgs(MouseButtons.None, 0, initPt.X, initPt.Y, 0));
        }


        public static bool Drawing
        {
            get
            {
                // Scans every shape and returns true as soon as one reports it is mid-drawing.
                foreach (HShapeAbstract ha in mShapes)
                    if (ha.Drawing)
                        return true;
                return false;
            }
        }

        internal static bool Transforming
        {
            get
            {
                // Reading this property can clear mTransformer as a side effect once the
                // transformer has finished.
                if (mTransformer == null)
                    return false;
                if (!mTransformer.Transforming)
                {
                    mTransformer = null;
                    return false;
                }
                else
                    return true;
            }
        }

        public static void RotateAll(float angle, PointF center)
        {
            // Sine and cosine are computed once, in radians, and shared by every shape's
            // HardRotate.
            var sin = (float)Math.Sin(angle);
            var cos = (float)Math.Cos(angle);
            foreach (var sh in mShapes)
                sh.HardRotate(angle, sin, cos, center);
        }
        public static void ScaleAll(float kx, float ky, PointF center)
        {
            foreach (var sh in mShapes)
                sh.HardScale(kx, ky, center);
        }
        public static void MoveAll(float dx, float dy)
        {
            foreach (var sh in mShapes)
                sh.HardMove(dx, dy);
        }

        public static void MoveSelected(float dx, float dy)
        {
            // Moves only the primary selection, so a primary selection is required.
            SelectedShape.Move(dx, dy, 0, 0);
        }
        public static HShapeAbstract GetShape(Point p)
        {
            //need 2 things: first is --non-HPoint
            // second: the last hit HPoint (a selected HPoint wins at once)
            HShapeAbstract other = null;

            HPoint lastPt = null;
            // Shapes are tested in list order. A selected HPoint returns at once, an unselected
            // HPoint overwrites lastPt, and only the first non-point hit is kept. With hits [Line,
            // P1, P2] and none selected, the result is P2; with no hits it is null.
            foreach (var sh in mShapes)
                if (sh.HitTest(p.X, p.Y))
                {
                    if (sh is HPoint)
                    {
                        if (sh.Selected)
                        {
                            return sh;
                        }
                        else
                            lastPt = (HPoint)sh;
                    }
                    else if (other == null)
                        other = sh;
                }

            if (lastPt != null)
                return lastPt;
            else
                return other;
        }

        /// <summary>
        /// The first element is the primary selection. Setting it inserts at the front and
        /// deselects and removes the old primary.
        /// </summary>
        private static HShapeAbstract SelectedShape
        {
            get { return mSelectedShapes.FirstOrDefault(); }
            set
            {
                var l = SelectedShape;
                // The old primary is deselected before it is removed, so its Selected flag is not
                // left set.
                if (SelectedShape != null)
                {
                    mSelectedShapes[0].Selected = false;
                    mSelectedShapes.RemoveAt(0);
                }
                // Inserting at index 0 pushes the other selected shapes back one place.
                mSelectedShapes.Insert(0, value);
                if (SelectedShape != null)
                    SelectedShape.Selected = true;
            }
        }


        public static void SelectedShapes_Add(List<HShapeAbstract> shapes)
        {
            // Capacity grows once for the whole batch. A shape already in the selection is
            // appended again, because no duplicate check is made here.
            mSelectedShapes.Capacity =
                Math.Max(mSelectedShapes.Capacity, mSelectedShapes.Count + shapes.Count);
            foreach (var h in shapes)
            {
                h.Selected = true;
                mSelectedShapes.Add(h);
            }
        }
        public static void SelectedShapes_Add(HShapeAbstract shape)
        {
            shape.Selected = true;
            mSelectedShapes.Add(shape);
        }
        public static void SelectedShapes_Clear()
        {
            foreach (var h in mSelectedShapes)
                h.Selected = false;
            mSelectedShapes.Clear();
        }
        public static void SelectedShapes_Remove(HShapeAbstract shape)
        {
            // Removes the first matching entry, and the shape is deselected even if it was not in
            // the list.
            mSelectedShapes.Remove(shape);
            shape.Selected = false;
        }
        public static int SelectedShapes_Count
        {
            get { return mSelectedShapes.Count; }
        }
        public static HShapeAbstract[] SelectedShapes_Get()
        {
            return mSelectedShapes.ToArray();
        }
        public static void SelectedShapes_ClearAllBut(HShapeAbstract visibleShape)
        {
            // If visibleShape is absent, idx is -1: the first loop does nothing, the second
            // deselects every entry, and the list ends up holding only visibleShape with its
            // Selected flag unchanged.
            var idx = mSelectedShapes.IndexOf(visibleShape);
            for (int i = 0, l = idx; i < l; i++)
                mSelectedShapes[i].Selected = false;
            for (int i = idx + 1, l = mSelectedShapes.Count; i < l; i++)
                mSelectedShapes[i].Selected = false;
            //it seems -so easy to guarantee there is not element twice
            mSelectedShapes.Clear();
            mSelectedShapes.Add(visibleShape);
        }

        public static void RemoveShape(HShapeAbstract uds)
        {
            mShapes.Remove(uds);
        }

        public static List<HShapeAbstract> RemoveSelected()
        {
            // First pass marks the selected shapes. The second pass collects every shape that
            // reports IsPreparedForDeletion, whether or not it was selected.
            foreach (HShapeAbstract s in mShapes)
            {
                if (s.Selected)
                    s.PrepareForDeletion();
            }
            var result = new List<HShapeAbstract>();
            foreach (HShapeAbstract s in mShapes)
            {
                if (s.IsPreparedForDeletion)
                    result.Add(s);
            }

            // Removal waits until after the scan because changing mShapes inside its own foreach
            // throws InvalidOperationException. mSelectedShapes is not updated here.
            foreach (HShapeAbstract s in result)
                mShapes.Remove(s);

            return result;
        }
        public static void RemoveAll()
        {
            // Each shape is prepared before the list is cleared, and the selection list is left as
            // it was.
            foreach (HShapeAbstract s in mShapes)
                s.PrepareForDeletion();
            mShapes.Clear();
        }

        //used for the minor Rotate,Scale,Move transformations
        public static PointF GetShapesCenter(HShapeAbstract[] shapes, DrawingArea drArea)
        {
            // Averages each shape's transformation centre: centres (0, 0) and (4, 2) give (2, 1).
            // An empty array divides 0 by 0 and gives NaN coordinates.
            var result = new PointF(0, 0);
            for (int i = 0, l = shapes.Length; i < l; i++)
            {
                var ptCenter = shapes[i].GetTransformationCenter(drArea.Center);
                result.X += ptCenter.X;
                result.Y += ptCenter.Y;
            }

            result.X /= shapes.Length;
            result.Y /= shapes.Length;
            return result;
        }
    }
}
