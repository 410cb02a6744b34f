/*
 * Checks the machine's product number against a whitespace-separated list of prefixes. The
 * constructor splits the list, GetTarget reads the product number through CMachInfo, and
 * CheckTarget runs a case-sensitive prefix test against each entry.
 */
using System;
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal struct PartNumChecker
    {
        private const int N_MAX_PART_NUMBERS = 20;
        private static TraceSource tsTracer = new TraceSource("FilterLib.PartNumChecker");

        private string[] m_asPartNumbers;

        private DependsOp m_opDepends;

        public PartNumChecker(MachDepends md)
        {
            // A null separator splits on whitespace. The split keeps at most 20 entries, so with
            // more words in the data the twentieth entry holds the rest of the string.
            m_asPartNumbers = md.Data.Split((char[])null, N_MAX_PART_NUMBERS,
                StringSplitOptions.RemoveEmptyEntries);
            m_opDepends = md.Op.Value;
        }

        private string GetTarget()
        {
            string sTarget;
            CMachInfo smbData = new CMachInfo();

            if (smbData.GetValue(out sTarget, CMachInfo.eGetValue.ProductNumber) !=
                 CMachInfo.ReturnCode.Success)
            {
                throw new PluginException(ReturnCode.MachDependError,
                    "Unable to retrieve part number!");
            }

            return sTarget;
        }

        public bool CheckTarget()
        {
            bool bDependencyMet = false;
            string sPartNum = GetTarget();

            // Check for partial match against any of the part numbers since
            // we can't know how many digits the CMachInfo may return.
            foreach (string sSubPartNum in m_asPartNumbers)
            {
                bool bMatch = sPartNum.StartsWith(sSubPartNum,
                    false, System.Globalization.CultureInfo.InvariantCulture);

                if (m_opDepends == DependsOp.Equal)
                {
                    bDependencyMet = bMatch;

                    // Exit as soon as match is made
                    if (bDependencyMet)
                        break;
                }
                else if (m_opDepends == DependsOp.NotEqual)
                {
                    bDependencyMet = !bMatch;

                    // Exit as soon as match is made
                    if (!bDependencyMet)
                        break;
                }
                else
                {
                    // The operator is validated only inside the loop, on the first entry.
                    throw new PluginException(ReturnCode.XmlStructureError,
                        "Unrecognized dependency operator!");
                }
            }

            return bDependencyMet;
        }
    }
}
