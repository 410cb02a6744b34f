/*
 * Evaluates a list of named machine dependencies and combines them with a logical AND.
 * CheckDepends walks the names in list order, looks each one up in the dictionary, and checks it
 * through CheckDependency. That method dispatches on the target kind to a checker whose
 * constructor reads the dependency and whose CheckTarget probes the machine. Exceptions are turned
 * into results here: an optional target that is missing counts as met, and any other error is
 * logged and counts as unmet. The optional result and logger callbacks are read on each check, so
 * they should be set before CheckDepends is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsTarget = QuataTec.MachDepends.DependsTarget;

namespace FilterLib
{
    public class FilterDepends
    {
        public delegate void DependResult(string sDependency, bool bDependencyMet);

        private static TraceSource tsTracer = new TraceSource("FilterLib.FilterDepends");

        /// <summary>
        /// Defaults to true, so evaluation stops at the first unmet dependency unless this is
        /// cleared.
        /// </summary>
        private bool m_bStopOnFirstFailure = true;

        /// <summary>
        /// Optional logger; LogEvent does nothing while it is null.
        /// </summary>
        private PluginLib.Plugin.EventLogger m_dlgEventLogger = null;
        /// <summary>
        /// Optional callback that receives each checked dependency name and its result.
        /// </summary>
        private DependResult m_dlgDependResult = null;

        public bool StopOnFirstFailure
        {
            get { return m_bStopOnFirstFailure; }
            set { m_bStopOnFirstFailure = value; }
        }

        public DependResult DependResultCallback
        {
            set { m_dlgDependResult = value; }
        }

        public PluginLib.Plugin.EventLogger EventLoggerCallback
        {
            set { m_dlgEventLogger = value; }
        }

        private bool CheckBiosVer(MachDepends md)
        {
            BiosVerChecker bvc = new BiosVerChecker(md);
            return bvc.CheckTarget();
        }

        private bool CheckEcVer(MachDepends md)
        {
            ECVerChecker evc = new ECVerChecker(md);
            return evc.CheckTarget();
        }

        private bool CheckComVer(MachDepends md)
        {
            ComVerChecker cvc = new ComVerChecker(md);
            return cvc.CheckTarget();
        }

        private bool CheckFileDate(MachDepends md)
        {
            FileDateChecker fdc = new FileDateChecker(md);
            return fdc.CheckTarget();
        }

        private bool CheckFileSize(MachDepends md)
        {
            FileSizeChecker fsc = new FileSizeChecker(md);
            return fsc.CheckTarget();
        }

        private bool CheckFileVer(MachDepends md)
        {
            FileVerChecker fvc = new FileVerChecker(md);
            return fvc.CheckTarget();
        }

        private bool CheckOsVer(MachDepends md)
        {
            OsVerChecker ovc = new OsVerChecker(md);
            return ovc.CheckTarget();
        }

        private bool CheckPartNum(MachDepends md)
        {
            PartNumChecker pnc = new PartNumChecker(md);
            return pnc.CheckTarget();
        }

        private bool CheckRegDword(MachDepends md)
        {
            RegDwordChecker rdc = new RegDwordChecker(md);
            return rdc.CheckTarget();
        }

        private bool CheckRegString(MachDepends md)
        {
            RegStringChecker rsc = new RegStringChecker(md);
            return rsc.CheckTarget();
        }

        private bool CheckPnPDevice(MachDepends md)
        {
            PnPDeviceChecker pnpc = new PnPDeviceChecker(md);
            return pnpc.CheckTarget();
        }

        private bool CheckBatterySerialNum(MachDepends md)
        {
            BatteryNumChecker bnc = new BatteryNumChecker(md);
            return bnc.CheckTarget();
        }

        private bool CheckDependency(MachDepends md)
        {
            bool bDependencyMet = false;

            // md.Target is read here without .Value, so a target that is not set matches no case
            // and falls to the default error.
            switch (md.Target)
            {
                case DependsTarget.BiosVer:
                    bDependencyMet = CheckBiosVer(md);
                    break;
                case DependsTarget.ComObjectVer:
                    bDependencyMet = CheckComVer(md);
                    break;
                case DependsTarget.FileDate:
                    bDependencyMet = CheckFileDate(md);
                    break;
                case DependsTarget.FileSize:
                    bDependencyMet = CheckFileSize(md);
                    break;
                case DependsTarget.FileVer:
                    bDependencyMet = CheckFileVer(md);
                    break;
                case DependsTarget.OsVer:
                    bDependencyMet = CheckOsVer(md);
                    break;
                case DependsTarget.PartNum:
                    bDependencyMet = CheckPartNum(md);
                    break;
                case DependsTarget.RegDword:
                    bDependencyMet = CheckRegDword(md);
                    break;
                case DependsTarget.RegString:
                    bDependencyMet = CheckRegString(md);
                    break;
                case DependsTarget.PnPDevice:
                    bDependencyMet = CheckPnPDevice(md);
                    break;
                // Both battery serial targets use the same checker, which itself picks the ACPI or
                // WMI read based on the target.
                case DependsTarget.SerialNumChar:
                    bDependencyMet = CheckBatterySerialNum(md);
                    break;
                case DependsTarget.SerialNumConv:
                    bDependencyMet = CheckBatterySerialNum(md);
                    break;
                case DependsTarget.EcVer:
                    bDependencyMet = CheckEcVer(md);
                    break;
                default:
                    throw new PluginException(ReturnCode.XmlStructureError,
                        "Unrecognized dependency target!");
            }

            return bDependencyMet;
        }

        private bool CheckDependency(string sDependency,
            Dictionary<string, MachDepends> dictMachDepends)
        {
            bool bDependencyMet = false;
            MachDepends md;

            try
            {
                // A name that is missing from the dictionary throws KeyNotFoundException, which
                // the general catch below logs; the dependency then counts as unmet.
                md = dictMachDepends[sDependency];
                bDependencyMet = CheckDependency(md);
            }
            catch (PluginException ex)
            {
                if (ex.Code == ReturnCode.OptionalTargetMissing)
                {
                    // Optional target missing, so mark dependency met.
                    bDependencyMet = true;
                }
                else
                {
                    // Other plugin errors mark the dependency as unmet; the message built here is
                    // logged as an error.
                    bDependencyMet = false;
                    string sMsg = string.Format(
                        @"Problem checking dependency [{0}]: {1}",
                        sDependency, ex.Message);

                    LogEvent(SeverityLevel.Error, sMsg);
                }
            }
            catch (Exception ex)
            {
                // Non-plugin exceptions, such as parse or registry errors raised while a checker
                // is built, are logged and leave bDependencyMet false.
                string sMsg = string.Format(
                    "Error checking dependency [{0}]: {1}",
                    sDependency, ex.Message);

                LogEvent(SeverityLevel.Error, sMsg);
            }

            return bDependencyMet;
        }

        public bool CheckDepends(LinkedList<string> listDependencies,
            Dictionary<string, MachDepends> dictMachDepends)
        {
            bool bDependsMet = true;

            // With StopOnFirstFailure set, dependencies after the first unmet one are never
            // checked and get no result callback. For example, with the list A, B, C where B
            // fails, C is skipped.
            foreach (string sDependency in listDependencies)
            {
                bool bDependencyMet = CheckDependency(sDependency, dictMachDepends);

                // The callback sees each result before the stop decision, including the failure
                // that ends the loop.
                if (m_dlgDependResult != null)
                    m_dlgDependResult(sDependency, bDependencyMet);

                // Any single failure indicates the depends didn't pass
                if (!bDependencyMet)
                {
                    bDependsMet = false;

                    if (m_bStopOnFirstFailure)
                    {
                        break;
                    }
                }
            }

            // An empty list returns true.
            return bDependsMet;
        }

        private void LogEvent(SeverityLevel nSeverity, string sError)
        {
            if (m_dlgEventLogger != null)
                m_dlgEventLogger(nSeverity, sError);
        }
    }
}
