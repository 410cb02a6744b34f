/*
 * Declares Win32 entry points for registering, sending and posting window messages, finding
 * windows and enumerating display modes, plus an ANSI DEVMODE layout for the display query. It
 * also holds a shared static pixel scale.
 */
using System;
using System.Runtime.InteropServices;

namespace PluginLib
{
    public class Win32Type
    {
        /// <summary>
        /// With CharSet.Unicode this binds to the wide variant; the same string yields the same
        /// message id in every process, so cooperating processes can agree on it.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string lpString);

        /// <summary>
        /// Blocks until the target window's procedure has handled the message.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Queues the message and returns at once without waiting for it to be handled.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int  FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Scale of device pixels to WPF units, 1.0 until a caller measures it.
        /// </summary>
        public static double dDpi = 1.0;

        public struct AREA
        {
            public int Width;
            public int Height;
        }

        /// <summary>
        /// Field order and sizes must match the native ANSI structure; set dmSize to the marshalled
        /// size before passing it in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        /// <summary>
        /// Passing null for deviceName queries the current display; modeNum -1 returns the current
        /// mode, and false means the index is past the last mode.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
    }
}
