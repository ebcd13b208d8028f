/*
 * Holds the size-and-flags structure passed when initializing common control classes.
 */
using System;

namespace RalreRio.Win32.Struct
{ 
        #region INITCOMMONCONTROLSEX
        /// <summary>
        /// 初始化结构体
        /// </summary>
        internal struct INITCOMMONCONTROLSEX
        {
            //用于该结构体的字节数
            internal Int32 dwSize;
            //指定为更新预定义的结构体的标志。
            internal Int32 dwICC;
            /// <summary>
            /// dwSize is the marshaled size of this struct, 8 bytes for two Int32 fields; flags
            /// goes into dwICC unchanged.
            /// </summary>
            internal INITCOMMONCONTROLSEX(int flags)
            {
                dwSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(INITCOMMONCONTROLSEX));
                dwICC = flags;
            }
        }
        #endregion

}
