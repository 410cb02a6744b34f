/*
 * Counts the devices in a SetupAPI device class, and tries a second class only when the first
 * yields none.
 */
using System;
using System.Runtime.InteropServices;

namespace TroubleShooting.Base
{
    class TGetDeviceInfo
    {
        /// <summary>
        /// Any exception gives a count of 0.
        /// </summary>
        public int getCamearCount()
        {
            int IDevcount = 0;
            try
            {
                long[] Intercam1 = { 1809653702, 33039, 4560, 190, 199, 8, 0, 43, 226, 9, 47 };
                IDevcount = traversDevManager(Intercam1);
                if (IDevcount == 0)
                {
                    long[] Intercam2 = { 3393092281, 46275, 19174, 130, 81, 87, 158, 249, 51, 137, 15 };
                    IDevcount = traversDevManager(Intercam2);
                }
            }
            catch (Exception)
            {
                IDevcount = 0;
            }
            return IDevcount;
        }
        /// <summary>
        /// Builds a Guid from eleven numbers in the order of the Guid(uint, ushort, ushort, eight
        /// bytes) constructor.
        /// </summary>
        private int traversDevManager(long[] numint)
        {
            int IDevcount = 0;
            System.IntPtr hDevInfo = System.IntPtr.Zero;

            Guid MyGUID = new Guid((uint)(numint[0]), (ushort)(numint[1]), (ushort)(numint[2]), (byte)(numint[3]), (byte)(numint[4]), (byte)(numint[5]),
                                     (byte)(numint[6]), (byte)(numint[7]), (byte)(numint[8]), (byte)(numint[9]), (byte)(numint[10]));

            Externs.SP_DEVINFO_DATA data = new Externs.SP_DEVINFO_DATA();
            // cbSize must hold the structure size before enumeration, because SetupAPI checks it.
            data.cbSize = Marshal.SizeOf(data);
            data.devInst = 0;
            data.classGuid = System.Guid.Empty;
            data.reserved = 0;
            uint MemberIndex = 0;

            // Flag value 2 is SetupAPI's DIGCF_PRESENT, which limits the list to devices currently
            // present.
            hDevInfo = Externs.SetupDiGetClassDevs(ref MyGUID, 0, System.IntPtr.Zero,2);
            if (hDevInfo.ToInt64() != -1)
            {
                MemberIndex = 0;

                // Enumeration stops at the first index past the last device, so the count equals
                // that index.
                while ((Externs.SetupDiEnumDeviceInfo(hDevInfo, MemberIndex, data)))
                {
                     IDevcount++;
                    MemberIndex += 1;
                }
            }
            Externs.SetupDiDestroyDeviceInfoList(hDevInfo);
            return IDevcount;

        }
    }
}
