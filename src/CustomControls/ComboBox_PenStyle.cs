/*
 * Owner-drawn drop-down that lets the user pick a pen thickness, a dash pattern or a point size,
 * shown as pictures instead of text. The style mode decides both how many items PrepareForUse adds
 * and how OnDrawItem paints each row, so the mode has to be set before PrepareForUse runs. Each
 * row is known only by its index, and the Selected* properties map that index back to a value from
 * the static tables or to a DashStyle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace Weltalor.CustomControls
{
    public class ComboBox_PenStyle : ComboBox
    {
        // Fields
        private int _added = 0;
        /// <summary>
        /// Values are boxed floats so the Selected* setters can find them by object equality
        /// through IList&lt;object&gt;.IndexOf; row i stands for sThicknesses[i].
        /// </summary>
        private static object[] sThicknesses = new object[] { (float)1, (float)2, (float)3, (float)4, (float)5 };
        /// <summary>
        /// Dot diameters for the PointSizes mode, in drawing units; row 5, for example, draws a dot
        /// 7 units across.
        /// </summary>
        private static object[] sPointSizes = new object[] { (float)1, (float)2, (float)3, (float)4, (float)5, (float)7, (float)9 };
        /// <summary>
        /// This mode picks the table used by PrepareForUse, OnDrawItem and the Selected*
        /// properties.
        /// </summary>
        private StyleMode _styleMode = StyleMode.DashStyle;

        // Methods
        public ComboBox_PenStyle()
        {
            // DropDownList blocks typed text, so the selection can only be one of the drawn rows.
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.FlatStyle = FlatStyle.Popup;
            this.Font = new Font("Microsoft Sans Serif", (float)5.25);
            this.Width = 47;
            this.Height = 16;
        }
        /// <summary>
        /// One-time setup that turns on owner drawing and adds one item per value of the current
        /// mode. It throws if items already exist, so a second call fails unless Items is cleared
        /// first.
        /// </summary>
        public void PrepareForUse()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.FlatStyle = FlatStyle.Popup;
            this.DropDownStyle = ComboBoxStyle.DropDownList;

            if (this.Items.Count != 0)
                throw new InvalidOperationException("The combobox already has items");

            int itemsCount;
            switch (this._styleMode)
            {
                case StyleMode.Width:
                    itemsCount = sThicknesses.Length;
                    break;
                case StyleMode.DashStyle:
                    // Five rows map to DashStyle values 0 to 4, Solid through DashDotDot, and
                    // Custom is left out.
                    itemsCount = 5;
                    break;
                case StyleMode.PointSizes:
                    itemsCount = sPointSizes.Length;
                    break;
                default:
                    throw new NotImplementedException();
            }
            for (int i = 0; i < itemsCount; i++)
            {
                // Item text such as "#0" is never painted, because OnDrawItem draws only a line or
                // a dot for the row index.
                this.Items.Add("#" + i);
            }
        }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // The background is painted before the index check, so an empty edit area is still
            // cleared.
            e.DrawBackground();
            // Index is -1 when there is no item to paint, such as the closed box with nothing
            // selected.
            if (e.Index == -1)
                return;
            // Vertical middle of the row: bounds from 16 to 32 give a line at y 24.
            int pY = (e.Bounds.Top + e.Bounds.Bottom) / 2;
            Pen p;
            if (this._styleMode == StyleMode.Width)
            {
                float thickness = (float)(sThicknesses[e.Index]);
                // The focused row draws in light gray over the highlight, and the other rows draw
                // in black.
                if ((e.State & DrawItemState.Focus) != 0)
                    p = new Pen(Color.LightGray, thickness);
                else
                    p = new Pen(Color.Black, thickness);

                e.Graphics.DrawLine(p, e.Bounds.Left, pY, e.Bounds.Right, pY);
                // The pen is created for each row and disposed here, unlike the shared Brushes
                // used for dots.
                p.Dispose();
            }
            else if (this._styleMode == StyleMode.DashStyle)
            {
                // The row index is cast straight to the enum, so row 2 draws DashStyle.Dot.
                DashStyle dashStyle = (DashStyle)e.Index;
                if ((e.State & DrawItemState.Focus) != 0)
                    p = new Pen(Color.LightGray, 2);
                else
                    p = new Pen(Color.Black, 2);

                p.DashStyle = dashStyle;
                e.Graphics.DrawLine(p, e.Bounds.Left, pY, e.Bounds.Right, pY);
                p.Dispose();
            }
            else
            {
                // Any mode other than Width or DashStyle ends up here and draws a centred,
                // antialiased dot.
                e.Graphics.SmoothingMode= System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                Brush b;

                if ((e.State & DrawItemState.Focus) != 0)
                    b = Brushes.LightGray;
                else
                    b = Brushes.Black;

                int pX = (e.Bounds.Left + e.Bounds.Right) / 2;
                float size = (float)(sPointSizes[e.Index]);
                // Subtracting half the size centres the dot: a 7-unit dot at centre x 30 spans
                // 26.5 to 33.5.
                e.Graphics.FillEllipse(b, pX - size / 2, pY - size / 2, size, size);
            }
        }

        /// <summary>
        /// Removes items from the end, then appends items labelled from the running _added counter
        /// until exactly newCount remain. The counter keeps rising across calls, so labels are not
        /// reused.
        /// </summary>
        private void FixItemsCount(int newCount)
        {
            while (this.Items.Count > newCount)
                this.Items.RemoveAt(this.Items.Count - 1);

            while (newCount > this.Items.Count)
            {
                this.Items.Add(_added.ToString());
                _added += 1;
            }
        }

        public enum StyleMode
        {
            Width,
            DashStyle,
            PointSizes
        }


        // Properties
        public StyleMode _StyleMode
        {
            get { return _styleMode; }
            set { _styleMode = value; }
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so the value comes only
        /// from the current selection.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float SelectedWidth
        {
            get
            {
                // No selection, or an index beyond the table, gives 0 instead of throwing.
                if ((this.SelectedIndex < 0) || (sThicknesses.Length <= this.SelectedIndex))
                    return 0;
                else
                    return (float)(sThicknesses[this.SelectedIndex]);
            }
            set
            {
                // -1 clears the selection. Any other value must appear exactly in sThicknesses, so
                // 2.5 throws ArgumentException.
                if (value == -1)
                {
                    this.SelectedIndex = -1;
                    return;
                }
                int thicknessIndex = ((IList<object>)sThicknesses).IndexOf(value);
                if (thicknessIndex == -1)
                    throw new ArgumentException();
                this.SelectedIndex = thicknessIndex;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public DashStyle SelectedDashStyle
        {
            get
            {
                // No selection, or an index of 5 or more, reports DashDotDot.
                if ((this.SelectedIndex < 0) || (5 <= this.SelectedIndex))
                    return DashStyle.DashDotDot;
                else
                    return (DashStyle)this.SelectedIndex;
            }
            set
            {
                // The enum's numeric value is used as the row index, so Solid selects row 0.
                this.SelectedIndex = (int)value;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public float SelectedPointSize
        {
            get
            {
                if ((this.SelectedIndex < 0) || (sPointSizes.Length <= this.SelectedIndex))
                    return 0;
                else
                    return (float)(sPointSizes[this.SelectedIndex]);
            }
            set
            {
                // A value missing from sPointSizes makes IndexOf return -1, which clears the
                // selection instead of throwing, unlike SelectedWidth.
                this.SelectedIndex = ((IList<object>)sPointSizes).IndexOf(value);
            }
        }
    }
}
