/*
 * Holds two settings and log file names and the PenSpecs value type, which keeps a pen's color,
 * width and dash style apart from any GDI+ Pen. A PenSpecs is filled from a Pen or an
 * ObservablePen, copied between variables, and turned back into a new Pen by CreatePen. For XML
 * serialization, Color is skipped and HtmlColor carries the color as a string instead.
 */
using Weltalor.Shapes;
using System;
using System.Resources;
using System.Windows.Forms;

namespace Weltalor.Misc
{
    internal static class Strings
    {
        public static String LastAutoSolveSettingsFileName = "lastAutoSolveSettings.xml";
        public static String LogFileName = "ErrorLog.xml";
    }

    [System.Serializable]
    public struct PenSpecs
    {
        [System.Xml.Serialization.XmlIgnore]
        public System.Drawing.Color Color;
        public float Width;
        public System.Drawing.Drawing2D.DashStyle DashStyle;

        /// <summary>
        /// Marks that no pen was given: width -1 and a dash style of -1, which is no defined
        /// DashStyle member, so comparing with == against Empty detects it.
        /// </summary>
        public static PenSpecs Empty = new PenSpecs(System.Drawing.Color.Empty, -1, (System.Drawing.Drawing2D.DashStyle)(-1));

        public PenSpecs(System.Drawing.Color col, float width, System.Drawing.Drawing2D.DashStyle dashStyle)
        {
            this.Color = col;
            this.Width = width;
            this.DashStyle = dashStyle;
        }

        public PenSpecs(System.Drawing.Color col, float width)
        {
            this.Color = col;
            this.Width = width;
            this.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
        }

        public PenSpecs(System.Drawing.Pen pen)
        {
            this.Color = pen.Color;
            this.Width = pen.Width;
            this.DashStyle = pen.DashStyle;
        }

        public PenSpecs(ObservablePen pen)
        {
            this.Color = pen.Color;
            this.Width = pen.Width;
            this.DashStyle = pen.DashStyle;
        }

        /// <summary>
        /// Because PenSpecs is a struct, Acquire and CopyFrom change only the variable they are
        /// called on. Called on a value returned by a property or indexer, they change a temporary
        /// copy.
        /// </summary>
        public void Acquire(System.Drawing.Pen pen)
        {
            Color = pen.Color;
            Width = pen.Width;
            DashStyle = pen.DashStyle;
        }

        /// <summary>
        /// Serialized in place of the XML-ignored Color. ColorTranslator.ToHtml gives a color name
        /// or #RRGGBB, so only red, green and blue survive the round trip for colors without a
        /// name.
        /// </summary>
        public String HtmlColor
        {
            get { return System.Drawing.ColorTranslator.ToHtml(Color); }
            set { Color = System.Drawing.ColorTranslator.FromHtml(value); }
        }

        public void CopyFrom(PenSpecs penspecs)
        {
            Color = penspecs.Color;
            Width = penspecs.Width;
            DashStyle = penspecs.DashStyle;
        }

        /// <summary>
        /// Each call returns a new Pen that belongs to the caller, who must dispose it.
        /// </summary>
        public System.Drawing.Pen CreatePen()
        {
            System.Drawing.Pen pen = new System.Drawing.Pen(Color, Width);
            pen.DashStyle = DashStyle;
            return pen;
        }

        #region overridden functions for Hashtable

        /// <summary>
        /// Equals and GetHashCode fall back to ValueType's field-wise versions, while == below
        /// compares the three fields itself.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public static bool operator ==(PenSpecs p1, PenSpecs p2)
        {
            return p1.Color == p2.Color && p1.DashStyle == p2.DashStyle && p1.Width == p2.Width;
        }

        public static bool operator !=(PenSpecs p1, PenSpecs p2)
        {
            return !(p1 == p2);
        }
        #endregion
    }
}
