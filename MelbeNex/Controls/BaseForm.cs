using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Controls
{
    /// <summary>
    /// Borderless window of the add-in. The derived form draws its own title bar (background image
    /// and title label), is moved by dragging any free spot of it, and closes through btnClose in
    /// the top-right corner, whose look and Click the derived designer sets.
    /// </summary>
    public class BaseForm : Form
    {
        // Made before Form's constructor, which already raises OnClientSizeChanged.
        protected Button btnClose = new Button();

        private Point dragStart_;

        public BaseForm()
        {
            this.btnClose.Name = "btnClose";
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.BackColor = Color.Transparent;
            this.btnClose.ForeColor = Color.Gray;
            this.btnClose.Text = "×";
            this.btnClose.TabStop = false;
            this.btnClose.Size = new Size(26, 24);
            // A modal dialog whose designer wires no handler of its own is cancelled; handlers
            // of the derived form run after this one and have the last word.
            this.btnClose.Click += (sender, e) => this.DialogResult = DialogResult.Cancel;
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.None;
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            this.btnClose.Location = new Point(this.ClientSize.Width - this.btnClose.Width - 2, 2);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                this.dragStart_ = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
            {
                this.Location = new Point(this.Left + e.X - this.dragStart_.X, this.Top + e.Y - this.dragStart_.Y);
            }
        }
    }
}
