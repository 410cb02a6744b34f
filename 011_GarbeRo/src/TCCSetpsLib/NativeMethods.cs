using System.Runtime.InteropServices;
using System.Windows;
using libGalbeNexInfo.Helper;

namespace TCCSetpsLib
{
    /// <summary>
    /// DIAGNOSTIC_RESULT
    /// </summary>
    /// <remarks>DIAGNOSTIC_RESULT</remarks>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("fc0b02f3-75a5-4df2-b686-9502bc11e19f", "TCCSetpsLib.DIAGNOSTIC_RESULT")]
    public struct DIAGNOSTIC_RESULT
    {
        /// <summary>
        /// stTime
        /// </summary>
        /// <remarks>stTime</remarks>
        public global::TCCSetpsLib._SYSTEMTIME stTime;
        /// <summary>
        /// dwResult
        /// </summary>
        /// <remarks>dwResult</remarks>
        public uint dwResult;
        /// <summary>
        /// dwRefValue
        /// </summary>
        /// <remarks>dwRefValue</remarks>
        public uint dwRefValue;
        /// <summary>
        /// dwJudValue
        /// </summary>
        /// <remarks>dwJudValue</remarks>
        public uint dwJudValue;
    }

    /// <summary>
    /// _SYSTEMTIME
    /// </summary>
    /// <remarks>_SYSTEMTIME</remarks>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    [TypeIdentifier("fc0b02f3-75a5-4df2-b686-9502bc11e19f", "TCCSetpsLib._SYSTEMTIME")]
    public struct _SYSTEMTIME
    {
        /// <summary>
        /// wYear
        /// </summary>
        /// <remarks>wYear</remarks>
        public ushort wYear;
        /// <summary>
        /// wMonth
        /// </summary>
        /// <remarks>wMonth</remarks>
        public ushort wMonth;
        /// <summary>
        /// wDayOfWeek
        /// </summary>
        /// <remarks>wDayOfWeek</remarks>
        public ushort wDayOfWeek;
        /// <summary>
        /// wDay
        /// </summary>
        /// <remarks>wDay</remarks>
        public ushort wDay;
        /// <summary>
        /// wHour
        /// </summary>
        /// <remarks>wHour</remarks>
        public ushort wHour;
        /// <summary>
        /// wMinute
        /// </summary>
        /// <remarks>wMinute</remarks>
        public ushort wMinute;
        /// <summary>
        /// wSecond
        /// </summary>
        /// <remarks>wSecond</remarks>
        public ushort wSecond;
        /// <summary>
        /// wMilliseconds
        /// </summary>
        /// <remarks>wMilliseconds</remarks>
        public ushort wMilliseconds;
    }
}
