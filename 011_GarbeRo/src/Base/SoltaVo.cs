/*
 * Logs the steps of a test run to one file per run, and at the end renames it with a report number
 * and may start an upload helper. AddtextDetail writes a header on first use and appends a
 * timestamped line after that; GetPCinfoUploadData renames the file and starts
 * GardavanDataUpload.exe when the UploadLog registry value is "1". The timestamp, path and item
 * name are static, so AddtextDetail must run before the other methods.
 */
using System;
using System.Text.RegularExpressions;
using libGalbeNexInfo;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using libGalbeNexInfo.Helper;

namespace GarbeRo.Base
{
    /// <summary>
    /// A class for Confrim PCdata save in log file
    /// </summary>
    public class SoltaVo
    {
        /// <summary>
        /// The time stamp used in the txt file name
        /// </summary>
        private static string Writerdatetime = DateTime.Now.ToString("yyyyMMddHHmmss");
        /// <summary>
        /// The txt file pathway
        /// </summary>
        private static string Superior_txtPath = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog";
        /// <summary>
        /// Location of the UploadLog value that switches the upload on.
        /// </summary>
        private const string m_parentKeyName = "HKEY_CURRENT_USER";
        private const string m_GardavanSetRegKey = "SOFTWARE\\Solvimex\\TSU\\TSSV2";
        private const string m_UploadLog = "UploadLog";
        /// <summary>
        /// Path last set by AddtextDetail; null until it runs.
        /// </summary>
        private static string TxtPath;
        /// <summary>
        /// The txt file name
        /// </summary>
        public string TxtFailPath;
        /// <summary>
        /// Item name of the last AddtextDetail call; it picks the M or N suffix on rename.
        /// </summary>
        private static string SItemName;
        /// <summary>
        /// Add txt detail
        /// </summary>
        /// <param name="ItemType">ItemType</param>
        /// <param name="ItemName">ItemName</param>
        /// <param name="Nowtime">Nowtime</param>
        /// <param name="sdetail">detail</param>
        public void AddtextDetail(string ItemType, string ItemName, string Nowtime, string sdetail)
        {
            LogHelper.WriteWithMethod("Enter AddtextDetail()");
            SItemName = ItemName;
            checkfolder(Superior_txtPath);
            // Only this exact, case-sensitive name gets M; all others get N.
            if (ItemName == "Motherboard Stability")
            {
                // The timestamp is fixed once per process as yyyyMMddHHmmss, so all of a run's
                // lines share one file.
                TxtPath = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog\\ZALVINIAImproveLog" + Writerdatetime + "M" +  ".ZALVINIA";
            }
            else
            {
                TxtPath = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog\\ZALVINIAImproveLog" + Writerdatetime + "N" + ".ZALVINIA";
            }  
            // The first write adds a header of item type, item name and Steps; later writes append
            // only the timed detail.
            if (System.IO.File.Exists(TxtPath) == false)
            {
                LogHelper.WriteWithMethod("Enter !File.Exists(TxtPath)");
                try
                {
                    CMachInfo CMI = new CMachInfo();
                    CMachInfo.ReturnCode rc = new CMachInfo.ReturnCode();
                    string data = ItemType + Environment.NewLine + ItemName + Environment.NewLine + "Steps" + Environment.NewLine + Nowtime + sdetail + Environment.NewLine; ;
                    rc = CMI.CreateFileAccessRight(TxtPath, data);
                }
                catch(Exception ex)
                {
                    // Errors are only logged, so if no file was made the next call writes the
                    // header again.
                    LogHelper.WriteException(ex);
                }
                LogHelper.WriteWithMethod("Leave !File.Exists(TxtPath)");
            }
            else
            {
                LogHelper.WriteWithMethod("Enter File.Exists(TxtPath)");
                try
                {
                    StreamWriter sw = System.IO.File.AppendText(TxtPath);
                    sw.WriteLine(Nowtime + sdetail);
                    sw.Flush();
                    sw.Close();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }
                LogHelper.WriteWithMethod("Leave File.Exists(TxtPath)");
            }
            LogHelper.WriteWithMethod("Leave AddtextDetail()");            
        }

