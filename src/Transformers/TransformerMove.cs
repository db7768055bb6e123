/*
 * A single shared mover drags shapes. MouseDown records the cursor position, and each MouseMove
 * moves every target set by SetTarget by the delta since the previous event.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Weltalor.CustomControls;
using Weltalor.Shapes;

namespace Weltalor.Transformers
{
	public class TransformerMove : TransformerAbstract
	{
		#region Properties

		/// <summary>
		/// The only instance, since the constructor is private.
		/// </summary>
		public static TransformerMove Mover = new TransformerMove();

		#endregion

		Point oldPoint;

		private TransformerMove()
		{
		}

		public override void SetTarget(List<HShapeAbstract> shapes, DrawingArea drArea)
		{
			mTargets = shapes;
		}

		#region Interface impl

		public override void MouseDown(MouseEventArgs e)
		{
			oldPoint = e.Location;
			Transforming = true;
		}

		public override void MouseMove(MouseEventArgs e)
		{
			float dx = e.X - oldPoint.X;
			float dy = e.Y - oldPoint.Y;

			foreach (HShapeAbstract shape in mTargets)
				shape.Move(dx, dy, e.X, e.Y);

			// Storing the position makes each delta incremental. A cursor going from 10 to 13 to
			// 15 moves the shapes by 3 and then by 2.
			oldPoint = e.Location;
		}

		public override void MouseUp(MouseEventArgs e)
		{
			Transforming = false;
		}
		#endregion
	}
}
