/*
 * Serializable snapshot of the current pen, background color and shapes; the parameterless
 * constructor serves deserialization.
 */
using System;
using System.Collections.Generic;
using Weltalor.Misc;
using Weltalor.Shapes;

namespace Weltalor.SavingLoading
{
	[Serializable]
	public class SLForm1Info
	{
		public PenSpecs CurrentPen;
		public System.Drawing.Color BackBrushColor;
		public HShapeAbstract[] Shapes;


		public SLForm1Info(System.Drawing.Pen curPen, System.Drawing.Color backBrushColor, List<HShapeAbstract> shapes)
		{
			CurrentPen = new PenSpecs(curPen);
			BackBrushColor = backBrushColor;
			// The list is copied into an array, so later changes to the list don't reach the
			// snapshot.
			Shapes = shapes.ToArray();
		}

		public SLForm1Info()
		{
		}
	}
}
