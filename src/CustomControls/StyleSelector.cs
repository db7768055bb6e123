/*
 * Combines a colour picker and two pen-style combo boxes into one editor for a single Pen.
 * Assigning a pen through _SelectedPen_s stores that same Pen object, not a copy. ShowSpecs then
 * loads the pen's colour, width and dash style into the child controls. When a child control
 * changes, its handler raises the matching public event and then writes the new value into that
 * same pen. As a result, the caller's Pen is edited in place. While no pen is assigned, the whole
 * control is disabled.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using Weltalor;

namespace Weltalor.CustomControls
{
    public partial class StyleSelector : UserControl
    {
        #region Events
        public event EventHandler _ColorChanged;
        public event EventHandler _WidthChanged;
        public event EventHandler _DashStyleChanged;
        #endregion
        #region Properties
        /// <summary>
        /// Each value is split into a _g getter and a _s setter. The getters are hidden from the
        /// property grid, and they read the child controls rather than the pen.
        /// </summary>
        [Browsable(false)]
        public Color _PenColor_g
        {
            get { return dropDownColorPicker1.SelectedColor; }
        }
        public Color _PenColor_s
        {
            set
            {
                dropDownColorPicker1.SelectedColor = value;
            }
        }
        [Browsable(false)]
        public float _PenWidth_g
        {
            get { return cB_PenWidth.SelectedWidth; }
        }
        public float _PenWidth_s
        {
            set
            {
                cB_PenWidth.SelectedWidth = value;
            }
        }
        [Browsable(false)]
        public DashStyle _PenDashStyle_g
        {
            get { return cB_PenDashStyle.SelectedDashStyle; }
        }
        public DashStyle _PenDashStyle_s
        {
            set { cB_PenDashStyle.SelectedDashStyle = value; }
        }
        Pen mSelectedPen = null;
        [Browsable(false)]
        public Pen _SelectedPen_g { get { return mSelectedPen; } }
        public Pen _SelectedPen_s
        {
            set
            {
                // Reassigning the same pen does not reload the controls. Call RefreshSpecs to show
                // changes made to the pen elsewhere.
                if (value != mSelectedPen)
                {
                    mSelectedPen = value;
                    ShowSpecs();
                }
            }
        }
        #endregion
        #region methods

        public StyleSelector()
        {
            InitializeComponent();
            Size = new Size(142, 22);
            // No pen has been assigned yet, so this call leaves the control disabled.
            ShowSpecs();
        }

        private void ShowSpecs()
        {
            // A null pen disables the control but leaves the child controls showing their last
            // values.
            if (mSelectedPen == null)
            {
                Enabled = false;
                return;
            }
            Enabled = true;
            dropDownColorPicker1.SelectedColor = mSelectedPen.Color;
            cB_PenWidth.SelectedWidth = mSelectedPen.Width;
            cB_PenDashStyle.SelectedDashStyle = mSelectedPen.DashStyle;
        }

        public void RefreshSpecs()
        {
            ShowSpecs();
        }

        
        #endregion
        #region events
        private void cB_PenWidth_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Subscribers run before the pen is written. During this event, _SelectedPen_g still
            // holds the old width, while _PenWidth_g already returns the new one.
            if (_WidthChanged != null)
                _WidthChanged(this, EventArgs.Empty);
            mSelectedPen.Width = cB_PenWidth.SelectedWidth;
        }

        private void cB_PenDashStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_DashStyleChanged != null)
                _DashStyleChanged(this, EventArgs.Empty);
            mSelectedPen.DashStyle = cB_PenDashStyle.SelectedDashStyle;
        }

        private void dropDownColorPicker1_SelectedColorChanged(object sender, EventArgs e)
        {
            if (_ColorChanged != null)
                _ColorChanged(this, EventArgs.Empty);
            mSelectedPen.Color = dropDownColorPicker1.SelectedColor;
        }
        #endregion
    }

}
