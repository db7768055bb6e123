using System.Collections.Generic;

namespace Weltalor.Shapes.GuiVerbs
{
	/// <summary>
	/// The counterpart of VerbHFinitePointAttachAsMarker: offers the curves that hold the point as
	/// a marker and drops it from the chosen ones.
	/// </summary>
	internal class VerbHFinitePointDetachAsMarker : VerbHFinitePointAttachAsMarker
	{
		public override void PerformCommand(object[] obj)
		{
			foreach (HFinitePoint item in obj)
			{
				var curves = new List<ACurve>(4);
				for (int i = 0, n = ListWrapper.mShapes.Count; i < n; i++)
				{
					var h = ListWrapper.mShapes[i] as ACurve;
					if (h != null && h.ContainsMarker(item))
						curves.Add(h);
				}

				ACurve[] answer = SelectCurvesForm.ShowDialog(curves.ToArray());
				if (answer == null) continue;

				foreach (ACurve sc in answer)
				{
					sc.DropMarker(item);
				}
			}
		}

		protected override string DefaultLocalizedText
		{
			get { return "Detach marker from line"; }
		}
	}
}
