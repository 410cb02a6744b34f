/*
 * Appends test-result records to a report XML file at a fixed path. addXMLItem is the entry point.
 * It makes sure the folder exists, and if the file exists it loads it, numbers a new ReportResult
 * as the root's child count plus one, appends it and saves. If the file is missing, it calls
 * CreateXmlFile, which builds a new document whose single record is numbered 1 and writes it
 * through CreateFileAccessRight with an explicit ACL. The ReportNo field is the shared state that
 * carries the outcome of CreateXmlFile back to addXMLItem.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.IO.Packaging;
using GarbeRo;
using System.Windows;
using libGalbeNexInfo;
using System.Security.Principal;
using System.Security.AccessControl;

namespace GarbeRo.Model
{
    public class XmlHelper
    {
        /// <summary>
        /// This path must stay inside xmlParePath, because checkfolder creates only that directory
        /// before the file is written.
        /// </summary>
        private string xmlPath = @"C:\ProgramData\Solvimex\ZALVINIA\reportresult.xml";
        private string xmlParePath = @"C:\ProgramData\Solvimex\ZALVINIA";
        /// <summary>
        /// Number of the record just written. CreateXmlFile sets it to 1 only after a successful
        /// write, and addXMLItem relies on that to detect success.
        /// </summary>
        private int ReportNo;
        /// <summary>
        /// Builds a fresh document: a declaration, then Root holding one ReportResult. addXMLItem
        /// writes the same child element names in the same order, so both paths produce records of
        /// one shape.
        /// </summary>
        public  void CreateXmlFile(string datetime,string testCategory,string manualitem,string result,string itemID,string defaultSting)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                XmlNode node = doc.CreateXmlDeclaration("1.0", "utf-8", "");

                doc.AppendChild(node);

                XmlElement root = doc.CreateElement("Root");
                doc.AppendChild(root);

                XmlElement reportresult = doc.CreateElement("ReportResult");

                XmlElement Noitem = doc.CreateElement("No");
                // The first record in a new file is always numbered 1.
                int n = 1;
                Noitem.InnerText = n.ToString();
                reportresult.AppendChild(Noitem);


                XmlElement DatetimeItem = doc.CreateElement("Datetime");
                DatetimeItem.InnerText = datetime;
                reportresult.AppendChild(DatetimeItem);

                XmlElement TestCategory = doc.CreateElement("TestCategory");
                TestCategory.InnerText = testCategory;
                reportresult.AppendChild(TestCategory);

                XmlElement ManualItem = doc.CreateElement("Manitem");
                ManualItem.InnerText = manualitem;
              reportresult.AppendChild(ManualItem);

                XmlElement ResultItem = doc.CreateElement("Result");
                ResultItem.InnerText = result;
                reportresult.AppendChild(ResultItem);
                  
                XmlElement ItemID = doc.CreateElement("ItemID");
                ItemID.InnerText =itemID;
                reportresult.AppendChild(ItemID);

                XmlElement DefaultSting = doc.CreateElement("defaultSting");
                DefaultSting.InnerText = defaultSting;
                reportresult.AppendChild(DefaultSting);

                root.AppendChild(reportresult);


                // Writes doc.InnerXml, which has no indentation. On failure ReportNo keeps
                // whatever the caller set, and exceptions reach only the console, so ReportNo is
                // the caller's only signal.
                if (CreateFileAccessRight(xmlPath, doc.InnerXml) == CMachInfo.ReturnCode.Success)
                    ReportNo = 1;
            }
            catch (Exception ex)
            {
                                
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns the new record's number as a string, or an empty string if loading or saving
        /// threw or file creation failed. Example: a file whose Root already has 3 children gets a
        /// record with No 4, and the method returns "4".
        /// </summary>
        public string addXMLItem(string datetime, string testCategory, string manualitem, string result, string itemID, string defaultSting)
        {
            checkfolder(xmlParePath);
            if (System.IO.File.Exists(xmlPath))    //如果xmlPath这个XML档存在的话
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With a null resolver, external resources the file refers to, such as a DTD,
                    // are not fetched during Load.
                    doc.XmlResolver = null;
                    doc.Load(xmlPath);

                    XmlNodeList reportNodes = doc.DocumentElement.ChildNodes;

                    // Counts all child nodes of the document element. In files written by this
                    // class those are only ReportResult records, so the count equals the last
                    // record number.
                    ReportNo = reportNodes.Count + 1;

                    // Root is looked up by name. In files this class writes it is the same node as
                    // the document element counted above.
                    XmlNode root = doc.SelectSingleNode("Root");

                    XmlElement Reportresult = doc.CreateElement("ReportResult");

                    XmlElement NoItem = doc.CreateElement("No");
                    NoItem.InnerText = ReportNo.ToString();
                    Reportresult.AppendChild(NoItem);

                    XmlElement DatetimeItem = doc.CreateElement("Datetime");
                    DatetimeItem.InnerText = datetime;
                    Reportresult.AppendChild(DatetimeItem);

                    XmlElement TestCategory = doc.CreateElement("TestCategory");
                    TestCategory.InnerText = testCategory;
                    Reportresult.AppendChild(TestCategory);

                    XmlElement ManualItem = doc.CreateElement("Manitem");
                    ManualItem.InnerText = manualitem;
                    Reportresult.AppendChild(ManualItem);

                    XmlElement ResultItem = doc.CreateElement("Result");
                    ResultItem.InnerText = result;
                    Reportresult.AppendChild(ResultItem);

                    XmlElement ItemID = doc.CreateElement("ItemID");
                    ItemID.InnerText = itemID;
                    Reportresult.AppendChild(ItemID);

                    XmlElement DefaultSting = doc.CreateElement("defaultSting");
                    DefaultSting.InnerText =defaultSting;
                    Reportresult.AppendChild(DefaultSting);
                    
                    root.AppendChild(Reportresult);
                    // Save rewrites the whole file through its own stream rather than through
                    // CreateFileAccessRight.
                    doc.Save(xmlPath);
                }
                catch
                { return string.Empty; }
            }
            else
            {
                // Reset so that a value of 1 afterwards can only come from this CreateXmlFile call
                // succeeding.
                ReportNo = 0;
                CreateXmlFile(datetime, testCategory, manualitem, result,itemID, defaultSting);   //如果文件不存在，则调用创建文件的方法创建XML文档
                if (ReportNo != 1)
                    return string.Empty;
            }
            return ReportNo.ToString();
        }


        /// <summary>
        /// Creates or truncates sFilePath with an ACL that grants the current user full control and
        /// the world SID read and write, then writes sFileContent as UTF-8. Returns Success, or
        /// ErrorFileAccess if any step throws.
        /// </summary>
        public  CMachInfo.ReturnCode CreateFileAccessRight(String sFilePath, String sFileContent)
        {
            CMachInfo.ReturnCode RetCode = CMachInfo.ReturnCode.Success;
            try
            {
                FileSystemAccessRule AccessRuleUser = new FileSystemAccessRule(
                    WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow);
                FileSystemAccessRule AccessRuleEveryone = new FileSystemAccessRule(new
                    SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Read | FileSystemRights.Write, AccessControlType.Allow);

                FileSecurity fSecurity = new FileSecurity();
                fSecurity.AddAccessRule(AccessRuleUser);
                fSecurity.AddAccessRule(AccessRuleEveryone);

                //即使档案已经存在(覆盖档案)，/* FileMode.Create */，把 fSecurity 指定给档案

                FileStream fStream = new FileStream(
                  sFilePath, FileMode.Create, FileSystemRights.Write, FileShare.None, 8, FileOptions.None, fSecurity);


                // Encoding.UTF8.GetBytes emits no byte order mark, so the file starts directly
                // with the XML declaration.
                Byte[] sBuf = Encoding.UTF8.GetBytes(sFileContent);
                fStream.Write(sBuf, 0, sBuf.Length);
                fStream.Close();

            }

            catch (Exception ex)
            {
                RetCode = CMachInfo.ReturnCode.ErrorFileAccess;
                Console.WriteLine("Error:{0}", ex.Message);
            }
            return RetCode;
        }
        /// <summary>
        /// Creates the directory, along with any missing parents as DirectoryInfo.Create does, only
        /// when it does not exist. An existing directory is left untouched.
        /// </summary>
        public void checkfolder(string _xmlParePath)
        {
            if (Directory.Exists(_xmlParePath))
            {

            }
            else
            {
                DirectoryInfo di1 = new DirectoryInfo(_xmlParePath);
                di1.Create();
            }

        }



    }
}
