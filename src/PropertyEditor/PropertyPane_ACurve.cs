/*
 * Edits the pen styles of an ACurve. One main row of color, width and dash controls applies a
 * value to every pen in the curve's Styles. When the curve has more than one active style, a
 * scrolling panel also shows one row of the same three controls per style. Assigning
 * SelectedCurve, or a change in the curve's style count, runs SetupProps, which pushes the curve's
 * values into the controls. User changes flow back through the change handlers into the pens, then
 * OnPropertyChanged raises PropertyChanged and runs SetupProps again so both rows stay in step.
 * Segment rows are created on demand, never removed, and ComboPadding shifts every column sideways
 * through PositionControls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Weltalor.Shapes;
using System.Drawing.Drawing2D;
using Weltalor.Misc;
using Weltalor.CustomControls.ColorPicker ;

namespace Weltalor.PropertyEditor
{
    public partial class PropertyPane_ACurve : UserControl
    {
        #region Constants
        /// <summary>
        /// Layout offsets in pixels for segment rows: the gap between rows, the y of row 0 inside
        /// the panel, and how far each number label sits left of and below its row's color picker.
        /// </summary>
        const int mVertSpacing = 1;
        const int mUpMostComboY = 1;
        const int mLabelComboRelativeLeft = 10;
        const int mLabelsComboRelativeTop = 3;
        #endregion
        public PropertyPane_ACurve()
        {
            InitializeComponent();

            cbbLineTh.Items.AddRange(mThicknesses);
            cbbLineStyle.Items.AddRange(mDashStyles);

            // Two segment rows exist before any curve is set; SetupProps adds more when a curve
            // has more active styles.
            AddPropRow(0);
            AddPropRow(1);
            PositionControls();

            // Subscribed after InitializeComponent wired the designer handlers, so the pens are
            // updated before OnPropertyChanged raises the event and resyncs the pane.
            cbbLineTh.SelectedIndexChanged += OnPropertyChanged;
            cbbLineStyle.SelectedIndexChanged += OnPropertyChanged;
            dDCP_LineColor.SelectedColorChanged += OnPropertyChanged;

            // The pane listens to its own event so that a new ComboPadding lays out every row
            // again.
            ComboPaddingChanged += OnComboPaddingChanged;
        }
        #region Instance and Trivial Properties
        /// <summary>
        /// Three controls per segment row in the fixed order color picker, width combo, dash combo,
        /// so row i sits at 3*i, 3*i+1 and 3*i+2.
        /// </summary>
        List<Control> mCombos = new List<Control>();
        /// <summary>
        /// One number label per segment row, at the same row index.
        /// </summary>
        List<Label> mLabels = new List<Label>();
        private ACurve mSelectedCurve;
        public ACurve SelectedCurve
        {
            get { return mSelectedCurve; }
            set {
                // Detaches from the previous curve so its style-count changes no longer rebuild
                // this pane. Assigning null stores it without running SetupProps, so the controls
                // keep showing the old values.
                if(mSelectedCurve != null)
                    mSelectedCurve.ExistingStylesCountChanged -= mSelectedCurve_ExistingStylesCountChanged;
                
                mSelectedCurve = value;
                if (value != null)
                {
                    mSelectedCurve.ExistingStylesCountChanged += mSelectedCurve_ExistingStylesCountChanged;
                    SetupProps();
                }
            }
        }
        /// <summary>
        /// Reruns SetupProps when the curve's number of styles changes, so rows are added or hidden
        /// to match.
        /// </summary>
        void mSelectedCurve_ExistingStylesCountChanged(object sender, EventArgs e)
        {
            SetupProps();
        }

        int mComboPadding = 40;
        public int ComboPadding
        {
            get { return mComboPadding; }
            set
            {
                // The event fires only on an actual change; assigning the same padding again does
                // nothing more.
                bool changed = mComboPadding != value;
                mComboPadding = value;
                if (changed && ComboPaddingChanged != null)
                    ComboPaddingChanged(this, new EventArgs());
            }
        }
        #endregion
        /// <summary>
        /// Places the main row at ComboPadding and each segment row at the same columns inside
        /// panel1, with the three columns at offsets 0, 42 and 89 from the padding.
        /// </summary>
        void PositionControls()
        {
            dDCP_LineColor.Location = new Point(mComboPadding, dDCP_LineColor.Top);
            cbbLineTh.Location = new Point(mComboPadding + 42, cbbLineTh.Location.Y);
            cbbLineStyle.Location = new Point(mComboPadding + 89, cbbLineStyle.Location.Y);
            label3.Location = new Point(mComboPadding, label3.Location.Y);

            // Converts the padding to panel coordinates: with the designer's panel x of 3 and the
            // default padding of 40, segment columns start at 37.
            int localleftoffset = mComboPadding - panel1.Location.X;
            // Row pitch is the picker height plus the gap; with the designer's height of 16 that
            // is 17.
            int rowheight = dDCP_LineColor.Size.Height + mVertSpacing;
            for (int i = 0; i < mCombos.Count; i += 3)
            {
                // rowheight * i / 3 is evaluated left to right and i is a multiple of 3, so it
                // equals row number times pitch: i = 6 gives 34, so y = 35.
                mCombos[i].Location = new Point(localleftoffset, mUpMostComboY + rowheight * i / 3);
                mCombos[i + 1].Location = new Point(localleftoffset + 42, mUpMostComboY + rowheight * i / 3);
                mCombos[i + 2].Location = new Point(localleftoffset + 89, mUpMostComboY + rowheight * i / 3);

                mLabels[i / 3].Location = new Point(localleftoffset - mLabelComboRelativeLeft, mUpMostComboY + rowheight * i / 3 + mLabelsComboRelativeTop );
            }
        }
        #region Setting up Properties
        /// <summary>
        /// Pushes the curve's values into the controls. mLoadingProps keeps OnPropertyChanged from
        /// raising and reentering while this runs, but the per-control handlers still fire and
        /// write the same values back into the pens.
        /// </summary>
        void SetupProps()
        {
            mLoadingProps = true;
            // With one style the segment panel and its captions are hidden and the main row shows
            // that style directly.
            if (mSelectedCurve.NumberOfActiveStyles > 1)
            {
                panel1.Visible = true;
                //need to be more
                int existing = mCombos.Count / 3;
                int need = mSelectedCurve.NumberOfActiveStyles;
                // Rows only grow; surplus rows left from a curve with more styles are hidden by
                // DisplaySegmentProps rather than removed.
                if (existing < need)
                    for (int i = existing; i < need; i++)
                        AddPropRow(i);
                // Segment rows are filled first because UpdateMainRow reads the segment controls,
                // not the curve.
                DisplaySegmentProps();
                UpdateMainRow();
                label1.Visible = true;
                label2.Visible = true;
            }
            else
            {
                panel1.Visible = false;
                label1.Visible = false;
                label2.Visible = false;
                dDCP_LineColor.SelectedColor = mSelectedCurve.Styles[0].Color;
                cbbLineStyle.SelectedIndex = GetIndexOf(cbbLineStyle, mSelectedCurve.Styles[0].DashStyle);
                // GetIndexOf returns -1 for a value not in the list, which leaves the combo blank.
                cbbLineTh.SelectedIndex = GetIndexOf(cbbLineTh, mSelectedCurve.Styles[0].Width);
            }
            mLoadingProps = false;
        }
        /// <summary>
        /// Shows in the main row each property that all active segments share and blanks those that
        /// differ. Each loop stops at the first segment unlike segment 0, so its counter reaches
        /// NumberOfActiveStyles only when every segment matches. Example: widths 2, 2, 3 break at
        /// counter 2, so the width combo is set to -1 and drawn empty.
        /// </summary>
        void UpdateMainRow()
        {
            int allLikeColor, allLikeWidth, allLikeDash;
            for (allLikeColor = 1; allLikeColor < mSelectedCurve.NumberOfActiveStyles; allLikeColor++)
            {
                DropDownColorPicker color0 = (DropDownColorPicker)mCombos[0];
                DropDownColorPicker colorI = (DropDownColorPicker)mCombos[3 * allLikeColor];
                // Colors are compared by ARGB value, so a named color and an equal unnamed color
                // count as alike.
                if (color0.SelectedColor.ToArgb() != colorI.SelectedColor.ToArgb())
                    break;
            }
            if (allLikeColor == mSelectedCurve.NumberOfActiveStyles)
            {
                if (dDCP_LineColor.SelectedColor != ((DropDownColorPicker)mCombos[0]).SelectedColor)
                    dDCP_LineColor.SelectedColor = ((DropDownColorPicker)mCombos[0]).SelectedColor;
            }
            else
                dDCP_LineColor.SelectedColor = Color.Empty;

            // Width and dash are compared by SelectedIndex, which works because every combo holds
            // the same static item list.
            ComboBoxIndexed cb0 = (ComboBoxIndexed)mCombos[1];
            for (allLikeWidth = 1; allLikeWidth < mSelectedCurve.NumberOfActiveStyles; allLikeWidth++)
            {
                ComboBoxIndexed cbI = (ComboBoxIndexed)mCombos[3 * allLikeWidth + 1];
                if (cb0.SelectedIndex != cbI.SelectedIndex)
                    break;
            }
            if (allLikeWidth == mSelectedCurve.NumberOfActiveStyles)
            {
                if (cbbLineTh.SelectedIndex != cb0.SelectedIndex)
                    cbbLineTh.SelectedIndex = cb0.SelectedIndex;
            }
            else
                cbbLineTh.SelectedIndex = -1;

            cb0 = (ComboBoxIndexed)mCombos[2];
            for (allLikeDash = 1; allLikeDash < mSelectedCurve.NumberOfActiveStyles; allLikeDash++)
            {
                ComboBoxIndexed cbI = (ComboBoxIndexed)mCombos[3 * allLikeDash + 2];
                if (cb0.SelectedIndex != cbI.SelectedIndex)
                    break;
            }
            if (allLikeDash == mSelectedCurve.NumberOfActiveStyles)
            {
                if (cbbLineStyle.SelectedIndex != cb0.SelectedIndex)
                    cbbLineStyle.SelectedIndex = cb0.SelectedIndex;
            }
            else
                cbbLineStyle.SelectedIndex = -1;
        }
        /// <summary>
        /// Fills rows 0 to NumberOfActiveStyles - 1 from Styles and hides every row after them.
        /// </summary>
        private void DisplaySegmentProps()
        {
            for (int i = 0; i < mSelectedCurve.NumberOfActiveStyles; i++)
            {
                ((DropDownColorPicker)mCombos[3 * i]).SelectedColor = mSelectedCurve.Styles[i].Color;
                ComboBox cb = (ComboBox)mCombos[3 * i + 1];
                cb.SelectedIndex = GetIndexOf(cb, mSelectedCurve.Styles[i].Width);
                cb = (ComboBox)mCombos[3 * i + 2];
                cb.SelectedIndex = GetIndexOf(cb, mSelectedCurve.Styles[i].DashStyle);
                mCombos[3 * i].Visible = true;
                mCombos[3 * i + 1].Visible = true;
                mCombos[3 * i + 2].Visible = true;
                mLabels[i].Visible = true;
            }
            for (int i = mSelectedCurve.NumberOfActiveStyles; i < mCombos.Count / 3; i++)
            {
                mCombos[3 * i].Visible = false;
                mCombos[3 * i + 1].Visible = false;
                mCombos[3 * i + 2].Visible = false;
                mLabels[i].Visible = false;
            }
        }
        #endregion

        /// <summary>
        /// Appends a row after the last existing one.
        /// </summary>
        private void AddPropRow()
        {
            AddPropRow(mCombos.Count / 3);
        }
        /// <summary>
        /// Builds the segment row for style index: a width combo, a dash combo, a color picker and
        /// a number label, all inside panel1 at the columns and pitch PositionControls uses. Each
        /// control carries index so its handler writes to Styles[index].
        /// </summary>
        private void AddPropRow(int index)
        {
            int localleftoffset = mComboPadding - panel1.Location.X;
            int rowheight = dDCP_LineColor.Size.Height;
            ComboBoxIndexed cbb2 = new ComboBoxIndexed(index);
            cbb2.Location = new Point(localleftoffset + 42, mUpMostComboY + (rowheight + mVertSpacing) * index);
            cbb2.Width = 47;
            cbb2.Items.AddRange(mThicknesses);
            // Set before any handler is attached, so this default width reaches no pen and needs
            // no curve; the dash combo starts with no selection.
            cbb2.SelectedIndex = 2;
            cbb2.SelectedIndexChanged += cbi_Thickness_SelectedIndexChanged;
            cbb2.DrawItem += cb_Thickness_DrawItem;
            // Attached after the style handler, so the pen is updated before the pane resyncs.
            cbb2.SelectedIndexChanged += OnPropertyChanged;

            ComboBoxIndexed cbb3 = new ComboBoxIndexed(index);
            cbb3.Location = new Point(localleftoffset + 89, mUpMostComboY + (rowheight + mVertSpacing) * index  );
            cbb3.Width = 47;
            cbb3.Items.AddRange(mDashStyles);
            cbb3.SelectedIndexChanged += cbi_DashStyle_SelectedIndexChanged;
            cbb3.DrawItem += cb_DashStyle_DrawItem;
            cbb3.SelectedIndexChanged += OnPropertyChanged;

            DropDownColorPicker dDCP = new DropDownColorPicker();
            dDCP.SpecialIndex = index;
            dDCP.Location = new Point(localleftoffset, mUpMostComboY + (rowheight + mVertSpacing) * index );
            dDCP.Size = new Size(42, cbb3.Height + mVertSpacing);
            dDCP.SelectedColorChanged += ddcp_SelectedColorChanged;
            dDCP.SelectedColorChanged += OnPropertyChanged;

            Label lbl = new Label();
            // Labels show the zero-based style index.
            lbl.Text = index.ToString();
            lbl.Location = new Point(localleftoffset - mLabelComboRelativeLeft, mUpMostComboY + (rowheight + mVertSpacing) * index + mLabelsComboRelativeTop );
            lbl.Font = mLabelFont;
            lbl.Width = 9;
            lbl.Height = 16;
            mLabels.Add(lbl);
            panel1.Controls.Add(lbl);

            // Added in color, width, dash order, the order every 3*i lookup assumes.
            mCombos.Add(dDCP);
            panel1.Controls.Add(dDCP);
            mCombos.Add(cbb2);
            panel1.Controls.Add(cbb2);
            mCombos.Add(cbb3);
            panel1.Controls.Add(cbb3);
        }
        #region Event Handling
        private void OnComboPaddingChanged(object sender, EventArgs e)
        {
            PositionControls();
        }
        /// <summary>
        /// Draws each dash item as a 2-pixel line across the item, light gray when focused. Index
        /// -1, the blank state for mixed styles, draws only the background.
        /// </summary>
        private void cb_DashStyle_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox cbb = (ComboBox)sender;
            e.DrawBackground();
            if (e.Index != -1)
            {
                int y = (e.Bounds.Top + e.Bounds.Bottom) / 2;
                Pen p;
                DashStyle ds = (DashStyle)cbb.Items[e.Index];
                if ((e.State & DrawItemState.Focus) != 0)
                    p = new Pen(Color.LightGray, 2);
                else
                {
                    p = new Pen(Color.Black, 2);
                }
                p.DashStyle = ds;
                e.Graphics.DrawLine(p, e.Bounds.Left, y, e.Bounds.Right, y);
                p.Dispose();
            }
        }
        /// <summary>
        /// Draws each width item as a line whose pen width is the item's value, so 5f draws a
        /// 5-pixel line.
        /// </summary>
        private void cb_Thickness_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox cbb = (ComboBox)sender;
            e.DrawBackground();
            if (e.Index != -1)
            {
                int y = (e.Bounds.Top + e.Bounds.Bottom) / 2;
                Pen p;
                float value = (float)cbb.Items[e.Index];
                if ((e.State & DrawItemState.Focus) != 0)                
                    p = new Pen(Color.LightGray, value);                
                else                
                    p = new Pen(Color.Black, value);                
                e.Graphics.DrawLine(p, e.Bounds.Left, y, e.Bounds.Right, y);
                p.Dispose();
            }
        }
        /// <summary>
        /// Writes the chosen dash to the style this row edits; -1, left when SetupProps finds no
        /// match, is skipped.
        /// </summary>
        private void cbi_DashStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxIndexed cbb = (ComboBoxIndexed)sender;
            if (cbb.SelectedIndex != -1)
                mSelectedCurve.Styles[cbb._PropertyIndex].DashStyle = (DashStyle)cbb.SelectedItem;
        }
        private void cbi_Thickness_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxIndexed cbb = (ComboBoxIndexed)sender;
            if (cbb.SelectedIndex != -1)
                mSelectedCurve.Styles[cbb._PropertyIndex].Width = (float)cbb.SelectedItem;
        }
        /// <summary>
        /// Writes the row's color into the style at the picker's SpecialIndex.
        /// </summary>
        private void ddcp_SelectedColorChanged(object sender, EventArgs e)
        {
            DropDownColorPicker dDCP = (DropDownColorPicker)sender;
            mSelectedCurve.Styles[dDCP.SpecialIndex].Color = dDCP.SelectedColor;
        }

        /// <summary>
        /// Applies the main color to every pen in Styles unless it is Color.Empty, the mixed marker
        /// set by UpdateMainRow.
        /// </summary>
        private void dDCP_LineColor_SelectedColorChanged(object sender, EventArgs e)
        {
            if (dDCP_LineColor.SelectedColor.ToArgb() != Color.Empty.ToArgb())
                foreach (ObservablePen pen in mSelectedCurve.Styles)
                    pen.Color = dDCP_LineColor.SelectedColor;
        }

        /// <summary>
        /// Applies the main width to every pen; -1 means mixed and changes nothing.
        /// </summary>
        private void cbbLineTh_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbbLineTh.SelectedIndex != -1)
            {
                float width = (float)cbbLineTh.Items[cbbLineTh.SelectedIndex];
                foreach (ObservablePen pen in mSelectedCurve.Styles)
                    pen.Width = width;
            }
        }

        private void cbbLineStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbbLineStyle.SelectedIndex != -1)
            {
                DashStyle dashstyle = (DashStyle)cbbLineStyle.Items[cbbLineStyle.SelectedIndex];
                foreach (ObservablePen pen in mSelectedCurve.Styles)
                    pen.DashStyle = dashstyle;
            }
        }
        /// <summary>
        /// True only while SetupProps runs.
        /// </summary>
        bool mLoadingProps;
        /// <summary>
        /// Raises PropertyChanged and resyncs with SetupProps, so a main-row change shows in each
        /// segment row and a segment change may blank the main row. While SetupProps runs it does
        /// nothing, so the control updates made there do not reenter it.
        /// </summary>
        void OnPropertyChanged(object sender, EventArgs e)
        {
            if (!mLoadingProps)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new EventArgs());
                SetupProps();
            }
        }
        /// <summary>
        /// Linear search using Equals on the boxed items, so type and value must both match: a
        /// boxed 2f finds the listed 2f, a boxed int 2 does not.
        /// </summary>
        int GetIndexOf(ComboBox cbb, object value)
        {
            for (int i = 0; i < cbb.Items.Count; i++)
                if (value.Equals(cbb.Items[i]))
                    return i;
            return -1;
        }
        #endregion
        #region Static Storages
        /// <summary>
        /// Shared by the main and segment combos, so an index stands for the same value in each.
        /// </summary>
        static object[] mThicknesses = { 1f, 2f, 3f, 4f, 5f };
        static object[] mDashStyles = { DashStyle.Dash, DashStyle.DashDot, DashStyle.DashDotDot, DashStyle.Dot, DashStyle.Solid };
        /// <summary>
        /// Small font shared by all segment number labels.
        /// </summary>
        static Font mLabelFont = new Font(Control.DefaultFont.FontFamily, 6f);
        #endregion
        public event EventHandler PropertyChanged;
        public event EventHandler ComboPaddingChanged;
    }
    /// <summary>
    /// Combo box that carries the index of the style it edits; the parameterless constructor leaves
    /// it at -1. Init gives it the owner-drawn, list-only, popup look of the designer's combos with
    /// a 5-point font.
    /// </summary>
    class ComboBoxIndexed : ComboBox
    {
        private int mIndex = -1;

        public ComboBoxIndexed(int index)
        {
            mIndex = index;
            Init();
        }
        public ComboBoxIndexed()
        {
            Init();
        }
        void Init()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            FlatStyle = FlatStyle.Popup;
            DropDownStyle = ComboBoxStyle.DropDownList;
            this.Font =new Font( Font.FontFamily,5f);
        }
        public int _PropertyIndex
        {
            get { return mIndex; }
            set { mIndex = value; }
        }
    }
}
