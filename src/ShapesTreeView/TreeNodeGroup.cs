/*
 * Declares a TreeNode subclass that adds no members of its own.
 */
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;

using Weltalor.Shapes;

namespace Weltalor.ShapesTreeView
{
    public class TreeNodeGroup: TreeNode
    {

    }



}
