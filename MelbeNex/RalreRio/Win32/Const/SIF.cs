/*
 * Bit flags for the Win32 SCROLLINFO mask, choosing which scroll bar fields are used.
 */
namespace RalreRio.Win32.Const
{
    class SIF
    {
        internal const int SIF_RANGE = 0x1;
        internal const int SIF_PAGE = 0x2;
        internal const int SIF_POS = 0x4;
        internal const int SIF_DISABLENOSCROLL = 0x8;
        internal const int SIF_TRACKPOS = 0x10;
        /// <summary>
        /// Combines four flags to 0x17, leaving out SIF_DISABLENOSCROLL.
        /// </summary>
        internal const int SIF_ALL = (SIF_RANGE | SIF_PAGE | SIF_POS | SIF_TRACKPOS);
    }
}
