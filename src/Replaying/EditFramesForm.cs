/*
 * Dialog for reviewing and editing a list of frames. The caller passes the list to ShowDialog,
 * which adds one step entry per frame, and every edit is written into those Frame objects.
 * Selecting a step loads its comments and image tags, and selecting a tag shows that image and
 * enables delete, save and copy. Both list boxes mirror their lists by position, so each handler
 * looks up mFrames by the step index and the frame's Images by the image index. Tags are renamed
 * in a text box laid over the double-clicked item and committed on Enter or when it loses focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Weltalor.Replaying
{
    public partial class EditFramesForm : Form
    {
        /// <summary>
        /// Инициализира формата. Компонентите се инициализират, но нищо друго не се инициализира.
        /// </summary>
        public EditFramesForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This holds the caller's list itself, since only the reference is assigned, so edits made
        /// here change the caller's frames.
        /// </summary>
        List<Frame> mFrames;
        /// <summary>
        /// Фиксира списъка с кадри и го добавя в listBox-а
        /// </summary>
        /// <param name="frames">Списъка с кадри за промяна</param>
        public DialogResult ShowDialog(System.Collections.Generic.List<Frame> frames)
        {
            this.mFrames = frames;
            lb_Steps.Items.Clear();
            // Each label uses the 1-based position plus the text of the frame's first entry, so
            // every frame needs at least one entry.
            for (int a = 0; a < frames.Count; a++)
            {
                lb_Steps.Items.Add("Етап " + (a + 1) + ": " + frames[a].Entries[0].ToString());
            }
            // After Clear nothing is selected, so this call opens the form with every editing
            // control disabled.
            lb_Steps_SelectedIndexChanged(lb_Steps, EventArgs.Empty);
            return base.ShowDialog();
        }

        private void lb_Steps_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lb_Steps.SelectedIndex == -1)
            {
                tB_Comments.Enabled = false;
                lb_Images.Enabled = false;
                pB_Images.Image = null;
                btn_AddImage.Enabled = false;
                btn_DeleteImage.Enabled = false;
                btnSaveImage.Enabled = false;
                btnCopyImage.Enabled = false;
            }
            else
            {
                tB_Comments.Enabled = true;
                lb_Images.Enabled = true;
                btn_AddImage.Enabled = true;

                Frame frame = mFrames[lb_Steps.SelectedIndex];
                tB_Comments.Text = frame.Comments;
                lb_Images.Items.Clear();

                // Setting index 0 raises lb_Images_SelectedIndexChanged, which shows the first
                // image. With no images, that handler is called directly to clear the picture and
                // disable the image buttons.
                if (frame.Images.Count != 0)
                {
                    for (int a = 0; a < frame.Images.Count; a++)
                        lb_Images.Items.Add(frame.Images[a].Tag);
                    lb_Images.SelectedIndex = 0;
                }
                else
                    lb_Images_SelectedIndexChanged(lb_Images, EventArgs.Empty);
            }
        }

        private void btn_AddImage_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;

            ofd.Multiselect = false;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Image.FromFile raises OutOfMemoryException for files it cannot decode, which
                    // is the case the catch handles. The file stays open until the image is
                    // disposed.
                    Image img = Image.FromFile(ofd.FileName);

                    // The tag is the file name without its folder, and selecting the new last item
                    // displays the image.
                    mFrames[lb_Steps.SelectedIndex].Images.Add(new Frame.TaggedImage(img, ofd.SafeFileName));
                    lb_Images.Items.Add(ofd.SafeFileName);
                    lb_Images.SelectedIndex = lb_Images.Items.Count - 1;
                }
                catch (OutOfMemoryException)
                {
                    MessageBox.Show("Файлът не е във валиден графичен формат.", "Грешка при зареждане на изображението", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }

        private void btn_DeleteImage_Click(object sender, EventArgs e)
        {
            // This runs only with an image selected, since the button is enabled only then. The
            // image is disposed first to release its file. The frame's list is shortened before
            // the list box, so any selection handler fired by the removal reads matching
            // positions.
            Frame frame = mFrames[lb_Steps.SelectedIndex];
            Image image = frame.Images[lb_Images.SelectedIndex].Image;
			image.Dispose();
			frame.Images.RemoveAt(lb_Images.SelectedIndex);
            lb_Images.Items.RemoveAt(lb_Images.SelectedIndex);
        }

        private void tB_Comments_Leave(object sender, EventArgs e)
        {
            // Writes the comment back when focus leaves the box, which is enabled only while a
            // step is selected.
            mFrames[lb_Steps.SelectedIndex].Comments = tB_Comments.Text;
        }

        private void lb_Images_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lb_Images.SelectedIndex == -1)
            {
                btn_DeleteImage.Enabled = false;
                btnSaveImage.Enabled = false;
                btnCopyImage.Enabled = false;

                pB_Images.Image = null;
            }
            else
            {
                pB_Images.Image = mFrames[lb_Steps.SelectedIndex].Images[lb_Images.SelectedIndex].Image;
                btn_DeleteImage.Enabled = true;
                btnSaveImage.Enabled = true;
                btnCopyImage.Enabled = true;
            }
        }

        private void tB_ImagesTags_Leave(object sender, EventArgs e)
        {
            int i = lb_Images.SelectedIndex;

            // The chained assignment stores the text both as the image's tag and as the list item,
            // which keeps the two in step.
            lb_Images.Items[i] = mFrames[lb_Steps.SelectedIndex].Images[i].Tag = tB_ImagesTags.Text;

            tB_ImagesTags.Visible = false;
        }

        private void lb_Images_DoubleClick(object sender, EventArgs e)
        {
            int i = lb_Images.SelectedIndex;
            if (i != -1)
            {
                String name = mFrames[lb_Steps.SelectedIndex].Images[i].Tag;
                Rectangle itemRect = lb_Images.GetItemRectangle(i);
                Point lbLoc = lb_Images.Location;
                // GetItemRectangle is relative to the list box, so adding its Location places the
                // editor over the item inside the shared group box, inset by 2 pixels. Example: an
                // item at Y 13 in a list at (12,19) puts the editor at (14,34).
                itemRect.X = lbLoc.X + 2;
                itemRect.Y += lb_Images.Location.Y + 2;
                itemRect.Width = lb_Images.Width; itemRect.Height -= 10;
                tB_ImagesTags.Location = itemRect.Location;
                tB_ImagesTags.Size = itemRect.Size;
                tB_ImagesTags.Visible = true;
                tB_ImagesTags.Text = name;
                // Focus plus SelectAll lets typing replace the old tag. The edit ends on Enter, on
                // Esc or when the box loses focus.
                tB_ImagesTags.Focus();
                tB_ImagesTags.SelectAll();
            }
        }

        private void tB_ImagesTags_KeyPress(object sender, KeyPressEventArgs e)
        {

            // Enter commits like the Leave handler. Hiding the box also raises Leave, which writes
            // the same text again.
            if (e.KeyChar == 13)//enter
            {
                int i = lb_Images.SelectedIndex;
                lb_Images.Items[i] = mFrames[lb_Steps.SelectedIndex].Images[i].Tag = tB_ImagesTags.Text;
                tB_ImagesTags.Visible = false;
            }
            if (e.KeyChar == 27)//esc
            {
                // Hiding the box raises its Leave handler, which then keeps the old tag.
                tB_ImagesTags.Text = mFrames[lb_Steps.SelectedIndex].Images[lb_Images.SelectedIndex].Tag;
                tB_ImagesTags.Visible = false;
            }

        }

        private void btnSaveImage_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.OverwritePrompt = true;
            sfd.CheckPathExists = true;
            
            sfd.Filter = "Снимка (PNG)|*.png";
            sfd.Title = "Запази изображението";
            if (sfd.ShowDialog() != DialogResult.OK)
                return;

            // With a single filter FilterIndex is always 1. The suffix check ignores case, so
            // "shot" becomes "shot.png" while "shot.PNG" is kept.
            if (sfd.FilterIndex == 1)
            {
                String filename = sfd.FileName;
                if (!filename.ToLower().EndsWith(".png"))
                    filename += ".png";

                // FileMode.Create replaces any existing file with that name.
                using (FileStream fileSave = new FileStream(filename, FileMode.Create))
                    SelectedImage.Image.Save(fileSave, System.Drawing.Imaging.ImageFormat.Png);
            }
        }


        /// <summary>
        /// Both shortcuts index with the current selections, so they throw when either index is -1.
        /// Only buttons that are enabled while an image is selected use them.
        /// </summary>
        Frame SelectedFrame { get { return mFrames[lb_Steps.SelectedIndex]; } }
        Frame.TaggedImage SelectedImage { get { return SelectedFrame.Images[lb_Images.SelectedIndex]; } }
        
        private void btnCopyImage_Click(object sender, EventArgs e)
        {
            Clipboard.SetImage(SelectedImage.Image);
        }
    }
}
