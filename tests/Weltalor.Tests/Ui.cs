using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Weltalor.Shapes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Weltalor.Tests
{
    /// <summary>
    /// All tests share the one main window; it is disposed after them, so no window is left for
    /// Mono's finalizers once X is gone.
    /// </summary>
    [CollectionDefinition("UI")]
    public class UiCollection : ICollectionFixture<UiCollection>, IDisposable
    {
        public void Dispose()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
        }
    }

    /// <summary>
    /// Drives the main window as a user would: its controls are found by name, mouse events are
    /// raised on the canvas and modal dialogs are answered from a timer.
    /// </summary>
    public static class Ui
    {
        private static Form1 sForm;

        /// <summary>
        /// The shown main window, with an empty workspace and the select tool.
        /// </summary>
        public static Form1 NewForm()
        {
            if (sForm == null)
            {
                sForm = new Form1();
                sForm.Show();
                Application.DoEvents();
            }
            sForm.NewWorkspace();
            Click("tsbSelect");
            return sForm;
        }

        public static T Find<T>(string name) where T : Control
        {
            return (T)sForm.Controls.Find(name, true).Single();
        }

        public static DrawingArea Canvas
        {
            get { return Find<DrawingArea>("drArea"); }
        }

        public static ToolStripItem Item(string name)
        {
            return Find<ToolStrip>("toolStrip1").Items[name];
        }

        /// <summary>
        /// Clicks a tool button or a menu command (by its text).
        /// </summary>
        public static void Click(string name)
        {
            var item = Item(name) ?? Find<MenuStrip>("menuStrip1").Items.Cast<ToolStripMenuItem>()
                .SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Text == name);
            item.PerformClick();
        }

        /// <summary>
        /// Draws the points O, A and B, then the ellipse with centre O through A and B.
        /// </summary>
        public static HEllipse Ellipse(Point o, Point a, Point b)
        {
            Click("tsbPoint");
            foreach (var p in new[] { o, a, b })
                ClickAt(p.X, p.Y);
            Click("tsbEllipse3P");
            foreach (var p in new[] { o, a, b })
                ClickAt(p.X, p.Y);
            return ListWrapper.mShapes.OfType<HEllipse>().Last();
        }

        public static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        public static void Mouse(string method, int x, int y, int delta = 0)
        {
            Raise(Canvas, method, new MouseEventArgs(MouseButtons.Left, 1, x, y, delta));
        }

        public static void ClickAt(int x, int y)
        {
            Mouse("OnMouseDown", x, y);
            Mouse("OnMouseUp", x, y);
        }

        public static void Drag(int x1, int y1, int x2, int y2)
        {
            Mouse("OnMouseDown", x1, y1);
            Mouse("OnMouseMove", (x1 + x2) / 2, (y1 + y2) / 2);
            Mouse("OnMouseMove", x2, y2);
            Mouse("OnMouseUp", x2, y2);
        }

        /// <summary>
        /// Answers the next modal dialog of type T once it is shown; disposing the result stops
        /// waiting for it.
        /// </summary>
        public static IDisposable Answer<T>(Action<T> answer) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
                if (dialog == null)
                    return;
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
            return timer;
        }

        public static double DistanceToLine(PointF p, HLine line)
        {
            float dx = line.P1.X - line.P0.X, dy = line.P1.Y - line.P0.Y;
            return Math.Abs(dx * (p.Y - line.P0.Y) - dy * (p.X - line.P0.X)) / Math.Sqrt(dx * dx + dy * dy);
        }

        public static Color Pixel(float x, float y)
        {
            return ((Bitmap)Canvas.BackgroundImage).GetPixel((int)x, (int)y);
        }
    }
}
