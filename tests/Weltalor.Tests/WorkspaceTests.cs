/*
 * Builds a drawing with a green pen, a label and a step, saves it to a temporary file, clears the
 * workspace and opens the file again. It then checks that shapes, tree order, label, colours, pen,
 * step and dependencies come back. First it opens a file of plain text and expects a message
 * window and an unchanged drawing.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Weltalor.CustomControls;
using Weltalor.CustomControls.PropertyGridX;
using Weltalor.Shapes;
using Weltalor.ShapesTreeView;
using Xunit;

namespace Weltalor.Tests
{
    [Collection("UI")]
    public class WorkspaceTests
    {
        [Fact]
        public void ASavedDrawingOpensWithItsDependenciesLabelsPensAndSteps()
        {
            var form = Ui.NewForm();
            var style = Ui.Find<StyleSelector>("styleSelector");
            style._PenColor_s = Color.Green;
            Ui.Click("tsbPoint");
            Ui.ClickAt(100, 100);
            Ui.ClickAt(300, 100);
            Ui.Click("tsbLine2P");
            Ui.ClickAt(100, 100);
            Ui.ClickAt(300, 100);
            Ui.Click("tsbPointMiddle");
            Ui.ClickAt(100, 100);
            Ui.ClickAt(300, 100);
            Ui.Ellipse(new Point(200, 300), new Point(280, 300), new Point(200, 340));
            ListWrapper.mShapes[0].Label = "A";
            var tree = Ui.Find<TreeView>("treeView1");
            tree.SelectedNode = tree.Nodes[2];
            Ui.Raise(Ui.Find<CheckBox>("chkMakeStep"), "OnClick", System.EventArgs.Empty);
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "не е работно пространство");
            var told = false;
            // The message form is answered by closing it, and the eight shapes are expected to
            // stay.
            using (Ui.Answer<Form>(message => { told = true; message.Close(); }))
                form.OpenWorkspace(path);
            Assert.True(told);
            Assert.Equal(8, tree.Nodes.Count);

            form.SaveWorkspace(path);
            // The pen is set to black before reopening, so the later green check shows that the
            // pen colour comes from the file.
            style._PenColor_s = Color.Black;
            form.NewWorkspace();
            Assert.Empty(ListWrapper.mShapes);
            Assert.Empty(ListWrapper.SelectedShapes_Get());
            Assert.Empty(Ui.Find<PropertyGridX>("propertyGridX").SelectedObjects);
            form.OpenWorkspace(path);
            File.Delete(path);

            var shapes = ListWrapper.mShapes;
            Assert.Equal(8, shapes.Count);
            // The ellipse is drawn through the point opposite to its marker (280, 300).
            Assert.NotEqual(Color.White.ToArgb(), Ui.Pixel(120, 300).ToArgb());
            Assert.Equal(shapes, tree.Nodes.Cast<ShapeNode>().Select(n => n.Shape));
            Assert.Equal("A", shapes[0].Label);
            Assert.Equal(ShapeVisibility.Visible, shapes[0].Visibility);
            Assert.Equal(Color.Green.ToArgb(), shapes[2].Color.ToArgb());
            Assert.Equal(Color.Green.ToArgb(), style._PenColor_g.ToArgb());
            Assert.True(((ShapeNode)tree.Nodes[2]).IsStep);
            Assert.True(Ui.Find<Button>("btnPlayStop").Enabled);

            Ui.Click("tsbSelect");
            Ui.ClickAt(300, 100);
            Ui.Click("tsbMove");
            // Moving the second point to (300, 300) puts the midpoint at (200, 200) and gives the
            // line a Y span of 200, so dependencies survive the reload.
            Ui.Drag(300, 100, 300, 300);
            var middle = (HFinitePoint)shapes[3];
            Assert.Equal(new PointF(200, 200), middle.Location);
            Assert.Equal(200, ((HLine)shapes[2]).P1.Y - ((HLine)shapes[2]).P0.Y, 1);
            style._PenColor_s = Color.Black;
        }
    }
}
