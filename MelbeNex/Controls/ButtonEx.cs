/*
 * Swaps the button's BackgroundImage to follow its state. Mouse events pass their image through
 * ShowMouseImage, which does nothing once DisableMouseEvent has been called or while the button is
 * disabled. Enabled changes and SetStateImage go straight to ShowStateImage, so the normal and
 * disabled images keep following Enabled in either case. A null image leaves the current
 * background as it is.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Controls
{
    /// <summary>
    /// Button that shows one background image per state: normal, mouse over, pressed and disabled.
    /// </summary>
    public class ButtonEx : Button
    {
        private Image normalImage_ = null;
        private Image hoverImage_ = null;
        private Image pressImage_ = null;
        private Image disabledImage_ = null;
        /// <summary>
        /// Set to false by DisableMouseEvent and never set back.
        /// </summary>
        private bool isMouseEventEnabled_ = true;

        public void SetStateImage(Image normal, Image hover, Image press, Image disabled)
        {
            this.normalImage_ = normal;
            this.hoverImage_ = hover;
            this.pressImage_ = press;
            this.disabledImage_ = disabled;
            // Shows the matching image at once, instead of waiting for the next mouse or Enabled
            // change.
            this.ShowStateImage(this.Enabled ? normal : disabled);
        }

        /// <summary>
        /// The mouse no longer changes the image; the owner handles the mouse events itself.
        /// </summary>
        public void DisableMouseEvent()
        {
            this.isMouseEventEnabled_ = false;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.ShowMouseImage(this.hoverImage_);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.ShowMouseImage(this.normalImage_);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                this.ShowMouseImage(this.pressImage_);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Released over the button, it shows the hover image; released after dragging off it,
            // it shows the normal one.
            this.ShowMouseImage(this.ClientRectangle.Contains(e.Location) ? this.hoverImage_ : this.normalImage_);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.ShowStateImage(this.Enabled ? this.normalImage_ : this.disabledImage_);
        }

        private void ShowMouseImage(Image image)
        {
            if (this.isMouseEventEnabled_ && this.Enabled)
            {
                this.ShowStateImage(image);
            }
        }

        private void ShowStateImage(Image image)
        {
            if (image != null)
            {
                this.BackgroundImage = image;
            }
        }
    }
}
