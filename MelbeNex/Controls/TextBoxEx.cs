/*
 * The inner borderless TextBox holds the text and input, OnLayout keeps it centred inside the
 * control, and OnPaint draws the box and frame around it each time the control repaints.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Controls
{
    /// <summary>
    /// Framed single-line text box: a borderless TextBox (RealTextBox) centred in a white box
    /// with a grey frame. Text and TextChanged are those of the inner box, so a binding on Text
    /// follows the typing.
    /// </summary>
    public class TextBoxEx : UserControl
    {
        private readonly TextBox textBox_ = new TextBox();

        public TextBoxEx()
        {
            // Resizing repaints the whole control, so an old frame line is not left behind.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.textBox_.BorderStyle = BorderStyle.None;
            // Any edit of the inner box raises this control's TextChanged.
            this.textBox_.TextChanged += (sender, e) => this.OnTextChanged(e);
            this.Controls.Add(this.textBox_);
        }

        public TextBox RealTextBox
        {
            get { return this.textBox_; }
        }

        public bool IsPassWord
        {
            // Any PasswordChar other than '\0' counts as password mode, not only '*'.
            get { return this.textBox_.PasswordChar != '\0'; }
            set { this.textBox_.PasswordChar = value ? '*' : '\0'; }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return this.textBox_.Text; }
            set { this.textBox_.Text = value; }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Keeps a 4-pixel inset on each side at the inner box's own height; e.g. a 24-high
            // control and a 20-high inner box give top 2.
            this.textBox_.SetBounds(4, (this.Height - this.textBox_.Height) / 2, this.Width - 8, this.textBox_.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The frame is one pixel smaller because DrawRectangle covers Width+1 by Height+1
            // pixels.
            Rectangle frame = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            using (SolidBrush back = new SolidBrush(this.textBox_.BackColor))
            {
                e.Graphics.FillRectangle(back, frame);
            }
            e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);
        }
    }
}
