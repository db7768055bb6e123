/*
 * End-to-end checks of the editor: each test calls Ui.NewForm, builds shapes with PointAt and
 * LineThrough, acts on named controls, then compares ListWrapper's shapes and selection, the
 * tree's ShapeNodes, the PropertyGridX and sampled pixels. The tests share static state such as
 * ListWrapper.mShapes, and the "UI" collection keeps xUnit from running them in parallel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Weltalor.CustomControls;
using Weltalor.CustomControls.ColorPicker;
using Weltalor.CustomControls.PenEditorControl;
using Weltalor.CustomControls.PropertyGridX;
using Weltalor.Shapes;
using Weltalor.ShapesTreeView;
using Xunit;

namespace Weltalor.Tests
{
    [Collection("UI")]
    public class EditingTests
    {
        private static HFinitePoint PointAt(int x, int y)
        {
            Ui.Click("tsbPoint");
            Ui.ClickAt(x, y);
            // Takes the newest HFinitePoint as the one just made, so it relies on new shapes being
            // added at the end of ListWrapper.mShapes; if no point was made, an earlier one comes
            // back, or Last throws when there is none.
            return ListWrapper.mShapes.OfType<HFinitePoint>().Last();
        }

        private static HLine LineThrough(int x1, int y1, int x2, int y2)
        {
            Ui.Click("tsbLine2P");
            Ui.ClickAt(x1, y1);
            Ui.ClickAt(x2, y2);
            return ListWrapper.mShapes.OfType<HLine>().Last();
        }

        private static TreeView Tree
        {
            get { return Ui.Find<TreeView>("treeView1"); }
        }

        private static PropertyGridX Grid
        {
            get { return Ui.Find<PropertyGridX>("propertyGridX"); }
        }

        private static void Verb(string text)
        {
            // Verbs are found by their visible text among all controls nested in the grid, so a
            // renamed link makes First throw.
            var link = AllControls(Grid).OfType<LinkLabel>().First(l => l.Text == text);
            // The click goes through the protected OnLinkClicked with the label's first link,
            // which the handler receives.
            Ui.Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
        }

        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void SelectionFollowsClicksTheRubberBandAndTheTree()
        {
            Ui.NewForm();
            var a = PointAt(100, 100);
            var b = PointAt(300, 300);
            var c = PointAt(120, 140);

            Ui.Click("tsbSelect");
            // Point b sits at (300,300), so only b is chosen; the grid and b's tree node must both
            // follow.
            Ui.ClickAt(300, 300);
            Assert.Equal(new HShapeAbstract[] { b }, Grid.SelectedObjects);
            Assert.True(Tree.Nodes.Cast<ShapeNode>().Single(n => n.Shape == b).IsShapeNodeSelected);

            Ui.Drag(90, 90, 200, 200);
            // The band from (90,90) to (200,200) holds a at (100,100) and c at (120,140) but not
            // b; they are expected in creation order.
            Assert.Equal(new HShapeAbstract[] { a, c }, ListWrapper.SelectedShapes_Get());
            Assert.False(b.Selected);
            Assert.False(Tree.Nodes.Cast<ShapeNode>().Single(n => n.Shape == b).IsShapeNodeSelected);

            // Choosing a node in the tree must flow back: the grid shows only b and a loses its
            // selection.
            Tree.SelectedNode = Tree.Nodes.Cast<ShapeNode>().Single(n => n.Shape == b);
            Assert.Equal(new HShapeAbstract[] { b }, Grid.SelectedObjects);
            Assert.False(a.Selected);

            // A line drawn upwards is caught by a band across one of its points.
            PointAt(500, 400);
            PointAt(500, 200);
            var upwards = LineThrough(500, 400, 500, 200);
            Ui.Click("tsbSelect");
            // The band covers y from 150 to 300, so it holds the upper point (500,200) but not the
            // starting point (500,400).
            Ui.Drag(450, 150, 550, 300);
            Assert.Contains(upwards, ListWrapper.SelectedShapes_Get());
        }

        [Fact]
        public void RotateAndScaleTransformTheSelection()
        {
            Ui.NewForm();
            var a = PointAt(100, 100);
            var b = PointAt(300, 100);
            Ui.Click("tsbSelect");
            Ui.Drag(50, 50, 350, 150);

            Ui.Click("tsbRotate");
            // The expected values are those of a quarter turn about (200,100), the midpoint of a
            // and b: a's offset (-100,0) becomes (0,-100), giving (200,0), and b goes to
            // (200,200).
            Ui.Drag(300, 100, 200, 200);
            Assert.Equal(200, a.X, 1);
            Assert.Equal(0, a.Y, 1);
            Assert.Equal(200, b.Y, 1);

            Ui.Click("tsbScale");
            // From that centre the press is at (10,50) and the release at (20,100), a factor of 2:
            // a.Y goes from 0 to -100 and b.Y from 200 to 300.
            Ui.Mouse("OnMouseDown", 210, 150);
            Ui.Mouse("OnMouseMove", 220, 200);
            Ui.Mouse("OnMouseUp", 220, 200);
            Assert.Equal(-100, a.Y, 1);
            Assert.Equal(300, b.Y, 1);

            // A drag through the centre's column scales x by the drag's whole change; the label
            // of an infinite point follows it.
            Ui.NewForm();
            var c = PointAt(100, 100);
            Ui.Click("tsbInfPoint");
            Ui.Drag(300, 300, 350, 300);
            var infinite = ListWrapper.mShapes.OfType<HInfinitePoint>().Single();
            // Reflection reads the private mLabelPos; the label's offset from the point's
            // transformation centre is what the scale must leave unchanged.
            var labelPos = typeof(HInfinitePoint).GetField("mLabelPos", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Func<PointF> labelOffset = () =>
            {
                PointF label = (PointF)labelPos.GetValue(infinite), at = infinite.GetTransformationCenter(PointF.Empty);
                return new PointF(label.X - at.X, label.Y - at.Y);
            };
            var offset = labelOffset();
            ListWrapper.SelectedShapes_Clear();
            ListWrapper.SelectedShapes_Add(c);
            ListWrapper.SelectedShapes_Add(infinite);
            Ui.Click("tsbScale");
            Ui.Mouse("OnMouseDown", 250, 250);
            Ui.Mouse("OnMouseMove", 200, 260);
            Ui.Mouse("OnMouseMove", 300, 250);
            // Press and release share y = 250, and c keeps its y of 100 while its x goes from 100
            // to 0.
            Ui.Mouse("OnMouseUp", 300, 250);
            Assert.Equal(new PointF(0, 100), c.Location);
            Assert.Equal(offset, labelOffset());
        }

        [Fact]
        public void HandToolPansZoomsAndRotatesTheWholeDrawing()
        {
            var form = Ui.NewForm();
            var a = PointAt(100, 100);
            Ui.Click("tsbLine");
            Ui.Drag(100, 200, 200, 200);
            var line = ListWrapper.mShapes.OfType<HLine>().Single();
            var ellipse = Ui.Ellipse(new Point(300, 300), new Point(380, 300), new Point(300, 340));
            var o = (HFinitePoint)ellipse.GetAncestor(0);
            var e = (HFinitePoint)ellipse.GetAncestor(1);

            Ui.Click("tsbHand");
            // The drag moves by (20,40), so a goes from (100,100) to (120,140) and the horizontal
            // line at y = 200 goes to y = 240.
            Ui.Drag(10, 10, 30, 50);
            Assert.Equal(new PointF(120, 140), a.Location);
            Assert.Equal(240, line.P0.Y, 2);

            // One wheel step of 120 at (20,40) zooms by 1.1 about that point: a's offset (100,100)
            // from it becomes (110,110), so a ends at (130,150).
            Ui.Mouse("OnMouseWheel", 20, 40, 120);
            Assert.Equal(20 + 100 * 1.1f, a.X, 1);
            Assert.Equal(40 + 100 * 1.1f, a.Y, 1);

            // Ctrl+wheel's call: Mono's modifier keys cannot be set from a test.
            ListWrapper.RotateAll((float)Math.PI / 6, new PointF(100, 500));
            ListWrapper.SelectedShapes_Clear();
            form.ReDraw();
            // The ellipse is still drawn through the point opposite to its marker e.
            float x = 2 * o.X - e.X, y = 2 * o.Y - e.Y;
            // A 3×3 block around that point is searched, so a one-pixel rounding still passes; any
            // non-white pixel counts.
            Assert.Contains(Enumerable.Range(-1, 3).SelectMany(dx => Enumerable.Range(-1, 3).Select(dy => Ui.Pixel(x + dx, y + dy).ToArgb())),
                argb => argb != Color.White.ToArgb());
        }

        [Fact]
        public void DeleteRemovesTheSelectionWithItsDependantsAndTheirNodes()
        {
            Ui.NewForm();
            var a = PointAt(100, 100);
            var b = PointAt(200, 100);
            var c = PointAt(100, 300);
            LineThrough(100, 100, 200, 100);

            Ui.Click("tsbSelect");
            Ui.ClickAt(100, 100);
            Ui.Click("tsbDelete");

            // The line was built through a, so deleting a removes it too; b and c stay, in order,
            // in both the shape list and the tree.
            Assert.Equal(new HShapeAbstract[] { b, c }, ListWrapper.mShapes);
            Assert.Equal(new HShapeAbstract[] { b, c }, Tree.Nodes.Cast<ShapeNode>().Select(n => n.Shape));
            Assert.Empty(Grid.SelectedObjects);
        }

        [Fact]
        public void PropertyGridEditsReachTheShapeItsNodeAndTheCanvas()
        {
            Ui.NewForm();
            var a = PointAt(100, 100);
            Ui.Click("tsbSelect");
            Ui.ClickAt(100, 100);

            // Since a has no label yet, the only empty TextBox in the grid is taken to be the
            // label field.
            AllControls(Grid).OfType<TextBox>().Single(t => t.Text == "").Text = "K";
            Assert.Equal("K", a.Label);
            // The node text comes from the HFinitePoint.Free template "точка @label@" with K put
            // in.
            Assert.StartsWith("точка K", Tree.Nodes[0].Text);

            Assert.NotEqual(Color.White.ToArgb(), Ui.Pixel(100, 100).ToArgb());
            AllControls(Grid).OfType<ComboBox>().Single(c => c.GetType().Name == "ResizableComboBox").SelectedIndex = 1;
            Assert.Equal(ShapeVisibility.Invisible, a.Visibility);
            Ui.ClickAt(400, 400);
            Assert.Equal(Color.White.ToArgb(), Ui.Pixel(100, 100).ToArgb());

            // A piece of a line that the main row made red can be made black again in its own row.
            PointAt(300, 100);
            PointAt(500, 100);
            var line = LineThrough(300, 100, 500, 100);
            Ui.ClickAt(400, 400);
            Ui.ClickAt(400, 100);
            // Pen editors are ordered top to bottom, so colours[0] is the main row and colours[1]
            // the row of the first piece.
            var colours = AllControls(Grid).OfType<PenEditor>().OrderBy(ed => ed.Top)
                .Select(ed => AllControls(ed).OfType<DropDownColorPicker>().Single()).ToList();
            var black = line.Styles[0].Color;
            colours[0].SelectedColor = Color.Red;
            Assert.All(line.Styles, style => Assert.Equal(Color.Red.ToArgb(), style.Color.ToArgb()));
            colours[1].SelectedColor = black;
            // Exactly one style must be black again after its own row is edited.
            Assert.Single(line.Styles, style => style.Color.ToArgb() == Color.Black.ToArgb());
        }

        [Fact]
        public void VerbsNameCentreAndAttachOrDetachMarkers()
        {
            var form = Ui.NewForm();
            var a = PointAt(100, 100);
            var b = PointAt(200, 100);
            var line = LineThrough(100, 100, 200, 100);
            var c = PointAt(150, 300);

            Ui.Click("tsbSelect");
            Ui.Drag(50, 50, 250, 350);
            Verb("Name all");
            // Points are named with capitals and the line with a lower-case letter, each in
            // creation order.
            Assert.Equal(new[] { "A", "B", "a", "C" }, new[] { a.Label, b.Label, line.Label, c.Label });

            Ui.ClickAt(150, 300);
            Verb("Center shape on screen");
            Assert.Equal(Ui.Canvas.Center, c.Location);
            // a started 50 left of c (100 against 150), so the gap staying means centring moved
            // both by the same amount.
            Assert.Equal(c.X - 50, a.X, 1);


            // The lambda ticks the first curve, found by the Name "lstCurves" set in
            // SelectCurvesForm, and sets OK, so SelectCurvesForm.ShowDialog returns that curve.
            Ui.Answer<SelectCurvesForm>(d => { ((CheckedListBox)d.Controls["lstCurves"]).SetItemChecked(0, true); d.DialogResult = DialogResult.OK; });
            Verb("Attach marker to line");
            Assert.True(line.ContainsMarker(c));

            Ui.Answer<SelectCurvesForm>(d => { ((CheckedListBox)d.Controls["lstCurves"]).SetItemChecked(0, true); d.DialogResult = DialogResult.OK; });
            Verb("Detach marker from line");
            Assert.False(line.ContainsMarker(c));
        }

        [Fact]
        public void NewCurvesTakeTheCurrentPenAndReDrawTheBackgroundColour()
        {
            var form = Ui.NewForm();
            var style = Ui.Find<StyleSelector>("styleSelector");
            style._PenColor_s = Color.Blue;
            style._PenWidth_s = 3;
            var backColorPicker = Ui.Find<DropDownColorPicker>("backColorPicker");
            backColorPicker.SelectedColor = Color.Yellow;

            Ui.Click("tsbCircle");
            // The drag ends at (250,200), the pixel later checked for blue, while (10,10) lies
            // well away from the circle and must show the yellow background.
            Ui.Drag(200, 200, 250, 200);

            var circle = ListWrapper.mShapes.OfType<HCircle>().Single();
            Assert.Equal(Color.Blue.ToArgb(), circle.Color.ToArgb());
            Assert.Equal(Color.Yellow.ToArgb(), Ui.Pixel(10, 10).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Ui.Pixel(250, 200).ToArgb());

            // A colour that no cell of the drop-down's palette holds is kept in a cell of its own
            // and shown selected there.
            var custom = Color.FromArgb(255, 10, 20, 30);
            backColorPicker.SelectedColor = custom;
            // A left press at (5,5) inside the picker opens its drop-down, which is then found
            // among the open forms by its type name.
            Ui.Raise(backColorPicker, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            var dropDown = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "ColorPickerTabbedDropDownContainer");
            var grid = dropDown.Controls.Find("colorPickerGrid", true).Single();
            var shown = (Color)grid.GetType().GetProperty("SelectedColor").GetValue(grid);
            dropDown.Hide();

            // Resetting before the last assertion restores the shared colours and pen width even
            // when that check fails.
            backColorPicker.SelectedColor = Color.White;
            style._PenColor_s = Color.Black;
            style._PenWidth_s = 1;
            Assert.Equal(custom.ToArgb(), shown.ToArgb());
        }
    }
}
