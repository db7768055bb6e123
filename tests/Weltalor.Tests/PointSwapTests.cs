/*
 * Builds a finite point, a point at infinity and a line through each with mouse tools, then swaps
 * the two points through the swap dialog. Each line is then expected to depend on the other point.
 * The shape list is static, and the UI collection keeps these tests from running in parallel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Weltalor.Shapes;
using Xunit;

namespace Weltalor.Tests
{
    [Collection("UI")]
    public class PointSwapTests
    {
        /// <summary>
        /// Sine of the angle between two vectors: the cross product over the product of their
        /// lengths, so 0 means parallel. (1, 0) and (0, 1) give 1, and a zero vector gives 0/0,
        /// which is NaN.
        /// </summary>
        private static double Sine(float x1, float y1, float x2, float y2)
        {
            return (x1 * y2 - y1 * x2) / Math.Sqrt((x1 * x1 + y1 * y1) * (x2 * x2 + y2 * y2));
        }

        [Fact]
        public void SwappedPointsTradeTheLinesThroughThem()
        {
            Ui.NewForm();
            Ui.Click("tsbPoint");
            Ui.ClickAt(200, 200);
            var finite = ListWrapper.mShapes.OfType<HFinitePoint>().Single();
            Ui.Click("tsbInfPoint");
            Ui.Drag(100, 400, 200, 500);
            var infinite = ListWrapper.mShapes.OfType<HInfinitePoint>().Single();
            Ui.Click("tsbLine1P");
            Ui.Drag(200, 200, 400, 150);
            var throughFinite = ListWrapper.mShapes.OfType<HLine>().Last();
            // Starts the drag on the infinite point's own location, so the new line takes that
            // point as its ancestor.
            Ui.Drag(100, 400, 150, 300);
            var throughInfinite = ListWrapper.mShapes.OfType<HLine>().Last();
            Assert.Same(infinite, throughInfinite.GetAncestor(0));
            ListWrapper.SelectedShapes_Add(finite);
            ListWrapper.SelectedShapes_Add(infinite);

            using (Ui.Answer<PointSwapForm>(d => ((Button)d.Controls.Find("btnOK", true)[0]).PerformClick()))
                Ui.Click("Размяна на точки...");

            Assert.Same(infinite, throughFinite.GetAncestor(0));
            Assert.Same(finite, throughInfinite.GetAncestor(0));
            // After the swap, the line through the former finite point runs parallel to the
            // infinite point's direction, within three decimals.
            Assert.Equal(0, Sine(throughFinite.P1.X - throughFinite.P0.X, throughFinite.P1.Y - throughFinite.P0.Y, infinite.Direction.X, infinite.Direction.Y), 3);
            Ui.Click("tsbMove");
            Ui.Drag(200, 200, 260, 180);
            Assert.Equal(new System.Drawing.PointF(260, 180), finite.Location);
            Assert.Equal(0, Ui.DistanceToLine(finite.Location, throughInfinite), 2);
        }
    }
}
