/*
 * Bit values for pen properties; All (7) is Color | Width | DashStyle.
 */
namespace Weltalor.CustomControls.PenEditorControl
{
	public enum PenSpecsProperty
	{
		None     = 0,
		Color    = 1,
		Width    = 2,
		DashStyle = 4,
		All      = 7,
	}
}
