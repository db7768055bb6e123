/*
 * Declares a TreeView subclass that adds no members of its own.
 */
using System.Windows.Forms;

namespace Weltalor.CustomControls
{
    class MultiSelectTreeView: TreeView
    {
    }
}
