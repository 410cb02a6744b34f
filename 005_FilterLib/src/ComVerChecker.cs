/*
 * Compares the file version of a registered COM server with a configured version. The constructor
 * takes the CLSID from the dependency path. GetTarget looks up the server's registered command
 * line in the registry, reduces it to a file path, and reads that file's version through
 * FileVerChecker.GetFileVersion. CheckTarget compares the two values with Util.CompareVer and
 * applies the operator.
 */
using System.Diagnostics;
using PluginLib;
using QuataTec;
using DependsOp = QuataTec.MachDepends.DependsOp;
using libGalbeNexInfo;

namespace FilterLib
{
    public struct ComVerChecker
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.ComVerChecker");

        private bool m_bTargetReq;
        private string m_sFileVersion;
        private string m_sComObjectGuid;

        private DependsOp m_opDepends;

        public ComVerChecker(MachDepends md)
        {
            m_bTargetReq = md.TargetReq.Value;
            // Get COM object GUID
            m_sComObjectGuid = md.GetProperPath();
            m_sFileVersion = md.Data;
            m_opDepends = md.Op.Value;
        }

        public string GetTarget()
        {
            string[] asKeyNames = { "\\InProcServer32", "\\LocalServer32" };
            var objReg = Microsoft.Win32.Registry.GetValue(
                @"HKEY_CLASSES_ROOT\CLSID\" + m_sComObjectGuid + asKeyNames[0],
                "", null);
            string sCmdLine;

            // The in-process server key is tried first and the local server key second; the
            // default value of the first key that has one is used.
            foreach (string sKeyName in asKeyNames)
            {
                objReg = Microsoft.Win32.Registry.GetValue(
                    @"HKEY_CLASSES_ROOT\CLSID\" + m_sComObjectGuid + sKeyName,
                    "", null);
                if (objReg != null) break;
            }

            // Optional?
            if (!m_bTargetReq && objReg == null)
            {
                throw new PluginException(ReturnCode.OptionalTargetMissing,
                    "Optional target not found.");
            }

            if (objReg == null)
            {
                throw new PluginException(ReturnCode.MachDependError,
                    "Unable to locate COM object!");
            }

            // The file path is taken from the registered value, dropping quotes and any arguments
            // that a LocalServer32 entry may carry.
            sCmdLine = ((string)objReg).Trim();
            // A quoted value keeps only the text inside the first pair of quotes, so "\"C:\\a
            // b\\srv.exe\" /Automation" gives C:\a b\srv.exe. If the closing quote is missing, the
            // quotes are simply trimmed.
            if (sCmdLine.StartsWith("\""))
            {
                int iEnd = sCmdLine.IndexOf('"', 1);
                sCmdLine = iEnd > 0 ? sCmdLine.Substring(1, iEnd - 1) : sCmdLine.Trim('"');
            }
            else if (!System.IO.File.Exists(sCmdLine))
            {
                int iExe = sCmdLine.IndexOf(".exe", System.StringComparison.OrdinalIgnoreCase);
                if (iExe > 0) sCmdLine = sCmdLine.Substring(0, iExe + 4);
            }
            // Passes m_bTargetReq on, so a registered file that does not exist is also treated as
            // an optional miss when the target is not required.
            return FileVerChecker.GetFileVersion(sCmdLine, m_bTargetReq);
        }

        public bool CheckTarget()
        {
            return Util.DependencyMetAll(Util.CompareVer(GetTarget(),
                m_sFileVersion), m_opDepends);
        }
    }
}
