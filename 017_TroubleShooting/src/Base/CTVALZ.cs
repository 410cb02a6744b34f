/*
 * Wraps the TVALZ device for user-mode access. OpenDriver opens it read-only through CreateFile
 * and stores the handle, and the Driver property hands that handle to callers that issue
 * DeviceIoControl with the IOCTL codes built here. CloseDriver then releases it. The stored handle
 * starts as INVALID_HANDLE_VALUE, which both methods use to tell whether an open succeeded.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TroubleShooting.Base
{
    class CTVALZ
    {
        private const String TVALZ_DEVICE_OPEN_NAME = "\\\\.\\TVALZ";   // Device name to open

        //
        // Parameters Performance Hints Flags
        //
        private const UInt32 FILE_SHARE_READ = 0x00000001;
        private const UInt32 FILE_SHARE_WRITE = 0x00000002;
        private const UInt32 FILE_SHARE_DELETE = 0x00000004;
        private const UInt32 OPEN_EXISTING = 0x00000003;
        private const UInt32 GENERIC_READ = 0x80000000;
        private const UInt32 GENERIC_WRITE = 0x40000000;
        private const UInt32 FILE_FLAG_NO_BUFFERING = 0x20000000;

        //
        // Parameters File Attributes
        //
        private const UInt32 FILE_READ_ATTRIBUTES = 0x00000080;
        private const UInt32 FILE_WRITE_ATTRIBUTES = 0x00000100;

        //
        // Parameters File Creation Distribution
        //
        private const UInt32 FILE_ATTRIBUTE_NORMAL = 0x00000080;

        //
        // Other Constants
        //
        private const Int64 INVALID_HANDLE_VALUE = -1;

        //
        // Device Type
        //
        private const UInt32 FILE_DEVICE_UNKNOWN = 0x00000022;

        //
        // Parameters for CTL_CODE
        //
        private const UInt32 FILE_ANY_ACCESS = 0x00000000;
        private const UInt32 METHOD_BUFFERED = 0x00000000;

        //
        // Define driver's IOCTL code
        //
        public static UInt32 IOCTL_TVALZ_GHCI = CTL_CODE(FILE_DEVICE_UNKNOWN,
                                   0xA20, METHOD_BUFFERED,
                                   FILE_ANY_ACCESS);
        /// <summary>
        /// CTL_CODE packs these values into 0x222880 for the GHCI code above (function 0xA20) and
        /// 0x222940 here (function 0xA50).
        /// </summary>
        public static UInt32 IOCTL_TVALZ_RUN_METHOD = CTL_CODE(FILE_DEVICE_UNKNOWN,
                                   0xA50, METHOD_BUFFERED,
                                   FILE_ANY_ACCESS);

        //
        // Parameters for TVALZ_RUN_METHOD
        //
        public const ulong RECORD_ENABLE = 0;

        //=========================================================================
        // API CALLS
        //=========================================================================

        //
        // API from KERNEL32.DLL
        //
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateFile(String lpFileName,
                                                UInt32 dwDesiredAccess,
                                                UInt32 dwShareMode,
                                                IntPtr lpSecurityAttributes,
                                                UInt32 dwCreationDisposition,
                                                UInt32 dwFlagsAndAttributes,
                                                IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Boolean CloseHandle(IntPtr hObject);

        /// <summary>
        /// Public so that TBIOSCall can send requests on the handle from Driver. SetLastError lets
        /// callers read the failure code with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern Boolean DeviceIoControl(
             IntPtr hDevice,
             UInt32 dwIoControlCode,
             IntPtr lpInBuffer,
             UInt32 nInBufferSize,
             [Out] IntPtr lpOutBuffer,
             UInt32 nOutBufferSize,
             ref UInt32 lpBytesReturned,
             IntPtr lpOverlapped);

        //=========================================================================
        // OTHER METHODS
        //=========================================================================

        //
        // A macro from Winioctl.h
        //
        public static UInt32 CTL_CODE(UInt32 DeviceType,
                                UInt32 Function,
                                UInt32 Method,
                                UInt32 Access)
        {
            // Places the device type in bits 16 and up, the access in bits 14-15, the function in
            // bits 2-13 and the method in bits 0-1.
            return ((DeviceType << 16) | (Access << 14) |
                    (Function << 2) | Method);
        }


        /// <summary>
        /// The value is meaningful only between a successful OpenDriver and the matching
        /// CloseDriver.
        /// </summary>
        public IntPtr Driver
        {
            get { return m_hDriver; }
        }

        public Boolean OpenDriver()
        {
            Trace.TraceInformation("[OpenDriver] ==>");

            // Each call overwrites m_hDriver, so every open must be paired with a close before the
            // next one.
            m_hDriver = CreateFile(TVALZ_DEVICE_OPEN_NAME,
                     GENERIC_READ,   // GENERIC_WRITE causes CreateFile() to fail with Win32 Error 5
                     FILE_SHARE_READ,
                     IntPtr.Zero,
                     OPEN_EXISTING,
                     FILE_READ_ATTRIBUTES,   // FILE_WRITE_ATTRIBUTES causes CreateFile() to fail with Win32 Error 5
                     IntPtr.Zero);
            // CreateFile signals failure with INVALID_HANDLE_VALUE (-1) rather than a null handle,
            // so -1 is the value compared.
            Boolean bRC = (m_hDriver != new IntPtr(INVALID_HANDLE_VALUE));
            if (!bRC)
            {
                Trace.TraceWarning("CreateFile() failed with Win32 error [{0}]",
                    Marshal.GetLastWin32Error());
            }
            Trace.TraceInformation("[OpenDriver] <== bRC [{0}]", bRC);

            return bRC;
        }


        public Boolean CloseDriver()
        {
            Trace.TraceInformation("[CloseDriver] ==> m_hDriver [{0}]", m_hDriver);

            Boolean bRC = false;
            // Returns false without calling CloseHandle when no open ever succeeded.
            if (m_hDriver != new IntPtr(INVALID_HANDLE_VALUE))
            {
                bRC = CloseHandle(m_hDriver);
                m_hDriver = new IntPtr(INVALID_HANDLE_VALUE);
            }

            Trace.TraceInformation("[CloseDriver] <== bRC [{0}]", bRC);

            return bRC;
        }

        IntPtr m_hDriver = new IntPtr(INVALID_HANDLE_VALUE);

        #region SERVICE VARIABLE SECTION

        public CTVALZ()
        {
        }


        #endregion

    }
}
