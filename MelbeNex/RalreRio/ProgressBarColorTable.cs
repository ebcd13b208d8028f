using System.Drawing;

namespace RalreRio
{
    /// <summary>
    /// Colours of a ProgressBarEx: the track, the filled part and the frame.
    /// </summary>
    public class ProgressBarColorTable
    {
        public Color Back { get; set; } = Color.FromArgb(235, 235, 235);
        public Color Fore { get; set; } = Color.FromArgb(84, 167, 43);
        public Color Border { get; set; } = Color.FromArgb(193, 200, 203);
    }
}
