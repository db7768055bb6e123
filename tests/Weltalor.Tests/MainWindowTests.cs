/*
 * Checks that redrawing the main window paints a red point, put straight into the shape list
 * without selecting it, at (50, 60), while a pixel 30 to its right stays white.
 */
using System.Drawing;
using Weltalor.Shapes;
using Xunit;

namespace Weltalor.Tests
{
    [Collection("UI")]
    public class MainWindowTests
    {
        [Fact]
        public void ReDrawShowsAPointOfTheListOnTheCanvas()
        {
            var form = Ui.NewForm();
            ListWrapper.Add_NoSelect(new HFinitePoint(50, 60, "", Color.Red, 6));

            form.ReDraw();

            Assert.Equal(Color.Red.ToArgb(), Ui.Pixel(50, 60).ToArgb());
            Assert.Equal(Color.White.ToArgb(), Ui.Pixel(80, 60).ToArgb());
        }
    }
}
