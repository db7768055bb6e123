/*
 * Shows replay comment text in a read-only, vertically scrolling tool window that one instance
 * keeps reusing.
 */
using System.Windows.Forms;

namespace Weltalor.Replaying
{
    /// <summary>
    /// Shows the comment text of the replayed frame.
    /// </summary>
    public class CommentsForm : Form
    {
        private TextBox txtComments;

        private void InitializeComponent()
        {
            this.txtComments = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            this.txtComments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtComments.Multiline = true;
            this.txtComments.Name = "txtComments";
            this.txtComments.ReadOnly = true;
            this.txtComments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;

            this.ClientSize = new System.Drawing.Size(420, 200);
            this.Controls.Add(this.txtComments);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "CommentsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Коментари";
            this.ResumeLayout(false);
        }

        public CommentsForm()
        {
            InitializeComponent();
        }

        public void Show(string comments)
        {
            // Turning every \r\n into \n first and then every \n into \r\n gives uniform breaks: a
            // lone \n still breaks the line, and an existing \r\n does not become \r\r\n. Null
            // comments throws.
            txtComments.Text = comments.Replace("\r\n", "\n").Replace("\n", "\r\n");
            Show();
        }

        /// <summary>
        /// Closing only hides the window, so the replay can show it again.
        /// </summary>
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
