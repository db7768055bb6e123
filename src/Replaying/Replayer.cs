/*
 * Keeps an ordered set of replay steps over the shapes in ListWrapper.mShapes and runs a play,
 * back and next presentation of them in the main form. mFrameNodes and mFrames are parallel lists
 * ordered by each step shape's position in mShapes, and most methods insert or remove at the same
 * index in both. CreateFrame_NoNode fills only mFrames, and LoadFramedNodes later builds the
 * matching nodes from the tree. InitReplaying must run before anything else because every other
 * method uses the controls it stores. Play saves the whole scene into mOriginalFrame, each step
 * then recovers its own frame and shows its side windows, and stop hides them and restores the
 * saved scene.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Weltalor.Shapes;
using Weltalor.ShapesTreeView;
using Weltalor.Misc;
using Weltalor.SavingLoading;
using Weltalor.Localization;
using Weltalor.View3D;

namespace Weltalor.Replaying
{
    public static class Replayer
    {
        /// <summary>
        /// Tree nodes marked as steps. Index i pairs with mFrames[i], and i + 1 is the step number
        /// drawn next to the node.
        /// </summary>
        private static List<ShapeNode> mFrameNodes = new List<ShapeNode>();
        private static List<Frame> mFrames = new List<Frame>();
        private static Frame mOriginalFrame = new Frame(1);

        private static CommentsForm mCommentsForm = new CommentsForm();
        public static EditFramesForm mEditFramesForm = new EditFramesForm();
        private static View3DForm mView3DForm = new View3DForm();
        /// <summary>
        /// Pool of image windows reused from step to step. It only grows, and windows beyond the
        /// current frame's image count are hidden.
        /// </summary>
        private static List<ImagesForm> mImagesForms = new List<ImagesForm>();

        /// <summary>
        /// Set while playback runs. The tree drawing code reads it to colour the current step.
        /// </summary>
        public static bool mReplaying = false;

        private static Form1 OwnerForm;
        private static TreeView treeView1;
        private static CheckBox chB_MakeStep;
        private static Button btnPlayStop;
        private static Button btnBack;
        private static Button btnNext;
        private static ToolStrip toolStrip1;
        private static ToolStripButton tSB_HandTool;
        private static Button btn_EditFrames;
        /// <summary>
        /// Extra controls that are disabled when playback starts and enabled again when it stops.
        /// </summary>
        private static Control[] mTo_Disable_Enable;
        /// <summary>
        /// Index into both lists of the step on screen. The Back and Next enabling keeps it within
        /// 0 to Count - 1 during playback.
        /// </summary>
        private static int mCurrentStep;

        /// <summary>
        /// Suffix drawn after a step node's text, followed by its 1-based step number.
        /// </summary>
        private const string sStepText = ", Етап ";

        /// <summary>
        /// The handlers are attached here with +=, so calling this twice would run each click
        /// handler twice.
        /// </summary>
        public static void InitReplaying(Form1 owner, TreeView tree, CheckBox makeStep, Button playstop, Button back, Button next,
            ToolStrip strip, ToolStripButton hand, Button edit, Control[] toMakeDisable_Enable)
        {
            OwnerForm = owner;
            treeView1 = tree;
            chB_MakeStep = makeStep;
            btnPlayStop = playstop;
            btnBack = back;
            btnNext = next;
            toolStrip1 = strip;
            tSB_HandTool = hand;
            btn_EditFrames = edit;
            mTo_Disable_Enable = toMakeDisable_Enable;

            // Owned forms stay above the main form and minimize with it.
            mCommentsForm.Owner = OwnerForm;
            mView3DForm.Owner = OwnerForm;

            btn_EditFrames.Click += btn_EditFrames_Click;
            btnPlayStop.Click += btnPlayStop_Click;
            btnBack.Click += btnBack_Click;
            btnNext.Click += btnNext_Click;
        }

        /// <summary>
        /// Adds or removes the selected node's step to match the check box, then enables Play only
        /// while at least one step exists.
        /// </summary>
        private static void chB_MakeStep_Click(object sender, EventArgs e)
        {
            ShapeNode shnode = (ShapeNode)treeView1.SelectedNode;

            if (shnode == null) // Happens when no node is selected
                return;
 
            if (chB_MakeStep.Checked)
                Replay_CreateFrame(shnode);
            else
                RemoveFrame(shnode);

            if (mFrameNodes.Count == 0)
                btnPlayStop.Enabled = false;
            else
                btnPlayStop.Enabled = true;
        }

        /// <summary>
        /// Flips the step flag and adds or removes the frame. For a removal, PhaseNumber is read
        /// before the node is dropped. That position is then used so only nodes from it onward get
        /// their text rewritten.
        /// </summary>
        public static void FrameToggle(ShapeNode node)
        {
            node.IsStep ^= true;

            int frame_pos;
            if (node.IsStep)
                frame_pos = Replay_CreateFrame(node);
            else
            {
                frame_pos = node.PhaseNumber;
                RemoveFrame(node);
                // The removed node is no longer in mFrameNodes, so UpdateFrameNodesText cannot
                // reach it and its text is updated here directly.
                node.UpdatePhasedNodeText(-1);
            }
            UpdateFrameNodesText(frame_pos);

            if (mFrameNodes.Count == 0)
                btnPlayStop.Enabled = false;
            else
                btnPlayStop.Enabled = true;
        }

        private static void btn_EditFrames_Click(object sender, EventArgs e)
        {
            // Opens the modal frame editor on the current frame list.
            mEditFramesForm.ShowDialog(mFrames);
        }

        //Returns the position in the Frames List
        private static int Replay_CreateFrame(ShapeNode node)
        {
            // Finds the first step whose shape lies later in mShapes, which keeps steps sorted by
            // shape position. With steps at shape positions 2 and 7, a node at position 5 goes in
            // at index 1, and one at position 9 is appended at index 2.
            int shape_pos = ListWrapper.mShapes.IndexOf(node.Shape);
            int count = mFrameNodes.Count;

            for (int i = 0; i < count; i++)
            {
                if (shape_pos < ListWrapper.mShapes.IndexOf(mFrameNodes[i].Shape))
                {
                    Replay_CreateFrame(i, node);
                    return i;
                }
            }

            Replay_CreateFrame(count, node);
            return count;
        }

        /// <summary>
        /// Snapshots the node's shape and every shape before it, added from that shape down to
        /// index 0. A shape at index 3 adds shapes 3, 2, 1, 0 in that order to a Frame built with
        /// 4. The node and frame go in at the same index so both lists stay aligned.
        /// </summary>
        private static Frame Replay_CreateFrame(int pos, ShapeNode node)
        {
            mFrameNodes.Insert(pos, node);
            int shape_pos = ListWrapper.mShapes.IndexOf(node.Shape);
            Frame f = new Frame(shape_pos + 1); // + 1 because nodes start from 0
            for (int i = shape_pos; i >= 0; i--)
                f.AddEntry(ListWrapper.mShapes[i]);
            mFrames.Insert(pos, f);

            return f;
        }

        /// <summary>
        /// Uses the same ordering and snapshot as Replay_CreateFrame, but against the given shape
        /// list and comparing with each frame's first entry. mFrameNodes is left untouched.
        /// </summary>
        public static Frame CreateFrame_NoNode(Weltalor.Shapes.HShapeAbstract shape, List<HShapeAbstract> allShapes)
        {
            int shape_pos = allShapes.IndexOf(shape);
            int count = mFrames.Count;
            int pos = -1;

            for (int i = 0; i < count; i++)
            {
                if (shape_pos < allShapes.IndexOf(mFrames[i].Entries[0].Shape))
                {
                    pos = i;
                    break;
                }
            }
            // -1 means no later step was found, so the frame is appended.
            if (pos == -1)
                pos = count;

            Frame f = new Frame(shape_pos + 1); // + 1 because nodes start from 0
            for (int i = shape_pos; i >= 0; i--)
                f.AddEntry(allShapes[i]);
            mFrames.Insert(pos, f);

            return f;
        }

        /// <summary>
        /// Appends the tree node of each frame's main shape in frame order, so mFrameNodes must be
        /// empty beforehand. Load clears it first. Each node is flagged as a step and numbered by
        /// its index.
        /// </summary>
        public static void LoadFramedNodes()
        {
            for (int i = 0; i < mFrames.Count; i++)
            {
                ShapeNode node = treeView1.TreeView_GetNode(mFrames[i].MainShape);
                mFrameNodes.Add(node);
                node.IsStep = true;
                node.UpdatePhasedNodeText(i);
            }
        }

        /// <summary>
        /// Empties only mFrames. mFrameNodes is not touched.
        /// </summary>
        public static void CancelNoNodeFrames()
        {
            mFrames.Clear();
        }

        /// <summary>
        /// The node must be a current step. Setting NodeFont to null makes the node fall back to
        /// the tree's font.
        /// </summary>
        public static void RemoveFrame(ShapeNode node)
        {
            int pos = mFrameNodes.IndexOf(node);
            mFrameNodes.RemoveAt(pos);
            mFrames[pos].ClearFrame();
            mFrames.RemoveAt(pos);

            node.NodeFont = null;
        }

        /// <summary>
        /// Locates the step by its frame's main shape. The shape must be the main shape of some
        /// frame.
        /// </summary>
        public static void RemoveFrame(HShapeAbstract mainShape)
        {
            int pos = -1;
            for (int i = 0; i < mFrames.Count; i++)
                if (mFrames[i].MainShape == mainShape)
                {
                    pos = i;
                    break;
                }

            mFrameNodes[pos].NodeFont = null;
            mFrameNodes.RemoveAt(pos);
            mFrames[pos].ClearFrame();
            mFrames.RemoveAt(pos);
        }

        /// <summary>
        /// Works on a copy so matched shapes can be struck off without changing the caller's list.
        /// Each listed shape removes at most one frame. The loop runs backwards so RemoveAt never
        /// shifts an index still to be visited.
        /// </summary>
        public static void RemoveFrame(List<HShapeAbstract> mainShapes)
        {
            List<HShapeAbstract> list = new List<HShapeAbstract>();
            list.AddRange(mainShapes);

            for (int i = mFrames.Count - 1; i >=0; i--)
            {
                if (list.Contains(mFrames[i].MainShape))
                {
                    list.Remove(mFrames[i].MainShape);
                    mFrameNodes[i].NodeFont = null;
                    mFrameNodes.RemoveAt(i);
                    mFrames[i].ClearFrame();
                    mFrames.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Resets fonts and clears every frame while the indices are still valid, then empties both
        /// lists.
        /// </summary>
        public static void RemoveAllFrames()
        {
            for (int i = 0; i < mFrames.Count; i++)
            {
                mFrameNodes[i].NodeFont = null;
                mFrames[i].ClearFrame();
            }

            mFrameNodes.Clear();
            mFrames.Clear();
        }

        /// <summary>
        /// An insert or removal shifts every later index, so text is rewritten from startPos to the
        /// end.
        /// </summary>
        private static void UpdateFrameNodesText(int startPos)
        {
            for (int i = startPos; i < mFrameNodes.Count; i++)
                mFrameNodes[i].UpdatePhasedNodeText(i);
        }

        private static void btnPlayStop_Click(object sender, EventArgs e)
        {
            if (mFrames.Count == 0)
                return;

            mReplaying ^= true;

            if (mReplaying)
            {
                btnPlayStop.ImageIndex = 1;

                // Next is enabled only when a second step exists. Back starts disabled because
                // playback begins at step 0.
                if (mFrames.Count > 1)
                    btnNext.Enabled = true;
                btnBack.Enabled = false;

                // All tool strip items are disabled, then the hand tool alone is enabled again and
                // checked.
                foreach (ToolStripItem tsi in toolStrip1.Items)
                    tsi.Enabled = false;
                tSB_HandTool.Enabled = true;
                tSB_HandTool.Checked = true;
                foreach (Control control in mTo_Disable_Enable)
                    control.Enabled = false;
                
                mCurrentStep = 0;
                ShapeNode.StartPresenting(mFrameNodes[mCurrentStep]);
                // Save current scene
                int count = ListWrapper.mShapes.Count;
                // Stores every shape in mOriginalFrame before any step frame is recovered over
                // them, so stop can put the scene back.
                for (int i = 0; i < count; i++)
                    mOriginalFrame.AddEntry(ListWrapper.mShapes[i]);
                // Change scene
                Replaying_SetCurrentScene();
                
                OwnerForm.ReDraw();
            }
            else
            {
                btnPlayStop.ImageIndex = 0;
                btnBack.Enabled = btnNext.Enabled = false;

                foreach (ToolStripItem tsi in toolStrip1.Items)
                    tsi.Enabled = true;
                foreach (Control control in mTo_Disable_Enable)
                    control.Enabled = true;

                mCommentsForm.Hide();
                mView3DForm.Hide();
                foreach (ImagesForm img in mImagesForms)
                    img.Hide();

                ShapeNode.FinishPresenting();
                // Restores the shapes saved when playback started.
                mOriginalFrame.RecoverAll_WithClear();
            }

            OwnerForm.ReDraw();
            treeView1.Refresh();
        }

        /// <summary>
        /// Back is disabled on reaching index 0, and Next is enabled again whenever a later step
        /// exists.
        /// </summary>
        private static void btnBack_Click(object sender, EventArgs e)
        {
            mCurrentStep--;
            if (mCurrentStep == 0)
                btnBack.Enabled = false;
            if (mCurrentStep + 1 < mFrameNodes.Count)
                btnNext.Enabled = true;

            Replaying_SetCurrentScene();
            ShapeNode.SetCurrentFrameNode(mFrameNodes[mCurrentStep]);

            OwnerForm.ReDraw();
            treeView1.Refresh();
        }

        private static void btnNext_Click(object sender, EventArgs e)
        {
            // With 3 steps, moving from index 1 to 2 makes 2 + 1 equal 3, so Next is disabled.
            mCurrentStep++;
            if (mCurrentStep + 1 == mFrameNodes.Count)
                btnNext.Enabled = false;
            if (mCurrentStep > 0)
                btnBack.Enabled = true;

            Replaying_SetCurrentScene();
            ShapeNode.SetCurrentFrameNode(mFrameNodes[mCurrentStep]);

            OwnerForm.ReDraw();
            treeView1.Refresh();
        }

        /// <summary>
        /// Recovers the current frame's shapes, then syncs the side windows. Comments show only
        /// when not blank, the 3D window only when the frame has data, and one image window per
        /// frame image.
        /// </summary>
        private static void Replaying_SetCurrentScene()
        {
            Frame frame = mFrames[mCurrentStep];
            frame.RecoverAll_NoClear();

            if (!string.IsNullOrWhiteSpace(frame.Comments))
                mCommentsForm.Show(frame.Comments);
            else
                mCommentsForm.Hide();

            if (frame.XmlDataV3D != null)
                mView3DForm.Show(frame.XmlDataV3D);
            else
                mView3DForm.Hide();

            // With 2 pooled windows and 4 images, two windows are created. With 4 windows and 1
            // image, windows 1 to 3 are hidden by the last loop.
            for (int i = mImagesForms.Count; i < frame.Images.Count; i++)
                mImagesForms.Add(new ImagesForm());

            for (int i = 0; i < frame.Images.Count; i++)
                mImagesForms[i].Show(OwnerForm, frame.Images[i].Image, frame.Images[i].Tag);

            for (int i = frame.Images.Count; i < mImagesForms.Count; i++)
                mImagesForms[i].Hide();
        }

        /// <summary>
        /// Searches top-level nodes for the one holding hsa, descending into groups. A return
        /// inside the recursion ends only that level, so the outer loop keeps going after a match
        /// inside a group.
        /// </summary>
        private static void Replay_SetShapeNodeFont(HShapeAbstract hsa, Font font)
        {
            int count = treeView1.Nodes.Count;
            for (int i = 0; i < count; i++)
            {
                TreeNode tn = treeView1.Nodes[i];

                if (tn is ShapeNode)
                {
                    if (((ShapeNode)tn).Shape == hsa)
                    {
                        tn.NodeFont = font;
                        return;
                    }
                }
                else if (tn is TreeNodeGroup)
                    Replay_SetShapeNodeFont_Recursive((TreeNodeGroup)tn, hsa, font);
            }

        }
        /// <summary>
        /// Performs the same search within one group, recursing into nested groups.
        /// </summary>
        private static void Replay_SetShapeNodeFont_Recursive(TreeNodeGroup tnodeg, HShapeAbstract hsa, Font font)
        {
            int count = tnodeg.Nodes.Count;
            for (int i = 0; i < count; i++)
            {
                TreeNode tn = tnodeg.Nodes[i];

                if (tn is ShapeNode)
                {
                    if (((ShapeNode)tn).Shape == hsa)
                    {
                        tn.NodeFont = font;
                        return;
                    }
                }
                else if (tn is TreeNodeGroup)
                    Replay_SetShapeNodeFont_Recursive((TreeNodeGroup)tn, hsa, font);
            }
        }

        /// <summary>
        /// Owner-draws step nodes with the step suffix. A selected node gets a green fill with
        /// yellow text if it is the playing step, otherwise white text. An unselected node gets red
        /// text if it is the playing step, otherwise black. All other nodes use default drawing.
        /// </summary>
        private static void treeView1_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node is ShapeNode && mFrameNodes.IndexOf((ShapeNode)e.Node) != -1)
            {
                int num = mFrameNodes.IndexOf((ShapeNode)e.Node) + 1;
                string text = e.Node.Text + sStepText + num;
                Rectangle rect = NodeBounds(e.Node);
                Brush b;

                if ((e.State & TreeNodeStates.Selected) != 0)
                {
                    e.Graphics.FillRectangle(Brushes.Green, rect);
                    if (mReplaying && num - 1 == mCurrentStep)
                        b = Brushes.Yellow;
                    else
                        b = Brushes.White;
                }
                else if (mReplaying && num - 1 == mCurrentStep)
                    b = Brushes.Red;
                else
                    b = Brushes.Black;
                e.Graphics.DrawString(text, e.Node.NodeFont, b, rect.X, rect.Y);

                if ((e.State & TreeNodeStates.Focused) != 0)
                    using (Pen pen = new Pen(Color.Black))
                    {
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        // The rectangle outline covers one extra pixel to the right and bottom, so
                        // shrinking by one keeps it over the filled area.
                        rect.Width -= 1;
                        rect.Height -= 1;
                        // The magenta outline is drawn first, and the dotted black pen over it
                        // leaves magenta showing in the gaps.
                        e.Graphics.DrawRectangle(Pens.Magenta, rect);
                        e.Graphics.DrawRectangle(pen, rect);
                    }
                
            }
            else
                e.DrawDefault = true;
        }

        /// <summary>
        /// Measures the width from the text actually drawn, including the step suffix for step
        /// nodes, so the fill and focus box fit it.
        /// </summary>
        private static Rectangle NodeBounds(TreeNode node)
        {
            if (node is ShapeNode && mFrameNodes.IndexOf((ShapeNode)node) != -1)
            {
                int num = mFrameNodes.IndexOf((ShapeNode)node) + 1;
                string text = node.Text + sStepText + num;
                Rectangle result = node.Bounds;
                result.Width = TextRenderer.MeasureText(text, node.NodeFont).Width;
                return result;
            }

            Rectangle result1 = node.Bounds;
            result1.Width = TextRenderer.MeasureText(node.Text, node.NodeFont).Width;
            return result1;
        }

        /// <summary>
        /// Gives the shape of the step on screen. mCurrentStep must index a node in mFrameNodes.
        /// </summary>
        public static HShapeAbstract CurrentShape
        {
            get
            {
                return mFrameNodes[mCurrentStep].Shape;
            }
        }
        
        /// <summary>
        /// Only the frames are saved. Load rebuilds the step nodes from the tree.
        /// </summary>
        public static SLReplayingInfo Save()
        {
            return new SLReplayingInfo(mFrames);
        }

        /// <summary>
        /// Replaces both lists, then looks up each frame's main shape in the tree, so those shapes
        /// must already have nodes.
        /// </summary>
        public static void Load(SLReplayingInfo info)
        {
            mFrames.Clear();
            mFrameNodes.Clear();
            mFrames.AddRange(info.Frames);
            LoadFramedNodes();
        }

        /// <summary>
        /// Reapplies the current language to the editor, comments and 3D windows.
        /// </summary>
        public static void RefreshLocalizedText()
        {
            Localizer.ApplyLanguageToControlTree(mEditFramesForm);
            Localizer.ApplyLanguageToControlTree(mCommentsForm);
            Localizer.ApplyLanguageToControlTree(mView3DForm);
        }
    }
}
