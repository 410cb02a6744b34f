using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.AccessControl;
using System.Security.Principal;

namespace libGalbeNexInfo
{
    public class CSerializeXML
    {

        const int nSizeThresholdUDP = 16384;

/*
Creating and Modifying DACLs and SACLs
https://msdn.microsoft.com/en-us/library/windows/desktop/aa446597.aspx
*/
        void AddFileSecurity(string fileName, SecurityIdentifier sidAccount, FileSystemRights rights, AccessControlType controlType)
        {
            FileSecurity security = File.GetAccessControl(fileName);
            security.AddAccessRule(new FileSystemAccessRule(sidAccount, rights, controlType));

            File.SetAccessControl(fileName, security);
        }
        public bool SerializeCmdXML(ref string sCmdXML, string sCmd, string[] rgsParam)
        {
            CCmdExec cmdExec = new CCmdExec();

            // store in CCmdExec class
            cmdExec.sCmd = sCmd;
            cmdExec.rgsParam = rgsParam;

            // Serialize to XML
            XmlSerializer XmlCmd = new XmlSerializer(cmdExec.GetType());
            StringBuilder oSb = new StringBuilder();
            StringWriter oSw = new StringWriter(oSb);

            XmlCmd.Serialize(oSw, cmdExec);
            sCmdXML = oSb.ToString();
            return true;
        }

        public bool SerializeRespXML(ref string sRespXML, CMachInfo.ReturnCode CC, string[] rgsResult)
        {
            CCmdResp cmdResp = new CCmdResp();

            // store in CCmdResp class
            cmdResp.CC = CC;
            cmdResp.rgsResult = rgsResult;

            // Serialize to XML
            XmlSerializer XmlResp = new XmlSerializer(cmdResp.GetType());
            StringBuilder oSb = new StringBuilder();
            StringWriter oSw = new StringWriter(oSb);

            XmlResp.Serialize(oSw, cmdResp);

            sRespXML = oSb.ToString();

            // If data is "too large" for UDP, then dump to file and return the pathname to it.
            if (sRespXML.Length > nSizeThresholdUDP)
            {
                string sPathTemp = Path.GetTempFileName();

                // Dump to file.
                using (StreamWriter outfile = new StreamWriter(sPathTemp))
                {
                    outfile.Write(sRespXML);
                }

                // Add an entry to the ACL for our new temp file.
                FileSecurity fileSecurity = File.GetAccessControl(sPathTemp);
                SecurityIdentifier sidEveryone = new SecurityIdentifier(
                                                        WellKnownSidType.WorldSid,
                                                        null);
                AddFileSecurity(sPathTemp, sidEveryone,
                    FileSystemRights.Read | FileSystemRights.Delete,
                    AccessControlType.Allow);

                // Serialize pathname to the file.
                CCmdResp cmdResp2 = new CCmdResp();

                // store in CCmdResp class
                cmdResp2.CC = cmdResp.CC;
                cmdResp2.sPathResult = sPathTemp;

                // Serialize to XML
                XmlSerializer XmlResp2 = new XmlSerializer(cmdResp2.GetType());
                oSb = new StringBuilder();
                oSw = new StringWriter(oSb);

                XmlResp2.Serialize(oSw, cmdResp2);

                sRespXML = oSb.ToString();
            }
            return true;
        }

        private static bool IsTempResultPath(string sPath)
        {
            // Only accept names of the form produced by Path.GetTempFileName.
            string sName = Path.GetFileName(sPath);
            return Path.IsPathRooted(sPath)
                && sName.StartsWith("tmp", StringComparison.OrdinalIgnoreCase)
                && sName.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase);
        }

        public bool DeSerializeCmdXML(ref string sCmd, ref string[] rgsParam, string sCmdXML)
        {
            // Load XML
            XmlDocument oXmlDoc = new XmlDocument();
            oXmlDoc.XmlResolver = null;
            oXmlDoc.LoadXml(sCmdXML);
            XmlNodeReader oXmlReader = new XmlNodeReader(oXmlDoc.DocumentElement);

            // Deserialize
            CCmdExec cmdExec = new CCmdExec();
            XmlSerializer XmlCmd = new XmlSerializer(cmdExec.GetType());
            cmdExec = (CCmdExec)XmlCmd.Deserialize(oXmlReader);

            // get values
            sCmd = cmdExec.sCmd;
            rgsParam = cmdExec.rgsParam;

            return true;
        }

        public bool DeSerializeRespXML(ref CMachInfo.ReturnCode CC, ref string[] rgsResult, string sRespXML)
        {
            // Load XML
            XmlDocument oXmlDoc = new XmlDocument();
            oXmlDoc.XmlResolver = null;
            oXmlDoc.LoadXml(sRespXML);
            XmlNodeReader oXmlReader = new XmlNodeReader(oXmlDoc.DocumentElement);

            // Deserialize
            CCmdResp cmdResp = new CCmdResp();
            XmlSerializer XmlResp = new XmlSerializer(cmdResp.GetType());
            cmdResp = (CCmdResp)XmlResp.Deserialize(oXmlReader);

            // Copy contents to output params
            CC = cmdResp.CC;
            rgsResult = cmdResp.rgsResult;

            // If response is not inline, but has been dumped to file, read contents of file and deserialize.
            if ((cmdResp.sPathResult != null) && (cmdResp.sPathResult != "") && IsTempResultPath(cmdResp.sPathResult))
            {
                
                using (StreamReader sr = new StreamReader(cmdResp.sPathResult))
                {
                    // Read the stream to a string and deserialize it.
                    String sFileContent = sr.ReadToEnd();
                    DeSerializeRespXML(ref CC, ref rgsResult, sFileContent);

                }

                // Delete temp file - if we can.
                try
                {
                    File.Delete(cmdResp.sPathResult);
                }
                catch (Exception e)
                {
                    e.ToString();
                    // Client may not be able to delete our temp file (depends on permissions).
                    // It's also possible that the file was already deleted.
                }
            }

            return true;
        }
    }
}
