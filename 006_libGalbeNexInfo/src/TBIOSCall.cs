/*
 * Reads the first boot date from the BIOS through the TVALZ driver. GetFirstBootDate opens the
 * driver and fills a six-register GHCI_INTERFACE request. HCICall sends it with the GHCI control
 * code and copies the registers the driver returns back into the struct. The driver is closed in
 * every case. The date is decoded from bit fields of EDX as "yyyy-MM-dd", or left empty on any
 * failure.
 */
using System;
using System.Runtime.InteropServices;

namespace libGalbeNexInfo
{
    class TBIOSCall
    {
        #region Defines

        // These defines are used for the GHCI Interface
        [StructLayout(LayoutKind.Sequential)]
        public struct GHCI_INTERFACE
        {
            public uint GHCI_EAX; //4 * 8 =  32
            public uint GHCI_EBX; //4 * 8 =  32
            public uint GHCI_ECX; //4 * 8 =  32
            public uint GHCI_EDX; //4 * 8 =  32
            public uint GHCI_ESI; //4 * 8 =  32
            public uint GHCI_EDI; //4 * 8 =  32
        }

        #endregion
        #region Member
        private CTVALZ m_TVALZ = new CTVALZ();
        #endregion

        #region Method_HCI

        private Boolean HCICall(ref GHCI_INTERFACE ghciInterface)
        {
            uint dwBytesReturned = 0;
            Type oType = typeof(GHCI_INTERFACE);
            // Six sequential uints make this 24 bytes, used as both the input and the output
            // buffer size.
            int nObjSize = Marshal.SizeOf(oType);

            //------------------------------------------------------------
            // Marshal The Interface class from Managed to Unmanaged for IOCTL
            // (For both directions)
            //------------------------------------------------------------

            IntPtr pPointer = Marshal.AllocHGlobal(nObjSize);
            // One unmanaged buffer is both input and output of the buffered call, so the driver's
            // answer overwrites the request in place.
            Marshal.StructureToPtr(ghciInterface, pPointer, false);

            //------------------------------------------------------------
            // IOCTL for GHCI and Run Method
            //------------------------------------------------------------
            bool fRet = CTVALZ.DeviceIoControl(m_TVALZ.Driver,
                                        CTVALZ.IOCTL_TVALZ_GHCI,
                                        pPointer,
                                        (uint)nObjSize,
                                        pPointer,
                                        (uint)nObjSize,
                                        ref dwBytesReturned,
                                        IntPtr.Zero);

            //------------------------------------------------------------
            // Marshal The Interface class from Unmanaged to Managed
            // (Response from TVALZ)
            //------------------------------------------------------------

            ghciInterface = (GHCI_INTERFACE)Marshal.PtrToStructure(pPointer, oType);
            // The buffer is freed only after the result is copied out; the status sits in bits 8
            // and up of EAX, so after the shift 0x0000 stays 0 and 0x8000 becomes 0x80.
            Marshal.FreeHGlobal(pPointer);

            // Set Error code
            ghciInterface.GHCI_EAX = ghciInterface.GHCI_EAX >> 8;

            return fRet;
        }
        #endregion
        #region Method_FirstBootDate

        public string GetFirstBootDate()
        {
            string strFirstBootDate = "";
            UInt32 year = 0, month = 0, day = 0;

            // GHCI Interface
            GHCI_INTERFACE ghciInterface;
            ghciInterface.GHCI_EAX = 0xFE00;    // First active power on date
            ghciInterface.GHCI_EBX = 0x009F;
            ghciInterface.GHCI_ECX = 0;
            ghciInterface.GHCI_EDX = 0;
            ghciInterface.GHCI_ESI = 0;
            ghciInterface.GHCI_EDI = 0;

            try
            {
                // A device that cannot be opened throws into the catch below, so the result is
                // empty, and finally still calls CloseDriver.
                if (m_TVALZ.OpenDriver() == false)
                    throw new Exception("Can't Open TVALZ Driver.");

                // Issue GHCI call to the BIOS
                bool fRet = HCICall(ref ghciInterface);


                // EDX bits 10-15 hold years since 1990, bits 6-9 the month and bits 1-5 the day,
                // and bit 0 must be clear; for example EDX = 0x6CDE gives 27, 3 and 15, which is
                // "2017-03-15".
                if (fRet && ghciInterface.GHCI_EAX == 0 && (ghciInterface.GHCI_EDX & 0x0001) == 0)
                {
                    //Calc
                    year = (ghciInterface.GHCI_EDX & 0xFC00) >> 10;
                    month = (ghciInterface.GHCI_EDX & 0x03C0) >> 6;
                    day = (ghciInterface.GHCI_EDX & 0x003E) >> 1;

                    // A year field of 0 leaves the result empty.
                    if (year != 0)
                        strFirstBootDate = String.Format("{0}-{1:d2}-{2:d2}", 1990 + year, month, day);
                }
            }
            // Ignore exceptions, just return empty
            catch (Exception) { }
            finally
            {
                m_TVALZ.CloseDriver();
            }

            return strFirstBootDate;
        }
        #endregion
    }
}
