/*
 * Offers a "Become ray" command for selected lines when every line has at least two active styles.
 */
using Weltalor.CustomControls.PropertyGridX;

namespace Weltalor.Shapes.GuiVerbs
{
	class VerbHLineToRayUp : AVerb
	{
		public override bool IsEligibleForCommand(object[] obj)
		{
			// Each element is cast to HLine. An empty array is eligible.
			foreach (HLine l in obj)
			{
				if (l.NumberOfActiveStyles < 2)
					return false;
			}

			return true;
		}

		public override void PerformCommand(object[] obj)
		{
			throw new System.NotImplementedException();
		}

		protected override string DefaultLocalizedText
		{
			get { return "Become ray"; }
		}
	}
}
