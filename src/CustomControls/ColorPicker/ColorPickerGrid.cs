/*
 * Draws an 8-by-8 grid of color cells and lets the user pick one by clicking, reporting each
 * change through SelectedColorChanged. A static table supplies every cell's starting color, and
 * each instance copies those colors into its own ColorCell objects. Each cell's pixel bounds come
 * from the layout properties and are recomputed on every resize. The first 48 cells keep their
 * colors, while the last 16 form a custom area that SetSelectedColor fills or scrolls when asked
 * to select a color no cell holds. The selection is kept as an index into the flat cell array,
 * with -1 meaning none.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Weltalor.CustomControls.ColorPicker
{
    // Represents control for color selection
    internal class ColorPickerGrid : Control
    {
        /* Constants relating to grid layout */
        private const float cLeftRightIndent = 0f; // fraction of total width
        private const float cTopBottomIndent = 0f; // fraction of total height
        private const float cGapX = .02f; // fraction of total width
        private const float cGapY = .02f; // fraction of total height
        private const int cCellCountX = 8; // colors
        private const int cCellCountY = 8; // colors
        private const int cSelectionRectangleInflation = 2; // pixels
        /// <summary>
        /// With the indent fraction at zero, Math.Max makes the left and right margins a fixed 2
        /// pixels, and the top and bottom margins below follow the same rule.
        /// </summary>
        private float pLeftRightIndent => Math.Max(cLeftRightIndent * Width, 2); // pixels
        private float pTopBottomIndent => Math.Max(cTopBottomIndent * Height, 2); // pixels
        private float pGapX => cGapX * Width; // pixels
        private float pGapY => cGapY * Height; // pixels
        private float pCellSizeX
        {
            get
            {
                // A gap sits between each two cells of a row (and of a column below). With Width
                // 200: gap 4, indent 2, so (200 - 4 - 28) / 8 = 21 pixels per cell.
                float totalGap = (cCellCountX - 1) * pGapX;
                float totalFree = Width - 2 * pLeftRightIndent - totalGap;
                return totalFree / cCellCountX;
            }
        }
        private float pCellSizeY
        {
            get
            {
                float totalGap = (cCellCountY - 1) * pGapY;
                float totalFree = Height - 2 * pTopBottomIndent - totalGap;
                return totalFree / cCellCountY;
            }
        }

        /* Color data */
        private const int cPredefinedColorsCount = 48; // how many of the first cells representing colors are static
        /// <summary>
        /// Indexed [row, column], and InitCells reads it the same way, so sColors[2, 1] lands in
        /// column 1 of row 2, which is flat index 17.
        /// </summary>
        private static Color[,] sColors;
        private static Bitmap sTransparencyGrid;
        static ColorPickerGrid() // setting the color cells
        {
            sColors = new Color[cCellCountX, cCellCountY];
            sColors[0, 0] = Color.White;
                sColors[0, 1] = Color.FromArgb(0xff, 0xc0, 0xc0);
                sColors[0, 2] = Color.FromArgb(0xff, 0xe0, 0xc0);
                sColors[0, 3] = Color.FromArgb(0xff, 0xff, 0xc0);
                sColors[0, 4] = Color.FromArgb(0xc0, 0xff, 0xc0);
                sColors[0, 5] = Color.FromArgb(0xc0, 0xff, 0xff);
                sColors[0, 6] = Color.FromArgb(0xc0, 0xc0, 0xff);
                sColors[0, 7] = Color.FromArgb(0xff, 0xc0, 0xff);
            sColors[1, 0] = Color.FromArgb(0xe0, 0xe0, 0xe0);
                sColors[1, 1] = Color.FromArgb(0xff, 0x80, 0x80);
                sColors[1, 2] = Color.FromArgb(0xff, 0xc0, 0x80);
                sColors[1, 3] = Color.FromArgb(0xff, 0xff, 0x80);
                sColors[1, 4] = Color.FromArgb(0x80, 0xff, 0x80);
                sColors[1, 5] = Color.FromArgb(0x80, 0xff, 0xff);
                sColors[1, 6] = Color.FromArgb(0x80, 0x80, 0xff);
                sColors[1, 7] = Color.FromArgb(0xff, 0x80, 0xff);
            sColors[2, 0] = Color.Silver;
                sColors[2, 1] = Color.Red;
                sColors[2, 2] = Color.FromArgb(0xff, 0x80, 0x00);
                sColors[2, 3] = Color.Yellow;
                sColors[2, 4] = Color.Lime;
                sColors[2, 5] = Color.Cyan;
                sColors[2, 6] = Color.Blue;
                sColors[2, 7] = Color.Magenta;
            sColors[3, 0] = Color.Gray;
                sColors[3, 1] = Color.FromArgb(0xc0, 0x00, 0x00);
                sColors[3, 2] = Color.FromArgb(0xc0, 0x40, 0x00);
                sColors[3, 3] = Color.FromArgb(0xc0, 0xc0, 0x00);
                sColors[3, 4] = Color.FromArgb(0x00, 0xc0, 0x00);
                sColors[3, 5] = Color.FromArgb(0x00, 0xc0, 0xc0);
                sColors[3, 6] = Color.FromArgb(0x00, 0x00, 0xc0);
                sColors[3, 7] = Color.FromArgb(0xc0, 0x00, 0xc0);
            sColors[4, 0] = Color.FromArgb(0x40, 0x40, 0x40);
                sColors[4, 1] = Color.Maroon;
                sColors[4, 2] = Color.FromArgb(0x80, 0x40, 0x00);
                sColors[4, 3] = Color.Olive;
                sColors[4, 4] = Color.Green;
                sColors[4, 5] = Color.Teal;
                sColors[4, 6] = Color.Navy;
                sColors[4, 7] = Color.Purple;
            sColors[5, 0] = Color.Black;
                sColors[5, 1] = Color.FromArgb(0x40, 0x00, 0x00);
                sColors[5, 2] = Color.FromArgb(0x80, 0x40, 0x40);
                sColors[5, 3] = Color.FromArgb(0x40, 0x40, 0x00);
                sColors[5, 4] = Color.FromArgb(0x00, 0x40, 0x00);
                sColors[5, 5] = Color.FromArgb(0x00, 0x40, 0x40);
                sColors[5, 6] = Color.FromArgb(0x00, 0x00, 0x40);
                sColors[5, 7] = Color.FromArgb(0x40, 0x00, 0x40);
            // Row 6 starts with the fully transparent color at flat index 48, the first custom
            // cell; every other custom cell starts white, which SetSelectedColor treats as free.
            sColors[6, 0] = Color.Transparent;
            for (int i=1; i<cCellCountX; i++)
                sColors[6, i] = Color.White;
            for (int i = 0; i < cCellCountX; i++)
                sColors[7, i] = Color.White;
            
            // An 8-by-8 pixel tile: w2 and h2 are 4, so the four fills paint white squares at
            // top-left and bottom-right and light gray at the other two corners, a checkerboard
            // used under the custom cells.
            sTransparencyGrid = new Bitmap(cCellCountX, cCellCountY);
            using (Graphics g = Graphics.FromImage(sTransparencyGrid))
            {
                int w = sTransparencyGrid.Width;
                int h = sTransparencyGrid.Height;
                int w2 = w / 2;
                int h2 = h / 2;
                g.FillRectangle(Brushes.White, 0, 0, w2, h2);
                g.FillRectangle(Brushes.White, w2, h2, w2, h2);
                g.FillRectangle(Brushes.LightGray, w2, 0, w2, h2);
                g.FillRectangle(Brushes.LightGray, 0, h2, w2, h2);
            }
        }



        /* Selection events */
        public event EventHandler SelectedColorChanged; // handle selection of a color
        

        /* Properties of cell */
        private class ColorCell
        {
            /// <summary>
            /// Pixel rectangle of the cell within the control, used both for painting and for
            /// hit-testing in GetColorCellIndex; it is out of date after a resize until
            /// UpdateBounds runs.
            /// </summary>
            public Rectangle Bounds;
            private ColorPickerGrid mOwner;
            private int X, Y;
            public Color Color = Color.Tan;

            public ColorCell(ColorPickerGrid owner, Color col, int x, int y)
            {
                mOwner = owner;
                Color = col;
                X = x;
                Y = y;
                UpdateBounds();
            }

            /// <summary>
            /// Each cell starts after the indent plus X (or Y) whole steps of cell size plus gap,
            /// with position and size rounded separately; at Width 200, column 2 starts at 2 + 2 *
            /// (21 + 4) = 52 and is 21 pixels wide.
            /// </summary>
            public void UpdateBounds()
            {
                int x = (int)Math.Round(mOwner.pLeftRightIndent + X * (mOwner.pCellSizeX + mOwner.pGapX));
                int y = (int)Math.Round(mOwner.pTopBottomIndent + Y * (mOwner.pCellSizeY + mOwner.pGapY));
                int x2 = (int)Math.Round(mOwner.pCellSizeX);
                int y2 = (int)Math.Round(mOwner.pCellSizeY);
                Bounds = new Rectangle(x, y, x2, y2);
            }
        }
        /// <summary>
        /// Indexed [y, x]; the flat mCellsArray below holds the same ColorCell objects in row
        /// order, so a cell's flat index is y * 8 + x.
        /// </summary>
        private ColorCell[,] mCellsTable = new ColorCell[8, 8];
        private ColorCell[] mCellsArray;
        /// <summary>
        /// Cell index under the last mouse press, or -1 when the press hit no cell; OnMouseUp
        /// compares it with the cell under the release.
        /// </summary>
        private int mMouseCell = -1;
        /// <summary>
        /// Flat index of the selected cell, or -1 for no selection, which SelectedColor reports as
        /// Color.Empty.
        /// </summary>
        private int mSelectedCell = -1;

        /// <summary>
        /// Creates new ColorPickerGrid object. 
        /// </summary>
        public ColorPickerGrid() : base()
        {
            InitCells();
            // Painting goes to an off-screen buffer first, so the Refresh calls after each
            // selection change repaint the whole grid without flicker.
            DoubleBuffered = true;
        }

        /// <summary>
        /// A new control is 200 by 200 pixels, which with the layout above gives 21-pixel square
        /// cells.
        /// </summary>
        protected override Size DefaultSize { get { return new Size(200, 200); } }

        /// <summary>
        /// Creates one ColorCell per grid position and stores it in both the table and the flat
        /// array; each cell copies its Color value from sColors, so custom colors written later
        /// change only this control's cells and not the shared static table.
        /// </summary>
        private void InitCells()
        {
            int i = 0;
            mCellsArray = new ColorCell[64];
            for (int y=0; y<mCellsTable.GetLength(0); y++)
                for (int x=0; x<mCellsTable.GetLength(1); x++)
                {
                    mCellsArray[i++] = mCellsTable[y, x] = new ColorCell(this, sColors[y, x], x, y);
                }
        }

        /// <summary>
        /// Compares only the four ARGB channels, unlike Color's == operator, which also compares
        /// whether a color is named.
        /// </summary>
        private bool EqualColors(Color c1, Color c2)
        {
            return c1.A == c2.A &&
                c1.R == c2.R &&
                c1.G == c2.G &&
                c1.B == c2.B;
        }

        /// <summary>
        /// Represents the color which is currently selected in grid.
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                if (mSelectedCell != -1)
                    return mCellsArray[mSelectedCell].Color;
                else
                    return Color.Empty;
            }
            set
            {
                // This is Color's own equality, so only Color.Empty itself clears the selection,
                // and other colors go on to the ARGB comparison below; clearing raises the event
                // only when a cell was selected.
                if (value == Color.Empty)
                {
                    if (mSelectedCell != -1)
                    {
                        mSelectedCell = -1;
                        if (SelectedColorChanged != null)
                            SelectedColorChanged(this, EventArgs.Empty);
                        Refresh();
                    }
                }
                else if ((mSelectedCell == -1) || (value.ToArgb() != mCellsArray[mSelectedCell].Color.ToArgb()))
                {
                    SetSelectedColor(value);
                    if (SelectedColorChanged != null)
                        SelectedColorChanged(this, EventArgs.Empty);
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Determines whether the collection of color stored in grid cells contains specified color.
        /// </summary>
        public bool HasColor(Color col)
        {
            // Compares ARGB values across all 64 cells, custom ones included, so a color stored
            // earlier by SetSelectedColor counts as present.
            int colorVal = col.ToArgb();
            for (int i = 0; i < mCellsArray.Length; i++)
                if (colorVal == mCellsArray[i].Color.ToArgb())
                    return true;
            return false;
        }

        private void SetSelectedColor(Color value) // selects a cell containing the color
        {
            //1) Scan predefined colors to see if color is there
            mSelectedCell = -1;
            int len = mCellsArray.Length;
            // The loop does not stop at the first match, so the last matching cell wins; while
            // custom cells are still white, selecting White picks the last white custom cell
            // rather than cell 0.
            for (int i = 0; i < len; i++)
                if (value.ToArgb() == mCellsArray[i].Color.ToArgb())
                    mSelectedCell = i;
            //2) If not predefined, remember the color in a manner depending on whether the last cell is white, and select its cell
            if (mSelectedCell == -1)
            {
                int whiteValue = Color.White.ToArgb();
                // A white last cell means the custom area still has a free slot, and the first
                // white cell from index 48 on takes the color; index 48 starts transparent, so the
                // first stored color goes to 49, the next to 50, and so on.
                if (mCellsArray[len - 1].Color.ToArgb() == whiteValue)
                {
                    for (int i = cPredefinedColorsCount; i < len; i++)
                        if (mCellsArray[i].Color.ToArgb() == whiteValue)
                        {
                            mCellsArray[i].Color = value;
                            mSelectedCell = i;
                            break;
                        }
                }
                else
                {
                    // With no white cell left, cells 49 to 63 each move one place toward index 48,
                    // dropping the color held at 48, and the new color goes into cell 63.
                    for (int i=cPredefinedColorsCount; i<len-1; i++)
                        mCellsArray[i].Color = mCellsArray[i + 1].Color;
                    mCellsArray[len - 1].Color = value;
                    mSelectedCell = len - 1;
                }
            }
        }



        /* User input handling */
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The brush starts empty and is recolored for each cell, so one brush serves all 64
            // fills.
            using (SolidBrush current = new SolidBrush(Color.Empty))
            {
                Border3DStyle[] borderMode = new Border3DStyle[] { 
                    Border3DStyle.Adjust,
                    Border3DStyle.Bump,
                    Border3DStyle.Etched,
                    Border3DStyle.Flat,
                    Border3DStyle.Raised,
                    Border3DStyle.RaisedInner,
                    Border3DStyle.RaisedOuter,
                    Border3DStyle.Sunken,
                    Border3DStyle.SunkenInner,
                    Border3DStyle.SunkenOuter
                };
                for (int i = 0; i < cPredefinedColorsCount; i++)
                {
                    ColorCell x = mCellsArray[i];
                    current.Color = x.Color;
                    e.Graphics.FillRectangle(current, x.Bounds);
                    // borderMode[7] is Border3DStyle.Sunken, which is drawn around every cell.
                    ControlPaint.DrawBorder3D(e.Graphics, x.Bounds, borderMode[7]);
                }
                using (TextureBrush tb = new TextureBrush(sTransparencyGrid))
                {
                    for (int i = cPredefinedColorsCount; i < mCellsArray.Length; i++)
                    {
                        ColorCell x = mCellsArray[i];
                        current.Color = x.Color;
                        // The checkerboard goes down first and the cell color is painted over it,
                        // so a partly or fully transparent color lets the pattern show through.
                        e.Graphics.FillRectangle(tb, x.Bounds);
                        e.Graphics.FillRectangle(current, x.Bounds);
                        ControlPaint.DrawBorder3D(e.Graphics, x.Bounds, borderMode[7]);
                    }
                }
                if (mSelectedCell != -1)
                {
                    Rectangle rect = mCellsArray[mSelectedCell].Bounds;
                    // The rectangle grows 2 pixels left and up, but since width and height grow by
                    // 3 it grows only 1 pixel right and down: bounds (52, 2, 21, 21) become (50,
                    // 0, 24, 24).
                    rect.X -= cSelectionRectangleInflation;
                    rect.Y -= cSelectionRectangleInflation;
                    rect.Width += cSelectionRectangleInflation + 1;
                    rect.Height += cSelectionRectangleInflation + 1;
                    ControlPaint.DrawFocusRectangle(e.Graphics, rect);
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A resize can arrive while the cells are not yet created, and the guard skips it;
            // otherwise every cell's bounds are recomputed from the new size before the repaint.
            if (mCellsArray != null)
                foreach (ColorCell x in mCellsArray)
                    x.UpdateBounds();
            Invalidate();

        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mMouseCell = GetColorCellIndex(e.Location); // whether it returns -1 or not
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (mMouseCell != -1)
            {
                int cell = GetColorCellIndex(e.Location);
                // A click selects only when press and release land on the same cell and that cell
                // is not already selected; it sets the index directly, so unlike the SelectedColor
                // setter it never changes the custom cells.
                if (mMouseCell == cell && mSelectedCell != mMouseCell)
                { // mouse down at same cell
                    mSelectedCell = mMouseCell;
                    if (SelectedColorChanged != null)
                        SelectedColorChanged(this, EventArgs.Empty);
                    Refresh(); // Because selection rectangle changed
                }
            }
        }

        /// <summary>
        /// Linear scan of the cell bounds; points in the gaps or margins match no cell and give -1.
        /// </summary>
        private int GetColorCellIndex(Point coordinates)
        {
            int len = mCellsArray.Length;
            for (int i=0; i<len; i++)
                if (mCellsArray[i].Bounds.Contains(coordinates))
                    return i;
            return -1;
        }
    }
}
