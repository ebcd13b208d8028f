using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Controls
{
    /// <summary>
    /// Check box whose box is drawn flat: a BorderBaseColor frame, filled with BaseColor when
    /// checked.
    /// </summary>
    public class CheckBoxEx : CheckBox
    {
        private Color baseColor_ = Color.FromArgb(62, 159, 11);
        private Color borderBaseColor_ = Color.FromArgb(133, 133, 133);

        public Color BaseColor
        {
            get { return this.baseColor_; }
            set { this.baseColor_ = value; this.Invalidate(); }
        }

        public Color BorderBaseColor
        {
            get { return this.borderBaseColor_; }
            set { this.borderBaseColor_ = value; this.Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawn over the glyph that the base class puts at the left, vertically centred.
            Rectangle box = new Rectangle(0, (this.Height - 13) / 2, 13, 13);
            e.Graphics.FillRectangle(this.Enabled ? Brushes.White : SystemBrushes.Control, box);
            using (Pen pen = new Pen(this.borderBaseColor_))
            {
                e.Graphics.DrawRectangle(pen, box.X, box.Y, box.Width - 1, box.Height - 1);
            }
            if (this.Checked)
            {
                using (SolidBrush brush = new SolidBrush(this.Enabled ? this.baseColor_ : this.borderBaseColor_))
                {
                    e.Graphics.FillRectangle(brush, box.X + 3, box.Y + 3, box.Width - 6, box.Height - 6);
                }
            }
        }
    }
}
