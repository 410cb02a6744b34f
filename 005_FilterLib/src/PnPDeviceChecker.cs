/*
 * Checks whether any Plug and Play device ID on the machine starts with a configured ID.
 * CheckTarget fetches all Win32_PnPEntity DeviceID values through a CMachInfo WMI query and runs a
 * case-insensitive prefix test on each.
 */
using System;
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal class PnPDeviceChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.PnPDeviceChecker");

        private string m_sDeviceID;

        private DependsOp m_opDepends;

        public PnPDeviceChecker(MachDepends md)
        {
            m_sDeviceID = md.Data;
            m_opDepends = md.Op.Value;
        }

        public bool CheckTarget()
        {
            bool bDependencyMet = false;
            string[] asTargets;
            CMachInfo cmi = new CMachInfo();

            // If the query fails, the result is false for both Equal and NotEqual.
            if (cmi.GetValues(out asTargets,
                "/SysInfoWMI/Win32_PnPEntity/DeviceID") == CMachInfo.ReturnCode.Success)
            {
                // Check for partial match since we may have ID at end of string.
                foreach (string sTarget in asTargets)
                {
                    bool bMatch = sTarget.StartsWith(m_sDeviceID,
                        true, System.Globalization.CultureInfo.InvariantCulture);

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
                        throw new PluginException(ReturnCode.XmlStructureError,
                            "Unrecognized dependency operator!");
                    }
                }
            }

            return bDependencyMet;
        }
    }
}