        /// <summary>
        /// Change file Name
        /// </summary>
        /// <param name="srcFileNmae">Origin file Name</param>
        /// <param name="destFileNane">Destination file Name</param>
        public void ChangeFileName(string srcFileNmae,string destFileNane)
        {
            try
            {
                if (File.Exists(srcFileNmae))
                {
                    // Copy with overwrite, then delete, moves the file even if the destination
                    // exists, which File.Move would refuse.
                    File.Copy(srcFileNmae, destFileNane,true);
                    Thread.Sleep(100);
                    File.Delete(srcFileNmae);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
        /// <summary>
        /// Check the txt file pathway
        /// </summary>
        /// <param name="_xmlParePath">pathway</param>
        public void checkfolder(string _xmlParePath)
        {
            if (System.IO.Directory.Exists(_xmlParePath))
            {
                return;
            }
            else
            {
                DirectoryInfo dy = new DirectoryInfo(_xmlParePath);
                dy.Create();
            }
        }
        /// <summary>
        /// Delete the txt file
        /// </summary>
        public void DeleFile()
        {
            try
            {
                // Once GetPCinfoUploadData has moved the file this finds nothing; all errors are
                // ignored.
                if (System.IO.File.Exists(TxtPath))
                {
                    FileInfo fi = new System.IO.FileInfo(TxtPath);
                    // File.Delete refuses read-only files, so the flag is cleared first; Normal
                    // clears other attributes too.
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        fi.Attributes = FileAttributes.Normal;
                    File.Delete(TxtPath);
                }
            }
            catch
            { };
        }

        /// <summary>
        /// Upload the PCinfomation
        /// </summary>
        /// <param name="testItem">Test Item Name</param>
        /// <param name="testResult">Test Result</param>
        /// <param name="reportNum">reportNum</param>
        public void GetPCinfoUploadData(string testItem, string testResult,string reportNum)
        {
            string dstPath = null;
            string uploadFlag = RegistryBase.Get64BitRegistryKey(m_parentKeyName, m_GardavanSetRegKey, m_UploadLog);
            // With no prior AddtextDetail, SItemName is null, so the N name is built and the
            // rename finds no source.
            if (SItemName == "Motherboard Stability")
            {
                // For example, report 123 turns ...M.ZALVINIA into ...M_123.ZALVINIA.
                dstPath = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog\\ZALVINIAImproveLog" + Writerdatetime + "M_" + reportNum + ".ZALVINIA";
            }
            else
            {
                dstPath = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog\\ZALVINIAImproveLog" + Writerdatetime + "N_" + reportNum + ".ZALVINIA";
            }
            // The rename happens whether or not upload is switched on.
            ChangeFileName(TxtPath, dstPath);
            // Only the exact string "1" starts the uploader.
            if (uploadFlag == "1")
            {
                string processPath = @"GardavanDataUpload.exe";
                // Arguments are item, result, timestamp and renamed path, each quoted so spaces
                // stay inside one argument.
                string arguments = QuoteArgument(testItem) + " " + QuoteArgument(testResult) + " " + QuoteArgument(Writerdatetime) + " " + QuoteArgument(dstPath);

                Process proc = new Process();
                proc.StartInfo.FileName = processPath;
                proc.StartInfo.Arguments = arguments;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
                proc.Dispose();
            }
   
        }

        /// <summary>
        /// Quote one command line argument so that it is passed as a single value
        /// </summary>
        /// <param name="value">argument value</param>
        /// <returns>quoted argument</returns>
        private static string QuoteArgument(string value)
        {
            // Null becomes "" so later arguments keep their positions.
            if (value == null)
            {
                return "\"\"";
            }
            // Backslashes before a quote are doubled and the quote escaped: a\"b becomes a\\\"b.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they can't escape the closing quote: C:\dir\
            // gives "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
