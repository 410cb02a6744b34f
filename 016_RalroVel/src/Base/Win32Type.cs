using System;
using System.Runtime.InteropServices;

namespace RalroVel.Base
{
    public class Win32Type
    {
        /// <summary>
        /// Scale of the screen against 96 DPI, set by TLPWindow.
        /// </summary>
        public static double dDpi = 1.0;

        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int LoadString(IntPtr hInstance, uint uID, byte[] lpBuffer, int nBufferMax);
    }

    public enum Enum_DevCap
    {
        LOGPIXELSX = 88
    }
}
