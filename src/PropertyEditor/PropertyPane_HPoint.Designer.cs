namespace Weltalor.PropertyEditor
{
    partial class PropertyPane_HPoint
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblColor = new System.Windows.Forms.Label();
            this.cbbSize = new System.Windows.Forms.ComboBox();
            this.lblSize = new System.Windows.Forms.Label();
            this.ddcpPointColor = new Weltalor.CustomControls.ColorPicker.DropDownColorPicker();
            this.SuspendLayout();
            // 
            // lblColor
            // 
            this.lblColor.AutoSize = true;
            this.lblColor.Location = new System.Drawing.Point(3, 0);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(32, 13);
            this.lblColor.TabIndex = 0;
            this.lblColor.Text = "Цвят";
            // 
            // cbbSize
            // 
            this.cbbSize.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbbSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbSize.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cbbSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 5.25F);
            this.cbbSize.FormattingEnabled = true;
            this.cbbSize.Location = new System.Drawing.Point(49, 16);
            this.cbbSize.Name = "cbbSize";
            this.cbbSize.Size = new System.Drawing.Size(38, 16);
            this.cbbSize.TabIndex = 2;
            this.cbbSize.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbbSize_DrawItem);
            this.cbbSize.SelectedIndexChanged += new System.EventHandler(this.cbbSize_SelectedIndexChanged);
            // 
            // lblSize
            // 
            this.lblSize.AutoSize = true;
            this.lblSize.Location = new System.Drawing.Point(46, 0);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(57, 13);
            this.lblSize.TabIndex = 3;
            this.lblSize.Text = "Големина";
            // 
            // ddcpPointColor
            // 
            this.ddcpPointColor.Location = new System.Drawing.Point(6, 16);
            this.ddcpPointColor.Name = "ddcpPointColor";
            this.ddcpPointColor.SelectedColor = System.Drawing.Color.Red;
            this.ddcpPointColor.Size = new System.Drawing.Size(37, 16);
            this.ddcpPointColor.TabIndex = 4;
            this.ddcpPointColor.Text = "dropDownColorPicker1";
            this.ddcpPointColor.SelectedColorChanged += new System.EventHandler(this.ddcpPointColor_SelectedColorChanged);
            // 
            // PropertyPane_HPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ddcpPointColor);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.cbbSize);
            this.Controls.Add(this.lblColor);
            this.Name = "PropertyPane_HPoint";
            this.Size = new System.Drawing.Size(110, 41);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblColor;
        private System.Windows.Forms.ComboBox cbbSize;
        private System.Windows.Forms.Label lblSize;
        private Weltalor.CustomControls.ColorPicker.DropDownColorPicker ddcpPointColor;
    }
}
