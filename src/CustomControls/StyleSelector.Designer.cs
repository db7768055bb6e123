namespace Weltalor.CustomControls
{
    partial class StyleSelector
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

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
            this.cB_PenDashStyle.Location = new System.Drawing.Point(92, 3);
            this.cB_PenDashStyle.Name = "cB_PenDashStyle";
            this.cB_PenDashStyle.Size = new System.Drawing.Size(47, 16);
            this.cB_PenDashStyle.TabIndex = 2;
            this.cB_PenDashStyle.SelectedIndexChanged += new System.EventHandler(this.cB_PenDashStyle_SelectedIndexChanged);
            // 
            // cB_PenWidth
            // 
            this.cB_PenWidth._StyleMode = ComboBox_PenStyle.StyleMode.Width;
            this.cB_PenWidth.BackColor = System.Drawing.SystemColors.Window;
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
            this.cB_PenWidth.Location = new System.Drawing.Point(45, 3);
            this.cB_PenWidth.Name = "cB_PenWidth";
            this.cB_PenWidth.Size = new System.Drawing.Size(47, 16);
            this.cB_PenWidth.TabIndex = 1;
            this.cB_PenWidth.SelectedIndexChanged += new System.EventHandler(this.cB_PenWidth_SelectedIndexChanged);
            // 
            // dropDownColorPicker1
            // 
            this.dropDownColorPicker1.BackColor = System.Drawing.SystemColors.Window;
            this.dropDownColorPicker1.Location = new System.Drawing.Point(3, 3);
            this.dropDownColorPicker1.Name = "dropDownColorPicker1";
            this.dropDownColorPicker1.SelectedColor = System.Drawing.Color.Red;
            this.dropDownColorPicker1.Size = new System.Drawing.Size(42, 16);
            this.dropDownColorPicker1.SpecialIndex = 0;
            this.dropDownColorPicker1.TabIndex = 3;
            this.dropDownColorPicker1.Text = "dropDownColorPicker1";
            this.dropDownColorPicker1.SelectedColorChanged += new System.EventHandler(this.dropDownColorPicker1_SelectedColorChanged);
            // 
            // StyleSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.dropDownColorPicker1);
            this.Controls.Add(this.cB_PenDashStyle);
            this.Controls.Add(this.cB_PenWidth);
            this.Name = "StyleSelector";
            this.Size = new System.Drawing.Size(142, 22);
            this.ResumeLayout(false);

        }

        #endregion

        private ComboBox_PenStyle cB_PenWidth;
        private ComboBox_PenStyle cB_PenDashStyle;
        private Weltalor.CustomControls.ColorPicker.DropDownColorPicker dropDownColorPicker1;
    }
}
