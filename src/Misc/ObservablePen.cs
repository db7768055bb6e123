/*
 * Wraps a GDI+ Pen so that changes to its color, dash style and width made through the wrapper
 * raise PropertyChanged, and only when the value actually differs. The wrapped Pen stays public
 * and is shared with callers, so writes made to it directly, or through SetPenSpecs and Imitate,
 * change the pen without any notification from this wrapper.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Weltalor.Misc
{
    public class ObservablePen : INotifyPropertyChanged
    {
        public ObservablePen(Pen pen)
        {
            this.Pen = pen;
        }

        public Pen Pen;

        public event PropertyChangedEventHandler PropertyChanged;

        public Color Color
        {
            get { return Pen.Color; }
            set
            {
                // Compares ARGB values, so a named color and an unnamed one with the same
                // components count as equal and raise nothing.
                if (value.ToArgb() != Pen.Color.ToArgb())
                {
                    Pen.Color = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Color"));
                }
            }
        }
        public DashStyle DashStyle
        {
            get { return Pen.DashStyle; }
            set
            {
                if (value != Pen.DashStyle)
                {
                    Pen.DashStyle = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("DashStyle"));
                }
            }
        }
        public float Width
        {
            get { return Pen.Width; }
            set
            {   if (value != Pen.Width) {
                    Pen.Width = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Width"));
                }
            }
        }

        public ObservablePen Clone()
        {
            // The copy wraps a clone of the pen, so editing it leaves this pen alone, and it
            // starts with no subscribers.
            return new ObservablePen((Pen)this.Pen.Clone());
        }

        public void SetPenSpecs(Color color, float width, DashStyle dashStyle)
        {
            Extensions.SetPenSpecs(this.Pen, color, width, dashStyle);
        }

        public void Imitate(Pen newStyle)
        {
            Extensions.Imitate(this.Pen, newStyle);
        }
    }
}
