/*
 * Queries the BIOS through the TVALZ driver. Each public method fills a GHCI_INTERFACE register
 * block, opens the driver, passes the block through HCICall, decodes the registers that come back
 * and closes the driver in a finally block. HCICall copies the struct into unmanaged memory, sends
 * it as both the input and the output buffer of one DeviceIoControl call, and copies the result
 * back. The single CTVALZ instance holds the handle, so OpenDriver must succeed before HCICall
 * runs.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TroubleShooting.Base
{
    internal class TBIOSCall
    {
        //=========================================================================
        // API CALLS
        //=========================================================================
        [StructLayout(LayoutKind.Sequential)]
        public struct GHCI_INTERFACE
        {
            /// <summary>
            /// Six 32-bit registers laid out in order, sent to the driver and read back from it as
            /// one buffer.
            /// </summary>
            public UInt32 GHCI_EAX;
            public UInt32 GHCI_EBX;
            public UInt32 GHCI_ECX;
            public UInt32 GHCI_EDX;
            public UInt32 GHCI_ESI;
            public UInt32 GHCI_EDI;
        }

        //=========================================================================
        // OTHER METHODS
        //=========================================================================
        private Boolean HCICall(ref GHCI_INTERFACE ghciInterface)
        {
            // Needs a handle already opened by m_TVALZ.OpenDriver. It returns the DeviceIoControl
            // result and overwrites ghciInterface with whatever the buffer holds afterwards.
            Trace.TraceInformation("[HCICall] ==> TVALZ.Driver [{0}]", m_TVALZ.Driver);
            UInt32 returned = 0;
            Type type = typeof(GHCI_INTERFACE);
            int nStructSize = Marshal.SizeOf(type);
            IntPtr pGHCIInterface = Marshal.AllocHGlobal(nStructSize);

            Marshal.StructureToPtr(ghciInterface, pGHCIInterface, false);
            Trace.TraceInformation("Right before DeviceIoControl(), nStructSize [{0}]", nStructSize);

            // One unmanaged buffer serves as both input and output, so the driver's reply lands
            // over the values that were sent.
            Boolean bRC = CTVALZ.DeviceIoControl(m_TVALZ.Driver,
                CTVALZ.IOCTL_TVALZ_GHCI,
                pGHCIInterface,
                (UInt32)nStructSize,
                pGHCIInterface,
                (UInt32)nStructSize,
                ref returned,
                IntPtr.Zero);
            Trace.TraceInformation("DeviceIoControl() returns bRC [{0}]", bRC);
            if (!bRC)
            {
                Trace.TraceWarning("DeviceIoControl() failed with error [{0}]",
                    Marshal.GetLastWin32Error());
            }
            // up to this point, we only know the DeviceIoControl() routine succeeded.  
            // we have no knowledge what data we should get back.

            ghciInterface = (GHCI_INTERFACE)Marshal.PtrToStructure(pGHCIInterface, type);
            Marshal.FreeHGlobal(pGHCIInterface);

            // Only the bits of EAX above the low byte are kept, and callers test the shifted
            // value. A returned 0x00FF becomes 0, while 0x0100 becomes 1.
            ghciInterface.GHCI_EAX = ghciInterface.GHCI_EAX >> 8;

            Trace.TraceInformation("[HCICall] <== bRC [{0}]", bRC);
            return bRC;
        }

        public string GetFirstBootDate()
        {
            Trace.TraceInformation("[GetFirstBootDate] ==>");

            String sFirstBootDate = "";

            UInt32 uiYear = 0;
            UInt32 uiMonth = 0;
            UInt32 uiDay = 0;

            GHCI_INTERFACE ghciInterface = new GHCI_INTERFACE();
            ghciInterface.GHCI_EAX = 0xFE00;
            ghciInterface.GHCI_EBX = 0x009F;
            ghciInterface.GHCI_ECX = 0x0000;
            ghciInterface.GHCI_EDX = 0x0000;
            ghciInterface.GHCI_ESI = 0x0000;
            ghciInterface.GHCI_EDI = 0x0000;

            try
            {
                // The && order matters: HCICall runs only after OpenDriver succeeds, and the
                // finally block closes the driver in every case.
                if (m_TVALZ.OpenDriver() && HCICall(ref ghciInterface))
                {
                    Trace.TraceInformation("EAX [{0:x}] EDX [{1:x}]", ghciInterface.GHCI_EAX, ghciInterface.GHCI_EDX);

                    // Decoding needs the shifted EAX to be 0 and bit 0 of EDX to be clear.
                    // Otherwise the method returns an empty string.
                    if (ghciInterface.GHCI_EAX == 0x0000 &&
                        (ghciInterface.GHCI_EDX & 0x0001) == 0x0000)
                    {
                        // EDX packs the year field in bits 10-15, the month in bits 6-9 and the
                        // day in bits 1-5. For example, EDX 0x0946 gives year field 2, month 5 and
                        // day 3.
                        uiYear = (ghciInterface.GHCI_EDX & 0x0000FC00) >> 10;
                        uiMonth = (ghciInterface.GHCI_EDX & 0x000003C0) >> 6;
                        uiDay = (ghciInterface.GHCI_EDX & 0x0000003E) >> 1;

                        // A zero year field leaves the result empty. Otherwise the year is offset
                        // from 1990, and the month and day are padded to two digits.
                        if (uiYear != 0x00)
                        {
                            sFirstBootDate = String.Format("{0}-{1:d2}-{2:d2}", uiYear + 1990, uiMonth, uiDay);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError("[] Exception from CTVALZ: [{0}]", exception.ToString());
            }
            finally
            {
                // CloseDriver skips CloseHandle while the stored handle is still invalid, so this
                // also runs after a failed open.
                m_TVALZ.CloseDriver();
            }

            Trace.TraceInformation("[GetFirstBootDate] <== sFirstBootDate [{0}]", sFirstBootDate);
            return sFirstBootDate;
        }



        public bool IsPeakShiftEnabled()
        {

            Trace.TraceInformation("[IsPeakShiftEnabled] ==>");

            bool bEnabled = false;

            GHCI_INTERFACE ghciInterface = new GHCI_INTERFACE();
            ghciInterface.GHCI_EAX = 0xFE00;
            ghciInterface.GHCI_EBX = 0x0067;
            ghciInterface.GHCI_ECX = 0x0000;
            ghciInterface.GHCI_EDX = 0x0000;
            ghciInterface.GHCI_ESI = 0x0000;
            ghciInterface.GHCI_EDI = 0x0000;

            try
            {
                if (m_TVALZ.OpenDriver() && HCICall(ref ghciInterface) &&
                    ghciInterface.GHCI_EAX == 0)
                {
                    UInt32 uiBit1 = 0, uiBit2 = 0;

                    // Either bit 0 or bit 1 of ECX counts as enabled, so ECX 0x2 gives true and
                    // ECX 0x4 gives false.
                    uiBit1 = (ghciInterface.GHCI_ECX >> 0) & 0x00000001;
                    uiBit2 = (ghciInterface.GHCI_ECX >> 1) & 0x00000001;
                    if (uiBit1 == 0x0001 || uiBit2 == 0x0001)
                    {
                        bEnabled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError("[] Exception from CTVALZ: [{0}]", exception.ToString());
            }
            finally
            {
                m_TVALZ.CloseDriver();
            }

            Trace.TraceInformation("[IsPeakShiftEnabled] <== bEnabled [{0}]", bEnabled);
            return bEnabled;
        }

        /// <summary>
        /// One driver wrapper is reused by every query, and its handle is opened and closed around
        /// each one.
        /// </summary>
        CTVALZ m_TVALZ;

        //=========================================================================
        // SERVICE VARIABLE SECTION
        //=========================================================================
        public TBIOSCall()
        {
            m_TVALZ = new CTVALZ();
        }


    }
}
