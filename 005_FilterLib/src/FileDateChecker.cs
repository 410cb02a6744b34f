/*
 * Checks a file's date against a configured date. The path has environment variables expanded when
 * the checker is built. GetTarget reads the file's date through CMachInfo and drops the time of
 * day, and CheckTarget applies the operator to the signed day difference.
 */
using System;
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal struct FileDateChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.FileDateChecker");

        private bool m_bTargetReq;
        private DateTime m_dtFile;
        private string m_sFilePath;

        private DependsOp m_opDepends;

        public FileDateChecker(MachDepends md)
        {
            m_bTargetReq = md.TargetReq.Value;
            // Save m_sFilePath as expanded version of environment variables
            // that may exist in path.
            m_sFilePath = Environment.ExpandEnvironmentVariables(
                md.GetProperPath());
            m_dtFile = QuataTec.Util.StringToDate(md.Data);
            m_opDepends = md.Op.Value;
        }

        private DateTime GetTarget()
        {
            CMachInfo smbData = new CMachInfo();
            DateTime dtTarget;
            CMachInfo.ReturnCode eReturnCode;

            eReturnCode = smbData.GetFileDateTime(out dtTarget, m_sFilePath);
            // Only a file-not-found result on an optional target counts as an optional miss; every
            // other failure is an error.
            if (!m_bTargetReq && eReturnCode == CMachInfo.ReturnCode.ErrorFileNotFound)
            {
                throw new PluginException(ReturnCode.OptionalTargetMissing,
                    "Optional target not found.");
            }
            else if (eReturnCode != CMachInfo.ReturnCode.Success)
            {
                throw new PluginException(ReturnCode.MachDependError,
                    "Unable to retrieve file date!");
            }

            return dtTarget.Date;
        }

        public bool CheckTarget()
        {
            // A file dated two days after the configured date gives Days = 2, so GreaterThan is
            // met and Equal is not. A negative difference means the file is older.
            return Util.DependencyMetAll((GetTarget() - m_dtFile).Days,
                m_opDepends);
        }
    }
}
