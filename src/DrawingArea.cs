using System.Drawing;
using System.Windows.Forms;

namespace Weltalor
{
    /// <summary>
    /// The canvas that shapes are drawn on and that gets the mouse events. Graphics is where the
    /// shapes draw; the main window points it at the image this control shows.
    /// </summary>
    public class DrawingArea : Control
    {
        private readonly Pen mHighlightPen = new Pen(Color.FromArgb(128, Color.DodgerBlue), 2);

        public DrawingArea()
        {
            DoubleBuffered = true;
        }

        public Graphics Graphics { get; set; }

        /// <summary>
        /// The outline of selected shapes.
        /// </summary>
        public Pen HighlightPen
        {
            get { return mHighlightPen; }
        }

        public PointF Center
        {
            get { return new PointF(Size.Width / 2f, Size.Height / 2f); }
        }
    }
}
