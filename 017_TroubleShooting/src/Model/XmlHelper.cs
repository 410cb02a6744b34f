/*
 * Keeps a running XML log of test results in a fixed folder under ProgramData. addXMLItem is the
 * entry point: it makes sure the folder exists, then either appends a numbered ReportResult record
 * to the existing file or calls CreateXmlFile to build a new document whose only record is number
 * 1. A new file is written through CreateFileAccessRight, which attaches an access list that lets
 * every account read and rewrite it. Later appends are written with XmlDocument.Save. The record
 * number is held in the ReportNo field and returned to the caller as text.
 */
using System;
using System.Security.Principal;
using System.Text;
using System.Xml;
using System.Security.AccessControl;
using System.IO;
using libGalbeNexInfo;


namespace TroubleShooting.Model
{
    public class XmlHelper
    {
        /// <summary>
        /// addXMLItem creates only xmlParePath before writing here, so if either public field is
        /// changed, this path must still point into that folder.
        /// </summary>
        public string xmlPath = "C:\\ProgramData\\Solvimex\\ZALVINIA\\reportresult.xml";
        public string xmlParePath = "C:\\ProgramData\\Solvimex\\ZALVINIA";
        /// <summary>
        /// The value persists on the instance. If the file cannot be loaded, saved or created,
        /// addXMLItem returns an empty string instead of this value.
        /// </summary>
        private int ReportNo;
        /// <summary>
        /// 建立配置檔案reportresult.xml
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="testCategory"></param>
        /// <param name="manualitem"></param>
        /// <param name="result"></param>
        /// <param name="itemID"></param>
        /// <param name="defaultSting"></param>
        public void CreateXmlFile(string datetime, string testCategory,string manualitem,string result,string itemID,string defaultSting)
        {
            try
            {

                XmlDocument doc = new XmlDocument();
                XmlNode docNode = doc.CreateXmlDeclaration("1.0", "utf-8", "");
                doc.AppendChild(docNode);

                XmlElement RootNode = doc.CreateElement("Root");
                doc.AppendChild(RootNode);

                XmlElement ReportResult = doc.CreateElement("ReportResult");


                XmlElement No = doc.CreateElement("No");
                No.InnerText = (1).ToString();
                ReportResult.AppendChild(No);

                XmlElement Datetime = doc.CreateElement("Datetime");
                Datetime.InnerText = datetime;
                ReportResult.AppendChild(Datetime);

                XmlElement TestCategory = doc.CreateElement("TestCategory");
                TestCategory.InnerText = testCategory;
                ReportResult.AppendChild(TestCategory);

                XmlElement Manitem = doc.CreateElement("Manitem");
                Manitem.InnerText = manualitem;
                ReportResult.AppendChild(Manitem);

                XmlElement Result = doc.CreateElement("Result");
                Result.InnerText = result;
                ReportResult.AppendChild(Result);

                XmlElement ItemID = doc.CreateElement("ItemID");
                ItemID.InnerText = itemID;
                ReportResult.AppendChild(ItemID);


                // The element name is spelled defaultSting here and in addXMLItem, and the two
                // must stay identical so that every record in the file has the same layout.
                XmlElement defaultString = doc.CreateElement("defaultSting");
                defaultString.InnerText = defaultSting;
                ReportResult.AppendChild(defaultString);


                RootNode.AppendChild(ReportResult);
                // InnerXml includes the declaration. CreateFileAccessRight opens with
                // FileMode.Create, so this string replaces any file already at xmlPath. Exceptions
                // in this method are only printed to the console.
                if (CreateFileAccessRight(xmlPath, doc.InnerXml) == CMachInfo.ReturnCode.SUCCESS)
                    ReportNo = 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 編輯並補足XML
        /// </summary>
        /// <returns></returns>
        public string addXMLItem(string datetime, string testCategory, string manualitem, string result, string itemID, string defaultSting)
        {
            checkfolder(xmlParePath);
            if (File.Exists(xmlPath)) 
            {
                // Any failure to load the file, find Root or save is printed here, and the caller
                // receives an empty string instead of a number.
                try
                {

                    System.Xml.XmlDocument value = new System.Xml.XmlDocument();
                    // With no resolver, any DTD or external entity that the file references is not
                    // fetched while it loads.
                    value.XmlResolver = null;
                    value.Load(xmlPath);
                    XmlNodeList nodelist = value.DocumentElement.ChildNodes;
                    // This counts every child node of the root, not only ReportResult elements.
                    // With three records already stored, the new record gets No 4.
                    ReportNo = nodelist.Count + 1;
                    // This assumes the root element is named Root. Any other name leaves Node
                    // null, and the append then fails inside the catch.
                    XmlNode Node = value.SelectSingleNode("Root");
                    XmlElement ReportResult = value.CreateElement("ReportResult");
                    XmlElement No = value.CreateElement("No");
                    No.InnerText = ReportNo.ToString();
                    ReportResult.AppendChild(No);

                    XmlElement Datetime = value.CreateElement("Datetime");
                    Datetime.InnerText = datetime;
                    ReportResult.AppendChild(Datetime);

                    XmlElement TestCategory = value.CreateElement("TestCategory");
                    TestCategory.InnerText = testCategory;
                    ReportResult.AppendChild(TestCategory);

                    XmlElement Manitem = value.CreateElement("Manitem");
                    Manitem.InnerText = manualitem;
                    ReportResult.AppendChild(Manitem);

                    XmlElement Result = value.CreateElement("Result");
                    Result.InnerText = result;
                    ReportResult.AppendChild(Result);

                    XmlElement ItemID = value.CreateElement("ItemID");
                    ItemID.InnerText = itemID;
                    ReportResult.AppendChild(ItemID);

                    XmlElement defaultString = value.CreateElement("defaultSting");
                    defaultString.InnerText = defaultSting;
                    ReportResult.AppendChild(defaultString);

                    Node.AppendChild(ReportResult);

                    // No access list is set here, so the rewritten file keeps the one it already
                    // has.
                    value.Save(xmlPath);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return string.Empty;
                  
                }

            }
            else
            {
                ReportNo = 0;
                CreateXmlFile(datetime, testCategory, manualitem, result, itemID, defaultSting);
                if (ReportNo != 1)
                    return string.Empty;

            }
            return ReportNo.ToString();
        }
        /// <summary>
        /// Writes sFileContent as UTF-8 to sFilePath, replacing any existing file, and returns
        /// SUCCESS or ERROR_GENERAL. Exceptions are printed and turned into that code rather than
        /// thrown.
        /// </summary>
        public CMachInfo.ReturnCode CreateFileAccessRight(string sFilePath, string sFileContent)
        {
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.SUCCESS;

            try 
            {

                // Create a new FileStream with custom FileSecurity  
                FileSystemAccessRule myFileSystem = new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl,AccessControlType.Allow);
               // WorldSid is the Everyone group: every account may read and rewrite the shared
               // history, but only the current user may delete it or change its access list.
               FileSystemAccessRule myFileSystem2 = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Read | FileSystemRights.Write, AccessControlType.Allow);

                FileSecurity fileSecurity = new FileSecurity();
                fileSecurity.AddAccessRule(myFileSystem);
                fileSecurity.AddAccessRule(myFileSystem2);
                // FileMode.Create truncates an existing file, and FileShare.None blocks other
                // opens until Close. The fileSecurity list is handed to the file as it is opened.
                FileStream fileStream = new FileStream(
                    sFilePath, 
                    FileMode.Create, 
                    System.Security.AccessControl.FileSystemRights.Write, 
                    FileShare.None, 
                    8, 
                    FileOptions.None, 
                    fileSecurity);
                
                // Encoding.UTF8.GetBytes emits no byte-order mark, so the file begins directly
                // with the XML declaration.
                byte[] buffer = Encoding.UTF8.GetBytes(sFileContent);
                fileStream.Write(buffer, 0, buffer.Length); 
                fileStream.Close();
            }
            catch (Exception e)
            {
                retCode = CMachInfo.ReturnCode.ERROR_GENERAL;
                Console.WriteLine("Error:{0}", e.Message);
            }

            return retCode;
        }
        /// <summary>
        /// 檢查配置檔案資料夾
        /// </summary>
        /// <param name="_xmlParePath"></param>
        public void checkfolder(string _xmlParePath)
        {
            // DirectoryInfo.Create also builds any missing parent folders.
            if (!Directory.Exists(_xmlParePath))
            {
                DirectoryInfo Xmldir = new DirectoryInfo(_xmlParePath);//通過目錄路徑建立一個目錄訪問類
                Xmldir.Create();//當目錄不存在時創 
            }
        }
    }
}
