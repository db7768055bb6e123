/*
 * Four levels of shape visibility, from hidden to fully visible.
 */
namespace Weltalor.Shapes
{
	public enum ShapeVisibility
	{
		Invisible,
		LabelVisible,
		LineVisible,
		Visible
	}
}
