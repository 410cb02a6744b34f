/*
 * Compares the embedded controller firmware version with a configured version. GetTarget builds
 * the version from the major and minor release values under the BIOS description key in HKLM.
 * CheckTarget compares the two values with CompareVersions and applies the operator through
 * Util.DependencyMetAll.
 */
using System;
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal struct ECVerChecker
    {
        public const string sRegEcVerPath = @"HKLM\HARDWARE\DESCRIPTION\System\BIOS";
        public const string sEcMajorVerValueName = "ECFirmwareMajorRelease";
        public const string sEcMinorVerValueName = "ECFirmwareMinorRelease";

        private static TraceSource tsTracer = new TraceSource("FilterLib.ECVerChecker");

        private string m_sEcVer;
        private DependsOp m_opDepends;

        public ECVerChecker(MachDepends md)
        {
            m_sEcVer = md.Data;
            m_opDepends = md.Op.Value;
        }

        private string GetTarget()
        {
            String sEcVer = "";

            try
            {
                Microsoft.Win32.RegistryKey objRegKey =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"HARDWARE\DESCRIPTION\System\BIOS",
                    Microsoft.Win32.RegistryKeyPermissionCheck.Default,
                    System.Security.AccessControl.RegistryRights.ExecuteKey);

                // If the key is absent, the version stays empty.
                if (objRegKey != null)
                {
                    try
                    {
                        object objEcMajorVer = objRegKey.GetValue(sEcMajorVerValueName);
                        object objEcMinorVer = objRegKey.GetValue(sEcMinorVerValueName);

                        // Minor version is single digit and we need to prepend a 0.
                        sEcVer = objEcMajorVer.ToString() + '.' +
                            String.Format("{0:00}", objEcMinorVer);
                    }
                    finally
                    {
                        objRegKey.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Unable to get EC firmware version for this machine type.
            }

            return sEcVer;
        }

        public bool CheckTarget()
        {
            return Util.DependencyMetAll(CompareVersions(GetTarget(),
                m_sEcVer), m_opDepends);
        }

        /// <summary>
        /// When both strings parse as System.Version the comparison is numeric, so "1.05" equals
        /// "1.5" and is less than "1.10". Otherwise, including when the machine value is empty, an
        /// ordinal string comparison is used.
        /// </summary>
        private static int CompareVersions(string sLeft, string sRight)
        {
            Version verLeft, verRight;
            if (Version.TryParse(sLeft, out verLeft) && Version.TryParse(sRight, out verRight))
                return verLeft.CompareTo(verRight);
            return string.CompareOrdinal(sLeft, sRight);
        }
    }
}
