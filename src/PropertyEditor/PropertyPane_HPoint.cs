/*
 * Edits the color and size of an HPoint through a color picker and an owner-drawn size combo.
 * Assigning SelectedPoint copies the point's values into the controls; changing a control writes
 * the value back to the point and then raises PropertyChanged. Size items are drawn as dots for an
 * HFinitePoint and as lines of that width for other points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Weltalor.Shapes;
using Weltalor.CustomControls.ColorPicker;
using System.Drawing.Drawing2D;

namespace Weltalor.PropertyEditor
{
    public partial class PropertyPane_HPoint : UserControl
    {
        public PropertyPane_HPoint()
        {
            InitializeComponent();

            cbbSize.Items.AddRange(sSizes);
            // Attached after the designer's handlers, so the point is updated before
            // PropertyChanged is raised.
            cbbSize.SelectedIndexChanged += OnPropertyChanged;
            ddcpPointColor.SelectedColorChanged += OnPropertyChanged;
        }

        static object[] sSizes = { 1f, 2f, 3f, 4f, 5f, 7f, 9f };
        private HPoint mSelectedPoint;
        public HPoint SelectedPoint
        {
            get { return mSelectedPoint; }
            set
            {
                mSelectedPoint = value;
                // Null is stored without running SetupProps, so the controls keep the previous
                // values.
                if (value != null) SetupProps();
            }
        }
        /// <summary>
        /// There is no loading guard, so setting the controls fires their change handlers, which
        /// write the same values back and raise PropertyChanged.
        /// </summary>
        private void SetupProps()
        {
            ddcpPointColor.SelectedColor = mSelectedPoint.Color;
            cbbSize.SelectedIndex = GetIndexOf(cbbSize, mSelectedPoint.Size);
        }
        private void ddcpPointColor_SelectedColorChanged(object sender, EventArgs e)
        {
            mSelectedPoint.Color = ddcpPointColor.SelectedColor;
        }

        private void cbbSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All listed sizes are whole numbers, so the int cast loses nothing. A size that is
            // not listed leaves no selection and the point as it is.
            if (cbbSize.SelectedIndex != -1)
                mSelectedPoint.Size = (int)((float)cbbSize.SelectedItem);
        }

        private void cbbSize_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index != -1)
            {
                int y = (e.Bounds.Top + e.Bounds.Bottom) / 2;
                int x = (e.Bounds.Left + e.Bounds.Right) / 2;
                float value = (float)cbbSize.Items[e.Index];
                Color c;
                if ((e.State & DrawItemState.Focus) != 0)
                    c = Color.LightGray;
                else
                    c = Color.Black;
                // A finite point previews as a filled circle centered in the item with the item's
                // value as diameter; smoothing keeps small circles round.
                if (mSelectedPoint is HFinitePoint)
                {
                    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                    using (var brush = new SolidBrush(c))
                        e.Graphics.FillEllipse(brush, x - value / 2, y - value / 2, value, value);
                }
                else
                    using (var pen = new Pen(c, value))
                        e.Graphics.DrawLine(pen, e.Bounds.Left, y, e.Bounds.Right, y);
            }
        }
        /// <summary>
        /// Returns the index of the first item equal to value by Equals, or -1 if none is.
        /// </summary>
        int GetIndexOf(ComboBox cbb, object value)
        {
            for (int i = 0; i < cbb.Items.Count; i++)
                if (value.Equals(cbb.Items[i]))
                    return i;
            return -1;
        }

        private void OnPropertyChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new EventArgs());
        }
        public event EventHandler PropertyChanged;
    }
}
