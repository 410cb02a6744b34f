/*
 * Declares the advapi32 OpenProcessToken import and the access-right bits passed with it. The
 * composite rights are ORs of single bits: TOKEN_READ is 0x00020008 | 0x8 = 0x00020008, and
 * TOKEN_WRITE is 0x00020000 | 0x20 | 0x40 | 0x80 = 0x000200E0.
 */
using System.Runtime.InteropServices;

namespace NativeMethods
{
    class Advapi32
    {
        #region Enumerations

        [System.FlagsAttribute()]
        public enum TOKEN_ACCESS : uint
        {
            TOKEN_ASSIGN_PRIMARY = 0x00000001,
            TOKEN_DUPLICATE = 0x00000002,
            TOKEN_IMPERSONATE = 0x00000004,
            TOKEN_QUERY = 0x00000008,
            TOKEN_QUERY_SOURCE = 0x00000010,
            TOKEN_ADJUST_PRIVILEGES = 0x00000020,
            TOKEN_ADJUST_GROUPS = 0x00000040,
            TOKEN_ADJUST_DEFAULT = 0x00000080,
            TOKEN_ADJUST_SESSIONID = 0x00000100,

            TOKEN_READ = 0x00020008 | TOKEN_QUERY,
            TOKEN_WRITE = 0x00020000 | TOKEN_ADJUST_PRIVILEGES | TOKEN_ADJUST_GROUPS | TOKEN_ADJUST_DEFAULT,
            TOKEN_EXECUTE = 0x00020000
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns nonzero on success and fills tokenHandle. On zero, SetLastError lets
        /// Marshal.GetLastWin32Error give the cause.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true)]
        public extern static int OpenProcessToken(System.IntPtr processHandle,
        TOKEN_ACCESS desiredAccess,
        out System.IntPtr tokenHandle);

        #endregion
    }
}
