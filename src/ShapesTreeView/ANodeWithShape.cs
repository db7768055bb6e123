/*
 * Tree node tied to a shape, whose text shows the shape's ToString result and whose colors mark
 * selection. Selecting paints the node with the system highlight colors, and deselecting restores
 * the owning tree view's own colors.
 */
using System.Windows.Forms;
using System.Drawing;
using Weltalor.Shapes;

namespace Weltalor.ShapesTreeView
{
    public abstract class ANodeWithShape : TreeNode
    {
        protected bool mIsSelected = false;

        public HShapeAbstract Shape
        {
            get;
            protected set;
        }

        public virtual bool IsShapeNodeSelected
        {
            get { return mIsSelected; }
            set
            {
                // Only a real change repaints, so setting the same value again leaves the colors
                // untouched.
                if (mIsSelected != value)
                {
                    mIsSelected = value;
                    if (mIsSelected)
                    {
                        BackColor = SystemColors.Highlight;
                        ForeColor = SystemColors.Window;
                    }
                    else
                    {
                        BackColor = TreeView.BackColor;
                        ForeColor = TreeView.ForeColor;
                    }
                }
            }
        }

        public virtual void UpdateText()
        {
            Text = Shape.ToString();
        }
    }
}
