/*
 * Shows the selected color as a swatch beside a combo-style drop button, and opens a color-picker
 * popup when the button is pressed. One static popup container is shared by every picker. Each
 * picker positions the popup, seeds it with its color, shows it, and hooks the popup's
 * VisibleChanged; its handler unhooks itself and reads the color back on OK. SelectedColorChanged
 * fires from the property setter only when the ARGB value differs, but from the popup on every OK.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Weltalor.CustomControls.ColorPicker
{
	public class DropDownColorPicker : Control
	{
		private const int cPadding = 1;
		private const int cDefaultHeight = 21;

		/// <summary>
		/// Static, so all pickers share one popup; only one picker's handler should be attached at
		/// a time.
		/// </summary>
		private static ColorPickerTabbedDropDownContainer sColorPickerContainer = new ColorPickerTabbedDropDownContainer();
		/// <summary>
		/// A 19x19 checkerboard; 19/2 = 9, so gray 9x9 squares cover 0–8 and 9–17, and row and
		/// column 18 stay white.
		/// </summary>
		private static Bitmap sTransparencyGrid = null;
		private static TextureBrush sTranparencyBrush = null;
		/// <summary>
		/// Read once from Statics; the default width adds 40 pixels of swatch to the button.
		/// </summary>
		private static int cButtonWidth = Statics.ComboButtonWidth;
		private static int cDefaultWidth = cButtonWidth + 40;

		/// <summary>
		/// Toggles between Normal and Pushed on mouse down; Pushed means the popup is open.
		/// </summary>
		private ButtonState mState;
		/// <summary>
		/// True while the cursor is over the control, and kept true while the popup is open, which
		/// darkens the background.
		/// </summary>
		private bool mHot = false;

		static DropDownColorPicker()
		{
			sTransparencyGrid = new Bitmap(19, 19);
			using (Graphics g = Graphics.FromImage(sTransparencyGrid))
			{
				g.Clear(Color.White);

				var thirdSize = new Size(sTransparencyGrid.Width / 2, sTransparencyGrid.Height / 2);
				g.FillRectangle(Brushes.Gray, 0, 0, thirdSize.Width, thirdSize.Height);
				g.FillRectangle(Brushes.Gray, thirdSize.Width, thirdSize.Height, thirdSize.Width, thirdSize.Height);
			}
			sTranparencyBrush = new TextureBrush(sTransparencyGrid);
		}


		public event EventHandler SelectedColorChanged;


		public int SpecialIndex
		{
			get;
			set;
		}

		public Color SelectedColor
		{
			get { return mSelectedColor; }
			set
			{
				// Comparing ARGB values makes a named color and an ARGB-built color with the same
				// channels count as equal, so no event fires.
				if (value.ToArgb() != mSelectedColor.ToArgb())
				{
					mSelectedColor = value;
					Invalidate();

					if (SelectedColorChanged != null)
						SelectedColorChanged(this, EventArgs.Empty);
				}
			}
		}
		private Color mSelectedColor = Color.Tan;


		public DropDownColorPicker()
		{
			DoubleBuffered = true;
			BackColor = SystemColors.Window;
		}

		private void DrawColorRect(Graphics g, Rectangle rect)
		{
			// Color.Empty has ARGB 0, so a color of ARGB 0 is drawn as the "no color" pink with a
			// cross.
			if (mSelectedColor.ToArgb() != Color.Empty.ToArgb())
			{
				// For translucent colors, the checkerboard is painted first so the alpha shows
				// over it.
				if (mSelectedColor.A != 255)
					g.FillRectangle(sTranparencyBrush, rect);
				using (var mBrush = new SolidBrush(mSelectedColor))
					g.FillRectangle(mBrush, rect);
			}
			else
			{
				using (var mBrush = new SolidBrush(Color.FromArgb(255, 192, 255)))
					g.FillRectangle(mBrush, rect);
				using (var pen = new Pen(Color.Black, 2.0f))
				{
					// The smoothing mode is saved and restored so the anti-aliased cross doesn't
					// change later drawing on this Graphics.
					var mode = g.SmoothingMode;
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Bottom);
					g.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Top);
					g.SmoothingMode = mode;
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Example: Width 60, Height 21 and a button width of 16 give btnX = 43, a swatch 41
			// wide and both rects 19 high.
			int textY = cPadding;
			int btnX = Width - cButtonWidth - cPadding;
			int txtX = cPadding;
			int txtWidth = btnX - txtX - cPadding;
			int txtHeight = Height - cPadding - cPadding;
			var txtRect = new Rectangle(txtX, textY, txtWidth, txtHeight);
			var btnRect = new Rectangle(btnX, textY, cButtonWidth, txtHeight);
			ControlPaint.DrawComboButton(e.Graphics, btnRect, mState | ButtonState.Flat);
			ControlPaint.DrawBorder(e.Graphics, btnRect, SystemColors.Control, ButtonBorderStyle.Solid);
			DrawColorRect(e.Graphics, txtRect);
			// The focus rectangle sits 1 pixel inside the swatch; the focus overrides invalidate
			// so it is drawn or erased.
			if (Focused)
				ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(txtRect, -1, -1));
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (mHot)
			{
				e.Graphics.Clear(ControlPaint.Dark(BackColor, 0.1f));
			}
			else
				e.Graphics.Clear(BackColor);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// A mouse down while Pushed only returns to Normal and doesn't open the popup again.
			mState =                             mState ==          ButtonState.Pushed ? ButtonState.Normal : ButtonState.Pushed;
			// Refresh paints the pressed button at once, before Show.
			Refresh();

			if (mState == ButtonState.Pushed)
			{
				SetContainerPosition();
				sColorPickerContainer.SelectedColor = mSelectedColor;
				sColorPickerContainer.Show();
				// The handler detaches itself, so subscriptions don't pile up over repeated
				// openings.
				sColorPickerContainer.VisibleChanged += sColorPickerContainer_VisibleChanged;
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			mHot = true;
			Refresh();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// While the popup is open the hot look stays on; the popup handler clears it later.
			if (mState != ButtonState.Pushed)
			{
				mHot = false;
				Refresh();
			}
		}

		protected override Size DefaultSize
		{
			get
			{
				return new Size(cDefaultWidth, cDefaultHeight);
			}
		}

		private void SetContainerPosition()
		{
			var p = Point.Empty;

			var left = PointToScreen(new Point(0, 0));
			// Example: top at screen Y 700, Height 21 and popup height 200 give bottom 720; 920
			// exceeds a 768 screen bottom, so Y = 500, above.
			var bottom = left.Y + Height - 1;
			var right = left.X + Width - 1;
			var screen = Screen.FromControl(this);

			// position the container below if there's room, otherwise position it above
			if (bottom + sColorPickerContainer.Height > screen.Bounds.Bottom)
				p.Y = left.Y - sColorPickerContainer.Height;
			else
				p.Y = left.Y + Height;

			// position the container to the left if there's room, otherwise position it right
			if (right - sColorPickerContainer.Width < screen.Bounds.Left)
				p.X = left.X;
			else
				p.X = left.X + Width - sColorPickerContainer.Width;

			sColorPickerContainer.Location = p;
		}
		
		/// <summary>
		/// Resets the state and reports the popup's result; Focus returns the keyboard focus to
		/// this picker.
		/// </summary>
		private void sColorPickerContainer_VisibleChanged(object sender, EventArgs e)
		{
			sColorPickerContainer.VisibleChanged -= sColorPickerContainer_VisibleChanged;

			if (!IsMouseInsideControl())
				mHot = false;

			mState = ButtonState.Normal;
			if (sColorPickerContainer.DialogResult == DialogResult.OK)
			{
				// Set on the field, not through the property, so the event fires on OK even when
				// the color is unchanged.
				mSelectedColor = sColorPickerContainer.SelectedColor;
				if (SelectedColorChanged != null)
					SelectedColorChanged(this, EventArgs.Empty);
			}

			Focus();
			Refresh();
		}

		private bool IsMouseInsideControl()
		{
			// The cursor is mapped to client coordinates and tested against the client-size
			// rectangle from the origin.
			var loc = PointToClient(Cursor.Position);
			return (new Rectangle(new Point(0, 0), this.Size)).Contains(loc);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}
	}
}
