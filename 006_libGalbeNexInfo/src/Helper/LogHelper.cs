using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace libGalbeNexInfo.Helper
{
    /// <summary>
    /// The suite's trace log: every part writes its lines here. The lines go to the
    /// trace listeners of the running program (its .config file picks where).
    /// </summary>
    public static class LogHelper
    {
        public static void Write(string sMessage)
        {
            Trace.WriteLine(sMessage);
        }

        public static void WriteWithMethod(string sMessage, [CallerMemberName] string sMethod = "")
        {
            Write("[" + sMethod + "] " + sMessage);
        }

        public static void WriteWithDateTime(string sMessage)
        {
            Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + sMessage);
        }

        public static void WriteException(Exception ex, [CallerMemberName] string sMethod = "")
        {
            WriteWithMethod(ex == null ? "null exception" : ex.ToString(), sMethod);
        }
    }
}
