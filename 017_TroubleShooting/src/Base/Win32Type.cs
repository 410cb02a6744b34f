using System.Runtime.InteropServices;


namespace TroubleShooting.Base
{
    /// <summary>
    /// Win32 API declarations for window handling.
    /// </summary>
    internal class Win32Type
    {
        /// <summary>
        /// Window long field indices.
        /// </summary>
        public enum GetWindowLongFields
        {
            /// <summary>
            /// Index of the parent window handle.
            /// </summary>
            GWL_HWNDPARENT = -8,
        }

        /// <summary>
        /// Writing at index GWL_HWNDPARENT replaces a top-level window's owner, not its parent.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, System.IntPtr dwNewLong);

        /// <summary>
        /// The return is declared as int rather than IntPtr, so a 64-bit window handle would be
        /// truncated. Zero means no window matched.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);
    }
}
