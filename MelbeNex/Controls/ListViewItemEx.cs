/*
 * Builds one fixed-height row for ListViewEx, which stacks rows ItemHeight pixels apart and finds
 * them by FileName. The constructor creates the child controls, and OnLayout recomputes their
 * positions from the right edge whenever the row is laid out. The name and the progress bar take
 * whatever width the fixed-size parts leave. The cancel button raises CancleOneTask with the full
 * FileName and the row itself, which a handler can pass to ListViewEx.RemoveItem.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MelbeNex.Controls
{
    /// <summary>
    /// One row of a ListViewEx: the file's icon, name and size, its progress bar, its speed text
    /// and a cancel button that raises CancleOneTask.
    /// </summary>
    public class ListViewItemEx : UserControl
    {
        /// <summary>
        /// sender is the row, not the button, so the handler gets the control to remove.
        /// </summary>
        public delegate void CancleOneTaskDelegate(string strFileName, object sender);

        public event CancleOneTaskDelegate CancleOneTask;

        /// <summary>
        /// Used here to centre the cancel button, and by ListViewEx to place each row under the one
        /// before.
        /// </summary>
        public const int ItemHeight = 44;

        private readonly PictureBox picIcon_ = new PictureBox();
        private readonly Label labelName_ = new Label();
        private readonly Label labelSize_ = new Label();
        private readonly Label labelSpeed_ = new Label();
        private readonly ProgressBarEx pbProgress_ = new ProgressBarEx();
        private readonly ButtonEx btnCancel_ = new ButtonEx();
        private string fileName_ = string.Empty;
        private string imagePath_ = string.Empty;

        public ListViewItemEx()
        {
            // Starting size only; ListViewEx sets the real width through SetBounds.
            this.Size = new Size(440, ItemHeight);
            this.BackColor = Color.Transparent;
            this.Font = new Font("Segoe UI", 9F);

            this.picIcon_.Location = new Point(6, 6);
            this.picIcon_.Size = new Size(32, 32);
            this.picIcon_.SizeMode = PictureBoxSizeMode.Zoom;
            this.labelName_.Location = new Point(44, 4);
            this.labelName_.AutoEllipsis = true;
            this.labelSize_.TextAlign = ContentAlignment.TopRight;
            this.labelSize_.ForeColor = Color.FromArgb(133, 133, 133);
            this.pbProgress_.Location = new Point(44, 24);
            this.labelSpeed_.ForeColor = Color.FromArgb(133, 133, 133);
            this.btnCancel_.FlatStyle = FlatStyle.Flat;
            this.btnCancel_.FlatAppearance.BorderSize = 0;
            this.btnCancel_.Text = "×";
            this.btnCancel_.TabStop = false;
            this.btnCancel_.Size = new Size(24, 24);
            this.btnCancel_.Click += this.btnCancel_Click;

            this.Controls.Add(this.picIcon_);
            this.Controls.Add(this.labelName_);
            this.Controls.Add(this.labelSize_);
            this.Controls.Add(this.pbProgress_);
            this.Controls.Add(this.labelSpeed_);
            this.Controls.Add(this.btnCancel_);
        }

        /// <summary>
        /// The file's name or path; the row shows the name part.
        /// </summary>
        public string FileName
        {
            get { return this.fileName_; }
            set
            {
                // null is stored as empty. ListViewEx compares this full value, not the shown
                // name.
                this.fileName_ = value ?? string.Empty;
                this.labelName_.Text = Path.GetFileName(this.fileName_);
            }
        }

        /// <summary>
        /// A file whose associated icon the row shows, when the file is there.
        /// </summary>
        public string ImagePath
        {
            get { return this.imagePath_; }
            set
            {
                this.imagePath_ = value ?? string.Empty;
                // A missing file clears the icon.
                this.picIcon_.Image = File.Exists(this.imagePath_) ? Icon.ExtractAssociatedIcon(this.imagePath_).ToBitmap() : null;
            }
        }

        public string FileSize
        {
            get { return this.labelSize_.Text; }
            set { this.labelSize_.Text = value; }
        }

        public int ProgressValue
        {
            get { return this.pbProgress_.Value; }
            set { this.pbProgress_.Value = value; }
        }

        public string Speed
        {
            get { return this.labelSpeed_.Text; }
            set { this.labelSpeed_.Text = value; }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Example with a width of 440: the button sits at (412, 10), the size label spans 326
            // to 406, and the name spans 44 to 322. On the second line, the speed text spans 236
            // to 406 and the progress bar 44 to 228.
            int right = this.Width - 4;
            this.btnCancel_.Location = new Point(right - this.btnCancel_.Width, (ItemHeight - this.btnCancel_.Height) / 2);
            right = this.btnCancel_.Left - 6;
            this.labelSize_.SetBounds(right - 80, 4, 80, 18);
            this.labelName_.SetBounds(44, 4, this.labelSize_.Left - 48, 18);
            this.labelSpeed_.SetBounds(right - 170, 22, 170, 18);
            this.pbProgress_.SetBounds(44, 26, this.labelSpeed_.Left - 52, 10);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (CancleOneTask != null)
            {
                // Without a subscriber, the click does nothing.
                CancleOneTask(this.fileName_, this);
            }
        }
    }
}
