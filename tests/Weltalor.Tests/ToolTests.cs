/*
 * Exercises the drawing tools with simulated clicks and drags and checks the shapes they add:
 * points on lines and curves, midpoints, perpendiculars, circles, intersections and tangents.
 * Helpers pick a tool, click at given coordinates and read back the last shape of a kind from the
 * static list. Clicking on an existing point or line picks it as an input. Dependants are tested
 * by dragging ancestors and checking that derived shapes move, vanish and come back.
 */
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
        /// <summary>
        /// Returns the last shape of type T in list order; LINQ Last throws if there is none.
        /// </summary>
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
            // Clicks on the points' own coordinates, truncated to int, so each click lands on an
            // existing point.
            Ui.ClickAt((int)a.X, (int)a.Y);
            Ui.ClickAt((int)b.X, (int)b.Y);
            return Last<HLine>();
        }

        /// <summary>
        /// The crossing (200, 200) of the lines through (100, 100), (300, 300) and (100, 300),
        /// (300, 100).
        /// </summary>
        private static void CrossingOfTwoLines()
        {
            // The clicks at (150, 150) on y = x and at (150, 250) on x + y = 400 pick the two
            // lines.
            LineThrough(PointAt(100, 100), PointAt(300, 300));
            LineThrough(PointAt(100, 300), PointAt(300, 100));
            Ui.Click("tsbPoint2L");
            Ui.ClickAt(150, 150);
            Ui.ClickAt(150, 250);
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
            // (140, 90) lies on the line: its slope from (40, 40) is 100/200, so y = 40 + 0.5 ·
            // 100 = 90. Moving to (200, 60) projects onto the line: (160, 20) · (2, 1) / 5 = 68,
            // giving (176, 108), hence X > 150.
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

            // A line through a horizontal direction follows the cursor.
            Ui.Click("tsbInfPoint");
            Ui.Drag(400, 100, 500, 100);
            Ui.Click("tsbLine1P");
            // The new line must pass through the release point (450, 300).
            Ui.Drag(410, 100, 450, 300);
            Assert.True(Ui.DistanceToLine(new PointF(450, 300), Last<HLine>()) < 0.01);
        }

        [Fact]
        public void APointOnACurveSplitsTheArcItLandsOn()
        {
            Ui.NewForm();
            Ui.Click("tsbCircle");
            Ui.Drag(200, 200, 250, 200);
            var circle = Last<HCircle>();
            Ui.Click("tsbLine");
            Ui.Drag(400, 100, 500, 100);
            // The intersection with the line is off the circle.
            Ui.Answer<SelectOneOfTwoForm>(d => d.SelectedRadio = 1);
            Ui.Click("tsbPoint2L");
            Ui.ClickAt(250, 200);
            Ui.ClickAt(450, 100);
            // The line y = 100 stays above the circle, whose y runs from 150 to 250, so the chosen
            // crossing does not exist.
            Assert.False(Last<HFinitePoint>().Exist);
            Ui.Click("tsbPoint1L");
            // (200, 250) is the circle's lowest point, 50 below the centre, so the point lands
            // exactly on it.
            Ui.ClickAt(200, 250);
            Assert.Same(circle, Last<HFinitePoint>().GetAncestor(0));
            Assert.Equal(new PointF(200, 250), Last<HFinitePoint>().Location);

            // O, A and B with A off the ellipse's axes; the arc from A to B is red.
            var ellipse = Ui.Ellipse(new Point(500, 400), new Point(560, 430), new Point(470, 440));
            ellipse.Styles[1].Color = Color.Red;
            Ui.Click("tsbPoint1L");
            // Adding the point splits the red arc into two pieces that both keep its colour,
            // giving three styles after the black one.
            Ui.ClickAt(521, 449);
            Assert.Equal(new[] { Color.Black, Color.Red, Color.Red }.Select(c => c.ToArgb()), ellipse.Styles.Select(p => p.Color.ToArgb()));
        }

        [Fact]
        public void ToolsBuildFromPickedShapesAndIgnoreShapesOfTheWrongKind()
        {
            Ui.NewForm();
            var a = PointAt(100, 100);
            var b = PointAt(200, 160);

            Ui.Click("tsbPointMiddle");
            // The click on empty canvas at (400, 400) picks nothing. The midpoint of (100, 100)
            // and (200, 160) is (150, 130).
            Ui.ClickAt(400, 400);
            Ui.ClickAt(100, 100);
            Ui.ClickAt(200, 160);
            var middle = Last<HFinitePoint>();
            Assert.Equal(new PointF(150, 130), middle.Location);

            var ab = LineThrough(a, b);
            var c = PointAt(100, 300);
            Ui.Click("tsbLinePerpendicular");
            // The first click on point c comes before any line. (250, 190) lies on ab, since y =
            // 100 + 0.6 · 150 = 190.
            Ui.ClickAt(100, 300);
            Ui.ClickAt(250, 190);
            Ui.ClickAt(100, 300);
            var perpendicular = Last<HLine>();
            Assert.NotSame(ab, perpendicular);
            // A zero dot product of the two direction vectors means the lines are perpendicular.
            Assert.Equal(0, (ab.P1.X - ab.P0.X) * (perpendicular.P1.X - perpendicular.P0.X) + (ab.P1.Y - ab.P0.Y) * (perpendicular.P1.Y - perpendicular.P0.Y), 2);
            Assert.True(Ui.DistanceToLine(c.Location, perpendicular) < 0.01);

            Ui.Click("tsbCircleCenterPoint");
            Ui.ClickAt(100, 100);
            Ui.ClickAt(100, 300);
            // Centre (100, 100) through (100, 300) gives radius 200.
            Assert.Equal(200, Last<HCircle>().Radius, 2);
        }

        [Fact]
        public void IntersectionsGiveTheCrossingAndTwoAnswersAskWhichOne()
        {
            Ui.NewForm();
            CrossingOfTwoLines();
            Assert.Equal(200, Last<HFinitePoint>().X, 2);
            Assert.Equal(200, Last<HFinitePoint>().Y, 2);

            // This line, y = x + 300, is parallel to y = x, so the crossing clicked below does not
            // exist.
            LineThrough(PointAt(100, 400), PointAt(300, 600));
            Ui.Click("tsbPoint2L");
            Ui.ClickAt(150, 150);
            Ui.ClickAt(150, 450);
            Assert.False(Last<HFinitePoint>().Exist);

            Ui.Click("tsbCircle");
            Ui.Drag(200, 200, 250, 200);
            var count = ListWrapper.mShapes.Count;
            // Radio 3 keeps both crossings of the circle with y = x, each 50 from (200, 200), near
            // (164.6, 164.6) and (235.4, 235.4).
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

            // Closing the dialog adds no tangent, so only the two crossings have been added since
            // count.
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
            // (200, 330) is 130 below the centre, outside radius 50, so two tangents exist and
            // radio 1 keeps one.
            Ui.Answer<SelectOneOfTwoForm>(d => d.SelectedRadio = 1);
            Ui.Click("tsbTangent");
            Ui.ClickAt(250, 200);
            Ui.ClickAt(200, 330);

            var tangent = Last<HLine>();
            var touch = Last<HFinitePoint>();
            Assert.Same(from, tangent.GetAncestor(0));
            Assert.Equal(50, Math.Sqrt((touch.X - 200) * (touch.X - 200) + (touch.Y - 200) * (touch.Y - 200)), 2);
            // A tangent's distance from the centre equals the radius.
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
            // Moving b from (300, 100) to (300, 300) puts the midpoint at (200, 200) and keeps the
            // line through b.
            Ui.Drag(300, 100, 300, 300);

            Assert.Equal(new PointF(300, 300), b.Location);
            Assert.Equal(new PointF(200, 200), middle.Location);
            Assert.True(Ui.DistanceToLine(b.Location, line) < 0.01);

            // The middle of a crossing vanishes with it and comes back with it.
            Ui.NewForm();
            CrossingOfTwoLines();
            PointAt(500, 200);
            Ui.Click("tsbPointMiddle");
            Ui.ClickAt(200, 200);
            Ui.ClickAt(500, 200);
            middle = Last<HFinitePoint>();
            Ui.Click("tsbSelect");
            // (300, 100) is an end of the second crossing line. Dragging it to (300, 500) makes
            // that line y = x + 200, parallel to y = x, so the crossing and its midpoint cease to
            // exist.
            Ui.ClickAt(300, 100);
            Ui.Click("tsbMove");
            Ui.Drag(300, 100, 300, 500);
            Assert.False(middle.Exist);
            Ui.Drag(300, 500, 300, 100);
            Assert.True(middle.Exist);
            // Back at (200, 200), the midpoint with (500, 200) is (350, 200).
            Assert.Equal(new PointF(350, 200), middle.Location);
        }
    }
}
