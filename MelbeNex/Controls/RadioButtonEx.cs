using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MelbeNex.Controls
{
    /// <summary>
    /// Radio button whose circle is drawn flat: a BorderBaseColor ring with a BaseColor dot when
    /// checked.
    /// </summary>
    public class RadioButtonEx : RadioButton
    {
        private Color baseColor_ = Color.FromArgb(84, 167, 43);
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
            Rectangle circle = new Rectangle(0, (this.Height - 13) / 2, 12, 12);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.FillEllipse(this.Enabled ? Brushes.White : SystemBrushes.Control, circle.X - 1, circle.Y - 1, circle.Width + 2, circle.Height + 2);
            using (Pen pen = new Pen(this.borderBaseColor_))
            {
                e.Graphics.DrawEllipse(pen, circle);
            }
            if (this.Checked)
            {
                using (SolidBrush brush = new SolidBrush(this.Enabled ? this.baseColor_ : this.borderBaseColor_))
                {
                    e.Graphics.FillEllipse(brush, circle.X + 3, circle.Y + 3, circle.Width - 6, circle.Height - 6);
                }
            }
        }
    }
}
