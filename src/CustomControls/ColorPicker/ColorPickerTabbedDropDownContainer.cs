/*
 * Holds one chosen colour for a borderless, topmost drop-down that offers a palette grid and an
 * HSVA picker on two tabs. A grid click picks at once, while the HSVA tab waits for its button.
 * Pick stores the colour, sets OK and hides the form; losing focus hides it with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Weltalor.CustomControls.ColorPicker
{
	/// <summary>
	/// The drop-down of DropDownColorPicker: a borderless window with the colour grid and the HSVA
	/// picker on two tabs. DialogResult is OK when a colour was picked; either way it hides.
	/// </summary>
	internal class ColorPickerTabbedDropDownContainer : Form
	{
		private TabControl tabControl;
		private TabPage tabGrid;
		private TabPage tabHSVA;
		private ColorPickerGrid colorPickerGrid;
		private ColorPickerHSVA colorPickerHSVA;
		private Button btnOK;

		private Color mSelectedColor;
		/// <summary>
		/// True only while the SelectedColor setter pushes a colour into both pickers, so the
		/// grid's change event is not taken as a user pick.
		/// </summary>
		private bool mSettingColor;

		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabGrid = new System.Windows.Forms.TabPage();
			this.tabHSVA = new System.Windows.Forms.TabPage();
			this.colorPickerGrid = new ColorPickerGrid();
			this.colorPickerHSVA = new ColorPickerHSVA();
			this.btnOK = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.SuspendLayout();

			this.tabControl.Controls.Add(this.tabGrid);
			this.tabControl.Controls.Add(this.tabHSVA);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Name = "tabControl";

			this.tabGrid.Controls.Add(this.colorPickerGrid);
			this.tabGrid.Name = "tabGrid";
			this.tabGrid.Text = "Палитра";

			this.tabHSVA.Controls.Add(this.colorPickerHSVA);
			this.tabHSVA.Controls.Add(this.btnOK);
			this.tabHSVA.Name = "tabHSVA";
			this.tabHSVA.Text = "HSVA";

			this.colorPickerGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.colorPickerGrid.Name = "colorPickerGrid";
			this.colorPickerGrid.SelectedColorChanged += new System.EventHandler(this.colorPickerGrid_SelectedColorChanged);

			this.colorPickerHSVA.Dock = System.Windows.Forms.DockStyle.Fill;
			this.colorPickerHSVA.Name = "colorPickerHSVA";

			this.btnOK.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "Добре";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

			this.ClientSize = new System.Drawing.Size(220, 230);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ColorPickerTabbedDropDownContainer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.tabControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public ColorPickerTabbedDropDownContainer()
		{
			InitializeComponent();
		}

		public Color SelectedColor
		{
			get { return mSelectedColor; }
			set
			{
				mSelectedColor = value;
				mSettingColor = true;
				colorPickerGrid.SelectedColor = value;
				colorPickerHSVA.SelectedColor = value;
				mSettingColor = false;
			}
		}

		private void Pick(Color color)
		{
			mSelectedColor = color;
			DialogResult = DialogResult.OK;
			Hide();
		}

		private void colorPickerGrid_SelectedColorChanged(object sender, EventArgs e)
		{
			if (!mSettingColor && colorPickerGrid.SelectedColor != Color.Empty)
				Pick(colorPickerGrid.SelectedColor);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Pick(colorPickerHSVA.SelectedColor);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// Each showing starts from None, so a result left over from the last opening is never
			// read again.
			if (Visible)
				DialogResult = DialogResult.None;
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// A click elsewhere closes the drop-down without a pick.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			// If Pick has already hidden the form, this guard keeps its OK from being replaced
			// with Cancel.
			if (Visible)
			{
				DialogResult = DialogResult.Cancel;
				Hide();
			}
		}
	}
}
