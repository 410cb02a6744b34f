/*
 * Decides whether a battery serial number fits a configured pattern under an Equal or NotEqual
 * operator. The constructor copies the pattern, operator and target from the dependency.
 * CheckTarget reads the serial through CMachInfo, over ACPI for the SerialNumConv target and over
 * WMI for any other target. Each serial read is passed to MatchSerialNum, which builds a regex
 * from the pattern and applies the operator.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using DependsTarget = QuataTec.MachDepends.DependsTarget;
using libGalbeNexInfo;

namespace FilterLib
{
    internal class BatteryNumChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.BatteryNumChecker");

        /// <summary>
        /// Pattern taken from the dependency data; a '?' in it matches any single character.
        /// </summary>
        private string m_sBatteryNum;

        private DependsOp m_opDepends;
        private DependsTarget m_dtTarget;

        public BatteryNumChecker(MachDepends md)
        {
            m_sBatteryNum = md.Data;
            m_opDepends = md.Op.Value;
            m_dtTarget = md.Target.Value;
        }

        public bool CheckTarget()
        {
            bool bDependencyMet = false;
            string sSerialNum = "";
            CMachInfo smbData = new CMachInfo();

            if (m_dtTarget == DependsTarget.SerialNumConv)
            {
                // Tries ACPI addresses 0 and 1 and stops at the first nonempty serial that meets
                // the operator. A failed read is skipped, so an unmet result from address 0 stands
                // if address 1 cannot be read.
                for (uint nAddress = 0; nAddress < 2; ++nAddress)
                {
                    if (smbData.GetBatterySerialNumberACPI(out sSerialNum, nAddress)
                         == CMachInfo.ReturnCode.Success)
                    {
                        bDependencyMet = sSerialNum != "" && MatchSerialNum(sSerialNum);
                        if (bDependencyMet) break;
                    }
                }
            }
            else
            {
                if (smbData.GetBatterySerialNumberWMI(out sSerialNum) == CMachInfo.ReturnCode.Success)
                {
                    bDependencyMet = MatchSerialNum(sSerialNum);
                }
            }

            return bDependencyMet;
        }

        public bool MatchSerialNum(string sSerialNumCompare)
        {
            bool bDependencyMet = false;
            Regex reg;
            bool bMatch;

            // The regex is anchored only at the start, so this is a prefix test: "AB?1" matches
            // "ABX19" but not "XABX1".
            reg = new Regex('^' + m_sBatteryNum.Replace("?", "."));
            bMatch = reg.IsMatch(sSerialNumCompare);

            switch (m_opDepends)
            {
                case DependsOp.Equal:
                    bDependencyMet = bMatch;
                    break;
                case DependsOp.NotEqual:
                    bDependencyMet = !bMatch;
                    break;
                default:
                    // Only Equal and NotEqual apply here; any other operator is reported as a
                    // structure error.
                    throw new PluginException(ReturnCode.XmlStructureError,
                        "Unrecognized dependency operator!");
            }

            return bDependencyMet;
        }
    }
}
