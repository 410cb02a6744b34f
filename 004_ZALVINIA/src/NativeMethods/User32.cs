/*
 * Declares the user32 and kernel32 calls that bring another window to the front and that
 * register, filter and post the program's private window messages. ZALVINIA.NativeMethods adds
 * the broadcast handle and the filter action beside the same User32 calls.
 */
using System;
using System.Runtime.InteropServices;

namespace NativeMethods
{
    class User32
    {
        public enum WindowShowStyle : uint
        {
            Restore = 9
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool ChangeWindowMessageFilter(uint message, uint dwFlag);
    }

    class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();
    }
}

namespace ZALVINIA
{
    class NativeMethods
    {
        public const int HWND_BROADCAST = 0xFFFF;

        public const int MSGFLT_ADD = 1;

        public class User32 : global::NativeMethods.User32
        {
        }
    }
}
