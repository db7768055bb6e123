namespace Weltalor.Replaying
{
    partial class EditFramesForm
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

        private void InitializeComponent()
        {
            this.lb_Steps = new System.Windows.Forms.ListBox();
            this.tB_Comments = new System.Windows.Forms.TextBox();
            this.lb_Images = new System.Windows.Forms.ListBox();
            this.btn_AddImage = new System.Windows.Forms.Button();
            this.btn_DeleteImage = new System.Windows.Forms.Button();
            this.pB_Images = new System.Windows.Forms.PictureBox();
            this.tB_ImagesTags = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSaveImage = new System.Windows.Forms.Button();
            this.btnCopyImage = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pB_Images)).BeginInit();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lb_Steps
            // 
            this.lb_Steps.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_Steps.FormattingEnabled = true;
            this.lb_Steps.HorizontalScrollbar = true;
            this.lb_Steps.Location = new System.Drawing.Point(12, 25);
            this.lb_Steps.Name = "lb_Steps";
            this.lb_Steps.Size = new System.Drawing.Size(164, 173);
            this.lb_Steps.TabIndex = 4;
            this.lb_Steps.SelectedIndexChanged += new System.EventHandler(this.lb_Steps_SelectedIndexChanged);
            // 
            // tB_Comments
            // 
            this.tB_Comments.Enabled = false;
            this.tB_Comments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tB_Comments.Location = new System.Drawing.Point(182, 25);
            this.tB_Comments.Multiline = true;
            this.tB_Comments.Name = "tB_Comments";
            this.tB_Comments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tB_Comments.Size = new System.Drawing.Size(293, 173);
            this.tB_Comments.TabIndex = 5;
            this.tB_Comments.Leave += new System.EventHandler(this.tB_Comments_Leave);
            // 
            // lb_Images
            // 
            this.lb_Images.Enabled = false;
            this.lb_Images.FormattingEnabled = true;
            this.lb_Images.Location = new System.Drawing.Point(12, 19);
            this.lb_Images.Name = "lb_Images";
            this.lb_Images.Size = new System.Drawing.Size(164, 173);
            this.lb_Images.TabIndex = 6;
            this.lb_Images.SelectedIndexChanged += new System.EventHandler(this.lb_Images_SelectedIndexChanged);
            this.lb_Images.DoubleClick += new System.EventHandler(this.lb_Images_DoubleClick);
            // 
            // btn_AddImage
            // 
            this.btn_AddImage.Enabled = false;
            this.btn_AddImage.Location = new System.Drawing.Point(182, 198);
            this.btn_AddImage.Name = "btn_AddImage";
            this.btn_AddImage.Size = new System.Drawing.Size(93, 23);
            this.btn_AddImage.TabIndex = 8;
            this.btn_AddImage.Text = "Добави...";
            this.btn_AddImage.UseVisualStyleBackColor = true;
            this.btn_AddImage.Click += new System.EventHandler(this.btn_AddImage_Click);
            // 
            // btn_DeleteImage
            // 
            this.btn_DeleteImage.Enabled = false;
            this.btn_DeleteImage.Location = new System.Drawing.Point(281, 198);
            this.btn_DeleteImage.Name = "btn_DeleteImage";
            this.btn_DeleteImage.Size = new System.Drawing.Size(95, 23);
            this.btn_DeleteImage.TabIndex = 9;
            this.btn_DeleteImage.Text = "Премахни";
            this.btn_DeleteImage.UseVisualStyleBackColor = true;
            this.btn_DeleteImage.Click += new System.EventHandler(this.btn_DeleteImage_Click);
            // 
            // pB_Images
            // 
            this.pB_Images.BackColor = System.Drawing.Color.Tan;
            this.pB_Images.Location = new System.Drawing.Point(0, 0);
            this.pB_Images.Name = "pB_Images";
            this.pB_Images.Size = new System.Drawing.Size(293, 173);
            this.pB_Images.TabIndex = 7;
            this.pB_Images.TabStop = false;
            // 
            // tB_ImagesTags
            // 
            this.tB_ImagesTags.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tB_ImagesTags.Location = new System.Drawing.Point(12, 84);
            this.tB_ImagesTags.Name = "tB_ImagesTags";
            this.tB_ImagesTags.Size = new System.Drawing.Size(164, 20);
            this.tB_ImagesTags.TabIndex = 10;
            this.tB_ImagesTags.Visible = false;
            this.tB_ImagesTags.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tB_ImagesTags_KeyPress);
            this.tB_ImagesTags.Leave += new System.EventHandler(this.tB_ImagesTags_Leave);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.pB_Images);
            this.panel1.Location = new System.Drawing.Point(182, 19);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(293, 173);
            this.panel1.TabIndex = 12;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Етапи";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(179, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "Коментари";
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(382, 437);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(93, 23);
            this.btnClose.TabIndex = 15;
            this.btnClose.Text = "Затвори";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnCopyImage);
            this.groupBox1.Controls.Add(this.btnSaveImage);
            this.groupBox1.Controls.Add(this.btn_AddImage);
            this.groupBox1.Controls.Add(this.btn_DeleteImage);
            this.groupBox1.Controls.Add(this.tB_ImagesTags);
            this.groupBox1.Controls.Add(this.lb_Images);
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Location = new System.Drawing.Point(0, 204);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(485, 227);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Изображения";
            // 
            // btnSaveImage
            // 
            this.btnSaveImage.Enabled = false;
            this.btnSaveImage.Location = new System.Drawing.Point(382, 198);
            this.btnSaveImage.Name = "btnSaveImage";
            this.btnSaveImage.Size = new System.Drawing.Size(93, 23);
            this.btnSaveImage.TabIndex = 13;
            this.btnSaveImage.Text = "Запази...";
            this.btnSaveImage.UseVisualStyleBackColor = true;
            this.btnSaveImage.Click += new System.EventHandler(this.btnSaveImage_Click);
            // 
            // btnCopyImage
            // 
            this.btnCopyImage.Location = new System.Drawing.Point(83, 198);
            this.btnCopyImage.Name = "btnCopyImage";
            this.btnCopyImage.Size = new System.Drawing.Size(93, 23);
            this.btnCopyImage.TabIndex = 14;
            this.btnCopyImage.Text = "Копирай";
            this.btnCopyImage.UseVisualStyleBackColor = true;
            this.btnCopyImage.Click += new System.EventHandler(this.btnCopyImage_Click);
            // 
            // EditFramesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(485, 464);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tB_Comments);
            this.Controls.Add(this.lb_Steps);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditFramesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Преглед и редакция на стъпките";
            ((System.ComponentModel.ISupportInitialize)(this.pB_Images)).EndInit();
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox lb_Steps;
        private System.Windows.Forms.TextBox tB_Comments;
        private System.Windows.Forms.ListBox lb_Images;
        private System.Windows.Forms.PictureBox pB_Images;
        private System.Windows.Forms.Button btn_AddImage;
        private System.Windows.Forms.Button btn_DeleteImage;
        private System.Windows.Forms.TextBox tB_ImagesTags;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnSaveImage;
        private System.Windows.Forms.Button btnCopyImage;
    }
}
