namespace RalreRio.Win32.Const
{
    #region SW
    /// <summary>
    /// SW_* Wnd Show Status 窗口显示方式
    /// </summary>
    internal class SW
    {
        /// <summary> 隐藏窗口 </summary>
        internal const int SW_HIDE = 0;
        /// <summary> 激活窗口并显示  </summary>
        internal const int SW_NORMAL = 1;
        /// <summary> 显示窗口，使用窗口最近使用的大小和位置。激活此窗口仍然保持激活，以前的一样。 </summary>
        internal const int SW_SHOWNOACTIVATE = 4;

        /// <summary>
        /// The private constructor stops instances; the class only carries constants.
        /// </summary>
        private SW()
        {
        }
    }
    #endregion

    #region HITTEST
    /// <summary>
    /// Hit-test codes, as returned for WM_NCHITTEST. HTCAPTION (2) makes a click in the client area
    /// drag the window like a title bar. HTTRANSPARENT (-1) passes the mouse to the window beneath.
    /// The values must match the Win32 definitions exactly.
    /// </summary>
    internal class HITTEST
    {
        /// On the screen background or on a dividing line between windows 
        /// (same as HTNOWHERE, except that the DefWindowProc function produces a system beep to indicate an error). 
        internal const int HTERROR = (-2);

        /// <summary>In a window currently covered by another window in che same thread 
        /// (the message will be sent to underlying windows in the same thread until one of them returns a code that is not HTTRANSPARENT). </summary>
        internal const int HTTRANSPARENT = -1;

        /// <summary>On the screen background or on a dividing line between windows. </summary>
        internal const int HTNOWHERE = 0;

        /// <summary>In a client area.</summary>
        internal const int HTCLIENT = 1;

        ///<summary>In a title bar.</summary>
        internal const int HTCAPTION = 2;

        ///<summary>In a window menu or in a Close button in a child window Close button, which is located in the child window system menu.</summary>
        internal const int HTSYSMENU = 3;

        ///<summary>In a size box (same as HTSIZE). </summary>
        internal const int HTGROWBOX = 4;

        ///<summary>In a menu.</summary>
        internal const int HTMENU = 5;

        ///<summary>In a horizontal scroll bar.</summary>
        internal const int HTHSCROLL = 6;

        ///<summary>In the vertical scroll bar.</summary>
        internal const int HTVSCROLL = 7;

        ///<summary>In a Minimize button.</summary>
        internal const int HTMINBUTTON = 8;

        ///<summary>In a Maximize button.</summary>
        internal const int HTMAXBUTTON = 9;

        ///<summary>In the left border of a resizable window
        ///(the user can click the mouse to resize the window horizontally). </summary>
        internal const int HTLEFT = 10;

        ///<summary>In the right border of a resizable window
        ///(the user can click the mouse to resize the window horizontally). </summary>
        internal const int HTRIGHT = 11;

        ///<summary>In the upper-horizontal border of a window.</summary>
        internal const int HTTOP = 12;

        ///<summary>In the upper-left corner of a window border.</summary>
        internal const int HTTOPLEFT = 13;

        ///<summary>In the upper-right corner of a window border. </summary>
        internal const int HTTOPRIGHT = 14;

        ///<summary>In the lower-horizontal border of a resizable window
        ///(the user can click the mouse to resize the window vertically). </summary>
        internal const int HTBOTTOM = 15;

        ///<summary>In the lower-left corner of a border of a resizable window
        ///(the user can click the mouse to resize the window diagonally). </summary>
        internal const int HTBOTTOMLEFT = 16;

        ///<summary>In the lower-right corner of a border of a resizable window
        ///(the user can click the mouse to resize the window diagonally) . </summary>
        internal const int HTBOTTOMRIGHT = 17;

        ///<summary>In the border of a window that does not have a sizing border. </summary>
        internal const int HTBORDER = 18;

        ///<summary>Win95,98 or Me Only: In a Close button ,   In a My Documents icon on the desktop</summary>
        internal const int HTOBJECT = 19;

        ///<summary>In a Close button. WinNT 4.0, Win95,98 or Me Only: In a ToolBar (MFS_SYNCACTIVE Style)</summary>
        internal const int HTCLOSE = 20;

        ///<summary>In a Help button .</summary>
        internal const int  HTHELP = 21;
    }
    #endregion

}
