/*
 * Turns mouse and menu input into shapes held by ListWrapper and keeps the tree, the property grid
 * and the canvas in step with them. A press is routed by ActiveTool: hand pans, select picks or
 * starts a rubber band, and transform tools move the selection. Drawing tools start a shape at
 * once. Construction tools gather shapes in mPicked until PickCount is reached, then Construct
 * builds the result and asks through a dialog when there are two solutions. SyncSelection and
 * ReDraw close almost every change. Workspaces are saved with SoapFormatter, and AutoSolve appends
 * a solver's shapes and removes them again if solving fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using Weltalor.Forms;
using Weltalor.Misc;
using Weltalor.Replaying;
using Weltalor.SavingLoading;
using Weltalor.Shapes;
using Weltalor.Shapes.GuiVerbs;
using Weltalor.ShapesTreeView;
using Weltalor.Solving;

namespace Weltalor
{
    /// <summary>
    /// The main window: hands the user's input to ListWrapper, the shapes, Replayer and Solver.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Size given to every finite point this form creates, including the candidates that
        /// AskOneOfTwo offers.
        /// </summary>
        private const float cPointSize = 4;
        private const string cWorkspaceFilter = "Работно пространство (*.wsp)|*.wsp|Всички файлове (*.*)|*.*";
        private const string cTaskFilter = "Задача (*.xml)|*.xml|Всички файлове (*.*)|*.*";

        /// <summary>
        /// The same Pen object is handed to styleSelector; new lines and circles take it, and new
        /// points take its colour.
        /// </summary>
        private Pen mCurrentPen = new Pen(Color.Black, 1);
        private Color mBackColor = Color.White;
        /// <summary>
        /// Backing bitmap of drArea, which drArea.Graphics draws into; ReDraw replaces it whenever
        /// the area's size changes.
        /// </summary>
        private Bitmap mCanvasImage;
        /// <summary>
        /// The user's chosen tool; ActiveTool overrides it with the hand while replaying, and it
        /// stays set so btnPlayStop_Click can restore it afterwards.
        /// </summary>
        private ToolStripButton mTool;
        /// <summary>
        /// The shapes picked so far by a tool that builds from picked shapes.
        /// </summary>
        private readonly List<HShapeAbstract> mPicked = new List<HShapeAbstract>();
        /// <summary>
        /// Anchor of the current drag. It is the fixed corner of the rubber band, but while panning
        /// it moves to each new position, so every move adds only the step since the last event.
        /// </summary>
        private Point mMouseDownPoint;
        /// <summary>
        /// Set by SelectAt when a left press hits no shape; MouseMove then draws the dashed box and
        /// MouseUp selects what it catches.
        /// </summary>
        private bool mRubberBand;
        /// <summary>
        /// Set by a hand-tool press and cleared on MouseUp; while it is set, MouseMove pans the
        /// whole drawing.
        /// </summary>
        private bool mPanning;
        /// <summary>
        /// One dialog is reused for every choice between two candidate points.
        /// </summary>
        private readonly SelectOneOfTwoForm mSelectOneOfTwoForm = new SelectOneOfTwoForm();

        public Form1()
        {
            // The controls must exist before Replayer and the static hooks below are wired to
            // them.
            InitializeComponent();
            ShapeNode.BoldTextFont = new Font(treeView1.Font, FontStyle.Bold);
            Replayer.InitReplaying(this, treeView1, chkMakeStep, btnPlayStop, btnBack, btnNext, toolStrip1, tsbHand, btnEditFrames,
                new Control[] { chkMakeStep, btnEditFrames, propertyGridX, menuStrip1 });
            // After Replayer's own handler, which checks the hand tool's button while replaying.
            btnPlayStop.Click += btnPlayStop_Click;
            // Static hooks let the verb classes call NameShapes and CenterShapes on this form.
            VerbAutoNameShape.NameShapesCallback = NameShapes;
            VerbCenterShapeOnScreen.CenterShapeMethod = CenterShapes;
            styleSelector._SelectedPen_s = mCurrentPen;
            backColorPicker.SelectedColor = mBackColor;
            // Starts with the select tool checked and no picks pending.
            SelectTool(tsbSelect);
        }

        /// <summary>
        /// Repaints every shape onto the backing bitmap, then asks drArea to show it.
        /// </summary>
        public void ReDraw()
        {
            // A zero-size Bitmap would throw, so a minimised or collapsed area is not drawn.
            if (drArea.Width <= 0 || drArea.Height <= 0)
                return;
            // The bitmap is rebuilt only when the size changes; the old Graphics is disposed
            // before the bitmap it draws into.
            if (mCanvasImage == null || mCanvasImage.Size != drArea.Size)
            {
                if (mCanvasImage != null)
                {
                    drArea.Graphics.Dispose();
                    mCanvasImage.Dispose();
                }
                mCanvasImage = new Bitmap(drArea.Width, drArea.Height);
                drArea.Graphics = Graphics.FromImage(mCanvasImage);
                drArea.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                drArea.BackgroundImage = mCanvasImage;
            }
            drArea.Graphics.Clear(mBackColor);
            // While replaying, Replayer.CurrentShape is passed to Draw as well.
            ListWrapper.Draw(drArea, Replayer.mReplaying ? Replayer.CurrentShape : null);
            drArea.Invalidate();
        }

        #region Tools

        /// <summary>
        /// Switching tool drops half-finished picks and leaves exactly one ToolStripButton checked;
        /// the hosted style and colour controls are not buttons and are skipped.
        /// </summary>
        private void SelectTool(ToolStripButton tool)
        {
            mTool = tool;
            mPicked.Clear();
            foreach (var button in toolStrip1.Items.OfType<ToolStripButton>())
                button.Checked = button == tool;
        }

        /// <summary>
        /// Delete acts at once and never becomes the current tool.
        /// </summary>
        private void toolButton_Click(object sender, EventArgs e)
        {
            if (sender == tsbDelete)
                DeleteSelected();
            else
                SelectTool((ToolStripButton)sender);
        }

        /// <summary>
        /// While replaying only the hand tool works.
        /// </summary>
        private ToolStripButton ActiveTool
        {
            get { return Replayer.mReplaying ? tsbHand : mTool; }
        }

        private void drArea_MouseDown(object sender, MouseEventArgs e)
        {
            drArea.Focus();
            // Only the left button acts.
            if (e.Button != MouseButtons.Left)
                return;
            mMouseDownPoint = e.Location;
            var tool = ActiveTool;
            if (tool == tsbHand)
                mPanning = true;
            else if (tool == tsbSelect)
                SelectAt(e.Location);
            else if (tool == tsbMove || tool == tsbRotate || tool == tsbScale)
            {
                // Transform tools do nothing on an empty selection.
                if (ListWrapper.SelectedShapes_Count == 0)
                    return;
                if (tool == tsbMove)
                    ListWrapper.StartTransforming_Move(e.Location, drArea);
                else if (tool == tsbRotate)
                    ListWrapper.StartTransforming_Rotate(e.Location, drArea);
                else
                    ListWrapper.StartTransforming_Scale(e.Location, drArea);
            }
            else
            {
                // A tool that does not draw by itself turns the press into a pick of the shape
                // under the cursor.
                var shape = CreateDrawnShape(tool, e);
                if (shape == null)
                {
                    Pick(ListWrapper.GetShape(e.Location));
                    return;
                }
                ListWrapper.SelectedShapes_Clear();
                ListWrapper.StartDrawing(shape, e);
                // A drawn shape gets its tree node at the press, before MouseUp finishes it.
                treeView1.Nodes.Add(new ShapeNode(shape));
                SyncSelection();
            }
        }

        private void drArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (mPanning)
            {
                // Each move shifts everything by the step since the last event; for example, from
                // (100,50) to (103,48) it moves by (3,−2), and then the anchor follows.
                ListWrapper.MoveAll(e.X - mMouseDownPoint.X, e.Y - mMouseDownPoint.Y);
                mMouseDownPoint = e.Location;
                ReDraw();
            }
            else if (mRubberBand)
            {
                // The box is drawn into the freshly cleared bitmap, so only the latest box stays
                // visible.
                ReDraw();
                using (var pen = new Pen(Color.Gray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                    drArea.Graphics.DrawRectangle(pen, Utils.GenerateRectangle(mMouseDownPoint, e.Location));
            }
            else if (ListWrapper.MouseMove(e))
                ReDraw();
        }

        private void drArea_MouseUp(object sender, MouseEventArgs e)
        {
            if (mPanning)
                mPanning = false;
            else if (mRubberBand)
            {
                mRubberBand = false;
                var rect = Utils.GenerateRectangle(mMouseDownPoint, e.Location);
                // Without Ctrl the box replaces the selection; with Ctrl it adds to it, and shapes
                // already selected are skipped so none is added twice.
                if ((ModifierKeys & Keys.Control) == 0)
                    ListWrapper.SelectedShapes_Clear();
                foreach (var shape in ListWrapper.mShapes)
                    if (!shape.Selected && shape.IsRubberBandCaught(rect))
                        ListWrapper.SelectedShapes_Add(shape);
                SyncSelection();
            }
            else if (ListWrapper.Drawing || ListWrapper.Transforming)
            {
                // A finished drawing or transform can change what the node texts show, so the
                // nodes are refreshed before the redraw.
                ListWrapper.MouseUp(e);
                RefreshNodes();
                ReDraw();
            }
        }

        /// <summary>
        /// The hand tool's wheel zooms around the cursor, and with Ctrl rotates the drawing.
        /// </summary>
        private void drArea_MouseWheel(object sender, MouseEventArgs e)
        {
            if (ActiveTool != tsbHand)
                return;
            // With Ctrl, each wheel event turns the drawing by π/36 in the wheel's direction,
            // whatever the size of Delta. Otherwise it scales by 1.1 or 1/1.1 about the cursor, so
            // one step in and one step out cancel each other.
            if ((ModifierKeys & Keys.Control) != 0)
                ListWrapper.RotateAll(Math.Sign(e.Delta) * (float)Math.PI / 36, e.Location);
            else
            {
                float k = e.Delta > 0 ? 1.1f : 1 / 1.1f;
                ListWrapper.ScaleAll(k, k, e.Location);
            }
            ReDraw();
        }

        private void drArea_Resize(object sender, EventArgs e)
        {
            ReDraw();
        }

        /// <summary>
        /// An empty spot starts a rubber band, a plain click selects just the hit shape, and
        /// Ctrl+click adds the shape or removes it if it was already selected.
        /// </summary>
        private void SelectAt(Point location)
        {
            var shape = ListWrapper.GetShape(location);
            if (shape == null)
            {
                mRubberBand = true;
                return;
            }
            bool ctrl = (ModifierKeys & Keys.Control) != 0;
            if (!ctrl)
                ListWrapper.SelectedShapes_Clear();
            if (!shape.Selected)
                ListWrapper.SelectedShapes_Add(shape);
            else if (ctrl)
                ListWrapper.SelectedShapes_Remove(shape);
            SyncSelection();
        }

        /// <summary>
        /// The shapes that the mouse draws; null for the other tools, or when the shape under the
        /// cursor does not fit the tool.
        /// </summary>
        private HShapeAbstract CreateDrawnShape(ToolStripButton tool, MouseEventArgs e)
        {
            var col = mCurrentPen.Color;
            // Lines and circles start with both defining points at the press location.
            if (tool == tsbPoint)
                return new HFinitePoint(e.X, e.Y, "", col, cPointSize);
            if (tool == tsbInfPoint)
                return new HInfinitePoint(e.X, e.Y, "", col);
            if (tool == tsbLine)
                return new HLine(e.Location, e.Location, "", mCurrentPen);
            if (tool == tsbCircle)
                return new HCircle(e.Location, e.Location, mCurrentPen, "");

            // Tools that attach to an existing shape look at what lies under the cursor. A
            // mismatch returns null, and because CanPick accepts nothing for these tools, the
            // press then does nothing.
            var under = ListWrapper.GetShape(e.Location);
            if (tool == tsbPoint1L)
            {
                if (under is HLine)
                    return new HFinitePoint((HLine)under, (PointF)e.Location, "", col, cPointSize);
                if (under is HCircle)
                    return new HFinitePoint((HCircle)under, e.Location, "", col, cPointSize);
                if (under is HEllipse)
                    return new HFinitePoint((HEllipse)under, e.Location, "", col, cPointSize);
            }
            if (tool == tsbInfPoint1L && under is HLine)
                return new HInfinitePoint((HLine)under, e.Location, "", col);
            if (tool == tsbLine1P && under is HPoint)
                return new HLine((HPoint)under, e.Location, "", mCurrentPen);
            return null;
        }

        /// <summary>
        /// Decides from the picks so far whether s may come next; a shape can be picked only once,
        /// and tools not listed here accept nothing.
        /// </summary>
        private bool CanPick(HShapeAbstract s)
        {
            if (s == null || mPicked.Contains(s))
                return false;
            int i = mPicked.Count;
            var first = i == 0 ? null : mPicked[0];
            // The first pick may be any ACurve, and the pair must be line/line, circle/circle,
            // circle/line or ellipse/line in either order; two ellipses, or an ellipse with a
            // circle, are refused.
            if (mTool == tsbPoint2L)
                return i == 0 ? s is ACurve : s is HLine || (s is HCircle && !(first is HEllipse)) || (s is HEllipse && first is HLine);
            if (mTool == tsbLine2P)
                return s is HPoint;
            if (mTool == tsbPointMiddle || mTool == tsbLineAngleBisector || mTool == tsbCircleCenterPoint || mTool == tsbCircleRadius || mTool == tsbEllipse3P)
                return s is HFinitePoint;
            if (mTool == tsbLineParallel || mTool == tsbLinePerpendicular)
                return i == 0 ? s is HLine : s is HFinitePoint;
            if (mTool == tsbLineSegment)
                return s is HLine && ((HLine)s).NumberOfActiveStyles >= 3;
            // The ray's point must be one that the first line reports through ContainsMarker; the
            // cast is sound because the first pick was already checked to be a line.
            if (mTool == tsbLineRay)
                return i == 0 ? s is HLine : s is HFinitePoint && ((HLine)first).ContainsMarker((HFinitePoint)s);
            if (mTool == tsbTangent)
                return i == 0 ? s is HCircle || s is HEllipse : s is HFinitePoint;
            return false;
        }

        /// <summary>
        /// One pick makes a segment; a bisector (vertex, then two points), a radius circle and a
        /// three-point ellipse need three; everything else needs two.
        /// </summary>
        private int PickCount
        {
            get
            {
                if (mTool == tsbLineSegment)
                    return 1;
                if (mTool == tsbLineAngleBisector || mTool == tsbCircleRadius || mTool == tsbEllipse3P)
                    return 3;
                return 2;
            }
        }

        /// <summary>
        /// The first accepted pick clears the user's selection, so the selection then shows exactly
        /// the picks. For tsbCircleRadius, picks 1 and 2 only highlight, and pick 3 clears them and
        /// calls Construct with all three.
        /// </summary>
        private void Pick(HShapeAbstract shape)
        {
            if (!CanPick(shape))
                return;
            if (mPicked.Count == 0)
                ListWrapper.SelectedShapes_Clear();
            mPicked.Add(shape);
            ListWrapper.SelectedShapes_Add(shape);
            if (mPicked.Count == PickCount)
            {
                ListWrapper.SelectedShapes_Clear();
                Construct(mPicked.ToArray());
                mPicked.Clear();
            }
            SyncSelection();
        }

        /// <summary>
        /// Hands the completed picks, in pick order, to the builder of the current tool; segment
        /// and ray change the picked line in place and add nothing.
        /// </summary>
        private void Construct(HShapeAbstract[] p)
        {
            var col = mCurrentPen.Color;
            if (mTool == tsbPoint2L)
            {
                // The pair may come in either order, so the line is searched in both places; if
                // neither shape is a line, CanPick has only let two circles through.
                var line = p[0] as HLine ?? p[1] as HLine;
                var other = line == p[0] ? p[1] : p[0];
                // Two lines meet in one point, so no question is asked; the pairs with a curve
                // offer two candidates.
                if (other is HLine)
                    AddShape(new HFinitePoint((HLine)p[0], (HLine)p[1], "", col, cPointSize));
                else if (line == null)
                    AskOneOfTwo(red => new HFinitePoint((HCircle)p[0], (HCircle)p[1], "", CandidateColor(red), red, cPointSize), null);
                else if (other is HCircle)
                    AskOneOfTwo(red => new HFinitePoint((HCircle)other, line, "", CandidateColor(red), red, cPointSize), null);
                else
                    AskOneOfTwo(red => HFinitePoint.CreateIntersection((HEllipse)other, line, "", CandidateColor(red), cPointSize, red), null);
            }
            else if (mTool == tsbTangent)
            {
                // The point is always the second pick, and it also becomes the start of the
                // tangent lines.
                var pt = (HFinitePoint)p[1];
                if (p[0] is HCircle)
                    AskOneOfTwo(red => HFinitePoint.CreateTangencyPoint((HCircle)p[0], pt, "", CandidateColor(red), cPointSize, red), pt);
                else
                    AskOneOfTwo(red => HFinitePoint.CreateTangencyPoint((HEllipse)p[0], pt, "", CandidateColor(red), cPointSize, red), pt);
            }
            else if (mTool == tsbLineSegment)
                ((HLine)p[0]).ConvertLine2Segment();
            else if (mTool == tsbLineRay)
                ((HLine)p[0]).ConvertLine2Ray((HFinitePoint)p[1]);
            else if (mTool == tsbPointMiddle)
                AddShape(HFinitePoint.CreateScalar((HFinitePoint)p[0], (HFinitePoint)p[1], 0.5f, "", col, cPointSize));
            else if (mTool == tsbLine2P)
                AddShape(new HLine((HPoint)p[0], (HPoint)p[1], "", mCurrentPen));
            else if (mTool == tsbLineParallel)
                AddShape(HLine.CreateParallel((HLine)p[0], (HFinitePoint)p[1], "", mCurrentPen));
            else if (mTool == tsbLinePerpendicular)
                AddShape(HLine.CreatePerpendicular((HLine)p[0], (HFinitePoint)p[1], "", mCurrentPen));
            else if (mTool == tsbLineAngleBisector)
                AddShape(new HLine((HFinitePoint)p[0], (HFinitePoint)p[1], (HFinitePoint)p[2], "", mCurrentPen));
            else if (mTool == tsbCircleCenterPoint)
                AddShape(new HCircle((HFinitePoint)p[0], (HFinitePoint)p[1], mCurrentPen, ""));
            else if (mTool == tsbCircleRadius)
                AddShape(new HCircle((HFinitePoint)p[0], (HFinitePoint)p[1], (HFinitePoint)p[2], mCurrentPen, ""));
            else if (mTool == tsbEllipse3P)
                AddShape(HEllipse.TwoPointCenterEllipse((HFinitePoint)p[0], (HFinitePoint)p[1], (HFinitePoint)p[2], mCurrentPen, ""));
        }

        /// <summary>
        /// Blue marks the candidate built with red=false and red the one built with red=true; the
        /// same flag is passed to the builder.
        /// </summary>
        private static Color CandidateColor(bool red)
        {
            return red ? Color.Red : Color.Blue;
        }

        /// <summary>
        /// Builds both answers, the blue one and the red one, shows them on top of the drawing and
        /// adds the ones the user chooses; a tangent also gets its line from the given point.
        /// </summary>
        private void AskOneOfTwo(Func<bool, HFinitePoint> create, HFinitePoint tangentFrom)
        {
            // Index 0 is the blue candidate and index 1 the red one; both exist before the dialog
            // so they can be previewed.
            var candidates = new[] { create(false), create(true) };
            var extra = new List<HShapeAbstract>(candidates);
            if (tangentFrom != null)
                foreach (var c in candidates)
                    extra.Add(new HLine(tangentFrom, c, "", new Pen(c.Color)));

            // The preview goes straight onto the canvas and Refresh paints it at once, so it is
            // visible while the modal dialog waits.
            drArea.Graphics.Clear(mBackColor);
            ListWrapper.Draw(drArea, null, extra);
            drArea.Refresh();

            var result = tangentFrom == null ? mSelectOneOfTwoForm.ShowDialog_Intersection(this) : mSelectOneOfTwoForm.ShowDialog_Tangent(this);
            // A cancelled dialog gives 0, so neither candidate is kept.
            int chosen = result == DialogResult.OK ? mSelectOneOfTwoForm.SelectedRadio : 0;

            // Preview tangent lines are always discarded; kept points get fresh lines in the
            // current pen instead.
            for (int i = candidates.Length; i < extra.Count; i++)
                extra[i].PrepareForDeletion();
            // Candidate i is kept when bit i+1 of the choice is set: i=0 tests 1 and i=1 tests 2,
            // so 3 keeps both and 2 deletes blue but keeps red.
            for (int i = 0; i < candidates.Length; i++)
            {
                // SelectedRadio: 1 is blue, 2 is red, 3 is both.
                if ((chosen & (i + 1)) == 0)
                {
                    candidates[i].PrepareForDeletion();
                    continue;
                }
                // Kept points drop the preview colour and take the current pen's colour.
                candidates[i].Color = mCurrentPen.Color;
                candidates[i].LabelColor = mCurrentPen.Color;
                AddShape(candidates[i]);
                if (tangentFrom != null)
                    AddShape(new HLine(tangentFrom, candidates[i], "", mCurrentPen));
            }
        }

        /// <summary>
        /// Clears the selection before adding through Add_WithSelect and appends a node at the end
        /// of the tree.
        /// </summary>
        private void AddShape(HShapeAbstract shape)
        {
            ListWrapper.SelectedShapes_Clear();
            ListWrapper.Add_WithSelect(shape);
            treeView1.Nodes.Add(new ShapeNode(shape));
        }

        private void DeleteSelected()
        {
            var removed = ListWrapper.RemoveSelected();
            Replayer.RemoveFrame(removed);
            // The matching nodes are copied with ToList first, because removing from Nodes while
            // enumerating it would break the loop.
            foreach (var node in treeView1.Nodes.Cast<ShapeNode>().Where(n => removed.Contains(n.Shape)).ToList())
                treeView1.Nodes.Remove(node);
            ListWrapper.SelectedShapes_Clear();
            SyncSelection();
        }

        #endregion

        #region Selection, tree and property grid

        /// <summary>
        /// Mirrors the shapes' selection onto node highlighting and the property grid, then
        /// redraws; it runs after every selection change.
        /// </summary>
        private void SyncSelection()
        {
            foreach (ShapeNode node in treeView1.Nodes)
                node.IsShapeNodeSelected = node.Shape.Selected;
            propertyGridX.SelectedObjects = ListWrapper.SelectedShapes_Get();
            ReDraw();
        }

        private void RefreshNodes()
        {
            foreach (ShapeNode node in treeView1.Nodes)
            {
                node.UpdateText();
                node.RefreshAncestorsIfChanged();
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            var stepNode = e.Node as ShapeNode;
            // The step checkbox follows any selected node, but only shape nodes can be steps.
            chkMakeStep.Checked = stepNode != null && stepNode.IsStep;
            var node = e.Node as ANodeWithShape;
            // While replaying, clicks in the tree do not change the drawing's selection.
            if (node == null || Replayer.mReplaying)
                return;
            ListWrapper.SelectedShapes_Clear();
            ListWrapper.SelectedShapes_Add(node.Shape);
            SyncSelection();
        }

        private void propertyGridX_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RefreshNodes();
            ReDraw();
        }

        private void backColorPicker_SelectedColorChanged(object sender, EventArgs e)
        {
            mBackColor = backColorPicker.SelectedColor;
            ReDraw();
        }

        /// <summary>
        /// Names the shapes in order: A, B, C … for points, a, b, c … for lines and curves.
        /// </summary>
        private void NameShapes(HShapeAbstract[] shapes)
        {
            int points = 0, curves = 0;
            foreach (var shape in shapes)
                shape.Label = shape is HPoint ? Letter('A', points++) : Letter('a', curves++);
        }

        private static string Letter(char first, int index)
        {
            // Letters wrap every 26 with a numeric suffix: index 25 gives Z, 26 gives A1, 27 gives
            // B1 and 52 gives A2.
            return (char)(first + index % 26) + (index < 26 ? "" : (index / 26).ToString());
        }

        private void CenterShapes(HShapeAbstract[] shapes)
        {
            var center = ListWrapper.GetShapesCenter(shapes, drArea);
            // The whole drawing moves, not only the given shapes, by the gap between their centre
            // and the area's centre.
            ListWrapper.MoveAll(drArea.Center.X - center.X, drArea.Center.Y - center.Y);
        }

        #endregion

        #region Replay

        private void btnPlayStop_Click(object sender, EventArgs e)
        {
            // When replaying is off after Replayer's handler has run, the user's tool is checked
            // again and any pending picks are dropped.
            if (!Replayer.mReplaying)
                SelectTool(mTool);
        }

        private void chkMakeStep_Click(object sender, EventArgs e)
        {
            // AutoCheck is off, so the box shows only what FrameToggle left in IsStep; with no
            // shape node selected, a click changes nothing.
            var node = treeView1.SelectedNode as ShapeNode;
            if (node == null)
                return;
            Replayer.FrameToggle(node);
            chkMakeStep.Checked = node.IsStep;
        }

        #endregion

        #region Workspace

        public void NewWorkspace()
        {
            // Frames are removed before the shapes they refer to, and the play button is disabled
            // because no frames remain.
            Replayer.RemoveAllFrames();
            treeView1.Nodes.Clear();
            ListWrapper.SelectedShapes_Clear();
            ListWrapper.RemoveAll();
            btnPlayStop.Enabled = false;
            SyncSelection();
        }

        public void SaveWorkspace(string path)
        {
            var info = new WorkSpaceInfo
            {
                Form1Info = new SLForm1Info(mCurrentPen, mBackColor, ListWrapper.mShapes),
                ReplayingInfo = Replayer.Save()
            };
            // The workspace holds the current pen, the back colour, the shape list and the replay
            // data.
            using (var stream = File.Create(path))
                new SoapFormatter().Serialize(stream, info);
        }

        public void OpenWorkspace(string path)
        {
            WorkSpaceInfo info;
            try
            {
                // Any failure to read or deserialise is reported and leaves the current workspace
                // untouched, because NewWorkspace runs only after success.
                using (var stream = File.OpenRead(path))
                    info = (WorkSpaceInfo)new SoapFormatter().Deserialize(stream);
            }
            catch (Exception)
            {
                MessageBox.Show(this, "Файлът не е работно пространство.", Text);
                return;
            }
            NewWorkspace();
            // Loaded shapes are added unselected, each with its node, in file order.
            foreach (var shape in info.Form1Info.Shapes)
            {
                ListWrapper.Add_NoSelect(shape);
                treeView1.Nodes.Add(new ShapeNode(shape));
            }
            // The pen is rebuilt from its stored specs and handed to the style selector, as the
            // constructor does.
            mCurrentPen = info.Form1Info.CurrentPen.CreatePen();
            styleSelector._SelectedPen_s = mCurrentPen;
            mBackColor = info.Form1Info.BackBrushColor;
            backColorPicker.SelectedColor = mBackColor;
            Replayer.Load(info.ReplayingInfo);
            // Play is enabled only when the file has frames.
            btnPlayStop.Enabled = info.ReplayingInfo.Frames.Length > 0;
            SyncSelection();
        }

        private void tsmiNew_Click(object sender, EventArgs e)
        {
            NewWorkspace();
        }

        private void tsmiOpen_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = cWorkspaceFilter })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenWorkspace(dialog.FileName);
        }

        private void tsmiSave_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = cWorkspaceFilter })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SaveWorkspace(dialog.FileName);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Solves the task of the file on the canvas; a file that is no task, or a task the solver
        /// cannot finish, leaves the drawing as it was.
        /// </summary>
        public void AutoSolve(string path)
        {
            SolvingInfoCollection info;
            try
            {
                // Only InvalidOperationException counts as a bad file; a null result is reported
                // the same way, and other exceptions pass up to the caller.
                info = SolvingInfoCollection.LoadFromXml(path);
            }
            catch (InvalidOperationException)
            {
                info = null;
            }
            if (info == null)
            {
                MessageBox.Show(this, "Файлът не е задача.", Text);
                return;
            }
            // Every pen the solver uses is built here from its stored specs, and the back colour
            // is taken from the canvas.
            info.SystemInfo.Pen = info.SystemInfo.PenSpecs.CreatePen();
            info.SystemInfo.BackColor = mBackColor;
            info.IntersectionPen = info.PenSpecs_Intersection.CreatePen();
            info.Intrsctn_Invsbl_Pen = info.PenSpecs_Intrsctn_Invsbl.CreatePen();
            info.Pen_Aux1 = info.PenSpecs_Aux1.CreatePen();
            info.Pen_Aux2 = info.PenSpecs_Aux2.CreatePen();
            foreach (var hedron in new[] { info.Hedron1, info.Hedron2 })
            {
                hedron.PenVisible = hedron.PenSpecsVisible.CreatePen();
                hedron.UpdatePenInvisible(info.Intrsctn_Invsbl_Pen);
            }

            // The solver appends after this index. On failure, RemoveRange cuts off exactly what
            // it added, for example (5, 7) when 5 shapes grew to 12, and frames left without nodes
            // are cancelled.
            int first = ListWrapper.mShapes.Count;
            try
            {
                Solver.SolveIt(info, drArea.Center, ListWrapper.mShapes);
            }
            catch (Exception ex)
            {
                Replayer.CancelNoNodeFrames();
                ListWrapper.mShapes.RemoveRange(first, ListWrapper.mShapes.Count - first);
                ReDraw();
                MessageBox.Show(this, "Задачата не може да бъде решена: " + ex.Message, Text);
                return;
            }
            // On success only the new shapes get tree nodes, and then Replayer loads the frames
            // for them.
            foreach (var shape in ListWrapper.mShapes.Skip(first))
                treeView1.Nodes.Add(new ShapeNode(shape));
            Replayer.LoadFramedNodes();
            btnPlayStop.Enabled = true;
            ReDraw();
        }

        private void tsmiAutoSolve_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = cTaskFilter })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    AutoSolve(dialog.FileName);
        }

        /// <summary>
        /// The lines through the picked finite point pass through the picked infinite point, and
        /// the other way round.
        /// </summary>
        private void tsmiPointSwap_Click(object sender, EventArgs e)
        {
            using (var form = new PointSwapForm())
            {
                if (form.ShowDialog(this, ListWrapper.mShapes, ListWrapper.mSelectedShapes) != DialogResult.OK)
                    return;
                var finite = form.PickedFinitePoint;
                var infinite = form.PickedInfinitePoint;
                // Both line lists are copied before anything is rewired, so the second loop
                // touches only lines that went through the infinite point at the start; every line
                // is rebuilt only after all the swaps.
                var throughFinite = finite.Successors.OfType<HLine>().ToList();
                var throughInfinite = infinite.Successors.OfType<HLine>().ToList();
                foreach (var line in throughFinite)
                    line.ReplaceAncestor(finite, infinite);
                foreach (var line in throughInfinite)
                    line.ReplaceAncestor(infinite, finite);
                foreach (var line in throughFinite.Concat(throughInfinite))
                    line.ReBuild();
            }
            // Labels and positions of the rewired lines may change, so the nodes and canvas are
            // refreshed.
            RefreshNodes();
            ReDraw();
        }

        #endregion
    }
}
