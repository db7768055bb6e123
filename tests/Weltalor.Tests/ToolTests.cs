using System;
using System.Drawing;
using System.Linq;
using Weltalor.Forms;
using Weltalor.Shapes;
using Weltalor.ShapesTreeView;
using Xunit;

namespace Weltalor.Tests
{
    [Collection("UI")]
    public class ToolTests
    {
        private static T Last<T>() where T : HShapeAbstract
        {
            return ListWrapper.mShapes.OfType<T>().Last();
        }

        private static HFinitePoint PointAt(int x, int y)
        {
            Ui.Click("tsbPoint");
            Ui.ClickAt(x, y);
            return Last<HFinitePoint>();
        }

        private static HLine LineThrough(HFinitePoint a, HFinitePoint b)
        {
            Ui.Click("tsbLine2P");
            Ui.ClickAt((int)a.X, (int)a.Y);
            Ui.ClickAt((int)b.X, (int)b.Y);
            return Last<HLine>();
        }


        [Fact]
        public void MouseDrawnShapesGetTheirNodesAndAPointOnALineStaysOnItWhenDragged()
        {
            var form = Ui.NewForm();
            Ui.Click("tsbLine");
            Ui.Drag(40, 40, 240, 140);
            var line = Last<HLine>();
            Ui.Click("tsbCircle");
            Ui.Drag(300, 300, 340, 300);

            Ui.Click("tsbPoint1L");
            Ui.Mouse("OnMouseDown", 140, 90);
            Ui.Mouse("OnMouseMove", 200, 60);
            Ui.Mouse("OnMouseUp", 200, 60);
            var onLine = Last<HFinitePoint>();

            Assert.Equal(40, Last<HCircle>().Radius, 1);
            Assert.Same(line, onLine.GetAncestor(0));
            Assert.True(Ui.DistanceToLine(onLine.Location, line) < 0.01);
            Assert.True(onLine.X > 150);
            var tree = Ui.Find<System.Windows.Forms.TreeView>("treeView1");
            Assert.Equal(ListWrapper.mShapes, tree.Nodes.Cast<ShapeNode>().Select(n => n.Shape));
            Assert.Same(line, ((ANodeWithShape)tree.Nodes[2].Nodes[0]).Shape);
        }

        [Fact]
        public void ToolsBuildFromPickedShapesAndIgnoreShapesOfTheWrongKind()
        {
            Ui.NewForm();
            var a = PointAt(100, 100);
            var b = PointAt(200, 160);

            Ui.Click("tsbPointMiddle");
            Ui.ClickAt(400, 400);
            Ui.ClickAt(100, 100);
            Ui.ClickAt(200, 160);
            var middle = Last<HFinitePoint>();
            Assert.Equal(new PointF(150, 130), middle.Location);

            var ab = LineThrough(a, b);
            var c = PointAt(100, 300);
            Ui.Click("tsbLinePerpendicular");
            Ui.ClickAt(100, 300);
            Ui.ClickAt(250, 190);
            Ui.ClickAt(100, 300);
            var perpendicular = Last<HLine>();
            Assert.NotSame(ab, perpendicular);
            Assert.Equal(0, (ab.P1.X - ab.P0.X) * (perpendicular.P1.X - perpendicular.P0.X) + (ab.P1.Y - ab.P0.Y) * (perpendicular.P1.Y - perpendicular.P0.Y), 2);
            Assert.True(Ui.DistanceToLine(c.Location, perpendicular) < 0.01);

            Ui.Click("tsbCircleCenterPoint");
            Ui.ClickAt(100, 100);
            Ui.ClickAt(100, 300);
            Assert.Equal(200, Last<HCircle>().Radius, 2);
        }

        [Fact]
        public void IntersectionsGiveTheCrossingAndTwoAnswersAskWhichOne()
        {
            Ui.NewForm();
            LineThrough(PointAt(100, 100), PointAt(300, 300));
            LineThrough(PointAt(100, 300), PointAt(300, 100));
            Ui.Click("tsbPoint2L");
            Ui.ClickAt(150, 150);
            Ui.ClickAt(150, 250);
            Assert.Equal(200, Last<HFinitePoint>().X, 2);
            Assert.Equal(200, Last<HFinitePoint>().Y, 2);

            LineThrough(PointAt(100, 400), PointAt(300, 600));
            Ui.Click("tsbPoint2L");
            Ui.ClickAt(150, 150);
            Ui.ClickAt(150, 450);
            Assert.False(Last<HFinitePoint>().Exist);

            Ui.Click("tsbCircle");
            Ui.Drag(200, 200, 250, 200);
            var count = ListWrapper.mShapes.Count;
            Ui.Answer<SelectOneOfTwoForm>(d => d.SelectedRadio = 3);
            Ui.Click("tsbPoint2L");
            Ui.ClickAt(250, 200);
            Ui.ClickAt(120, 120);
            var both = ListWrapper.mShapes.Skip(count).Cast<HFinitePoint>().ToList();
            Assert.Equal(2, both.Count);
            foreach (var p in both)
            {
                Assert.Equal(50, Math.Sqrt((p.X - 200) * (p.X - 200) + (p.Y - 200) * (p.Y - 200)), 2);
                // The chosen ones, point and label, take the current pen's colour.
                Assert.Equal(new[] { Color.Black.ToArgb(), Color.Black.ToArgb() }, new[] { p.Color.ToArgb(), p.LabelColor.ToArgb() });
            }
            Assert.NotEqual(both[0].Location, both[1].Location);

            Ui.Answer<SelectOneOfTwoForm>(d => d.Close());
            Ui.Click("tsbTangent");
            Ui.ClickAt(250, 200);
            Ui.ClickAt(100, 400);
            Assert.Equal(count + 2, ListWrapper.mShapes.Count);
        }

        [Fact]
        public void TangentFromAPointTouchesTheCircle()
        {
            Ui.NewForm();
            Ui.Click("tsbCircle");
            Ui.Drag(200, 200, 250, 200);
            var from = PointAt(200, 330);
            Ui.Answer<SelectOneOfTwoForm>(d => d.SelectedRadio = 1);
            Ui.Click("tsbTangent");
            Ui.ClickAt(250, 200);
            Ui.ClickAt(200, 330);

            var tangent = Last<HLine>();
            var touch = Last<HFinitePoint>();
            Assert.Same(from, tangent.GetAncestor(0));
            Assert.Equal(50, Math.Sqrt((touch.X - 200) * (touch.X - 200) + (touch.Y - 200) * (touch.Y - 200)), 2);
            Assert.Equal(50, Ui.DistanceToLine(new PointF(200, 200), tangent), 2);
        }

        [Fact]
        public void DependantsFollowWhenAnAncestorMoves()
        {
            Ui.NewForm();
            var a = PointAt(100, 100);
            var b = PointAt(300, 100);
            var line = LineThrough(a, b);
            Ui.Click("tsbPointMiddle");
            Ui.ClickAt(100, 100);
            Ui.ClickAt(300, 100);
            var middle = Last<HFinitePoint>();

            Ui.Click("tsbSelect");
            Ui.ClickAt(300, 100);
            Ui.Click("tsbMove");
            Ui.Drag(300, 100, 300, 300);

            Assert.Equal(new PointF(300, 300), b.Location);
            Assert.Equal(new PointF(200, 200), middle.Location);
            Assert.True(Ui.DistanceToLine(b.Location, line) < 0.01);
        }
    }
}
