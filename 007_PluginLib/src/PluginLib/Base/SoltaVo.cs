/*
 * Writes step-by-step test logs to files under a fixed ProgramData folder and, when a registry
 * flag allows it, starts an external uploader for a result. AddtextDetail keeps two names for one
 * log, a working name ending in "M" and a numbered name. It moves any numbered file back to the
 * working name, creates or appends, then moves the content to the numbered name through
 * ChangeFileName and returns that path. The path fields are static, so all instances share the
 * paths from the most recent call.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using libGalbeNexInfo;
using libGalbeNexInfo.Helper;

namespace PluginLib.Base
{
    public class SoltaVo
    {
       bool isrun;
        private const string m_GardavanSetRegKey = @"HKCU\SOFTWARE\Solvimex\TSU\TSSV2";
        private const string m_UploadLog = "UploadLog";

        static string Writerdatetime;
        static string Writer_datetime;
        static string Txt_Path;
        static string Txt_PathNo;

        static string TxtPathM;
        static string TxtPathNoM;

        public string TxtFailPath;

        static string TxtNameNum;
        bool ISFailMotherupload;

        public SoltaVo()
        { }

        /// <summary> 添加测试项目详细
        /// </summary>
        /// <param name="ItemType">项目类型</param>
        /// <param name="ItemName">项目名称</param>
        /// <param name="Nowtime">测试时间</param>
        /// <param name="sdetail">测试明细</param>
        /// <param name="filetestime">string 文件创建时间</param>
        /// <param name="No">string 文件名称数字</param>
        /// <returns></returns>
        public string AddtextDetail(string ItemType, string ItemName, string Nowtime, string sdetail, string filetestime, string No)
        {
            ISFailMotherupload = true;
            TxtPathM = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog\\ZALVINIAImproveLog" + filetestime + "M.ZALVINIA";
            TxtPathNoM = "C:\\ProgramData\\SOLVIMEX\\ZALVINIA\\ZALVINIALog\\ZALVINIAImproveLog" + filetestime + "M" + "_" + No + ".ZALVINIA";
            TxtNameNum = No;
            Writerdatetime = filetestime;

            // If only the numbered file exists from an earlier call, move it back so this detail
            // is appended to it rather than starting a new log.
            if (!File.Exists(TxtPathM) && File.Exists(TxtPathNoM))
                ChangeFileName(TxtPathNoM, TxtPathM);
            if (!File.Exists(TxtPathM))
            {
                CMachInfo cmachinfo = new CMachInfo();
                // A new log starts with the item type, the item name, the literal "Steps", and
                // then the first timestamped detail line.
                string text1 = ItemType + Environment.NewLine
                    + ItemName + Environment.NewLine
                    + "Steps" + Environment.NewLine
                    + Nowtime + sdetail + Environment.NewLine;
                cmachinfo.CreateFileAccessRight(TxtPathM, text1);
            }
            else
            {
                StreamWriter sw = File.AppendText(TxtPathM);
                sw.WriteLine(Nowtime + sdetail);
                sw.Flush();
                sw.Close();
            }

            // After every write the content sits under the numbered name, so the working name does
            // not exist between calls.
            ChangeFileName(TxtPathM, TxtPathNoM);//修改创建文件名
            return TxtPathNoM;
        }

        /// <summary> 修改文件名称
        /// </summary>
        /// <param name="srcFileNmae"></param>
        /// <param name="destFileNane"></param>
        /// <returns></returns>
        public void ChangeFileName(string srcFileNmae, string destFileNane)
        {
            try
            {
                if (File.Exists(srcFileNmae))
                {
                    // Copying with overwrite and then deleting the source replaces any existing
                    // destination. Exceptions are logged and swallowed, so callers carry on.
                    File.Copy(srcFileNmae, destFileNane, true);
                    Thread.Sleep(100);
                    File.Delete(srcFileNmae);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        public void DeleFile()
        {
        }

        /// <summary> 添加开机记录
        /// </summary>
        /// <param name="testItem">测试项目</param>
        /// <param name="testResult">测试结果</param>
        /// <param name="up_testime">测试时间</param>
        /// <param name="up_filepath">测试文件路径</param>
        public void GetPCinfoUploadData(string testItem, string testResult, string up_testime, string up_filepath)
        {
            int iResult;
            CMachInfo cmachinfo = new CMachInfo();
            cmachinfo.ReadRegistry(out iResult, m_GardavanSetRegKey, m_UploadLog);
            // The uploader starts only when the registry value reads 1. Its path is relative to
            // the current working directory, and the process is not waited on.
            if (iResult == 1)
            {
                string filepath = Environment.CurrentDirectory + "\\diagtool\\GardavanDataUpload.exe";
                string param = QuoteArgument(testItem) + " " + QuoteArgument(testResult) + " " + QuoteArgument(up_testime) + " " + QuoteArgument(up_filepath);
                Process pc = new Process();
                pc.StartInfo.FileName = filepath;
                pc.StartInfo.Arguments = param;
                pc.StartInfo.UseShellExecute = false;
                pc.Start();
                pc.Dispose();
            }
        }

        /// <summary> 将参数加引号并转义
        /// </summary>
        /// <param name="sArg">参数</param>
        /// <returns></returns>
        private static string QuoteArgument(string sArg)
        {
            if (sArg == null)
            {
                return "\"\"";
            }

            // This follows the Windows command-line parsing rules, where backslashes are literal
            // unless they come before a quote, so runs of them are counted and held back. For
            // example, a\"b becomes "a\\\"b", and C:\dir\ becomes "C:\dir\\" so that the closing
            // quote stays unescaped.
            StringBuilder sb = new StringBuilder("\"");
            int nSlashes = 0;
            foreach (char c in sArg)
            {
                if (c == '\\')
                {
                    nSlashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Before a quote, each pending backslash is doubled and one more backslash
                    // escapes the quote itself.
                    sb.Append('\\', nSlashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', nSlashes);
                }
                nSlashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', nSlashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
