/*
 * Paints a flat frame and drop-down button over a ComboBox. WndProc lets the system paint first,
 * then on each WM_PAINT draws with DrawFrame onto the control's window, so the custom parts end up
 * on top. The color setters call Invalidate to bring on that repaint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Controls
{
    /// <summary>
    /// Combo box drawn flat: a BorderColor frame and a drop-down button of BaseColor with an
    /// ArrowColor arrow, painted over the system's after each paint.
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
        private const int WM_PAINT = 0x000F;
        private const int ButtonWidth = 18;

        private Color arrowColor_ = Color.FromArgb(96, 96, 96);
        private Color baseColor_ = Color.White;
        private Color borderColor_ = Color.FromArgb(193, 200, 203);

        public Color ArrowColor
        {
            get { return this.arrowColor_; }
            set { this.arrowColor_ = value; this.Invalidate(); }
        }

        public Color BaseColor
        {
            get { return this.baseColor_; }
            set { this.baseColor_ = value; this.Invalidate(); }
        }

        public Color BorderColor
        {
            get { return this.borderColor_; }
            set { this.borderColor_ = value; this.Invalidate(); }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT)
            {
                using (Graphics g = Graphics.FromHwnd(this.Handle))
                {
                    this.DrawFrame(g);
                }
            }
        }

        private void DrawFrame(Graphics g)
        {
            // The button is 18 pixels wide, inset 1 pixel from the top, bottom and right edge. For
            // example, a 120×24 box gives an 18×22 button at (101, 1), centred at (110, 12). The
            // arrow points are then (106, 10), (114, 10) and (110, 14), an 8 by 4 downward
            // triangle.
            Rectangle button = new Rectangle(this.Width - ButtonWidth - 1, 1, ButtonWidth, this.Height - 2);
            using (SolidBrush brush = new SolidBrush(this.Enabled ? this.baseColor_ : SystemColors.Control))
            {
                g.FillRectangle(brush, button);
            }
            int x = button.X + button.Width / 2;
            int y = button.Y + button.Height / 2;
            Point[] arrow = new Point[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) };
            using (SolidBrush brush = new SolidBrush(this.Enabled ? this.arrowColor_ : SystemColors.GrayText))
            {
                g.FillPolygon(brush, arrow);
            }
            using (Pen pen = new Pen(this.borderColor_))
            {
                g.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);
            }
        }
    }
}
