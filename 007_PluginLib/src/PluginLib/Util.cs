using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;

namespace PluginLib
{
    /// <summary>
    /// Helpers the plugins share: system state, window messages, files and the data folders.
    /// </summary>
    public static class Util
    {
        /// <summary> Flags InternetGetConnectedState reports.
        /// </summary>
        [Flags]
        public enum InternetConnectionState
        {
            INTERNET_CONNECTION_MODEM = 0x01,
            INTERNET_CONNECTION_LAN = 0x02,
            INTERNET_CONNECTION_PROXY = 0x04,
            INTERNET_RAS_INSTALLED = 0x10,
            INTERNET_CONNECTION_OFFLINE = 0x20,
            INTERNET_CONNECTION_CONFIGURED = 0x40
        }

        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);
        private const int TokenElevationType = 18;
        private const int TokenElevationTypeLimited = 3;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessageW(string lpString);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out InternetConnectionState lpdwFlags, int dwReserved);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(IntPtr hToken, int nInfoClass, out int nInfo, int nInfoLength, out int nReturnLength);

        public static bool On64BitWindows()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary> True when this process runs with the administrators' rights.
        /// </summary>
        public static bool IsProcessElevated()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary> True when the user is an administrator, elevated or not (a limited UAC token).
        /// </summary>
        public static bool IsUserAdmin()
        {
            int nType, nLength;
            return IsProcessElevated()
                || (GetTokenInformation(WindowsIdentity.GetCurrent().Token, TokenElevationType, out nType, sizeof(int), out nLength)
                    && nType == TokenElevationTypeLimited);
        }

        public static bool GetInetConnected(out InternetConnectionState nState)
        {
            return InternetGetConnectedState(out nState, 0);
        }

        public static string Truncate(string sText, int nMaxLength)
        {
            return (sText == null || sText.Length <= nMaxLength) ? sText : sText.Substring(0, nMaxLength);
        }

        public static Process StartProcess(string sPath, string sArgs)
        {
            return Process.Start(new ProcessStartInfo(sPath, sArgs));
        }

        /// <summary> MD5 digest (16 bytes) of a file's contents.
        /// </summary>
        public static byte[] ComputeMD5Digest(string sFilePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(sFilePath))
            {
                return md5.ComputeHash(fs);
            }
        }

        public static uint RegisterWindowMessage(string sMessage)
        {
            return RegisterWindowMessageW(sMessage);
        }

        /// <summary> Posts a message to every top-level window.
        /// </summary>
        public static void BroadcastMessage(uint nMsg, int wParam, int lParam)
        {
            PostMessage(HWND_BROADCAST, nMsg, new IntPtr(wParam), new IntPtr(lParam));
        }

        /// <summary> Folder of the updates XML, where the plugins publish their item lists.
        /// </summary>
        public static string GetUpdatesXmlDir()
        {
            return Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Solvimex\ZALVINIA";
        }

        /// <summary> Folder the plugins keep their data in.
        /// </summary>
        public static string GetZALVINIAPluginDataPath()
        {
            return GetUpdatesXmlDir() + @"\Plugins";
        }
    }
}
