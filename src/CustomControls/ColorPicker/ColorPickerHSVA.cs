/*
 * An HSV colour picker with an opacity slider, built from three picture boxes: a vertical hue
 * strip on the left, a saturation/value square to its right and a horizontal opacity strip
 * underneath. Mouse drags on a box change one part of the hue, saturation, value and alpha state
 * held in mCurrentSelection and mCurrentAlphaCoef. Each change repaints the affected boxes, then
 * rebuilds the selected colour by reading the pixel under the marker in the square's bitmap.
 * Setting SelectedColor from outside goes the other way, converting RGB back to HSV once the
 * control has loaded. ResizeStuff lays out the boxes and rebuilds the bitmap, and must run only
 * after the constructor assigns the strip images, because the square's base colour is read from
 * the hue image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Weltalor.CustomControls.ColorPicker
{
    internal class ColorPickerHSVA : UserControl
    {
        /// <summary>
        /// Fractions of the control's width and height given to the saturation/value square. The
        /// leftover left strip holds the hue slider and the leftover bottom strip holds the opacity
        /// slider.
        /// </summary>
        private const float cBigColorRectangleWidthPercent = 0.9f;
        private const float cBigColorRectangleHeightPercent = 0.9f;
        /// <summary>
        /// Marker size in pixels. The drawing code halves it with integer division, so each
        /// triangle reaches 5 pixels in from its edge.
        /// </summary>
        private const int cSelectionTriangleSize = 11;

        /// <summary>
        /// Raised by the public setter and by every drag that changes hue, saturation/value or
        /// opacity.
        /// </summary>
        public event EventHandler SelectedColorChanged;

        private Color mSelectedColor = Color.Empty;
        public Color SelectedColor
        {
            get { return mSelectedColor; }
            set
            {
                if (mSelectedColor != value)
                {
                    mSelectedColor = value;
                    this.Refresh();

                    if (SelectedColorChanged != null)
                        SelectedColorChanged(this, EventArgs.Empty);

                    // mLoaded stays false until OnLoad has run ResizeStuff, which does the same
                    // RGB-to-HSV conversion itself.
                    if (mLoaded)
                        UpdateControlSelections();

                    // The bitmap exists only after the first layout, so before that only the
                    // stored colour changes.
                    if (mBigColorRectangleBmp != null)
                    {
                        RepaintBigColorRect();
                        pBAlphaPicker.Refresh();
                        pBRainbow.Refresh();
                    }
                }
            }
        }

        private Color CurrentRainbowColor
        {
            get
            {
                // Samples column 0 of the unscaled hue image, mapping 0 to 360 degrees onto its
                // rows; with a 361-row image, hue 180 reads row 180. The box stretches this image,
                // so the box height plays no part here.
                return ((Bitmap)pBRainbow.BackgroundImage).GetPixel(0, (int)((mCurrentSelection.H) * (pBRainbow.BackgroundImage.Height - 1) / 360));
            }
        }

        private Color CurrentBigColorRectangleColor
        {
            get
            {
                Point coords = CurrentSampleCoords;
                // The pixel under the marker is the colour. Because the bitmap is exactly the
                // square's size, coordinates from CurrentSampleCoords fall inside it.
                return mBigColorRectangleBmp.GetPixel(coords.X, coords.Y);
            }
        }

        private byte CurrentAlpha
        {
            // Rounds the 0 to 1 coefficient to a byte: 0.5 gives 127.5, which Math.Round takes to
            // the even value 128.
            get { return (byte)Math.Round(mCurrentAlphaCoef * 255); }
        }

        private float mCurrentAlphaCoef;
        /// <summary>
        /// Hue in degrees from 0 to 360, with saturation and value from 0 to 1. The markers are
        /// drawn from this state, not from mSelectedColor.
        /// </summary>
        private HSV mCurrentSelection;
        private enum MouseActionState
        {
            Inactive,
            Rainbow,
            Alpha,
            BigColor
        }
        /// <summary>
        /// Records which box owns the current drag. A press starts a drag only while Inactive, and
        /// only the release on that same box ends it, so one slider moves at a time.
        /// </summary>
        private MouseActionState mCurrentAction = MouseActionState.Inactive;
        /// <summary>
        /// Client-area rectangles set by ResizeStuff; together they tile the whole control without
        /// gaps.
        /// </summary>
        private Rectangle rectBigColorArea;
        private Rectangle rectVerticalColorSlider;
        private Rectangle rectTransparencyGrid;
        private bool mLoaded = false;
        /// <summary>
        /// Owned by this control: replaced on every layout and disposed in Dispose.
        /// </summary>
        private Bitmap mBigColorRectangleBmp = null;

        private float CurrentHue
        {
            get { return mCurrentSelection.H; }
            set
            {
                if (mCurrentSelection.Hue != value)
                {
                    mCurrentSelection.Hue = value;
                    pBRainbow.Refresh();
                    // A new hue recolours the whole square and the opacity gradient. The bitmap
                    // must be repainted before UpdateSelectedColor, which reads its pixel.
                    RepaintBigColorRect();
                    pBAlphaPicker.Refresh();
                    UpdateSelectedColor();
                }
            }
        }

        private Point CurrentSampleCoords
        {
            get
            {
                // Saturation runs left to right and value top to bottom over the square's pixel
                // range. S = 1 and V = 0.25 on a 270-pixel square give (269, 202), since 0.75 ×
                // 269 = 201.75.
                return new Point((int)Math.Round(mCurrentSelection.S * (rectBigColorArea.Width - 1)),
                    (int)Math.Round((1 - mCurrentSelection.V) * (rectBigColorArea.Height - 1)));
            }
            set
            {
                if (CurrentSampleCoords != value)
                {
                    // Inverse mapping, in float to avoid integer division: x = 269 on a 270-wide
                    // square gives S = 1. Only the marker moves, so the bitmap is not redrawn, but
                    // the opacity strip's gradient takes the new colour.
                    mCurrentSelection.S = value.X / (rectBigColorArea.Width - 1f);
                    mCurrentSelection.V = 1 - value.Y / (rectBigColorArea.Height - 1f);

                    pBBigColorRect.Refresh();
                    pBAlphaPicker.Refresh();
                    UpdateSelectedColor();
                }
            }
        }

        private float CurrentAlphaCoef
        {
            get { return mCurrentAlphaCoef; }
            set
            {
                if (mCurrentAlphaCoef != value)
                {
                    mCurrentAlphaCoef = value;
                    pBAlphaPicker.Refresh();

                    UpdateSelectedColor();
                }
            }
        }

        private void UpdateSelectedColor()
        {
            // Writes the field rather than the property, so the HSV state is not re-derived from
            // the pixel. That conversion gives hue 0 for black or grey, which would move the hue
            // marker.
            mSelectedColor = Color.FromArgb(CurrentAlpha, CurrentBigColorRectangleColor);

            if (SelectedColorChanged != null)
                SelectedColorChanged(this, EventArgs.Empty);
        }

        private void UpdateControlSelections()
        {
            // Brings the sliders in line with mSelectedColor. An empty colour has all channels at
            // 0, so hue, saturation, value and alpha all become 0.
            HSV hsvState = RGB2HSV(mSelectedColor);
            mCurrentSelection = hsvState;
            mCurrentAlphaCoef = mSelectedColor.A / 255.0f;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The first layout sets the selections from SelectedColor, places the boxes and builds
            // the square's bitmap. Only after this may the setter re-derive HSV.
            ResizeStuff();
            mLoaded = true;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Mono scales the control inside InitializeComponent, before the constructor has set
            // the images that ResizeStuff reads.
            if (pBRainbow.BackgroundImage != null)
                ResizeStuff();
        }

        /// <summary>
        /// HSV is set before the square is built because RepaintBigColorRect reads the hue image at
        /// the current hue. Each resize also rebuilds the square's bitmap at the new size.
        /// </summary>
        private void ResizeStuff()
        {
            int bigColorRectangleWidth = (int)Math.Round(Width * cBigColorRectangleWidthPercent);
            int bigColorRectangleHeight = (int)Math.Round(Height * cBigColorRectangleHeightPercent);

            // For a 300 by 300 control: square (30, 0, 270, 270), hue strip (0, 0, 30, 270),
            // opacity strip (0, 270, 300, 30).
            rectBigColorArea = new Rectangle(Width - bigColorRectangleWidth, 0, bigColorRectangleWidth, bigColorRectangleHeight);
            rectVerticalColorSlider = new Rectangle(0, 0, rectBigColorArea.Left, rectBigColorArea.Height);
            rectTransparencyGrid = new Rectangle(0, rectBigColorArea.Bottom, Width, Height - bigColorRectangleHeight);

            UpdateControlSelections();
            SetControlRectangle(pBRainbow, rectVerticalColorSlider);
            InitBigColorRectangle();
            SetControlRectangle(pBAlphaPicker, rectTransparencyGrid);
        }

        public ColorPickerHSVA()
        {
            InitializeComponent();
            // These images must be in place before ResizeStuff runs, since it reads the hue image.
            pBRainbow.BackgroundImage = Statics.Rainbow;
            pBAlphaPicker.BackgroundImage = Statics.TransparencyImage;
        }

        /// <summary>
        /// Neither the surface nor the background of the control itself is drawn. After layout, the
        /// three picture boxes cover its whole client area.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void DrawBigColorRectangle(Graphics gr, RectangleF rect)
        {
            gr.FillRectangle(Brushes.Red, rect);
            LinearGradientBrush whiteToTransparentWhiteGradientBrush = new LinearGradientBrush(rect,
                Color.FromArgb(255, 255, 255, 255), Color.FromArgb(0, 255, 255, 255), LinearGradientMode.Horizontal);
            gr.FillRectangle(whiteToTransparentWhiteGradientBrush, rect);
            LinearGradientBrush whiteToBlackGradientBrush = new LinearGradientBrush(rect,
                Color.FromArgb(0, 0, 0, 0), Color.FromArgb(255, 0, 0, 0), LinearGradientMode.Vertical);
            gr.FillRectangle(whiteToBlackGradientBrush, rect);
        }

        private static Color ColorFromArgb(float r, float g, float b)
        {
            return Color.FromArgb((int)r, (int)g, (int)b);
        }

        private static Color HSV2RGB(float Hue, float Sat, float Value)
        {
            float chroma = Value * Sat;
            float hueSector = Hue / 60f;
            float secondary = chroma * (1 - Math.Abs(hueSector % 2 - 1));

            float r, g, b;
            switch ((int)Math.Floor(hueSector))
            {
                case 0:
                    r = chroma;
                    g = secondary;
                    b = 0;
                    break;
                case 1:
                    r = secondary;
                    g = chroma;
                    b = 0;
                    break;
                case 2:
                    r = 0;
                    g = chroma;
                    b = secondary;
                    break;
                case 3:
                    r = 0;
                    g = secondary;
                    b = chroma;
                    break;
                case 4:
                    r = secondary;
                    g = 0;
                    b = chroma;
                    break;
                case 5:
                    r = chroma;
                    g = 0;
                    b = secondary;
                    break;
                default:
                    r = g = b = 0;
                    break;
            }

            return Color.FromArgb((int)r, (int)g, (int)b);
        }

        /// <summary>
        /// Converts to hue in degrees, with saturation and value from 0 to 1. For (255, 0, 128),
        /// red is the maximum and g &lt; b, so hue = 60 × (0 − 0.502) + 360 ≈ 329.9, with
        /// saturation 1 and value 1. Grey gives hue 0, and black skips the division with saturation
        /// 0.
        /// </summary>
        private static HSV RGB2HSV(Color color)
        {
            float r = color.R / 255.0f;
            float g = color.G / 255.0f;
            float b = color.B / 255.0f;

            float min = Math.Min(r, Math.Min(g, b));
            float max = Math.Max(r, Math.Max(g, b));

            float h;
            if (max == min)
                h = 0;
            else if (max == r)
                h = (g >= b) ? (60 * (g - b) / (max - min) + 0) : (60 * (g - b) / (max - min) + 360);
            else if (max == g)
                h = 60 * (b - r) / (max - min) + 120;
            else
                h = 60 * (r - g) / (max - min) + 240;

            float s;
            if (max == 0)
                s = 0;
            else
                s = 1 - (min / max);

            float v = max;
            return new HSV(h, s, v);
        }

        private static void SetControlRectangle(Control control, Rectangle rect)
        {
            control.Location = rect.Location;
            control.Size = rect.Size;
        }

        private void pBRainbow_Paint(object sender, PaintEventArgs e)
        {
            // Maps hue onto the box's rows: hue 180 on a 270-pixel box gives 180 × 269 / 360 =
            // 134.5, which rounds to even 134. The two triangles point in from the left and right
            // edges at that row.
            int selectionY = (int)Math.Round(mCurrentSelection.Hue * (pBRainbow.Height - 1) / 360.0f);

            Point leftUp = new Point(0, selectionY - cSelectionTriangleSize / 2);
            Point leftDown = new Point(0, selectionY + cSelectionTriangleSize / 2);
            Point right = new Point(cSelectionTriangleSize / 2, selectionY);
            e.Graphics.FillPolygon(Brushes.Black, new Point[] { leftUp, leftDown, right });

            Point rightUp = new Point(pBRainbow.Width, selectionY - cSelectionTriangleSize / 2);
            Point rightDown = new Point(pBRainbow.Width, selectionY + cSelectionTriangleSize / 2);
            Point left = new Point(pBRainbow.Width - cSelectionTriangleSize / 2, selectionY);
            e.Graphics.FillPolygon(Brushes.Black, new Point[] { rightUp, rightDown, left });
        }

        private void pBRainbow_MouseDown(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.Inactive)
            {
                // A press lands inside the box, so rows 0 to Height − 1 give 0 to 360 degrees
                // without clamping.
                CurrentHue = e.Y * 360f / (pBRainbow.Height - 1);
                mCurrentAction = MouseActionState.Rainbow;
            }
        }

        private void pBRainbow_MouseMove(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.Rainbow)
            {
                // The press captures the mouse, so moves beyond the box still arrive here.
                // Clamping keeps hue in range: y = −5 gives 0, and y = 300 on a 270-pixel box
                // gives 360.
                CurrentHue = (Math.Min(Math.Max(0, e.Y), (pBRainbow.Height - 1))) * 360f / (pBRainbow.Height - 1);
            }
        }

        private void pBRainbow_MouseUp(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.Rainbow)
            {
                mCurrentAction = MouseActionState.Inactive;
            }
        }

        private void InitBigColorRectangle()
        {
            SetControlRectangle(pBBigColorRect, rectBigColorArea);

            if (mBigColorRectangleBmp != null)
                mBigColorRectangleBmp.Dispose();
            // The bitmap matches the box, which matches rectBigColorArea, so pixel reads at
            // CurrentSampleCoords stay in bounds.
            mBigColorRectangleBmp = new Bitmap(pBBigColorRect.Width, pBBigColorRect.Height);
            RepaintBigColorRect();
        }

        private void RepaintBigColorRect()
        {
            // Layers three fills. First the pure hue, then white fading to transparent left to
            // right so saturation rises rightward, then transparent fading to black top to bottom
            // so value falls downward. This matches the mapping in CurrentSampleCoords.
            using (Graphics gr = Graphics.FromImage(mBigColorRectangleBmp))
            {
                Rectangle rect = pBBigColorRect.DisplayRectangle;

                gr.Clear(CurrentRainbowColor);
                using (LinearGradientBrush whiteToTransparentWhiteGradientBrush = new LinearGradientBrush(rect,
                    Color.FromArgb(255, 255, 255, 255), Color.FromArgb(0, 255, 255, 255), LinearGradientMode.Horizontal))
                    gr.FillRectangle(whiteToTransparentWhiteGradientBrush, rect);
                using (LinearGradientBrush whiteToBlackGradientBrush = new LinearGradientBrush(rect,
                    Color.FromArgb(0, 0, 0, 0), Color.FromArgb(255, 0, 0, 0), LinearGradientMode.Vertical))
                    gr.FillRectangle(whiteToBlackGradientBrush, rect);
            }

            pBBigColorRect.Refresh();
        }

        private void pBBigColorRect_Paint(object sender, PaintEventArgs e)
        {
            // The bitmap is drawn at 1:1. The 6-pixel marker is a 3-pixel white ring under a
            // 1-pixel black one, so it shows on both light and dark areas.
            e.Graphics.DrawImageUnscaled(mBigColorRectangleBmp, 0, 0);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            using (Pen outerPen = new Pen(Color.White, 3), innerPen = new Pen(Color.Black, 1))
            {
                Point sampleCoords = CurrentSampleCoords;
                e.Graphics.DrawEllipse(outerPen, sampleCoords.X - 3, sampleCoords.Y - 3, 6, 6);
                e.Graphics.DrawEllipse(innerPen, sampleCoords.X - 3, sampleCoords.Y - 3, 6, 6);
            }
        }

        private void pBBigColorRect_MouseDown(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.Inactive)
            {
                // The press point lies in the box and is used as is; the setter turns it into
                // saturation and value.
                CurrentSampleCoords = e.Location;
                mCurrentAction = MouseActionState.BigColor;
            }
        }

        private void pBBigColorRect_MouseMove(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.BigColor)
            {
                // Clamped for captured drags past the edges, because the colour is read from the
                // bitmap at this point.
                int x = Math.Min(Math.Max(0, e.X), (pBBigColorRect.Width - 1));
                int y = Math.Min(Math.Max(0, e.Y), (pBBigColorRect.Height - 1));
                CurrentSampleCoords = new Point(x, y);
            }
        }

        private void pBBigColorRect_MouseUp(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.BigColor)
            {
                mCurrentAction = MouseActionState.Inactive;
            }
        }

        private void pBAlphaPicker_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = pBAlphaPicker.DisplayRectangle;
            // Fades from the current colour at zero alpha to the same colour fully opaque, drawn
            // over the strip's background image.
            using (LinearGradientBrush transparentToColorGradientBrush = new LinearGradientBrush(rect, Color.FromArgb(0, CurrentBigColorRectangleColor), CurrentBigColorRectangleColor, LinearGradientMode.Horizontal))
                e.Graphics.FillRectangle(transparentToColorGradientBrush, rect);

            // Marker x comes from the 0 to 1 coefficient: 1 on a 300-pixel strip gives 299. One
            // triangle points down from the top edge and one points up from the bottom edge.
            int selectionX = (int)Math.Round(mCurrentAlphaCoef * (pBAlphaPicker.Width - 1));

            Point topLeft = new Point(selectionX - cSelectionTriangleSize / 2 + 1, 0);
            Point topRight = new Point(selectionX + cSelectionTriangleSize / 2, 0);
            Point center = new Point(selectionX, cSelectionTriangleSize / 2);

            e.Graphics.FillPolygon(Brushes.Black, new Point[] { topLeft, topRight, center });

            Point bottomLeft = new Point(selectionX - cSelectionTriangleSize / 2, pBAlphaPicker.Height);
            Point bottomRight = new Point(selectionX + cSelectionTriangleSize / 2 + 1, pBAlphaPicker.Height);
            Point centerFlipped = new Point(selectionX, pBAlphaPicker.Height - cSelectionTriangleSize / 2 - 1);

            e.Graphics.FillPolygon(Brushes.Black, new Point[] { bottomRight, bottomLeft, centerFlipped });
        }

        private void pBAlphaPicker_MouseDown(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.Inactive)
            {
                // Float division gives 0 at x = 0 and 1 at the last column.
                CurrentAlphaCoef = e.X / (pBAlphaPicker.Width - 1f);
                mCurrentAction = MouseActionState.Alpha;
            }
        }

        private void pBAlphaPicker_MouseMove(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.Alpha)
            {
                // Clamped as on the hue strip, since captured moves can fall outside the strip.
                CurrentAlphaCoef = (Math.Min(Math.Max(0, e.X), pBAlphaPicker.Width - 1)) / (pBAlphaPicker.Width - 1f);
            }
        }

        private void pBAlphaPicker_MouseUp(object sender, MouseEventArgs e)
        {
            if (mCurrentAction == MouseActionState.Alpha)
            {
                mCurrentAction = MouseActionState.Inactive;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private PictureBox pBRainbow;
        private PictureBox pBAlphaPicker;
        private PictureBox pBBigColorRect;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Releases the square's bitmap, which this control creates and owns.
            if (disposing && mBigColorRectangleBmp != null)
                mBigColorRectangleBmp.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pBRainbow = new System.Windows.Forms.PictureBox();
            this.pBAlphaPicker = new System.Windows.Forms.PictureBox();
            this.pBBigColorRect = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pBRainbow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBAlphaPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBBigColorRect)).BeginInit();
            this.SuspendLayout();
            // 
            // pBRainbow
            // 
            this.pBRainbow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pBRainbow.Location = new System.Drawing.Point(0, 0);
            this.pBRainbow.Name = "pBRainbow";
            this.pBRainbow.Size = new System.Drawing.Size(33, 243);
            this.pBRainbow.TabIndex = 0;
            this.pBRainbow.TabStop = false;
            this.pBRainbow.Paint += new System.Windows.Forms.PaintEventHandler(this.pBRainbow_Paint);
            this.pBRainbow.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pBRainbow_MouseDown);
            this.pBRainbow.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pBRainbow_MouseMove);
            this.pBRainbow.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pBRainbow_MouseUp);
            // 
            // pBAlphaPicker
            // 
            this.pBAlphaPicker.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pBAlphaPicker.Location = new System.Drawing.Point(0, 242);
            this.pBAlphaPicker.Name = "pBAlphaPicker";
            this.pBAlphaPicker.Size = new System.Drawing.Size(276, 30);
            this.pBAlphaPicker.TabIndex = 0;
            this.pBAlphaPicker.TabStop = false;
            this.pBAlphaPicker.Paint += new System.Windows.Forms.PaintEventHandler(this.pBAlphaPicker_Paint);
            this.pBAlphaPicker.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pBAlphaPicker_MouseDown);
            this.pBAlphaPicker.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pBAlphaPicker_MouseMove);
            this.pBAlphaPicker.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pBAlphaPicker_MouseUp);
            // 
            // pBBigColorRect
            // 
            this.pBBigColorRect.BackColor = System.Drawing.Color.Black;
            this.pBBigColorRect.Location = new System.Drawing.Point(50, 23);
            this.pBBigColorRect.Name = "pBBigColorRect";
            this.pBBigColorRect.Size = new System.Drawing.Size(77, 68);
            this.pBBigColorRect.TabIndex = 1;
            this.pBBigColorRect.TabStop = false;
            this.pBBigColorRect.Paint += new System.Windows.Forms.PaintEventHandler(this.pBBigColorRect_Paint);
            this.pBBigColorRect.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pBBigColorRect_MouseDown);
            this.pBBigColorRect.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pBBigColorRect_MouseMove);
            this.pBBigColorRect.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pBBigColorRect_MouseUp);
            // 
            // ColorPicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pBRainbow);
            this.Controls.Add(this.pBAlphaPicker);
            this.Controls.Add(this.pBBigColorRect);
            this.Name = "ColorPicker";
            ((System.ComponentModel.ISupportInitialize)(this.pBRainbow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBAlphaPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBBigColorRect)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Hue, saturation and value, with the named properties aliasing the short fields; the code
        /// above uses both spellings.
        /// </summary>
        private struct HSV
        {
            public float H;
            public float S;
            public float V;
            public float Hue { get { return H; } set { H = value; } }
            public float Saturation { get { return S; } set { S = value; } }
            public float Value { get { return V; } set { V = value; } }
            public HSV(float h, float s, float v) { H = h; S = s; V = v; }
            public HSV(HSV hsv) { this = hsv; }
        }
    }
}
