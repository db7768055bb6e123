/*
 * Drives the replay panel. Points are marked as steps through the tree and its checkbox, then
 * playback is stepped forward and back while canvas pixels and the enabled state of tools and
 * buttons are checked. A second test stores a comment and an image on a frame and expects both
 * windows to show during playback. The comment window is expected to hide on a frame that has no
 * comment.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Weltalor.Replaying;
using Weltalor.Shapes;
using Weltalor.ShapesTreeView;
using Xunit;

namespace Weltalor.Tests
{
    [Collection("UI")]
    public class ReplayTests
    {
        private static TreeView Tree
        {
            get { return Ui.Find<TreeView>("treeView1"); }
        }

        /// <summary>
        /// Selects the node first because the checkbox acts on the selected node. A second call on
        /// the same node clears its step again.
        /// </summary>
        private static void MakeStep(int index)
        {
            Tree.SelectedNode = Tree.Nodes[index];
            Ui.Raise(Ui.Find<CheckBox>("chkMakeStep"), "OnClick", System.EventArgs.Empty);
        }

        private static Button Button(string name)
        {
            return Ui.Find<Button>(name);
        }

        private static bool Drawn(int x, int y)
        {
            return Ui.Pixel(x, y).ToArgb() != Color.White.ToArgb();
        }

        /// <summary>
        /// Four points, with steps at the second and the fourth.
        /// </summary>
        private static void FourPointsTwoSteps()
        {
            Ui.NewForm();
            Ui.Click("tsbPoint");
            for (int i = 0; i < 4; i++)
                Ui.ClickAt(100 + 50 * i, 100);
            // Steps are marked in reverse order, yet the numbering checks expect them to follow
            // tree order, with node 1 as step 1.
            MakeStep(3);
            MakeStep(1);
        }

        [Fact]
        public void StepsArePlayedOneAfterAnotherAndStopRestoresTheDrawing()
        {
            FourPointsTwoSteps();
            Assert.True(((ShapeNode)Tree.Nodes[1]).IsStep);
            Assert.EndsWith(", Етап 1 ", Tree.Nodes[1].Text);
            Assert.EndsWith(", Етап 2 ", Tree.Nodes[3].Text);
            Assert.True(Ui.Find<CheckBox>("chkMakeStep").Checked);

            // Playback opens on step 1 and draws nodes up to index 1 only, so the point at x = 150
            // shows and the one at x = 200 does not. Drawing tools turn off while the hand stays
            // on.
            Button("btnPlayStop").PerformClick();
            Assert.True(Drawn(150, 100));
            Assert.False(Drawn(200, 100));
            Assert.False(Ui.Item("tsbPoint").Enabled);
            Assert.True(Ui.Item("tsbHand").Enabled);
            Assert.False(Button("btnBack").Enabled);

            Button("btnNext").PerformClick();
            Assert.True(Drawn(250, 100));
            // Step 2 is the last frame, so Next turns off.
            Assert.False(Button("btnNext").Enabled);
            Button("btnBack").PerformClick();
            Assert.False(Drawn(250, 100));

            // Stopping redraws every point and gives back the point tool, which the click below
            // uses to add a fifth node.
            Button("btnPlayStop").PerformClick();
            Assert.True(Drawn(200, 100) && Drawn(250, 100));
            Assert.True(Ui.Item("tsbPoint").Enabled);
            // One tool is shown pressed again, the one that the mouse uses.
            Assert.Equal(new[] { "tsbPoint" }, Ui.Find<ToolStrip>("toolStrip1").Items.OfType<ToolStripButton>().Where(b => b.Checked).Select(b => b.Name));
            Ui.ClickAt(300, 200);
            Assert.Equal(5, Tree.Nodes.Count);

            MakeStep(3);
            Assert.False(((ShapeNode)Tree.Nodes[3]).IsStep);
            Assert.False(Ui.Find<CheckBox>("chkMakeStep").Checked);
        }

        [Fact]
        public void EditedCommentsAndImagesOfAFrameAreShownWhenItIsPlayed()
        {
            FourPointsTwoSteps();
            // Sets the comment of step 0 and raises Leave before closing; the text is then read
            // back from frame 0 of the saved replay.
            Ui.Answer<EditFramesForm>(d =>
            {
                ((ListBox)d.Controls.Find("lb_Steps", true)[0]).SelectedIndex = 0;
                var comments = d.Controls.Find("tB_Comments", true)[0];
                comments.Text = "Първи етап";
                Ui.Raise(comments, "OnLeave", System.EventArgs.Empty);
                d.Close();
            });
            Button("btnEditFrames").PerformClick();
            var frame = Replayer.Save().Frames[0];
            Assert.Equal("Първи етап", frame.Comments);
            // Adds an image whose tag the images window is expected to show as its title while
            // this frame plays.
            frame.Images.Add(new Frame.TaggedImage(new Bitmap(8, 8), "чертеж"));
            // Opened again with no step selected, the dialog offers no image to save.
            var saveEnabled = new bool[2];
            // The first answer records the save button's state after selecting step 0, the second
            // with no selection; they must come out true, then false.
            Ui.Answer<EditFramesForm>(d =>
            {
                var steps = (ListBox)d.Controls.Find("lb_Steps", true)[0];
                var save = d.Controls.Find("btnSaveImage", true)[0];
                steps.SelectedIndex = 0;
                saveEnabled[0] = save.Enabled;
                d.Close();
            });
            Button("btnEditFrames").PerformClick();
            Ui.Answer<EditFramesForm>(d =>
            {
                saveEnabled[1] = d.Controls.Find("btnSaveImage", true)[0].Enabled;
                d.Close();
            });
            Button("btnEditFrames").PerformClick();
            Assert.Equal(new[] { true, false }, saveEnabled);

            Button("btnPlayStop").PerformClick();
            var commentsForm = Application.OpenForms.OfType<CommentsForm>().Single();
            Assert.True(commentsForm.Visible);
            Assert.Equal("Първи етап", commentsForm.Controls[0].Text);
            Assert.Equal("чертеж", Application.OpenForms.OfType<ImagesForm>().Single(f => f.Visible).Text);

            // Frame 2 has no comment, so the comments window hides.
            Button("btnNext").PerformClick();
            Assert.False(commentsForm.Visible);
            Button("btnPlayStop").PerformClick();
        }
    }
}
