/*
 * Base for commands offered on a selection of objects; subclasses decide eligibility, act, and
 * supply default text.
 */
using Weltalor.Shapes;
using Weltalor.Localization;

namespace Weltalor.CustomControls.PropertyGridX
{
	public abstract class AVerb
	{
		abstract public bool IsEligibleForCommand(object[] obj);
		abstract public void PerformCommand(object[] obj);

		abstract protected string DefaultLocalizedText { get; }
		/// <summary>
		/// The lookup key is the runtime class name plus ".LocalizedText", passed along with
		/// DefaultLocalizedText.
		/// </summary>
		public string LocalizedText { get { return Localizer.GetLocalizedString(base.GetType().Name + ".LocalizedText", DefaultLocalizedText); } }
	}
}
