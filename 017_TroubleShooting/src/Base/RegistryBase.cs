/*
 * Adds, removes and reads named values in the current user's Run key by delegating to CMachInfo.
 * The delete and read steps write their return codes to LogHelper.
 */
using System;
using libGalbeNexInfo;
using libGalbeNexInfo.Helper;


namespace TroubleShooting.Base
{
    public class RegistryBase
    {
        /// <summary>
        /// Registry key of the current user's startup programs
        /// </summary>
        private const string m_csRegKey = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// One CMachInfo instance serves all three operations.
        /// </summary>
        private CMachInfo machInfo = new CMachInfo();

        /// <summary>
        /// 寫入registry
        /// </summary>
        /// <param name="m_Name">項目名稱</param>
        /// <param name="s_Value">機碼值</param>
        public void WriteRegistry(string m_Name,string s_Value)
        {


            // The return code from CMachInfo is neither logged nor returned here, unlike in the
            // delete and read paths.
            machInfo.WriteRegistry(m_csRegKey,
            m_Name,
            s_Value);
        }
        /// <summary>
        /// 刪除registry
        /// </summary>
        /// <param name="m_Name">要刪除的項目名稱</param>
        public void DeleteRegistry(string m_Name)
        {
            LogHelper.WriteWithMethod("Enter DeleteRegistry()");
            LogHelper.WriteWithMethod(machInfo.DeleteRegistry(m_csRegKey, m_Name).ToString());
            LogHelper.WriteWithMethod("Leave DeleteRegistry()");
        }
        /// <summary>
        /// 讀取registry
        /// </summary>
        /// <param name="m_Name">要讀取的項目名稱</param>
        /// <returns></returns>
        public string ReadRegistry(string m_Name)
        {
            LogHelper.WriteWithMethod("Enter ReadRegistry()");
            CMachInfo.ReturnCode retCode;
            String sValue;

            // sValue is returned whatever retCode says, and the code itself only goes to the log.
            retCode = machInfo.ReadRegistry(out sValue,
                    m_csRegKey,
                    m_Name
                    );
            LogHelper.WriteWithMethod(retCode.ToString());

            LogHelper.WriteWithMethod("Leave ReadRegistry()");
            return sValue;
        }
    }
}
