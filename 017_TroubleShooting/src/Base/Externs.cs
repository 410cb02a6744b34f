/*
 * The SetupAPI declarations TGetDeviceInfo calls to count the devices of a class.
 */
using System;
using System.Runtime.InteropServices;

namespace TroubleShooting.Base
{
    internal static class Externs
    {
        /// <summary>
        /// A class, so that SetupDiEnumDeviceInfo gets it by reference without ref; reserved is
        /// ULONG_PTR natively, 8 bytes in the 64-bit process an AnyCPU build runs in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid classGuid;
            public int devInst;
            public ulong reserved;
        }

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, int Enumerator, IntPtr hwndParent, int Flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, SP_DEVINFO_DATA DeviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);
    }
}
