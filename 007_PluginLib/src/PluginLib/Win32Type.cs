using System;
using System.Runtime.InteropServices;

namespace PluginLib
{
    public class Win32Type
    {
        [DllImport("User32.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string lpString);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int  FindWindow(string lpClassName, string lpWindowName);
    }
}
