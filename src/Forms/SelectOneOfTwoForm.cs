/*
 * A modal WinForms dialog that asks the user to pick a blue option, a red option or both, with a
 * cancel button. Callers open it through ShowDialog_Intersection or ShowDialog_Tangent, which
 * clear the selection, set a localized title and show the form modally. Checking any radio button
 * sets DialogResult to OK and hides the form, so a single click is the answer. The caller then
 * reads SelectedRadio to get 1, 2 or 3.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Weltalor.Forms
{
    /// <summary>
    /// When a line intersects a circle, there are two intersection points
    /// This dialog window ask the user to choose one of the points
    /// (in the case of circles and arcs these are also tangent lines)
    /// </summary>
    public class SelectOneOfTwoForm : Form
    {
        private IContainer components;
        private RadioButton radioBBlue;
        private RadioButton radioBRed;
        private Button button1;
        private RadioButton radioBBoth;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.radioBBlue = new System.Windows.Forms.RadioButton();
            this.radioBRed = new System.Windows.Forms.RadioButton();
            this.radioBBoth = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.radioBBlue.AutoSize = true;
            this.radioBBlue.CheckAlign = System.Drawing.ContentAlignment.TopCenter;
            this.radioBBlue.FlatAppearance.BorderColor = System.Drawing.Color.Yellow;
            this.radioBBlue.FlatAppearance.BorderSize = 4;
            this.radioBBlue.FlatAppearance.CheckedBackColor = System.Drawing.Color.Red;
            this.radioBBlue.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Blue;
            this.radioBBlue.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Lime;
            this.radioBBlue.ForeColor = System.Drawing.Color.Blue;
            this.radioBBlue.Location = new System.Drawing.Point(12, 12);
            this.radioBBlue.Name = "radioBBlue";
            this.radioBBlue.Size = new System.Drawing.Size(47, 30);
            this.radioBBlue.TabIndex = 1;
            this.radioBBlue.TabStop = true;
            this.radioBBlue.Text = "Синята";
            this.radioBBlue.UseVisualStyleBackColor = true;
            this.radioBBlue.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);

            this.radioBRed.AutoSize = true;
            this.radioBRed.CheckAlign = System.Drawing.ContentAlignment.TopCenter;
            this.radioBRed.ForeColor = System.Drawing.Color.Red;
            this.radioBRed.Location = new System.Drawing.Point(67, 12);
            this.radioBRed.Name = "radioBRed";
            this.radioBRed.Size = new System.Drawing.Size(66, 30);
            this.radioBRed.TabIndex = 2;
            this.radioBRed.TabStop = true;
            this.radioBRed.Text = "Червената";
            this.radioBRed.UseVisualStyleBackColor = true;
            this.radioBRed.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);

            this.radioBBoth.AutoSize = true;
            this.radioBBoth.CheckAlign = System.Drawing.ContentAlignment.TopCenter;
            this.radioBBoth.Location = new System.Drawing.Point(141, 12);
            this.radioBBoth.Name = "radioBBoth";
            this.radioBBoth.Size = new System.Drawing.Size(51, 30);
            this.radioBBoth.TabIndex = 3;
            this.radioBBoth.TabStop = true;
            this.radioBBoth.Text = "И двете";
            this.radioBBoth.UseVisualStyleBackColor = true;
            this.radioBBoth.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);

            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(98, 48);
            this.button1.Name = "button1";
            this.button1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.button1.Size = new System.Drawing.Size(94, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Отказвам се";
            this.button1.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(201, 79);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.radioBBoth);
            this.Controls.Add(this.radioBRed);
            this.Controls.Add(this.radioBBlue);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectOneOfTwoForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Коя точка избирате?";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Creates new dialog window.
        /// Always use this dialog window as a modal window using ShowDialog
        /// </summary>
        public SelectOneOfTwoForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The RadioButton selection. 0 for no selection, 1 for first selected, 2 for second selected, 3 for both selected
        /// </summary>
        public int SelectedRadio
        {
            get
            {
                // Radio buttons in the same container exclude each other, so at most one of these
                // checks succeeds.
                if (this.radioBBlue.Checked)
                    return 1;
                if (this.radioBRed.Checked)
                    return 2;
                if (radioBBoth.Checked)
                    return 3;
                return 0;
            }
            set
            {
                switch (value)
                {
                    case 0:
                        // Clearing all three means the next click always changes a button's state,
                        // so CheckedChanged is raised even when the user picks the same option as
                        // last time.
                        this.radioBBlue.Checked = this.radioBRed.Checked = this.radioBBoth.Checked = false;
                        break;
                    // Setting Checked to true unchecks the siblings and raises CheckedChanged,
                    // which runs the handler below.
                    case 1:
                        this.radioBBlue.Checked = true;
                        break;
                    case 2:
                        this.radioBRed.Checked = true;
                        break;
                    case 3:
                        this.radioBBoth.Checked = true;
                        break;
                    default:
                        throw new ArgumentException("value must 0, 1, 2 or 3 only");
                }
            }
        }

        /// <summary>
        /// All three radio buttons share this handler. Hiding a modal form ends ShowDialog, which
        /// returns the OK result set just before.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Hide();
        }

        /// <summary>
        /// Display the dialog window for an intersecion selection
        /// </summary>
        /// <param name="owner">The owner to be displayed modal</param>
        /// <returns>DialogResult.OK on OK, DialogResult.Cancel on Cancel or Abord</returns>
        public System.Windows.Forms.DialogResult ShowDialog_Intersection(IWin32Window owner)
        {
            // Resets the choice left over from an earlier showing of the same instance before the
            // form appears.
            this.SelectedRadio = 0;
            this.Text = Localization.Localizer.GetLocalizedString("SelectOneOfTwoForm.Text(Intersection)", "Коя точка избирате?");
            return this.ShowDialog(owner);
        }

        /// <summary>
        /// Display the dialog window for a tangent
        /// </summary>
        /// <param name="owner">The owner to be displayed modal</param>
        /// <returns>DialogResult.OK on OK, DialogResult.Cancel on Cancel or Abord</returns>
        public System.Windows.Forms.DialogResult ShowDialog_Tangent(IWin32Window owner)
        {
            this.SelectedRadio = 0;
            // Same sequence as ShowDialog_Intersection; only the title key and its default text
            // differ.
            this.Text = Localization.Localizer.GetLocalizedString("SelectOneOfTwoForm.Text(Tangent)", "Коя допирателна избирате?");
            return this.ShowDialog(owner);
        }
    }
}
