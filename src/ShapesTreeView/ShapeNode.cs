/*
 * Tree node for one shape, whose child nodes list the shape's ancestors as AncestorNode items.
 * Static fields hold presentation state shared by every ShapeNode: StartPresenting marks the run
 * and sets the current frame node, SetCurrentFrameNode moves that mark and recolors the old and
 * new nodes, and FinishPresenting clears it. Selection colors, the bold font of step nodes and the
 * phase suffix in the text are all derived from the node's own flags.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Weltalor.ShapesTreeView
{
    public class ShapeNode : ANodeWithShape
    {
        public static Font BoldTextFont = null;
        private static string sPhaseText = ", Етап ";
        private bool mIsStep;
        private static bool sPresenting = false;
        private static ShapeNode sCurrentFrameNode = null;

        public static void StartPresenting(ShapeNode firstFrameNode)
        {
            sPresenting = true;
            SetCurrentFrameNode(firstFrameNode);
        }

        /// <summary>
        /// Calling this with no current frame node throws, since sCurrentFrameNode is dereferenced;
        /// sPresenting is cleared first, so that node returns to its normal colors.
        /// </summary>
        public static void FinishPresenting()
        {
            sPresenting = false;
            sCurrentFrameNode.UpdateForeColor();
            sCurrentFrameNode = null;
        }

        /// <summary>
        /// The new node is recolored first, then the old one, so both see the updated
        /// sCurrentFrameNode; node must not be null.
        /// </summary>
        public static void SetCurrentFrameNode(ShapeNode node)
        {
            ShapeNode oldNode = sCurrentFrameNode;
            sCurrentFrameNode = node;
            sCurrentFrameNode.UpdateForeColor();
            if (oldNode != null) oldNode.UpdateForeColor();
        }

        public int PhaseNumber
        {
            get;
            private set;
        }

        public bool IsStep
        {
            get
            {
                return mIsStep;
            }
            set
            {
                if (mIsStep != value)
                {
                    mIsStep = value;
                    // Step nodes use BoldTextFont; clearing the flag reads TreeView.Font, so the
                    // node must already be in a tree.
                    if (mIsStep)
                        NodeFont = BoldTextFont;
                    else NodeFont = TreeView.Font;
                }
            }
        }

        public override bool IsShapeNodeSelected
        {
            get
            {
                return mIsSelected;
            }
            set
            {
                if (mIsSelected != value)
                {
                    mIsSelected = value;
                    if (mIsSelected)
                    {
                        BackColor = SystemColors.Highlight;
                        ForeColor = SystemColors.Window;
                        // While presenting, the current frame's node shows yellow text when
                        // selected and red text otherwise, as UpdateForeColor sets it.
                        if (sPresenting && this == sCurrentFrameNode)
                            ForeColor = Color.Yellow;
                    }
                    else
                    {
                        BackColor = TreeView.BackColor;
                        ForeColor = TreeView.ForeColor;
                        if (sPresenting && this == sCurrentFrameNode)
                            ForeColor = Color.Red;
                    }


                }
            }
        }

        public ShapeNode(Weltalor.Shapes.HShapeAbstract uds)
        {
            Shape = uds;
            Init();
        }

        private void Init()
        {
            Text = Shape.ToString();
            RefreshAncestors();
        }

        public void RefreshAncestorsIfChanged()
        {
            // Rebuilds the children only when the count or the ancestor at some position differs,
            // and the scan stops at the first difference; every child is assumed to be an
            // AncestorNode.
            bool isChanged = (Nodes.Count != Shape.AncestorsCount);
            for (int i = 0; i < Nodes.Count && !isChanged; i++)
                isChanged = (Shape.GetAncestor(i) != ((AncestorNode)(Nodes[i])).Shape);
            if (isChanged)
                RefreshAncestors();
        }

        private void RefreshAncestors()
        {
            Nodes.Clear();
            for (int i = 0; i < Shape.AncestorsCount; i++)
            {
                Nodes.Add(new AncestorNode(Shape.GetAncestor(i)));
            }
        }

        public void UpdateForeColor()
        {
            // While presenting, the current frame node is red, or yellow when selected; other
            // nodes get the normal selection or tree colors.
            if (sPresenting &&
                this == sCurrentFrameNode)
            {
                if (mIsSelected)
                    ForeColor = Color.Yellow;
                else ForeColor = Color.Red;
            }
            else
            {
                if (IsShapeNodeSelected)
                    ForeColor = SystemColors.Window;
                else ForeColor = TreeView.ForeColor;
            }
        }

        /// <summary>
        /// PhaseNumber is zero-based but shown one-based: number 2 on a step node appends
        /// sPhaseText, 3 and a space; unlike UpdateText, ancestor children keep their text.
        /// </summary>
        public void UpdatePhasedNodeText(int number)
        {
            PhaseNumber = number;
            string newText = Shape.ToString();
            if (IsStep)
            {
                newText += sPhaseText + (PhaseNumber + 1) + ' ';
            }
            Text = newText;
        }

        public override void UpdateText()
        {
            string newText = Shape.ToString();
            if (IsStep)
                newText += sPhaseText + (PhaseNumber + 1) + ' ';
            Text = newText;
            foreach (AncestorNode n in Nodes)
                n.UpdateText();
        }
    }
}
