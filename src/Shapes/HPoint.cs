/*
 * Abstract base for point shapes that adds a serialized Size and a static test for collinearity
 * through the origin.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Weltalor.Shapes
{
	[Serializable]
	public abstract class HPoint : Shapes.HShapeAbstract
	{
		#region Properties
		[ForceSerialization]
		public abstract float Size
		{
			get;
			set;
		}
		#endregion

		/// <summary>
		/// Zero cross product means collinear with the origin. For example, (1,2) and (2,4) give 4
		/// == 4. The float comparison is exact.
		/// </summary>
		public static bool Colinear(PointF p1, PointF p2)
		{
			return p1.X * p2.Y == p2.X * p1.Y;
		}

		protected HPoint(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public HPoint()
		{
		}
	}
}
