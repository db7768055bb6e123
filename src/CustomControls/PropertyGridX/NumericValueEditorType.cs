/*
 * Numeric editing modes: an up-down box, point-size drop-down, or line-width drop-down.
 */
namespace Weltalor.CustomControls.PropertyGridX
{
	public enum NumericValueEditorType
	{
		UpDown,
		PointSizeDropDown,
		LineWidthDropDown,
	}
}
