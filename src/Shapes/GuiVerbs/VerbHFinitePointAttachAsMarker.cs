/*
 * Attaches selected points as markers on curves. For each point, the curves that IsOffered accepts
 * are offered in a dialog, and Apply runs on the chosen ones; subclasses can override both hooks.
 */
using System.Collections.Generic;
using Weltalor.CustomControls.PropertyGridX;


namespace Weltalor.Shapes.GuiVerbs
{
	internal class VerbHFinitePointAttachAsMarker: AVerb
	{
		/// <summary>
		/// True only if every object is an HFinitePoint; an empty array passes.
		/// </summary>
		public override bool IsEligibleForCommand(object[] obj)
		{
			foreach (var o in obj)
			{
				if (!(o is HFinitePoint))
					return false;
			}
			return true;
		}

		public override void PerformCommand(object[] obj)
		{	
			// The foreach cast throws for non-points, so callers rely on IsEligibleForCommand
			// first.
			foreach (HFinitePoint item in obj)
			{
				var curves = new List<ACurve>(4);
				for (int i = 0, n = ListWrapper.mShapes.Count; i < n; i++)
				{
					var h = ListWrapper.mShapes[i] as ACurve;

					if (h == null || !IsOffered(h, item)) continue;
					curves.Add(h);
				}

				ACurve[] answer = SelectCurvesForm.ShowDialog(curves.ToArray());
				// A null from the dialog skips this point and moves on to the next.
				if (answer == null) continue;

				foreach (ACurve sc in answer)
				{
					Apply(sc, item);
				}
			}
		}

		protected virtual bool IsOffered(ACurve curve, HFinitePoint point)
		{
			return !curve.ContainsMarker(point);
		}

		protected virtual void Apply(ACurve curve, HFinitePoint point)
		{
			curve.AddMarker(point);
		}

		protected override string DefaultLocalizedText
		{
			get { return "Attach marker to line"; }
		}
	}
}
