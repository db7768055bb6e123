/*
 * Runs a modal dialog where the user picks one finite and one infinite point, and enables OK only
 * when that pair is swappable. The shape-taking ShowDialog fills the two lists with eligible
 * points, preselects the first finite and first infinite point found among the selected shapes,
 * sets the buttons and then shows the form. The picks live in two LBItem fields whose property
 * setters keep the read-only text boxes in step. Each list selection, button click or double-click
 * changes a pick and then recomputes the button states. After OK, callers read PickedFinitePoint
 * and PickedInfinitePoint.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Weltalor.Shapes;

namespace Weltalor
{
    public class PointSwapForm : Form
    {
        /// <summary>
        /// Item type of both list boxes.
        /// </summary>
        class LBItem
        {
            /// <summary>
            /// The wrapped shape, compared by reference when the dialog looks up a selected point
            /// among the list items.
            /// </summary>
            public HShapeAbstract Shape;

            public LBItem(HShapeAbstract shape)
            {
                this.Shape = shape;
            }

            /// <summary>
            /// List boxes and the pick text boxes show the item through this, so the wrapped
            /// shape's own text appears in both.
            /// </summary>
            public override string ToString()
            {
                return Shape.ToString();
            }
        }

        /// <summary>
        /// Backing fields, written only through PickedFinite and PickedInfinite so the text boxes
        /// always mirror them.
        /// </summary>
        private LBItem mSelectedHFP;
        private LBItem mSelectedHIP;

        /// <summary>
        /// The lists stay empty until the shape-taking ShowDialog overload fills them.
        /// </summary>
        public PointSwapForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the dialog box
        /// </summary>
        /// <param name="allShapes">Pass all created shapes in order to fill the listboxes with available points</param>
        /// <param name="selected">The selected shapes. The first HFinitePoint and the first HInfinitePoint among them are picked</param>
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, List<HShapeAbstract> allShapes, List<HShapeAbstract> selected)
        {
            // Order matters: RefreshPicked looks up picks among list items, so the lists must be
            // filled first. UpdateButtons comes last so it sees those picks.
            UpdateListBoxes(allShapes);
            RefreshPicked(selected);
            UpdateButtons();

            // Calls the base one-argument ShowDialog. The OK and Cancel buttons carry DialogResult
            // values, which close the modal form.
            return ShowDialog(owner);
        }

        /// <summary>
        /// Will fill both listboxes with the appropriate items.
        /// </summary>
        private void UpdateListBoxes(List<HShapeAbstract> allShapes)
        {
            // Cleared first so calling ShowDialog again does not duplicate items.
            lbFinite.Items.Clear();
            lbInfinite.Items.Clear();

            foreach (HShapeAbstract item in allShapes)
            {
                HFinitePoint hfp = item as HFinitePoint;
                HInfinitePoint hip = item as HInfinitePoint;

                // Points that fail IsEligiblePoint and shapes of other types are left out, so they
                // can never be picked.
                if (hfp != null && IsEligiblePoint(hfp))
                {
                    lbFinite.Items.Add(new LBItem(item));
                }
                else if (hip != null && IsEligiblePoint(hip))
                {
                    lbInfinite.Items.Add(new LBItem(item));
                }
            }
        }

        /// <summary>
        /// Updates the 2 textboxes representing picked
        /// points.
        /// </summary>
        private void RefreshPicked(List<HShapeAbstract> selected)
        {
            //first reset them
            PickedFinite = null;
            PickedInfinite = null;

            //now evaluate them
            bool foundHfp = false;
            bool foundHip = false;

            // The scan stops once one point of each kind has been handled, so later points in the
            // selection are ignored.
            foreach (HShapeAbstract item in selected)
            {
                HFinitePoint hfp = item as HFinitePoint;
                HInfinitePoint hip = item as HInfinitePoint;

                if(hfp != null && foundHfp == false)
                {
                    // FirstOrDefault gives null when this point was not listed, for example
                    // because it is ineligible. The pick then stays empty, yet foundHfp is set, so
                    // a later finite point in the selection is not tried.
                    PickedFinite = lbFinite.Items.OfType<LBItem>().FirstOrDefault(x => x.Shape == hfp);
                    foundHfp = true;
                }
                else if(hip != null && foundHip == false)
                {
                    PickedInfinite = lbInfinite.Items.OfType<LBItem>().FirstOrDefault(x => x.Shape == hip);
                    foundHip = true;
                }
                
                //Finish off 
                if (foundHip)
                    if (foundHfp)
                        break;
            }
        }

        /// <summary>
        /// Returns true if this finite/infinite point can be selected.
        /// </summary>
        /// <param name="pt"></param>
        private bool IsEligiblePoint(HPoint pt)
        {
            // A point with no successors is eligible. One successor that is not an HLine, or a
            // line whose IsOneOrTwoPoints is false, makes it ineligible.
            foreach (HShapeAbstract shape in pt.Successors)
            {
                HLine line = shape as HLine;

                if (line == null || !line.IsOneOrTwoPoints)
                    return false;
            }

            return true;
        }

        #region Properties (incl override)

        /// <summary>
        /// The picked points shown in the textboxes. Point swap operation is legal only
        /// when all are not null.
        /// </summary>
        private LBItem PickedFinite
        {
            get { return mSelectedHFP; }
            set
            {
                // Null clears the text box to an empty string. Any other value shows the item's
                // text.
                mSelectedHFP=value; tbFinite.Text= value==null?"":mSelectedHFP.ToString();
            }
        }
        private LBItem PickedInfinite
        {
            get { return mSelectedHIP; } 
            set 
            { 
                mSelectedHIP=value; tbInfinite.Text= value==null?"":mSelectedHIP.ToString();
            }
        }


        public HFinitePoint PickedFinitePoint
        {
            // Valid only while a finite point is picked: with no pick, PickedFinite is null and
            // this access throws.
            get { return (HFinitePoint)PickedFinite.Shape; }
        }

        public HInfinitePoint PickedInfinitePoint
        {
            // Same rule as PickedFinitePoint, for the infinite pick.
            get { return (HInfinitePoint)PickedInfinite.Shape; }
        }

        #endregion

        #region UI behavior

        /// <summary>
        /// The selection within either of the 2 listboxes.
        /// </summary>
        private LBItem SelectedFinite 
        { 
            // Null when nothing is selected. The cast holds because UpdateListBoxes adds only
            // LBItem objects.
            get { return (LBItem)lbFinite.SelectedItem; } 
        }
        private LBItem SelectedInfinite 
        { 
            get { return (LBItem)lbInfinite.SelectedItem; } 
        }


        /// <summary>
        /// Buttons are enabled/disabled in this method.
        /// </summary>
        void UpdateButtons()
        {
            //we can swap when the combination (finite point, infinite point) is not-illegal and
            //all pickedXXXXXs are not null
            if (PickedFinite==null || PickedInfinite==null ||
                AreSwappable((HFinitePoint)PickedFinite.Shape,(HInfinitePoint)PickedInfinite.Shape) == false)
                {btnOK.Enabled = false;}
                else { btnOK.Enabled = true; }

            // Remove buttons follow the picks, while add buttons follow the list selections. That
            // is why SelectedIndexChanged is wired to uiUpdate as well.
            btnRemoveFin.Enabled = (PickedFinite == null) ? (false) : (true);
            btnRemoveInf.Enabled = (PickedInfinite == null) ? (false) : (true);
            btnAddFin.Enabled = (SelectedFinite == null) ? (false) : (true);
            btnAddInf.Enabled = (SelectedInfinite == null) ? (false) : (true);
        }

        /// <summary>
        /// Determines if this pair of points are suitable for swapping. It
        /// returns false when either point is in the successor chain of the other.
        /// </summary>
        /// <param name="hfp"></param>
        /// <param name="hip"></param>
        private bool AreSwappable(HFinitePoint hfp, HInfinitePoint hip)
        {
            //If one is in the path of the other at any point
            //in the successor's line with infinity, we have a nogo-situation,

            if (IsInSuccessorChain(hfp, hip) || IsInSuccessorChain(hip, hfp))
                return false;

            // Reached only when neither point can be reached from the other by following
            // Successors.
            return true;
        }

        /// <summary>
        /// Picks the listbox selection or clears the picked point, depending on the sender,
        /// and refreshes buttons.
        /// </summary>
        private void uiUpdate(object sender, EventArgs e)
        {
            // Both the add/remove button clicks and the lists' SelectedIndexChanged arrive here. A
            // list sender matches no branch, so it only refreshes the buttons.
            if (sender == btnAddFin)
            {
                // btnAddFin is enabled only while the list has a selection, so this normally sets
                // a non-null pick.
                PickedFinite = SelectedFinite;                
            }
            else if (sender == btnRemoveFin)
            {
                PickedFinite = null;                
            }
            else if (sender == btnAddInf)
            {
                PickedInfinite = SelectedInfinite;
                
            }
            else if (sender == btnRemoveInf)
            {
                PickedInfinite = null;                
            }

            UpdateButtons();
        }

        void ui_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a list picks its selected item, and double-clicking a pick's text
            // box clears that pick. This mirrors the add and remove buttons.
            if (sender == lbFinite)
            {
                PickedFinite = SelectedFinite;
            }
            else if (sender == tbFinite)
            {
                PickedFinite = null;
            }
            else if (sender == lbInfinite)
            {
                PickedInfinite = SelectedInfinite;
            }
            else if (sender == tbInfinite)
            {
                PickedInfinite = null;
            }

            UpdateButtons();
        }

        #endregion

        /// <summary>
        /// Determines if this point is anywhere in the chain of successors of the other point.
        /// </summary>
        /// <param name="shape0"></param>
        /// <param name="shape"></param>
        private bool IsInSuccessorChain(HShapeAbstract shape0, HShapeAbstract shape)
        {
            // Depth-first search through Successors. For example, if hfp has successor line L and
            // L has successor hip, the call for (hfp, hip) finds L is not hip, recurses into L,
            // finds hip and returns true. A shape with no successors returns false.
            foreach (HShapeAbstract current in shape0.Successors)
            {
                if (current == shape || IsInSuccessorChain(current, shape) == true)
                    return true;
            }

            return false;
        }

        #region Dispose & Refactoring stuff

        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls created and wired in InitializeComponent. Each list's events and each
        /// add/remove button's Click go to uiUpdate or ui_DoubleClick.
        /// </summary>
        private IContainer components;
        private ListBox lbFinite;
        private ListBox lbInfinite;
        private Button btnAddFin;
        private Button btnRemoveFin;
        private Button btnRemoveInf;
        private Button btnAddInf;
        private TextBox tbFinite;
        private TextBox tbInfinite;
        private Label lblInfLb;
        private Label lblFinLb;
        private Button btnCancel;
        private Button btnOK;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbFinite = new System.Windows.Forms.ListBox();
            this.lbInfinite = new System.Windows.Forms.ListBox();
            this.btnAddFin = new System.Windows.Forms.Button();
            this.btnRemoveFin = new System.Windows.Forms.Button();
            this.btnRemoveInf = new System.Windows.Forms.Button();
            this.btnAddInf = new System.Windows.Forms.Button();
            this.tbFinite = new System.Windows.Forms.TextBox();
            this.tbInfinite = new System.Windows.Forms.TextBox();
            this.lblInfLb = new System.Windows.Forms.Label();
            this.lblFinLb = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbFinite
            // 
            this.lbFinite.FormattingEnabled = true;
            this.lbFinite.Location = new System.Drawing.Point(12, 25);
            this.lbFinite.Name = "lbFinite";
            this.lbFinite.Size = new System.Drawing.Size(139, 147);
            this.lbFinite.TabIndex = 0;
            this.lbFinite.SelectedIndexChanged += new System.EventHandler(this.uiUpdate);
            this.lbFinite.DoubleClick += new System.EventHandler(this.ui_DoubleClick);
            // 
            // lbInfinite
            // 
            this.lbInfinite.FormattingEnabled = true;
            this.lbInfinite.Location = new System.Drawing.Point(299, 25);
            this.lbInfinite.Name = "lbInfinite";
            this.lbInfinite.Size = new System.Drawing.Size(139, 147);
            this.lbInfinite.TabIndex = 0;
            this.lbInfinite.SelectedIndexChanged += new System.EventHandler(this.uiUpdate);
            this.lbInfinite.DoubleClick += new System.EventHandler(this.ui_DoubleClick);
            // 
            // btnAddFin
            // 
            this.btnAddFin.Location = new System.Drawing.Point(154, 25);
            this.btnAddFin.Name = "btnAddFin";
            this.btnAddFin.Size = new System.Drawing.Size(29, 23);
            this.btnAddFin.TabIndex = 1;
            this.btnAddFin.Text = ">>";
            this.btnAddFin.UseVisualStyleBackColor = true;
            this.btnAddFin.Click += new System.EventHandler(this.uiUpdate);
            // 
            // btnRemoveFin
            // 
            this.btnRemoveFin.Location = new System.Drawing.Point(154, 48);
            this.btnRemoveFin.Name = "btnRemoveFin";
            this.btnRemoveFin.Size = new System.Drawing.Size(29, 23);
            this.btnRemoveFin.TabIndex = 2;
            this.btnRemoveFin.Text = "<<";
            this.btnRemoveFin.UseVisualStyleBackColor = true;
            this.btnRemoveFin.Click += new System.EventHandler(this.uiUpdate);
            // 
            // btnRemoveInf
            // 
            this.btnRemoveInf.Location = new System.Drawing.Point(267, 149);
            this.btnRemoveInf.Name = "btnRemoveInf";
            this.btnRemoveInf.Size = new System.Drawing.Size(29, 23);
            this.btnRemoveInf.TabIndex = 1;
            this.btnRemoveInf.Text = ">>";
            this.btnRemoveInf.UseVisualStyleBackColor = true;
            this.btnRemoveInf.Click += new System.EventHandler(this.uiUpdate);
            // 
            // btnAddInf
            // 
            this.btnAddInf.Location = new System.Drawing.Point(267, 126);
            this.btnAddInf.Name = "btnAddInf";
            this.btnAddInf.Size = new System.Drawing.Size(29, 23);
            this.btnAddInf.TabIndex = 2;
            this.btnAddInf.Text = "<<";
            this.btnAddInf.UseVisualStyleBackColor = true;
            this.btnAddInf.Click += new System.EventHandler(this.uiUpdate);
            // 
            // tbFinite
            // 
            this.tbFinite.Enabled = true;
            this.tbFinite.Location = new System.Drawing.Point(185, 37);
            this.tbFinite.Name = "tbFinite";
            this.tbFinite.ReadOnly = true;
            this.tbFinite.Size = new System.Drawing.Size(94, 20);
            this.tbFinite.TabIndex = 3;
            this.tbFinite.DoubleClick += new System.EventHandler(this.ui_DoubleClick);
            // 
            // tbInfinite
            // 
            this.tbInfinite.Enabled = true;
            this.tbInfinite.Location = new System.Drawing.Point(170, 137);
            this.tbInfinite.Name = "tbInfinite";
            this.tbInfinite.ReadOnly = true;
            this.tbInfinite.Size = new System.Drawing.Size(94, 20);
            this.tbInfinite.TabIndex = 3;
            this.tbInfinite.DoubleClick += new System.EventHandler(this.ui_DoubleClick);
            // 
            // lblInfLb
            // 
            this.lblInfLb.AutoSize = true;
            this.lblInfLb.Location = new System.Drawing.Point(296, 9);
            this.lblInfLb.Name = "lblInfLb";
            this.lblInfLb.Size = new System.Drawing.Size(41, 13);
            this.lblInfLb.TabIndex = 4;
            this.lblInfLb.Text = "lblInfLb";
            // 
            // lblFinLb
            // 
            this.lblFinLb.AutoSize = true;
            this.lblFinLb.Location = new System.Drawing.Point(12, 9);
            this.lblFinLb.Name = "lblFinLb";
            this.lblFinLb.Size = new System.Drawing.Size(43, 13);
            this.lblFinLb.TabIndex = 5;
            this.lblFinLb.Text = "lblFinLb";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(363, 178);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(282, 178);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // PointSwapForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(445, 207);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblFinLb);
            this.Controls.Add(this.lblInfLb);
            this.Controls.Add(this.tbInfinite);
            this.Controls.Add(this.tbFinite);
            this.Controls.Add(this.btnAddInf);
            this.Controls.Add(this.btnRemoveInf);
            this.Controls.Add(this.btnRemoveFin);
            this.Controls.Add(this.btnAddFin);
            this.Controls.Add(this.lbInfinite);
            this.Controls.Add(this.lbFinite);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PointSwapForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PointSwapForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
    }
}
