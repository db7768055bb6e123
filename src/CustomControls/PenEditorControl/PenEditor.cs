/*
 * Combines a color picker and two pen-style combo boxes into one editor whose state is a PenSpecs
 * value, mSelectedPenSpecs. User edits reach control_SelectedIndexChanged, which rebuilds that
 * value from the three children, copies the changed property into a bound ObservablePen and raises
 * SelectionChanged naming it. Changes made from code go the other way. SelectedPenSpecs pushes a
 * whole value into the children through UpdateControls, while the three single-property setters
 * write one child with the change handler muted by mSuspendEvents and then resync the stored
 * value. Bind links the editor to an ObservablePen so that the pen's PropertyChanged drives those
 * setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Weltalor.CustomControls.PenEditorControl;
using Weltalor.Misc;

namespace Weltalor.CustomControls.PenEditorControl
{
    /// <summary>
    /// A complex control. Made of the two different comboboxes, color picker etc. 
    /// This is what appears in a toolstrip item
    /// </summary>
    public class PenEditor : UserControl
    {
        #region The various constructors

        /// <summary>
        /// default constructor
        /// </summary>
        public PenEditor()
        {
            this.InitializeComponent();
        }      
        #endregion

        /// <summary>
        /// go through all the dropdowns & colorpickers to see what the users have selected.
        /// </summary>
        /// <returns>a penspecs instance with the values stored in it</returns>
        private PenSpecs CurrentSelection
        {
            // Built afresh from the three children on every read, so it reflects what the controls
            // hold now even when mSelectedPenSpecs has not caught up.
            get
            {
                return new PenSpecs(dropDownColorPicker1.SelectedColor, cB_PenWidth.SelectedWidth, cB_PenDashStyle.SelectedDashStyle);
            }
        }

        // events
        public event PenEditorSelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// this is where our properties are stored
        /// </summary>
        private PenSpecs mSelectedPenSpecs = PenSpecs.Empty;

        /// <summary>
        /// read & write the pen specs ( out selected stuff, width, dashstyle, etc.. )
        /// </summary>
        [Browsable(false)]
        public PenSpecs SelectedPenSpecs
        {
            get
            {
                return mSelectedPenSpecs;
            }
            set
            {
                if (mSelectedPenSpecs != value)  // avoid redundant operations
                {
                    mSelectedPenSpecs = value;
                    // The field is set before UpdateControls runs because UpdateControls takes its
                    // input from mSelectedPenSpecs; the event names no single property since any
                    // of the three may have changed.
                    this.UpdateControls();
                    if (SelectionChanged != null)
                    {
                        SelectionChanged(this, new PenEditorSelectionChangedEventArgs(PenSpecsProperty.None));
                    }
                }
            }
        }

        /// <summary>
        /// a tiny simpification of the lengthy SelectedPenSpecs.Color
        /// </summary>
        [Browsable(false)]
        public Color SelectedColor
        {
            get { return this.dropDownColorPicker1.SelectedColor; }
            set
            {
                // Comparing ARGB values treats a named color and an equal unnamed one, such as
                // Color.Red and Color.FromArgb(255, 0, 0), as the same, so no event is raised.
                if (value.ToArgb() != this.dropDownColorPicker1.SelectedColor.ToArgb())
                {
                    // The child's change handler stays silent while events are suspended, so the
                    // stored specs are taken here. Exactly one SelectionChanged, naming Color, is
                    // raised below instead.
                    this.SuspendEvents();
                    this.dropDownColorPicker1.SelectedColor = value;
                    this.ResumeEvents();
                    this.mSelectedPenSpecs = this.CurrentSelection;
                    if (this.SelectionChanged != null)
                    {
                        this.SelectionChanged(this, new PenEditorSelectionChangedEventArgs(PenSpecsProperty.Color));
                    }
                }
            }
        }

        /// <summary>
        /// a tiny simpification of the lengthy SelectedPenSpecs.DashStyle
        /// </summary>
        [Browsable(false)]
        public DashStyle SelectedDashStyle
        {
            get
            {
                // With nothing selected this returns the (DashStyle)(-1) marker, the same value
                // UpdateControls turns back into an empty selection.
                if (this.cB_PenDashStyle.SelectedIndex != -1)
                {
                    return this.cB_PenDashStyle.SelectedDashStyle;
                }
                return (DashStyle)(-1);
            }
            set
            {
                // The test is against the child control, not the stored specs, so when a bound pen
                // echoes back a value this editor just pushed into it, the setter does nothing and
                // the round trip stops.
                if (value != this.cB_PenDashStyle.SelectedDashStyle)
                {
                    this.SuspendEvents();
                    this.cB_PenDashStyle.SelectedDashStyle = value;
                    this.ResumeEvents();
                    this.mSelectedPenSpecs = this.CurrentSelection;
                    if (this.SelectionChanged != null)
                    {
                        this.SelectionChanged(this, new PenEditorSelectionChangedEventArgs(PenSpecsProperty.DashStyle));
                    }
                }
            }
        }

        /// <summary>
        /// a tiny simpification of the lengthy SelectedPenSpecs.Width
        /// </summary>
        [Browsable(false)]
        public float SelectedWidth
        {
            get 
            {
                if (this.cB_PenWidth.SelectedIndex != -1)
                {
                    return this.cB_PenWidth.SelectedWidth;
                }
                // An empty width selection yields -1, the marker UpdateControls maps back to
                // SelectedIndex -1.
                return -1;
            }
            set
            {
                if (value != this.cB_PenWidth.SelectedWidth)
                {
                    this.SuspendEvents();
                    this.cB_PenWidth.SelectedWidth = value;
                    this.ResumeEvents();
                    this.mSelectedPenSpecs = this.CurrentSelection;
                    if (this.SelectionChanged != null)
                    {
                        this.SelectionChanged(this, new PenEditorSelectionChangedEventArgs(PenSpecsProperty.Width));
                    }
                }
            }
        }

        [Browsable(false)]
        public int SpecialIndex { get; set; }

        /// <summary>
        /// update the ui to relect changes made to the pen
        /// </summary>
        private void UpdateControls()
        {
            // Works from a local copy because the child setters below may raise change events that
            // re-enter control_SelectedIndexChanged, which can replace mSelectedPenSpecs with a
            // half-updated selection.
            PenSpecs penSpecs = this.mSelectedPenSpecs;
            dropDownColorPicker1.SelectedColor = penSpecs.Color;
            // Width -1 and DashStyle (DashStyle)(-1) mean no selection and clear the combo box
            // instead of choosing an item.
            if (this.mSelectedPenSpecs.Width == -1)
            {
                this.cB_PenWidth.SelectedIndex = -1;
            }
            else
            {
                this.cB_PenWidth.SelectedWidth = penSpecs.Width;
            }
            if (this.mSelectedPenSpecs.DashStyle == (DashStyle)(-1))
            {
                this.cB_PenDashStyle.SelectedIndex = -1;
            }
            else
            {
                this.cB_PenDashStyle.SelectedDashStyle = penSpecs.DashStyle;
            }
            // Writes the requested specs back in case a re-entered change handler replaced them
            // partway through.
            this.mSelectedPenSpecs = penSpecs;
        }

        /// <summary>
        /// allow option to have events supressed. This lets us set properties in a tidier fashion ( without
        /// the events being fired all over the place )
        /// </summary>
        private void SuspendEvents()
        {
            // A single flag, not a counter: Suspend, Suspend, Resume already re-enables the change
            // handler, so calls must not be nested.
            this.mSuspendEvents = true;
        }

        /// <summary>
        /// resume event handling
        /// </summary>
        private void ResumeEvents()
        {
            this.mSuspendEvents = false;
        }

        private bool mSuspendEvents;

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        /// <summary>
        /// Shared by the width and dash-style boxes' SelectedIndexChanged and the color picker's
        /// SelectedColorChanged. It acts only when events are not suspended and the children's
        /// combined state differs from the stored specs.
        /// </summary>
        private void control_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.mSuspendEvents)
            {
                if (this.CurrentSelection != this.mSelectedPenSpecs)
                {
                    this.mSelectedPenSpecs = this.CurrentSelection;

                    if (this.SelectionChanged != null)
                    {
                        PenSpecsProperty arg;
                        // The sender picks the reported property; any sender other than the color
                        // picker and the width box counts as the dash-style box.
                        if (sender == this.dropDownColorPicker1)
                        {
                            arg = PenSpecsProperty.Color;
                        }
                        else if (sender == this.cB_PenWidth)
                        {
                            arg = PenSpecsProperty.Width;
                        }
                        else
                        {
                            arg = PenSpecsProperty.DashStyle;
                        }
                        // If the bound pen then raises PropertyChanged, mPen_PropertyChanged calls
                        // the matching Selected* setter, which finds the child already holding
                        // that value and returns without a second event.
                        if (mPen != null)
                        {
                            switch (arg)
                            {
                                case PenSpecsProperty.Color:
                                    mPen.Color = SelectedColor;
                                    break;
                                case PenSpecsProperty.Width:
                                    mPen.Width = SelectedWidth;
                                    break;
                                case PenSpecsProperty.DashStyle:
                                    mPen.DashStyle = SelectedDashStyle;
                                    break;
                            }
                        }
                        this.SelectionChanged(this, new PenEditorSelectionChangedEventArgs(arg));
                    }
                }
            }
        }

        /// <summary>
        /// this is necessary to make the 3 inner controls so that they align properly, and to keep the outer bits tidy
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Splits the width into thirds and gives the remainder to the dash-style box: at the
            // designer width of 136, width is 45, so the boxes start at 0, 45 and 90 with widths
            // 45, 45 and 46.
            int width = this.Width / 3;
            this.dropDownColorPicker1.Width = width;
            this.cB_PenWidth.Left = width;
            this.cB_PenWidth.Width = width;
            this.cB_PenDashStyle.Left = 2 * width;
            this.cB_PenDashStyle.Width = this.Width - 2 * width;
            this.dropDownColorPicker1.Height = this.Height;

            Statics.TrySetComboBoxHeight(this.cB_PenDashStyle, this.Height);
            Statics.TrySetComboBoxHeight(this.cB_PenWidth, this.Height);

            this.cB_PenWidth.Refresh();
            this.cB_PenDashStyle.Refresh();
            // The editor takes the height of its tallest child, whatever height the combo boxes
            // ended with; if this changes Height, SizeChanged fires again and the layout reruns
            // with the new height.
            this.Height = Math.Max(this.dropDownColorPicker1.Height, Math.Max(this.cB_PenDashStyle.Height, this.cB_PenWidth.Height));
        }

        #region Bindings For model/view approach
        private ObservablePen mPen;

        /// <summary>
        /// Subscribes before loading the pen's values, so later pen changes flow in through
        /// mPen_PropertyChanged; the initial load goes through SelectedPenSpecs and raises
        /// SelectionChanged with PenSpecsProperty.None if the specs differ.
        /// </summary>
        public void Bind(ObservablePen pen)
        {
            mPen = pen;
            mPen.PropertyChanged += new PropertyChangedEventHandler(mPen_PropertyChanged);

            this.SelectedPenSpecs = new PenSpecs(mPen);
        }

        public void UnBind()
        {
            // Needs a prior Bind, since mPen is dereferenced; the new delegate removes the earlier
            // subscription because delegates compare equal by target and method.
            mPen.PropertyChanged -= new PropertyChangedEventHandler(mPen_PropertyChanged);
            mPen = null;
        }

        void mPen_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored; each handled one goes through its single-property
            // setter, so SelectionChanged reports that property.
            if (e.PropertyName == "Color")
            {
                SelectedColor = mPen.Color;
            }
            else if (e.PropertyName == "Width")
            {
                SelectedWidth = mPen.Width;
            }
            else if (e.PropertyName == "DashStyle")
            {
                SelectedDashStyle = mPen.DashStyle;
            }
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// At the designer size of 136 by 16 the picker, width box and dash-style box sit at x 0,
        /// 42 and 89, and OnSizeChanged recomputes these positions on every resize; all three
        /// change events go to control_SelectedIndexChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.cB_PenDashStyle = new ComboBox_PenStyle();
            this.cB_PenWidth = new ComboBox_PenStyle();
            this.dropDownColorPicker1 = new Weltalor.CustomControls.ColorPicker.DropDownColorPicker();
            this.SuspendLayout();
            // 
            // cB_PenDashStyle
            // 
            this.cB_PenDashStyle._StyleMode = ComboBox_PenStyle.StyleMode.DashStyle;
            this.cB_PenDashStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cB_PenDashStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_PenDashStyle.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cB_PenDashStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 5.25F);
            this.cB_PenDashStyle.FormattingEnabled = true;
            this.cB_PenDashStyle.Items.AddRange(new object[] {
            "dash1",
            "dash2",
            "dash3",
            "dash4",
            "dash5"});
            this.cB_PenDashStyle.Location = new System.Drawing.Point(89, 0);
            this.cB_PenDashStyle.Name = "cB_PenDashStyle";
            this.cB_PenDashStyle.Size = new System.Drawing.Size(47, 16);
            this.cB_PenDashStyle.TabIndex = 5;
            this.cB_PenDashStyle.SelectedIndexChanged += new System.EventHandler(this.control_SelectedIndexChanged);
            // 
            // cB_PenWidth
            // 
            this.cB_PenWidth._StyleMode = ComboBox_PenStyle.StyleMode.Width;
            this.cB_PenWidth.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cB_PenWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_PenWidth.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cB_PenWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 5.25F);
            this.cB_PenWidth.FormattingEnabled = true;
            this.cB_PenWidth.Items.AddRange(new object[] {
            "width1",
            "width2",
            "width3",
            "width4",
            "width5"});
            this.cB_PenWidth.Location = new System.Drawing.Point(42, 0);
            this.cB_PenWidth.Name = "cB_PenWidth";
            this.cB_PenWidth.Size = new System.Drawing.Size(47, 16);
            this.cB_PenWidth.TabIndex = 4;
            this.cB_PenWidth.SelectedIndexChanged += new System.EventHandler(this.control_SelectedIndexChanged);
            // 
            // dropDownColorPicker1
            // 
            this.dropDownColorPicker1.BackColor = System.Drawing.SystemColors.Window;
            this.dropDownColorPicker1.Location = new System.Drawing.Point(0, 0);
            this.dropDownColorPicker1.Name = "dropDownColorPicker1";
            this.dropDownColorPicker1.SelectedColor = System.Drawing.Color.Tan;
            this.dropDownColorPicker1.Size = new System.Drawing.Size(42, 16);
            this.dropDownColorPicker1.TabIndex = 6;
            this.dropDownColorPicker1.Text = "dropDownColorPicker1";
            this.dropDownColorPicker1.SelectedColorChanged += new System.EventHandler(this.control_SelectedIndexChanged);
            // 
            // PenEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dropDownColorPicker1);
            this.Controls.Add(this.cB_PenDashStyle);
            this.Controls.Add(this.cB_PenWidth);
            this.Name = "PenEditor";
            this.Size = new System.Drawing.Size(136, 16);
            this.ResumeLayout(false);
        }

        private ComboBox_PenStyle cB_PenDashStyle;
        private ComboBox_PenStyle cB_PenWidth;
        private Weltalor.CustomControls.ColorPicker.DropDownColorPicker dropDownColorPicker1;

        #endregion
    }
}
