using System.Drawing;

namespace MelbeNex.Controls
{
    /// <summary>
    /// The framed text box at the 125 pixel width of the settings pages.
    /// </summary>
    public class TextBoxEx_125 : TextBoxEx
    {
        protected override Size DefaultSize
        {
            get { return new Size(125, 24); }
        }
    }
}
