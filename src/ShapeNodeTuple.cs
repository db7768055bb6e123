/*
 * Pairs a shape with a tree view node so both travel together as one value, for example when they
 * are stored or returned together.
 */
using System.Windows.Forms;

namespace Weltalor
{
    struct ShapeNodeTuple
    {
        public Weltalor.Shapes.HShapeAbstract Shape;
        public Weltalor.ShapesTreeView.ANodeWithShape Node;

        public ShapeNodeTuple(Weltalor.Shapes.HShapeAbstract shape, Weltalor.ShapesTreeView.ANodeWithShape node)
        {
            this.Shape = shape;
            this.Node = node;
        }
    }
}
