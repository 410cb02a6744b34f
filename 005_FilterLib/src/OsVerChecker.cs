/*
 * Compares the running Windows version, read from the registry, with a configured version.
 * getCurrentOSVersion builds a "major.minor.build" string from the CurrentVersion key. CheckTarget
 * compares it with the configured value through Util.CompareVer and applies the operator, logging
 * each step through LogHelper.
 */
using System;
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;

namespace FilterLib
{
    internal struct OsVerChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.OsVerChecker");

        /// <summary>
        /// Configured version; it needs at least two numeric components for Util.CompareVer to
        /// parse it.
        /// </summary>
        private string m_sOsVersion;

        private DependsOp m_opDepends;

        public OsVerChecker(MachDepends md)
        {
            m_sOsVersion = md.Data;
            m_opDepends = md.Op.Value;
        }

        public bool CheckTarget()
        {
            libGalbeNexInfo.Helper.LogHelper.WriteWithMethod("Enter CheckTarget()");
            bool bDependencyMet = true;
            string sOsVersion = getCurrentOSVersion();
            libGalbeNexInfo.Helper.LogHelper.WriteWithMethod("sOsVersion = " + sOsVersion
                + " m_opDepends = " + m_opDepends + " m_sOsVersion = " + m_sOsVersion);
            // If getCurrentOSVersion returned an empty string, this call throws. The exception
            // leaves CheckTarget, and FilterDepends logs the dependency as unmet.
            int nRelation = Util.CompareVer(sOsVersion, m_sOsVersion);
            libGalbeNexInfo.Helper.LogHelper.WriteWithMethod("nRelation = " + nRelation.ToString());
            bDependencyMet = Util.DependencyMetAll(nRelation, m_opDepends);
            libGalbeNexInfo.Helper.LogHelper.WriteWithMethod("Leave CheckTarget() : bDependencyMet = " + bDependencyMet.ToString());

            return bDependencyMet;
        }

        private string getCurrentOSVersion()
        {
            libGalbeNexInfo.Helper.LogHelper.WriteWithMethod("Enter getCurrentOSVersion()");
            string strVersion = "";
            string strSubRegKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            string strCurrentBuild = "";
            int nMajorVersionNumber = 0;
            int nMinorVersionNumber = 0;
            try
            {
                // The if statement below is the body of the using block, so the key is disposed
                // after it runs whether or not the reads succeed.
                using (Microsoft.Win32.RegistryKey objRegKey =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strSubRegKey,
                    Microsoft.Win32.RegistryKeyPermissionCheck.Default,
                    System.Security.AccessControl.RegistryRights.ExecuteKey))

                if (objRegKey != null)
                {
                    strCurrentBuild = (string)objRegKey.GetValue("CurrentBuild");
                    // The int casts expect DWORD values; if a value is absent, the cast throws,
                    // and the catch leaves strVersion empty.
                    nMajorVersionNumber = (int)objRegKey.GetValue("CurrentMajorVersionNumber");
                    nMinorVersionNumber = (int)objRegKey.GetValue("CurrentMinorVersionNumber");
                    // For example, major 10, minor 0 and build "19045" give "10.0.19045", which
                    // can be compared with a configured "10.0.17763".
                    strVersion = string.Format("{0}.{1}.{2}", nMajorVersionNumber, nMinorVersionNumber, strCurrentBuild);
                    objRegKey.Close();
                }
            }
            catch (Exception e)
            {
                // Unable to get OS version for this machine.
                libGalbeNexInfo.Helper.LogHelper.WriteException(e);
            }
            libGalbeNexInfo.Helper.LogHelper.WriteWithMethod("Enter getCurrentOSVersion()");
            return strVersion;
        }
    }
}
