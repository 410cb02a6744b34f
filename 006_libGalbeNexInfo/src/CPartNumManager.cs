/*
 * Finds the machine's OEM part number and derives a region code from it. Initialize first reads a
 * cached value under the current user's Updates registry key. Only when that is empty does it pull
 * the OEM string out of the Sys Info WMI XML, extract the part number and cache it back, unless
 * Windows is still in audit mode. It then maps the character at index 5 to a region. PartNumber
 * and Region stay empty until Initialize has run, so CUpdatesXML calls it before reading them.
 */
using System;

using Microsoft.Win32;
using libGalbeNexInfo.Helper;

namespace libGalbeNexInfo
{
    class CPartNumManager
    {
        #region CounstDefine
        /// <summary>
        /// Zero-based position of the region character, so a part number needs at least six
        /// characters for it to exist.
        /// </summary>
        private const int N_PARTNUM_REGION_IDX = 5;
        private const string S_PART_NUMBER = "sOemPartNumber";
        private const string S_UPDATES_REG_KEY = "SOFTWARE\\Solvimex\\TSU\\Updates";
        #endregion

        #region Member
        private string m_sPartNumber = "";
        private string m_sRegion = "";
        #endregion

        #region Property
        public string PartNumber
        {
            get { return m_sPartNumber; }
        }

        public string Region
        {
            get { return m_sRegion; }
        }
        #endregion

        #region Method_Region
        // Maps the region character of the part number to the region name.
        private void MapPartNumToRegion(string sPartNum)
        {
            // Start from the default so that a short or empty part number, or an unlisted
            // character, yields "TAIS"; for example "ABCDEFG" has 'F' at index 5 and becomes
            // "TRO".
            m_sRegion = "TAIS";

            if (sPartNum.Length > N_PARTNUM_REGION_IDX)
            {
                switch (sPartNum[N_PARTNUM_REGION_IDX])
                {
                    case 'A':
                        m_sRegion = "TAP";
                        break;
                    case 'C':
                        m_sRegion = "TCL";
                        break;
                    case 'E':
                    case 'F':
                    case 'R':
                    case 'V':
                        m_sRegion = "TRO";
                        break;
                    case 'G':
                        m_sRegion = "TIPL";
                        break;
                    case 'H':
                    case 'L':
                    case 'T':
                        m_sRegion = "TSP";
                        break;
                    case 'J':
                    case 'N':
                    case 'Z':
                        m_sRegion = "TJPN";
                        break;
                    case 'K':
                        m_sRegion = "TDMK";
                        break;
                    case 'Q':
                        m_sRegion = "TPCS";
                        break;
                    default:
                        // All other regions stay with the default region
                        break;
                }
            }
        }
        #endregion

        #region Method_PartNum
        // Windows is still in audit mode until the image state is complete.
        private bool InPreinstallAuditMode()
        {
            bool fAuditMode = false;

            try
            {
                // Registry.GetValue returns null when the key or value is missing, which leaves
                // the result false; the string cast throws for a non-string value, and the catch
                // also turns that into false.
                string sImageState = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Setup\State", "ImageState", null);

                if (sImageState != null && sImageState != "IMAGE_STATE_COMPLETE")
                {
                    fAuditMode = true;
                }
            }
            catch (Exception)
            {
            }

            return fAuditMode;
        }

        public bool Initialize(string sInfoWMI_XML)
        {
            LogHelper.WriteWithMethod("Enter Initialize()");
            bool fRetVal = true;

            m_sPartNumber = GetPartNumberFromReg();

            // The WMI path runs whenever the registry gave nothing: the value was missing, blank
            // after trimming, or failed to read.
            if (m_sPartNumber == "")
            {
                // Fall back to the OEM string in the Sys Info WMI
                CCmdGet cmdGet = new CCmdGet();
                m_sPartNumber = cmdGet.GetValueWMI("/SysInfoWMI/Win32_ComputerSystem/OEMStringArray/String", sInfoWMI_XML);
                m_sPartNumber = CMachInfo.ExtractPartNumFromOemString(m_sPartNumber);

                // A value is cached only if it is long enough to hold the region character and
                // setup is complete; otherwise it is rebuilt from WMI on every call.
                if (m_sPartNumber.Length > N_PARTNUM_REGION_IDX && !InPreinstallAuditMode())
                {
                    SavePartNumber(m_sPartNumber);
                }
            }

            MapPartNumToRegion(m_sPartNumber);

            LogHelper.WriteWithMethod("Leave Initialize(): m_sPartNumber = " + m_sPartNumber + " m_sRegion = " + m_sRegion);
            // Always true; failures show up only as an empty part number and the default region.
            return fRetVal;
        }

        private string GetPartNumberFromReg()
        {
            string sPartNum = "";

            try
            {
                string sRegPath = S_UPDATES_REG_KEY;
                // The "" default covers a missing value and ?? "" a missing key, so Trim never
                // sees null.
                sPartNum = (string)Registry.GetValue("HKEY_CURRENT_USER\\" + sRegPath, S_PART_NUMBER, "") ?? "";
                sPartNum = sPartNum.Trim();
            }
            catch (Exception)
            {
            }

            return sPartNum;
        }

        private bool SavePartNumber(string sPartNum)
        {
            bool fRetVal = true;

            try
            {
                string sRegPath = S_UPDATES_REG_KEY;
                // Registry.SetValue creates the key if it is absent; any failure is swallowed and
                // the method still returns true.
                Registry.SetValue("HKEY_CURRENT_USER\\" + sRegPath, S_PART_NUMBER, sPartNum);
            }
            catch (Exception)
            {
            }

            return fRetVal;
        }
        #endregion
    }
}
