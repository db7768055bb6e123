/*
 * Shows one replay image, zoomed to fit, under its tag as title, in a tool window that the user's
 * close only hides so it can be reused.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Weltalor.Replaying
{
    /// <summary>
    /// Shows one image of the replayed frame with its tag as the title.
    /// </summary>
    public class ImagesForm : Form
    {
        private PictureBox pictureBox;

        private void InitializeComponent()
        {
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();

            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;

            this.ClientSize = new System.Drawing.Size(300, 300);
            this.Controls.Add(this.pictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ImagesForm";
            this.ShowInTaskbar = false;
            this.Text = "Изображение";
            this.ResumeLayout(false);
        }

        public ImagesForm()
        {
            InitializeComponent();
        }

        public void Show(IWin32Window owner, Image image, string tag)
        {
            pictureBox.Image = image;
            Text = tag;
            // Only the first showing passes owner; later calls just swap image and title in place,
            // and the previous image is not disposed here.
            if (!Visible)
                Show(owner);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
