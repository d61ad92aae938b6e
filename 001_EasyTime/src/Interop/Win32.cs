using System;
using System.Runtime.InteropServices;

namespace EasyTime.Interop
{
    /// <summary>
    /// Win32 API declarations.
    /// </summary>
    class Win32
    {
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);
    }
}
