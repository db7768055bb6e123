/*
 * Tree node for an ancestor shape, titled with the shape's text when constructed.
 */
using Weltalor.Shapes;

namespace Weltalor.ShapesTreeView
{
	class AncestorNode : ANodeWithShape
	{
		public AncestorNode(HShapeAbstract uds)
		{
			Shape = uds;
			Text = Shape.ToString();
		}
	}
}
