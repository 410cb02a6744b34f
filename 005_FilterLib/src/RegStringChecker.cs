/*
 * Compares a registry string value with a configured string. The constructor splits the dependency
 * path at its last backslash into a key and a value name. GetTarget reads the string through
 * CMachInfo.ReadRegistry, and CheckTarget applies any of the six operators to an ordinal
 * comparison.
 */
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal struct RegStringChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.RegStringChecker");

        private bool m_bTargetReq;
        private string m_sRegValue;
        private string m_sRegKey;
        private string m_sRegValueName;

        private DependsOp m_opDepends;

        public RegStringChecker(MachDepends md)
        {
            m_bTargetReq = md.TargetReq.Value;
            string sRegPath = md.GetProperPath();
            int nLastIndex;

            // Find the index of where the registry and value name are split.
            // Throw an exception if index is too low.
            nLastIndex = sRegPath.LastIndexOf('\\');
            // A path with no backslash, or one whose last backslash comes before index 4, is
            // rejected as an argument error.
            if (nLastIndex < 4)
            {
                throw new PluginException(ReturnCode.ArgumentError,
                    "Invalid registry path.");
            }

            // Everything before the last backslash is the key and everything after it is the value
            // name, so a value name cannot itself contain a backslash.
            m_sRegKey = sRegPath.Remove(nLastIndex);
            m_sRegValueName = sRegPath.Substring(nLastIndex + 1);
            m_sRegValue = md.Data;
            m_opDepends = md.Op.Value;
        }

        private string GetTarget()
        {
            string sRegValue;

            CMachInfo smbData = new CMachInfo();
            CMachInfo.ReturnCode eReturnCode;

            eReturnCode = smbData.ReadRegistry(out sRegValue,
                m_sRegKey, m_sRegValueName);
            // A missing value is an optional miss only when the target is not required.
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

            return sRegValue;
        }

        public bool CheckTarget()
        {
            // The ordinal comparison is case-sensitive, so "abc" and "ABC" are NotEqual. Ordering
            // operators follow character codes, not numbers, so "10" is less than "9".
            return Util.DependencyMetAll(string.CompareOrdinal(GetTarget(),
                m_sRegValue), m_opDepends);
        }
    }
}
