/*
 * Builds shared drawing resources once, at type initialization, and offers combo-box helpers. The
 * static constructor draws a checkerboard tile, a wider checker strip and a one-pixel-wide rainbow
 * strip, and creates fonts keyed by the combo height each gives. The button width is measured
 * through the Win32 GetComboBoxInfo call on a throwaway combo box, which the field initializer for
 * ComboButtonWidth does before the constructor body runs. A combo box's height is set by looking
 * up its font in that table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Weltalor.CustomControls
{
	internal static class Statics
	{
		// Summary:
		// Specifies the state of the combo box.
		private enum ComboBoxButtonState
		{
			// Summary:
			// The combo box is in its normal state.
			STATE_SYSTEM_NONE = 0,
			//
			// Summary:
			// The combo box is invisible and unavailable for use.
			STATE_SYSTEM_INVISIBLE = 32768,
			//
			// Summary:
			// The combo box is in a pressed state.
			STATE_SYSTEM_PRESSED = 8,
		}

		// Summary:
		// Defines the size and position of a rectangle.
		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int _Left;
			public int _Top;
			public int _Right;
			public int _Bottom;
		}

		// Summary:
		// Contains information about a combo box.
		[StructLayout(LayoutKind.Sequential)]
		private struct COMBOBOXINFO
		{
			public int cbSize;
			public RECT rcItem;
			public RECT rcButton;
			public ComboBoxButtonState buttonState;
			public IntPtr hwndCombo;
			public IntPtr hwndEdit;
			public IntPtr hwndList;
		}

		public static Bitmap Rainbow = null;
		public static Bitmap TransparencyImage = null;
		public static Bitmap TransparencyGrid = null;
		public static TextureBrush TransparencyBrush = null;
		/// <summary>
		/// A throw from the measurement here surfaces as a TypeInitializationException on first use
		/// of Statics.
		/// </summary>
		public static int ComboButtonWidth = GetComboBoxButtonWidth(ComboBoxStyle.DropDownList, FlatStyle.Popup) - 1;
		/// <summary>
		/// Indexed by desired combo height in pixels; only indices 15–19 are nonzero, so five fonts
		/// are created.
		/// </summary>
		private static float[] sFontSize = new float[]
		{
			0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f,
			0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 4.25f, 4.75f, 5.75f, 6.25f, 6.75f
		};
		private static Dictionary<int, Font> sFonts = new Dictionary<int, Font>(6);


		[DllImport("user32.dll")]
		private static extern bool GetComboBoxInfo(IntPtr hWnd, ref COMBOBOXINFO pcbi);

		static Statics()
		{
			// 16/2 = 8, so gray 8x8 squares fill the top-left and bottom-right quarters.
			TransparencyGrid = new Bitmap(16, 16);

			using (Graphics g = Graphics.FromImage(TransparencyGrid))
			{
				g.Clear(Color.White);

				var thirdSize = new Size(TransparencyGrid.Width / 2, TransparencyGrid.Height / 2);
				g.FillRectangle(Brushes.Gray, 0, 0, thirdSize.Width, thirdSize.Height);
				g.FillRectangle(Brushes.Gray, thirdSize.Width, thirdSize.Height, thirdSize.Width, thirdSize.Height);
			}

			TransparencyBrush = new TextureBrush(TransparencyGrid);

			// 13 tiles wide: 208x16 pixels, filled with the tiled checker brush.
			TransparencyImage = new Bitmap(13 * TransparencyGrid.Width, TransparencyGrid.Height);

			using (Graphics g = Graphics.FromImage(TransparencyImage))
			{
				g.FillRectangle(TransparencyBrush, 0, 0, TransparencyImage.Width, TransparencyImage.Height);
			}

			// Six segments of 255 steps give 1530 rows. From (255,0,0), green rises to yellow, red
			// falls to green, blue rises to cyan, green falls to blue, red rises to magenta, and
			// blue falls back to red. The step comes before SetPixel, so row 0 is (255,1,0). Each
			// channel stays within 0–255.
			Rainbow = new Bitmap(1, 1530);
			int[,] changeG =
			{
				{ 0, 1, 0 },
				{ -1,0, 0 },
				{ 0, 0, 1 },
				{ 0,-1, 0 },
				{ 1, 0, 0 },
				{ 0, 0,-1 },
			};

			int red = 255, green = 0, blue = 0;
			for (int part = 0; part < 6; part++)
			{
				for (int i = 0; i < 255; i++)
				{
					red += changeG[part, 0];
					green += changeG[part, 1];
					blue += changeG[part, 2];
					Rainbow.SetPixel(0, part * 255 + i, Color.FromArgb(red, green, blue));
				}
			}

			for (int i = 0; i < sFontSize.Length; i++)
			{
				if (sFontSize[i] > 0.0f)
					sFonts.Add(i, new Font(Control.DefaultFont.FontFamily, sFontSize[i]));
			}
		}


		/// <summary>
		/// Creates a combo box of the given styles to get a native handle, then returns the width
		/// of the button rectangle reported by Windows.
		/// </summary>
		public static int GetComboBoxButtonWidth(ComboBoxStyle cbStyle, FlatStyle cbFStyle)
		{
			var cbox = new ComboBox();
			cbox.DropDownStyle = cbStyle;
			cbox.FlatStyle = cbFStyle;

			var info = new COMBOBOXINFO();
			// Win32 requires cbSize to hold the structure size before the call.
			info.cbSize = Marshal.SizeOf(typeof(COMBOBOXINFO));
			try
			{
				GetComboBoxInfo(cbox.Handle, ref info);
			}
			catch (EntryPointNotFoundException)
			{
				// Mono has no user32: its combo box button is as wide as a vertical scroll bar.
				return SystemInformation.VerticalScrollBarWidth;
			}

			int buttonWidth = info.rcButton._Right - info.rcButton._Left;
			// A width of zero or less means the call returned nothing useful, so it throws instead
			// of returning it.
			if (buttonWidth <= 0)
				throw new Exception("Couldn't retrieve the ComboBox button width");
			return buttonWidth;
		}

		/// <summary>
		/// Same measurement for an existing combo box, but with no fallback when the entry point is
		/// missing.
		/// </summary>
		public static int GetComboBoxButtonWidth(ComboBox cBox)
		{
			var info = new COMBOBOXINFO();
			info.cbSize = Marshal.SizeOf(typeof(COMBOBOXINFO));
			GetComboBoxInfo(cBox.Handle, ref info);

			int buttonWidth = info.rcButton._Right - info.rcButton._Left;
			if (buttonWidth <= 0)
				throw new Exception("Couldn't retrieve the ComboBox button width");
			return buttonWidth;
		}

		public static Font GetFontForDesiredComboHeight(int desiredHeight)
		{
			Font res;
			if (!sFonts.TryGetValue(desiredHeight, out res))
				return null;
			return res;
		}

		/// <summary>
		/// Returns false and leaves the box unchanged for unsupported heights; otherwise it sets
		/// the font, then the height.
		/// </summary>
		public static bool TrySetComboBoxHeight(ComboBox cb, int height)
		{
			Font f = GetFontForDesiredComboHeight(height);
			if (f == null)
				return false;

			cb.Font = f;
			cb.Height = height;

			return true;
		}
	}	
}
