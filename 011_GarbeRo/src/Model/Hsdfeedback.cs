/*
 * Declares disk type and health enums and two structs laid out for interop marshaling.
 * DISK_TYPESTATUS pairs a disk count with a fixed array of per-disk type and status entries.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GarbeRo.Model
{
    public class Hsdfeedback
    {
        public Hsdfeedback()
        {

        }
        public enum DISK_HEALTH_STATUS
        {
            UNKNOWN,
            GOOD,
            POOR
        };
        public enum TYPE_DISK
        {
            UNKNOWN = 0,
            HDD = 1,
            SSD = 2
        }
        public struct TYPESTATUS
        {
            public TYPE_DISK dwType;
            public DISK_HEALTH_STATUS dwStatus;
        };

        public struct DISK_TYPESTATUS
        {
            public ushort dwNumDisk;

            /// <summary>
            /// The array is marshaled inline at a fixed length of four TYPESTATUS entries, whatever
            /// dwNumDisk holds.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public TYPESTATUS[] ardisktype;
        }

    }
}
