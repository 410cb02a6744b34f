/*
 * Compares a registry integer value with a configured integer. The constructor splits the
 * dependency path at its last backslash into a key and a value name and parses the expected
 * number. GetTarget reads the value through CMachInfo.ReadRegistry, and CheckTarget applies the
 * operator to the sign of the comparison.
 */
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal struct RegDwordChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.RegDwordChecker");

        private bool m_bTargetReq;
        private int m_nRegValue;
        private string m_sRegKey;
        private string m_sRegValueName;

        private DependsOp m_opDepends;

        public RegDwordChecker(MachDepends md)
        {
            m_bTargetReq = md.TargetReq.Value;
            string sRegPath = md.GetProperPath();
            int nLastIndex;

            // Find the index of where the registry and value name are split.
            // Throw an exception if index is too low.
            nLastIndex = sRegPath.LastIndexOf('\\');
            // This also rejects a path with no backslash, where LastIndexOf returns -1.
            if (nLastIndex < 4)
            {
                throw new PluginException(ReturnCode.ArgumentError,
                    "Invalid registry path.");
            }

            // For example, "HKLM\\SOFTWARE\\App\\Enabled" gives the key "HKLM\\SOFTWARE\\App" and
            // the value name "Enabled".
            m_sRegKey = sRegPath.Remove(nLastIndex);
            m_sRegValueName = sRegPath.Substring(nLastIndex + 1);
            // Parsed as a decimal integer in the current culture; text such as "0x10" throws while
            // the checker is being built.
            m_nRegValue = int.Parse(md.Data);
            m_opDepends = md.Op.Value;
        }

        private int GetTarget()
        {
            int nRegValue;

            CMachInfo smbData = new CMachInfo();
            CMachInfo.ReturnCode eReturnCode;

            eReturnCode = smbData.ReadRegistry(out nRegValue,
                m_sRegKey, m_sRegValueName);
            // Only a registry-not-found result on an optional target becomes an optional miss;
            // every other failure is an error.
            if (!m_bTargetReq && eReturnCode == CMachInfo.ReturnCode.ErrorRegNotFound)
            {
                throw new PluginException(ReturnCode.OptionalTargetMissing,
                    "Optional target not found.");
            }
            else if (eReturnCode != CMachInfo.ReturnCode.Success)
            {
                throw new PluginException(ReturnCode.MachDependError,
                    "Unable to retrieve registry value!");
            }

            return nRegValue;
        }

        public bool CheckTarget()
        {
            // The sign of the comparison gives the ordering of the two values.
            return Util.DependencyMetAll(GetTarget().CompareTo(m_nRegValue), m_opDepends);
        }
    }
}
