/*
 * Checks whether a file's size in bytes equals a configured size. The constructor expands
 * environment variables in the path and parses the expected size. GetTarget reads the actual size
 * through CMachInfo, and CheckTarget tests the difference between the two. Only Equal and NotEqual
 * are supported.
 */
using System;
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    internal struct FileSizeChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.FileSizeChecker");

        private bool m_bTargetReq;
        private long m_nFileSize;
        private string m_sFilePath;

        private DependsOp m_opDepends;

        public FileSizeChecker(MachDepends md)
        {
            m_bTargetReq = md.TargetReq.Value;
            // Save m_sFilePath as expanded version of environment variables
            // that may exist in path.
            m_sFilePath = Environment.ExpandEnvironmentVariables(
                md.GetProperPath());
            // Parsed with the invariant culture; malformed data throws here, while the checker is
            // being built. FilterDepends then logs the dependency as unmet.
            m_nFileSize = long.Parse(md.Data,
                System.Globalization.CultureInfo.InvariantCulture);
            m_opDepends = md.Op.Value;
        }

        private long GetTarget()
        {
            CMachInfo smbData = new CMachInfo();
            long lSize;
            CMachInfo.ReturnCode eReturnCode;

            eReturnCode = smbData.GetFileSize(out lSize, m_sFilePath);
            // Optional?
            if (!m_bTargetReq && eReturnCode == CMachInfo.ReturnCode.ErrorFileNotFound)
            {
                throw new PluginException(ReturnCode.OptionalTargetMissing,
                    "Optional target not found.");
            }
            else if (eReturnCode != CMachInfo.ReturnCode.Success)
            {
                throw new PluginException(ReturnCode.MachDependError,
                    "Unable to retrieve file size!");
            }

            return lSize;
        }

        public bool CheckTarget()
        {
            bool bDependencyMet = true;
            // For example, an actual size of 1024 and a configured size of 1000 give a difference
            // of 24, which meets NotEqual but not Equal.
            long lSizeDiff = GetTarget() - m_nFileSize;

            switch (m_opDepends)
            {
                case DependsOp.Equal:
                    bDependencyMet = lSizeDiff == 0;
                    break;
                case DependsOp.NotEqual:
                    bDependencyMet = lSizeDiff != 0;
                    break;
                default:
                    // Ordering operators such as GreaterThan are rejected for sizes and reported
                    // as a structure error.
                    throw new PluginException(ReturnCode.XmlStructureError,
                        "Unrecognized dependency operator!");
            }

            return bDependencyMet;
        }
    }
}
