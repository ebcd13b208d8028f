/*
 * Mirrors the Win32 NMHDR header that begins WM_NOTIFY message data.
 */
using System;

namespace RalreRio.Win32.Struct
{
    internal struct NMHDR
    {
        internal IntPtr hwndFrom;

        internal IntPtr idFrom;

        internal int code;

        /// <summary>
        /// The argument is ignored; all three fields start at zero.
        /// </summary>
        internal NMHDR(int flag)
        {
            this.hwndFrom = IntPtr.Zero;
            this.idFrom = IntPtr.Zero;
            this.code = 0;
        }
    }
}
