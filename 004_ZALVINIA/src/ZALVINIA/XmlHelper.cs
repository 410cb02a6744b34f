/*
 * Keeps a running log of report results in one XML file under a fixed ProgramData folder.
 * addXMLItem is the entry point: while holding a lock on the instance, it makes sure the folder
 * exists. It then either loads the existing file and appends a numbered ReportResult element, or,
 * when the file is absent, has CreateXmlFile build a new document whose single entry is numbered
 * 1. CreateXmlFile writes through CreateFileAccessRight, which sets the file's access rules when
 * the file is created, and reports success only through the shared ReportNo field. The caller
 * receives the entry number and the manual item, or an empty array on failure.
 */
using libGalbeNexInfo;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Xml;

namespace ZALVINIA
{
    public class XmlHelper
    {
        string xmlPath = "C:\\ProgramData\\Solvimex\\ZALVINIA\\reportresult.xml";
        string xmlParePath = "C:\\ProgramData\\Solvimex\\ZALVINIA";
        /// <summary>
        /// Number of the entry just written. Both addXMLItem and CreateXmlFile set it, and
        /// addXMLItem reads it back afterwards, so it carries state between the two methods.
        /// </summary>
        int ReportNo;
        public void CreateXmlFile(string datetime, string testCategory, string manualitem, string result, string itemID, string defaultSting)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode xmlNode = doc.CreateXmlDeclaration("1.0", "utf-8", "");
            doc.AppendChild(xmlNode);
            //Root
            XmlElement root = doc.CreateElement("Root");
            doc.AppendChild(root);
            //ReportResult
            XmlElement reportResult = doc.CreateElement("ReportResult");
            XmlElement no = doc.CreateElement("No");
            // A newly created file always starts numbering at 1.
            no.InnerText = 1.ToString();
            reportResult.AppendChild(no);

            XmlElement datetimeElement = doc.CreateElement("Datetime");
            datetimeElement.InnerText = datetime;
            reportResult.AppendChild(datetimeElement);

            XmlElement test = doc.CreateElement("TestCategory");
            test.InnerText = testCategory;
            reportResult.AppendChild(test);

            XmlElement manitem = doc.CreateElement("Manitem");
            manitem.InnerText = manualitem;
            reportResult.AppendChild(manitem);

            XmlElement resultElement = doc.CreateElement("Result");
            resultElement.InnerText = result;
            reportResult.AppendChild(resultElement);

            XmlElement itemIDElement = doc.CreateElement("ItemID");
            itemIDElement.InnerText = itemID;
            reportResult.AppendChild(itemIDElement);

            XmlElement dS = doc.CreateElement("defaultSting");
            dS.InnerText = defaultSting;
            reportResult.AppendChild(dS);

            root.AppendChild(reportResult);

            try
            {
                // ReportNo becomes 1 only when the write returns COMPLETE. Otherwise it keeps the
                // 0 that addXMLItem set before the call, which is how the caller detects failure.
                if (CreateFileAccessRight(xmlPath, doc.InnerXml) == CMachInfo.ReturnCode.COMPLETE)
                    ReportNo = 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        public string[] addXMLItem(string datetime, string testCategory, string manualitem, string result ,string itemID, string defaultSting)
        {
            lock (this)
            {
                checkfolder(xmlParePath);
                if (File.Exists(xmlPath))
                {
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        // With XmlResolver set to null, the loader does not resolve external
                        // resources such as a DTD that the file refers to.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(xmlPath);
                        XmlNodeList list = xmlDoc.DocumentElement.ChildNodes;
                        // Counts every child node of the root, not only ReportResult elements; for
                        // example, a root holding three entries gives the new entry No 4.
                        ReportNo = list.Count + 1;
                        XmlNode root = xmlDoc.SelectSingleNode("Root");

                        XmlElement reportResult = xmlDoc.CreateElement("ReportResult");

                        XmlElement no = xmlDoc.CreateElement("No");
                        no.InnerText = ReportNo.ToString();
                        reportResult.AppendChild(no); 

                        XmlElement datetimeElement = xmlDoc.CreateElement("Datetime");
                        datetimeElement.InnerText = datetime;
                        reportResult.AppendChild(datetimeElement);

                        XmlElement test = xmlDoc.CreateElement("TestCategory");
                        test.InnerText = testCategory;
                        reportResult.AppendChild(test);

                        XmlElement manitem = xmlDoc.CreateElement("Manitem");
                        manitem.InnerText = manualitem;
                        reportResult.AppendChild(manitem);
                        

                        XmlElement resultElement = xmlDoc.CreateElement("Result");
                        resultElement.InnerText = result;
                        reportResult.AppendChild(resultElement);

                        XmlElement itemIDElement = xmlDoc.CreateElement("ItemID");
                        itemIDElement.InnerText = itemID;
                        reportResult.AppendChild(itemIDElement);

                        XmlElement dS = xmlDoc.CreateElement("defaultSting");
                        dS.InnerText = defaultSting;
                        reportResult.AppendChild(dS);

                        root.AppendChild(reportResult);
                        xmlDoc.Save(xmlPath);
                    }
                    catch
                    {
                        // Any exception while loading, editing or saving is caught and reported to
                        // the caller only as an empty array.
                        return new string[0];
                    }
                }
                else
                {
                    // Reset to 0 so that a failed CreateXmlFile leaves the value different from 1,
                    // which makes this method return an empty array.
                    ReportNo = 0;
                    CreateXmlFile(datetime, testCategory, manualitem, result, itemID, defaultSting);
                    if (ReportNo != 1)
                        return new string[0];
                }

                return new string[] { ReportNo.ToString(), manualitem };
            }
        }
        public CMachInfo.ReturnCode CreateFileAccessRight(string sFilePath, string sFileContent)
        {
            CMachInfo.ReturnCode ret = CMachInfo.ReturnCode.COMPLETE;
            try
            {
                // The current user gets full control and the World SID (everyone) gets read and
                // write. Both rules are applied as the file's security when the stream creates the
                // file.
                FileSystemAccessRule AdminRule = new FileSystemAccessRule(
                    WindowsIdentity.GetCurrent().User
                    , FileSystemRights.FullControl
                    , AccessControlType.Allow);

                FileSystemAccessRule SYSRule = new FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(WellKnownSidType.WorldSid,
                      null)
                    , FileSystemRights.Read | FileSystemRights.Write
                    , AccessControlType.Allow);

                FileSecurity FSecurity = new FileSecurity();
                FSecurity.AddAccessRule(AdminRule);
                FSecurity.AddAccessRule(SYSRule);

                // FileMode.Create overwrites any existing file, and FileShare.None blocks other
                // opens during the write. The 8 is the stream's buffer size.
                using (FileStream fs = new FileStream(sFilePath, System.IO.FileMode.Create, FileSystemRights.Write, System.IO.FileShare.None, 8, System.IO.FileOptions.None, FSecurity))
                {
                    byte[] info = System.Text.Encoding.UTF8.GetBytes(sFileContent);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as access denied or a bad path, is turned into
                // RECOVERABLE_ERROR instead of propagating as an exception.
                ret = CMachInfo.ReturnCode.RECOVERABLE_ERROR;
                Console.WriteLine("Error:{0}", e.Message);
            }
            return ret;
        }
        public void checkfolder(string _xmlParePath)
        {
            // DirectoryInfo.Create also creates any missing parent folders, and the existence
            // check makes repeated calls do nothing.
            if (!System.IO.Directory.Exists(_xmlParePath))
            {
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(_xmlParePath);
                dir.Create();
            }
        }
    }
}
