namespace Weltalor.Shapes.GuiVerbs
{
	/// <summary>
	/// The counterpart of VerbHFinitePointAttachAsMarker: offers the curves that hold the point as
	/// a marker and drops it from the chosen ones.
	/// </summary>
	internal class VerbHFinitePointDetachAsMarker : VerbHFinitePointAttachAsMarker
	{
		protected override bool IsOffered(ACurve curve, HFinitePoint point)
		{
			return curve.ContainsMarker(point);
		}

		protected override void Apply(ACurve curve, HFinitePoint point)
		{
			curve.DropMarker(point);
		}

		protected override string DefaultLocalizedText
		{
			get { return "Detach marker from line"; }
		}
	}
}
