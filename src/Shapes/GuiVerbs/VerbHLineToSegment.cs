/*
 * GUI command that turns each target HLine into a segment, offered only when every target has at
 * least three active styles.
 */
using Weltalor.Shapes;
using Weltalor.CustomControls.PropertyGridX;

namespace Weltalor.Shapes.GuiVerbs
{
	internal class VerbHLineToSegment : AVerb
	{
			# region IVerb Members

		/// <summary>
		/// Each element is cast to HLine, and an empty array counts as eligible.
		/// </summary>
		public override bool IsEligibleForCommand(object[] obj)
		{
				//must all have at least 3 active styles
			foreach (HLine l in obj)
				if (l.NumberOfActiveStyles < 3)
					return false;
			return true;
		}

		public override void PerformCommand(object[] obj)
		{
			foreach (HLine l in obj)
					l.ConvertLine2Segment();
		}

		protected override string DefaultLocalizedText
		{
			get { return "Make segment"; }
		}
		#endregion

	}
}
