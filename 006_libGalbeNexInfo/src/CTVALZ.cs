/*
 * Wraps a Win32 handle to the TVALZ device and the I/O control codes used to talk to it.
 * OpenDriver opens the device with CreateFile and keeps the handle in m_hDriver. Callers such as
 * TBIOSCall pass it to DeviceIoControl through the Driver property and then call CloseDriver. The
 * value -1 (INVALID_HANDLE_VALUE) marks a handle that is not open.
 */
using System;
using System.Runtime.InteropServices;

namespace libGalbeNexInfo
{
    class CTVALZ
    {
        #region CounstDefine
        // These defines are used for the TVALZ Driver (taken from winbase.h)
        private const string TVALZ_DEVICE_OPEN_NAME = "\\\\.\\TVALZ";
        private const uint FILE_SHARE_READ = 0x00000001;
        private const uint FILE_SHARE_WRITE = 0x00000002;
        private const uint FILE_SHARE_DELETE = 0x00000004;
        private const uint OPEN_EXISTING = 3;
        private const uint GENERIC_READ = (0x80000000);
        private const uint GENERIC_WRITE = (0x40000000);
        private const uint FILE_FLAG_NO_BUFFERING = 0x20000000;
        private const uint FILE_READ_ATTRIBUTES = (0x0080);
        private const uint FILE_WRITE_ATTRIBUTES = 0x0100;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private const long INVALID_HANDLE_VALUE = -1;

        // from winioctl.h
        private const uint FILE_DEVICE_UNKNOWN = 0x00000022;
        private const uint FILE_ANY_ACCESS = 0;

        private const uint METHOD_BUFFERED = 0;

        //====================================================
        // MISC
        //====================================================
        public const UInt64 RECORD_ENABLE    =   0x0000000000000000;

        #endregion

        
        #region DllFunc
        // DLL - methods
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess,
            uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition,
            uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(
                          IntPtr hDevice,
                          uint dwIoControlCode,
                          IntPtr lpInBuffer,
                          uint nInBufferSize,
                          [Out]IntPtr lpOutBuffer,
                          uint nOutBufferSize,
                          ref uint lpBytesReturned,
                          IntPtr lpOverlapped);

        // members

        private IntPtr m_hDriver = new IntPtr(-1);

        #endregion
        #region Methods
        public static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
        {
            // Packs the fields the way the winioctl.h CTL_CODE macro does: device type in bits 16
            // and up, access in bits 14-15, function in bits 2-13, method in bits 0-1.
            return ((DeviceType << 16) | (Access << 14) | (Function << 2) | (Method));
        }

        /// <summary>
        /// With device type 0x22, function 0xA20 and zero method and access, this is 0x220000 |
        /// 0x2880 = 0x222880.
        /// </summary>
        public static uint IOCTL_TVALZ_GHCI = CTL_CODE(FILE_DEVICE_UNKNOWN, 0xA20, METHOD_BUFFERED, FILE_ANY_ACCESS);
        /// <summary>
        /// Likewise 0xA50 &lt;&lt; 2 = 0x2940, giving 0x222940.
        /// </summary>
        public static uint IOCTL_TVALZ_RUN_METHOD = CTL_CODE(FILE_DEVICE_UNKNOWN, 0xA50, METHOD_BUFFERED, FILE_ANY_ACCESS);
        #endregion

        #region Property
        public IntPtr Driver
        {
            get { return m_hDriver; }
        } 
        #endregion

        //=====================================================
        // platform support
        //=====================================================

        #region Method_Driver

        public bool OpenDriver()
        {
            // Opens an existing device for reading only; if there is no such device, CreateFile
            // returns -1 rather than creating anything.
            m_hDriver = CreateFile(
                TVALZ_DEVICE_OPEN_NAME, 
                GENERIC_READ, 
                FILE_SHARE_READ, 
                IntPtr.Zero, 
                OPEN_EXISTING,
                FILE_ATTRIBUTE_NORMAL,
                IntPtr.Zero);

            // Success is judged only by the handle not being -1; the Win32 error is recorded
            // through SetLastError but is not read here.
            bool fRet = (m_hDriver != (System.IntPtr)(-1) ? true : false);

            return fRet;
        }

        public bool CloseDriver()
        {
            bool fRetVal = false;

            // With no open handle nothing is closed and false is returned; after a close,
            // m_hDriver still holds the old value.
            if (m_hDriver != (System.IntPtr)(-1))
            {
                fRetVal = CloseHandle(m_hDriver);
            }

            return fRetVal;
        }
        #endregion
    }
}
