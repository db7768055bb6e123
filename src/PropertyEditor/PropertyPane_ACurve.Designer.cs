namespace Weltalor.PropertyEditor
{
    partial class PropertyPane_ACurve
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
            this.label3 = new System.Windows.Forms.Label();
            this.cbbLineStyle = new System.Windows.Forms.ComboBox();
            this.cbbLineTh = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dDCP_LineColor = new Weltalor.CustomControls.ColorPicker.DropDownColorPicker();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(40, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(119, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Цвят     Дебел.    Стил";
            // 
            // cbbLineStyle
            // 
            this.cbbLineStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbbLineStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbLineStyle.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cbbLineStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 5.25F);
            this.cbbLineStyle.FormattingEnabled = true;
            this.cbbLineStyle.Location = new System.Drawing.Point(132, 30);
            this.cbbLineStyle.Name = "cbbLineStyle";
            this.cbbLineStyle.Size = new System.Drawing.Size(47, 16);
            this.cbbLineStyle.TabIndex = 0;
            this.cbbLineStyle.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cb_DashStyle_DrawItem);
            this.cbbLineStyle.SelectedIndexChanged += new System.EventHandler(this.cbbLineStyle_SelectedIndexChanged);
            // 
            // cbbLineTh
            // 
            this.cbbLineTh.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbbLineTh.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbLineTh.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cbbLineTh.Font = new System.Drawing.Font("Microsoft Sans Serif", 5.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbbLineTh.FormattingEnabled = true;
            this.cbbLineTh.Location = new System.Drawing.Point(85, 30);
            this.cbbLineTh.Name = "cbbLineTh";
            this.cbbLineTh.Size = new System.Drawing.Size(47, 16);
            this.cbbLineTh.TabIndex = 0;
            this.cbbLineTh.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cb_Thickness_DrawItem);
            this.cbbLineTh.SelectedIndexChanged += new System.EventHandler(this.cbbLineTh_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Location = new System.Drawing.Point(3, 64);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(176, 134);
            this.panel1.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Сегменти:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Цялата линия:";
            // 
            // dDCP_LineColor
            // 
            this.dDCP_LineColor.Location = new System.Drawing.Point(43, 30);
            this.dDCP_LineColor.Name = "dDCP_LineColor";
            this.dDCP_LineColor.SelectedColor = System.Drawing.Color.Red;
            this.dDCP_LineColor.Size = new System.Drawing.Size(41, 16);
            this.dDCP_LineColor.TabIndex = 8;
            this.dDCP_LineColor.Text = "dDCP_LineColor";
            this.dDCP_LineColor.SelectedColorChanged += new System.EventHandler(this.dDCP_LineColor_SelectedColorChanged);
            // 
            // PropertyPane_ACurve
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dDCP_LineColor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbbLineStyle);
            this.Controls.Add(this.cbbLineTh);
            this.Name = "PropertyPane_ACurve";
            this.Size = new System.Drawing.Size(183, 201);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbbLineStyle;
        private System.Windows.Forms.ComboBox cbbLineTh;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private Weltalor.CustomControls.ColorPicker.DropDownColorPicker dDCP_LineColor;
    }
}
