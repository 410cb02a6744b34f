using System;
using System.Diagnostics;

//
// TraceLevel.Error - Exception generated - have trace with full stack
// TraceLevel.Warning - Certain operations cannot be performed and only a small set of features are available - no action required
// TraceLevel.Info - operation completed successfully
// TraceLevel.Verbose - report any major entry points within the operation
//                      report any major data updates, any file/log creating or updating
//                      report the entry and exit
//

namespace QuataTec
{
    public static class Util
    {
        #region QuataTec.Util

        /// <summary>
        /// Parses "month/day/year" with exactly three slash-separated parts. Bad numbers throw
        /// FormatException or OverflowException, and an impossible date such as "2/30/2015" throws
        /// ArgumentOutOfRangeException from the DateTime constructor. A two-digit year stays as
        /// written, so "1/2/15" means year 15.
        /// </summary>
        public static DateTime StringToDate(String sValue)
        {
            tsTracer.TraceInformation("[StringToDate] ==> sValue [{0}]", sValue);

            String[] arrValues = sValue.Split(new char[] { '/' });
            if (arrValues.Length != 3)
            {
                throw new ArgumentException("Invalid date specified: " + sValue);
            }
            Int32 nMonth = Int32.Parse(arrValues[0]);
            Int32 nDay = Int32.Parse(arrValues[1]);
            Int32 nYear = Int32.Parse(arrValues[2]);

            DateTime dt = new DateTime(nYear, nMonth, nDay);

            tsTracer.TraceInformation("[StringToDate] <== dt [{0}]", dt);
            return dt;
        }

        #endregion

        #region Data

        private static TraceSource tsTracer = new TraceSource("QuataTec.Util");

        #endregion
    } // Util
}
