/*
 * Offers the given curves as a modal tick list and returns the ticked ones when OK (button or
 * Enter) closes it, or null on any other close. The form lives only inside ShowDialog, which
 * disposes it.
 */
using System.Linq;
using System.Windows.Forms;
using Weltalor.Shapes;

namespace Weltalor
{
    /// <summary>
    /// Lists curves with a tick box each; the ticked ones are the answer.
    /// </summary>
    public class SelectCurvesForm : Form
    {
        private CheckedListBox lstCurves;
        private Button btnOK;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lstCurves = new System.Windows.Forms.CheckedListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.lstCurves.CheckOnClick = true;
            this.lstCurves.Location = new System.Drawing.Point(12, 12);
            this.lstCurves.Name = "lstCurves";
            this.lstCurves.Size = new System.Drawing.Size(260, 184);

            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(116, 206);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "Добре";

            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 206);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Отказ";

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 241);
            this.Controls.Add(this.lstCurves);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectCurvesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Изберете линии";
            this.ResumeLayout(false);
        }

        public SelectCurvesForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the curves the user ticked, or null when the dialog is dismissed.
        /// </summary>
        public static ACurve[] ShowDialog(ACurve[] curves)
        {
            using (var form = new SelectCurvesForm())
            {
                form.lstCurves.Items.AddRange(curves);
                if (form.ShowDialog() != DialogResult.OK)
                    return null;
                // The items are the ACurve objects themselves, so the cast holds; the order is
                // list order, and no tick gives an empty array.
                return form.lstCurves.CheckedItems.Cast<ACurve>().ToArray();
            }
        }
    }
}
