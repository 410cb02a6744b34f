/*
 * Writes a step log for one troubleshooting run to a file under ProgramData, then renames it and
 * can hand it to an external uploader. The file name comes from a time stamp plus a T or R suffix
 * chosen by App.ISetFlag. AddtextDetail creates the file with a header on first use and appends
 * one line per later call. GetPCinfoUploadData reuses the static path and stamp that AddtextDetail
 * stored. The log is renamed with a report number, and GardavanDataUpload.exe is started only when
 * a registry value equals 1.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Threading;

using libGalbeNexInfo;

using libGalbeNexInfo.Helper;

namespace TroubleShooting.Base
{    public class SoltaVo
    {
        /// <summary>
        /// Registry key holding the upload switch; the value under m_UploadLog is read by
        /// GetPCinfoUploadData.
        /// </summary>
        private const string m_GardavanSetRegKey = "HKCU\\SOFTWARE\\Solvimex\\TSU\\TSSV2";

        private const string m_UploadLog = "UploadLog";

        /// <summary>
        /// Static, so it is shared across all instances and holds the path from the most recent
        /// AddtextDetail call.
        /// </summary>
        private static string TxtPath;

        public string TxtFailPath;


        private static string SItemName;
        private CMachInfo machInfo = new CMachInfo();
        private static string Writer_datetime;
        private static string testime;
        /// <summary>
        /// Evaluated once when the class is first used, so every fallback in AddtextDetail reuses
        /// this same stamp for the rest of the process.
        /// </summary>
        private static string Writerdatetime = DateTime.Now.ToString("yyyyMMddHHmmss");

        private static string Superior_txtPath = @"C:\ProgramData\SOLVIMEX\ZALVINIA\ZALVINIALog";

        public string AddtextDetail(string ItemType,string ItemName, string Nowtime, string sdetail)
        {
            LogHelper.WriteWithMethod("AddtextDetail()");

            // A category-specific stamp takes precedence; otherwise the fixed class-load stamp is
            // used, so calls without a category all write to the same file.
            if (App.current_category_testime != null)
            {
                testime = App.current_category_testime;
            }
            else
            {
                testime = Writerdatetime;
            }

            LogHelper.WriteWithMethod("testime = " + testime);
            LogHelper.WriteWithMethod("App.ISetFlag = " + App.ISetFlag.ToString());
            // Only the suffix differs: T when the flag is false, R when it is true; the same stamp
            // therefore gives two separate files.
            if (!App.ISetFlag)
            {
                TxtPath = @"C:\ProgramData\SOLVIMEX\ZALVINIA\ZALVINIALog\ZALVINIAImproveLog" + testime + "T.ZALVINIA";
            }
            else
            {
                TxtPath = @"C:\ProgramData\SOLVIMEX\ZALVINIA\ZALVINIALog\ZALVINIAImproveLog" + testime + "R.ZALVINIA";
            }
            LogHelper.WriteWithMethod("TxtPath = " + TxtPath);

            // Creates the log folder if needed, so the file create or append below does not fail
            // on a missing directory.
            checkfolder(Superior_txtPath);
            if (!File.Exists(TxtPath))
            {
                LogHelper.WriteWithMethod("!File.Exists(TxtPath)" + TxtPath);
                CMachInfo GardavanMachinfo = new CMachInfo();
                // New file layout: item type, item name, a literal "Steps" line, then the first
                // step; Nowtime and sdetail are joined with no separator.
                string text = ItemType + Environment.NewLine + ItemName + Environment.NewLine + "Steps" + Environment.NewLine + Nowtime + sdetail + Environment.NewLine;
                GardavanMachinfo.CreateFileAccessRight(TxtPath, text);
                LogHelper.WriteWithMethod("Leave !File.Exists(TxtPath)");
            }
            else
            {
                LogHelper.WriteWithMethod("!File.Exists(TxtPath) else");
                LogHelper.WriteWithMethod("TxtPath = " + TxtPath);
                LogHelper.WriteWithMethod("Nowtime + sdetail = " + Nowtime + " " + sdetail);
                try
                {
                    // Later calls append one step line; any I/O error is only logged, and the path
                    // is still returned.
                    StreamWriter Osw = File.AppendText(TxtPath);
                    Osw.WriteLine(Nowtime + sdetail);
                    Osw.Flush();
                    Osw.Close();
                }
                catch (Exception exception)
                {
                   
                    LogHelper.WriteWithMethod("exception.Message = " + exception.Message);
                }
                LogHelper.WriteWithMethod("Leave !File.Exists(TxtPath) else");
            }
            LogHelper.WriteWithMethod("TxtPath = "+TxtPath);
            LogHelper.WriteWithMethod("Leeave AddtextDetail()");
            return TxtPath;
        }

      

        /// <summary>
        /// Moves the file by copying with overwrite and then deleting the source. The destination
        /// name is returned even when the source is missing or the copy throws.
        /// </summary>
        public string ChangeFileName(string srcFileNmae, string destFileNane)
        {
            try
            {
                if (File.Exists(srcFileNmae))
                {

                    File.Copy(srcFileNmae, destFileNane, true);
                    Thread.Sleep(100);
                    File.Delete(srcFileNmae);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }
            return destFileNane;
        }

        /// <summary>
        /// Creates the directory only when it is missing; an existing folder is left as it is.
        /// </summary>
        public void checkfolder(string _xmlParePath)
        {
            if (!Directory.Exists(_xmlParePath))
            {
                DirectoryInfo di = new DirectoryInfo(_xmlParePath);
                di.Create();
            }
        }
        /// <summary>
        /// Errors are swallowed, so a failed delete is silent.
        /// </summary>
        public void DeleFile(string deleTxtPath)
        {
            try
            {
                if (File.Exists(deleTxtPath))
                {
                    FileInfo fi = new FileInfo(deleTxtPath);
                    // File.Delete cannot remove a read-only file, so the attribute is reset to
                    // Normal first.
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") !=
                    -1)
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }
                    File.Delete( deleTxtPath);
                }
            }
            catch { }
        }

        /// <summary>
        /// Depends on AddtextDetail having run first, because TxtPath and testime are static and
        /// are set only there. The rename always uses the T suffix, for example stamp
        /// 20240101120000 with report 7 gives ZALVINIAImproveLog20240101120000T_7.ZALVINIA.
        /// </summary>
        public void GetPCinfoUploadData(string testItem, string testResult,string reportNum)
        {
            string failTxtPath;
            int checkValue;

            machInfo.ReadRegistry(out checkValue, m_GardavanSetRegKey,m_UploadLog);
            failTxtPath = @"C:\ProgramData\SOLVIMEX\ZALVINIA\ZALVINIALog\ZALVINIAImproveLog" + testime + "T_"+reportNum+".ZALVINIA";
            ChangeFileName(TxtPath, failTxtPath);
            // Any value other than 1, including a failed read, skips the upload; the rename above
            // happens either way.
            if(checkValue == 1)
            {
                string GardavanDataUploadExe = "GardavanDataUpload.exe";
                string para = QuoteArgument(testItem) + " " + QuoteArgument(testResult) + " " + QuoteArgument(testime) + " " + QuoteArgument(failTxtPath);
                Process proc = new Process
                {
                    StartInfo =
                    {
                        FileName = GardavanDataUploadExe,
                        Arguments = para,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };
                // The uploader is started and not waited on, and its exit code is not checked.
                proc.Start();
            }
        }

        /// <summary>
        /// Wraps a value in double quotes so that the standard Windows command-line parsing yields
        /// it back as one argument. Backslashes are counted and doubled only when they come before
        /// a quote or the closing quote. For example, a\"b becomes "a\\\"b", C:\dir\ becomes
        /// "C:\dir\\", and null gives "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            if (value != null)
            {
                int backslashes = 0;
                foreach (char c in value)
                {
                    if (c == '\\')
                    {
                        backslashes++;
                        continue;
                    }
                    if (c == '"')
                    {
                        sb.Append('\\', backslashes * 2 + 1);
                    }
                    else
                    {
                        sb.Append('\\', backslashes);
                    }
                    sb.Append(c);
                    backslashes = 0;
                }
                sb.Append('\\', backslashes * 2);
            }
            sb.Append('"');
            return sb.ToString();
        }

    }
}
