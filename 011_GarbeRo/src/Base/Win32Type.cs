/*
 * Declares user32 calls to find a top-level window by class or title and to change a window's
 * attributes.
 */
using System;
using System.Runtime.InteropServices;

namespace GarbeRo.Base
{
    class Win32Type
    {
        public enum GetWindowLongFields
        {            
            /// <summary>
            /// Index for SetWindowLong that sets a window's owner.
            /// </summary>
            GWL_HWNDPARENT = (-8)
        }
        public const int GWL_HWNDPARENT = (int)GetWindowLongFields.GWL_HWNDPARENT;

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);
    }
}
