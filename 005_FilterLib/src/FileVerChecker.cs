/*
 * Compares a file's version resource with a configured version. The constructor expands
 * environment variables in the path. GetFileVersion is static so that other checkers can use it
 * with their own path and required flag, and CheckTarget compares with Util.CompareVer and applies
 * the operator.
 */
using System;
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal struct FileVerChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.FileVerChecker");

        private bool m_bTargetReq;
        private string m_sFileVersion;
        private string m_sFilePath;

        private DependsOp m_opDepends;

        public FileVerChecker(MachDepends md)
        {
            m_bTargetReq = md.TargetReq.Value;
            // Save m_sFilePath as expanded version of environment variables
            // that may exist in path.
            m_sFilePath = Environment.ExpandEnvironmentVariables(md.GetProperPath());
            m_sFileVersion = md.Data;
            m_opDepends = md.Op.Value;
        }

        private string GetTarget()
        {
            return GetFileVersion(m_sFilePath, m_bTargetReq);
        }

        /// <summary>
        /// Reads the version resource of sFilePath; ComVerChecker reads its server's file here too.
        /// </summary>
        internal static string GetFileVersion(string sFilePath, bool bTargetReq)
        {
            string sTarget;

            CMachInfo smbData = new CMachInfo();
            CMachInfo.ReturnCode eReturnCode =
                smbData.GetFileVersion(out sTarget, sFilePath);

            // A missing file becomes OptionalTargetMissing only for an optional target, and
            // FilterDepends counts that as met. Any other failure, or a missing required file,
            // throws MachDependError.
            if (!bTargetReq && eReturnCode == CMachInfo.ReturnCode.ErrorFileNotFound)
            {
                throw new PluginException(ReturnCode.OptionalTargetMissing,
                    "Optional target not found.");
            }
            else if (eReturnCode != CMachInfo.ReturnCode.Success)
            {
                throw new PluginException(ReturnCode.MachDependError,
                    "Unable to retrieve file version!");
            }

            return sTarget;
        }

        public bool CheckTarget()
        {
            // Both versions must parse as System.Version; a value such as "5" or an empty string
            // makes Util.CompareVer throw, and the dependency is then logged as unmet.
            return Util.DependencyMetAll(Util.CompareVer(GetTarget(),
                m_sFileVersion), m_opDepends);
        }
    }
}
