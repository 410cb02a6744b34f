/*
 * Compares the machine's SMBIOS BIOS version string with the configured one. GetTarget reads the
 * version through CMachInfo, and CheckTarget maps the sign of the comparison onto the operator
 * through Util.DependencyMetAll.
 */
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal struct BiosVerChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.BiosVerChecker");

        private string m_sBiosVer;

        private DependsOp m_opDepends;

        public BiosVerChecker(MachDepends md)
        {
            m_sBiosVer = md.Data;
            m_opDepends = md.Op.Value;
        }

        private string GetTarget()
        {
            string sTarget;
            CMachInfo smbData = new CMachInfo();

            if (smbData.GetValue(out sTarget, CMachInfo.eGetValue.SmBiosVersion) !=
                 CMachInfo.ReturnCode.Success)
            {
                // A failed read throws instead of returning a value, so the caller logs the
                // dependency as unmet.
                throw new PluginException(ReturnCode.MachDependError,
                    "Unable to retrieve BIOS version!");
            }

            return sTarget;
        }

        public bool CheckTarget()
        {
            // The comparison is ordinal, character by character and not numeric, so "F.10" sorts
            // before "F.9".
            return Util.DependencyMetAll(string.CompareOrdinal(GetTarget(),
                m_sBiosVer), m_opDepends);
        }
    }
}
