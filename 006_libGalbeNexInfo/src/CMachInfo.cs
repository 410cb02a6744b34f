/*
 * Exposes machine facts and helper operations as methods that return a ReturnCode instead of
 * throwing. Hardware and OS values are read by XPath from one WMI XML document, which CInfoWMI
 * gathers on first use and a static field then caches for the life of the process. Update lists
 * come from CUpdatesXML, either freshly built from that document with the preferred culture and an
 * optional proxy, or read from its cache. Registry reads and subkey enumeration use
 * Microsoft.Win32 directly and writes go through CCmdReg, while run-at-startup and value-name
 * enumeration are sent as XML commands over UDP to a local service whose port is read from the
 * registry. SetCultureInfo and SetProxyURI set static state that later GetUpdateXML calls on any
 * instance use.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using Microsoft.Win32;
using libGalbeNexInfo.Helper;

namespace libGalbeNexInfo
{
    /// <summary>
    /// Instances hold only the service port and the debug flag; the cached WMI data, culture and
    /// proxy are static, so every instance shares them.
    /// </summary>
    public class CMachInfo
    {
        /// <summary>
        /// Each query selects one XPath in GetValue; the alias names below share values with these
        /// members, so MODEL and GetModel, or SKU and ProductNumber, select the same path.
        /// </summary>
        public enum eGetValue
        {
            GetModel,
            GetSerialNum,
            GetSKU,
            GetOemString,
            GetOsVersion,
            GetCulture,
            GetBiosVersion,
            GetOsName,
            GetOsServicePack,
            GetManufacturer,
            // Names the other parts use
            MODEL = GetModel, SN = GetSerialNum, SKU = GetSKU, ProductNumber = GetSKU,
            OSNAME = GetOsName, OSSERVICEPACK = GetOsServicePack, SmBiosVersion = GetBiosVersion
        };

        /// <summary>
        /// There are eight distinct codes and every alias shares the value of one of them, so ==
        /// treats Success and RC_SUCCESS as the same code, and ToString on such a value may yield
        /// any of the names sharing it.
        /// </summary>
        public enum ReturnCode
        {
            RC_SUCCESS,
            RC_RESOURCE_NOT_FOUND,
            RC_ACCESS_DENIED,
            RC_FAILURE,
            RC_SERVICE_COMM_ERROR,
            RC_SERVICE_UNAVAILABLE,
            RC_UPDATES_NETWORK_ERROR,
            RC_UPDATES_VERIFY_ERROR,
            // Names the other parts use
            Success = RC_SUCCESS, SUCCESS = RC_SUCCESS, SC_SUCCESS = RC_SUCCESS, MIRC_SUCCESS = RC_SUCCESS, COMPLETE = RC_SUCCESS,
            ResourceNotFound = RC_RESOURCE_NOT_FOUND, ErrorFileNotFound = RC_RESOURCE_NOT_FOUND, ErrorRegNotFound = RC_RESOURCE_NOT_FOUND,
            AccessDenied = RC_ACCESS_DENIED,
            Failure = RC_FAILURE, ErrorFileAccess = RC_FAILURE, ERROR_GENERAL = RC_FAILURE, RECOVERABLE_ERROR = RC_FAILURE,
            CommunicationError = RC_SERVICE_COMM_ERROR, ServiceUnavailable = RC_SERVICE_UNAVAILABLE,
            NetworkError = RC_UPDATES_NETWORK_ERROR, UpdateFileVerificationError = RC_UPDATES_VERIFY_ERROR
        };

        /// <summary>
        /// Static, so a proxy set through one instance applies to GetUpdateXML on every instance;
        /// null means no proxy is passed on.
        /// </summary>
        private static string m_sProxyURI;
        /// <summary>
        /// Static preferred culture handed to CUpdatesXML.GetUpdatesXML; SetCultureInfo stores it
        /// even when it is null or empty.
        /// </summary>
        private static string m_sCultureInfoPreferred;
        /// <summary>
        /// Static cache of the WMI XML document; it stays null until GetInfoWMI_XML first gathers
        /// it, after which every caller gets the same string without a new WMI query.
        /// </summary>
        private static string m_sInfoWMI;
        /// <summary>
        /// Subkey relative to HKEY_CURRENT_USER; the two constants below prefix it with the short
        /// and the full hive name, and EnumRegSubKeys accepts only keys starting with the full
        /// form.
        /// </summary>
        public const string m_sSubKeyTSU = "SOFTWARE\\Solvimex\\TSU";
        public const string m_sRegKey = @"HKCU\" + m_sSubKeyTSU;
        public const string m_sRegKeyFull = @"HKEY_CURRENT_USER\" + m_sSubKeyTSU;

        /// <summary>
        /// Fallback UDP port for the local service; getPortFromReg returns it whenever the registry
        /// gives no usable port.
        /// </summary>
        private int m_nPortService = 1233;
        public int nPortService
        {
            get { return m_nPortService; }
            set { m_nPortService = value; }
        }

        public bool m_fDebug = false;

        static CMachInfo()
        {
        }
        
        // Expand abbreviated registry hive names to their full form.
        private bool MapHKEY(ref string sRegKey)
        {
            // Only the first matching prefix is handled; names already written in full, such as
            // HKEY_LOCAL_MACHINE, start with none of these and pass through unchanged, as does any
            // other root. The return value is true in every case.
            if (sRegKey.StartsWith("HKLM"))
            {
                sRegKey = sRegKey.Replace("HKLM", "HKEY_LOCAL_MACHINE");
            }
            else if (sRegKey.StartsWith("HKCR"))
            {
                sRegKey = sRegKey.Replace("HKCR", "HKEY_CLASSES_ROOT");
            }
            else if (sRegKey.StartsWith("HKCC"))
            {
                sRegKey = sRegKey.Replace("HKCC", "HKEY_CURRENT_CONFIG");
            }
            else if (sRegKey.StartsWith("HKCU"))
            {
                sRegKey = sRegKey.Replace("HKCU", "HKEY_CURRENT_USER");
            }

            return true;
        }

        private bool GetInfoWMI_XML(ref string sInfoWMI_XML)
        {
            // The first call gathers WMI data and stores it; later calls copy the cached string,
            // so the hardware facts reflect the state at first use within the process.
            if (null == m_sInfoWMI)
            {
                CInfoWMI infoWMI = new CInfoWMI();
                infoWMI.GatherInfo(ref sInfoWMI_XML);
                m_sInfoWMI = sInfoWMI_XML;
            }
            else
            {
                sInfoWMI_XML = m_sInfoWMI;
            }

            return true;
        }

        private int getPortFromReg()
        {
            // Example: with no Updates subkey, OpenSubKey returns null, the GetValue call throws,
            // the empty catch swallows it, and 1233 or whatever nPortService was set to is
            // returned. Text that Int32.Parse rejects falls back the same way.
            int retVal = m_nPortService;

            try
            {
                string registryKeyName = m_sSubKeyTSU + "\\Updates";
                object regPortVal;
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(registryKeyName))
                {
                    regPortVal = registryKey.GetValue("nPortBind");
                }
                if (regPortVal != null)
                {
                    retVal = Int32.Parse(regPortVal.ToString());
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        private DateTime ParseDate(string sDate)
        {
            DateTime dtResult;

            try
            {
                // Parsing uses the invariant culture, so the result does not depend on the
                // machine's regional settings; unparsable text yields DateTime.MinValue instead of
                // an exception, and callers still report success in that case.
                dtResult = DateTime.Parse(sDate, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                dtResult = DateTime.MinValue;
            }

            return dtResult;
        }

        private ReturnCode IssueRequestEx(ref string[] rgsResult, string sReqXML)
        {
            // Round trip with the local service: the XML command is sent as one UDP datagram to
            // the loopback address, and a single reply is read into a 0xC000 (49152) byte buffer.
            ReturnCode rc = ReturnCode.RC_FAILURE;

            try
            {
                byte[] bufSend = System.Text.Encoding.UTF8.GetBytes(sReqXML);

                // Create a socket that we communicate to the server over.
                // Here, setting 60s as the receive timeout.
                byte[] bufRecv = new byte[0xC000];
                using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    // A reply not received within 60 seconds makes Receive throw a
                    // SocketException, which ends as RC_SERVICE_UNAVAILABLE.
                    s.ReceiveTimeout = 60 * 1000;
                    // The port is read from the registry on every request, so a changed nPortBind
                    // value takes effect on the next call.
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse("127.0.0.1"), getPortFromReg());
                    s.Connect(ep);
                    // Send the xml request.
                    s.Send(bufSend);
                    // Wait for the response, 48K at most.
                    s.Receive(bufRecv);
                    s.Close();
                }
                // Decode the buffer as a string.
                string sBufResp = System.Text.Encoding.UTF8.GetString(bufRecv);

                // rc is handed by reference to DeSerializeRespXML; when that returns false the
                // result is overwritten with RC_SERVICE_COMM_ERROR, otherwise rc keeps whatever
                // that call left in it.
                CSerializeXML SerializeXML = new CSerializeXML();
                if (!SerializeXML.DeSerializeRespXML(ref rc, ref rgsResult, sBufResp))
                {
                    rc = ReturnCode.RC_SERVICE_COMM_ERROR;
                }
            }
            catch (SocketException)
            {
                // Both catch blocks give the same code, so a timeout and any other thrown error
                // look alike to callers.
                rc = ReturnCode.RC_SERVICE_UNAVAILABLE;
            }
            catch (Exception)
            {
                rc = ReturnCode.RC_SERVICE_UNAVAILABLE;
            }

            return rc;
        }

		public ReturnCode EnableRunAtStartup(bool fEnable)
		{
			// The flag is sent as its Boolean text, True or False, in an Enable.Run command; the
			// code from IssueRequestEx is returned and any result strings are dropped.
			CSerializeXML sr = new CSerializeXML();
			string sXML = null;
			sr.SerializeCmdXML(ref sXML, "Enable.Run", new string[] { fEnable.ToString() });
			string[] rgsResult = null;
			return IssueRequestEx(ref rgsResult, sXML);
		}

        public ReturnCode GetUpdateXML(
                out string sUpdatesXML,
                bool fIgnoreCache)
        {
            bool fIgnoreCacheVar = false;
            // bool.ToString gives exactly True for true, so this flag always equals fIgnoreCache.
            fIgnoreCacheVar = (String.Compare(fIgnoreCache.ToString(), "True") == 0);

            // RC_RESOURCE_NOT_FOUND remains when a fresh build fails with neither error flag set,
            // or when the cache read fails.
            ReturnCode rc = ReturnCode.RC_RESOURCE_NOT_FOUND;
            sUpdatesXML = null;

            if (fIgnoreCacheVar == true)
            {
                // Create the system info document.
                string sSysInfoWMI_XML = null;
                // Reuses the cached WMI document when one exists.
                GetInfoWMI_XML(ref sSysInfoWMI_XML);

                // Use the Web service to build the Updates document.
                CUpdatesXML UpdatesXML = new CUpdatesXML();


                // Only a non-empty proxy set through SetProxyURI is passed on; otherwise
                // SetProxyURI is not called on this CUpdatesXML.
                if (null != m_sProxyURI)
                {
                    UpdatesXML.SetProxyURI(m_sProxyURI);
                }

                if (UpdatesXML.GetUpdatesXML(
                        ref sUpdatesXML,
                        sSysInfoWMI_XML,
                        m_sCultureInfoPreferred))
                {
                    // A true return with a null document still counts as RC_FAILURE.
                    if (null != sUpdatesXML)
                    {
                        rc = ReturnCode.RC_SUCCESS;
                    }
                    else
                    {
                        rc = ReturnCode.RC_FAILURE;
                    }
                }
                else
                {
                    // The network flag is checked first, so if both flags are set the result is
                    // RC_UPDATES_NETWORK_ERROR.
                    if (UpdatesXML.m_fErrNetwork)
                    {
                        rc = ReturnCode.RC_UPDATES_NETWORK_ERROR;
                    }
                    else if (UpdatesXML.m_fErrValidation)
                    {
                        rc = ReturnCode.RC_UPDATES_VERIFY_ERROR;
                    }
                }
            }
            else
            {
                CUpdatesXML UpdatesXML = new CUpdatesXML();
                // The cache path gathers no WMI data and applies neither proxy nor culture.
                if (UpdatesXML.GetUpdatesFromCache(ref sUpdatesXML))
                {
                    rc = ReturnCode.RC_SUCCESS;
                }
            }

            return rc;
        }

        public ReturnCode GetValue(out string sValue, eGetValue getValueType)
        {
            LogHelper.WriteWithMethod("Enter GetValue()");
            // This placeholder is returned only when the enum value matches no branch below.
            sValue = "000";

            ReturnCode rc = ReturnCode.RC_FAILURE;
            string sNameXPATH = null;

            // Aliases compare equal to the Get* members, so SmBiosVersion takes the Win32_BIOS
            // branch and OSNAME the Caption branch.
            if (getValueType == eGetValue.GetModel)
            {
                sNameXPATH = @"/SysInfoWMI/Win32_ComputerSystemProduct/Name";
            }
            else if (getValueType == eGetValue.GetSerialNum)
            {
                sNameXPATH = @"/SysInfoWMI/Win32_ComputerSystemProduct/IdentifyingNumber";
            }
            else if (getValueType == eGetValue.GetSKU)
            {
                sNameXPATH = @"/SysInfoWMI/Win32_ComputerSystemProduct/Version";
            }
            else if (getValueType == eGetValue.GetOemString)
            {
                sNameXPATH = @"/SysInfoWMI/Win32_ComputerSystem/OEMStringArray/String";
            }
            else if (getValueType == eGetValue.GetCulture)
            {
                sNameXPATH = @"/SysInfoWMI/TAIS/CultureInfo";
            }
            else if (getValueType == eGetValue.GetBiosVersion)
            {
                sNameXPATH = @"/SysInfoWMI/Win32_BIOS/SMBIOSBIOSVersion";
            }
            else if (getValueType == eGetValue.GetOsVersion)
            {
                sNameXPATH = @"/SysInfoWMI/TAIS/VerOS";
            }
            else if (getValueType == eGetValue.GetOsName)
            {
                sNameXPATH = @"/SysInfoWMI/Win32_OperatingSystem/Caption";
            }
            else if (getValueType == eGetValue.GetOsServicePack)
            {
                sNameXPATH = @"/SysInfoWMI/Win32_OperatingSystem/CSDVersion";
            }
            else if (getValueType == eGetValue.GetManufacturer)
            {
                sNameXPATH = @"/SysInfoWMI/Win32_ComputerSystemProduct/Vendor";
            }
            else
            {
                rc = ReturnCode.RC_RESOURCE_NOT_FOUND;
            }

            // A value cast to eGetValue from outside the defined range leaves sNameXPATH null and
            // ends as RC_RESOURCE_NOT_FOUND with sValue still 000.
            if (null != sNameXPATH)
            {
                string sInfoWMI_XML = "";
                GetInfoWMI_XML(ref sInfoWMI_XML);

                CCmdGet CmdGet = new CCmdGet();
                sValue = CmdGet.GetValueWMI(sNameXPATH, sInfoWMI_XML);

                // A missing node is reported as success with the text n/a, so callers must compare
                // against n/a rather than rely on the return code.
                if (sValue == null)
                {
                    sValue = "n/a";
                }

                rc = ReturnCode.RC_SUCCESS;
            }
            else
            {
                rc = ReturnCode.RC_RESOURCE_NOT_FOUND;
            }

            LogHelper.WriteWithMethod("sNameXPATH = " + sNameXPATH + "sValue = " + sValue);
            LogHelper.WriteWithMethod("Leave GetValue()");

            return rc;
        }

        public ReturnCode GetValues(out string[] asValues, string sNameXPATH)
        {
            LogHelper.WriteWithMethod("Enter GetValues()");
            asValues = null;

            ReturnCode rc = ReturnCode.RC_FAILURE;

            // A null or empty path gives RC_RESOURCE_NOT_FOUND; a null array from GetValuesWMI
            // leaves RC_FAILURE.
            if (!String.IsNullOrEmpty(sNameXPATH))
            {
                string sInfoWMI_XML = "";
                GetInfoWMI_XML(ref sInfoWMI_XML);

                CCmdGet CmdGet = new CCmdGet();
                asValues = CmdGet.GetValuesWMI(sNameXPATH, sInfoWMI_XML);

                if (null != asValues)
                {
                    rc = ReturnCode.RC_SUCCESS;
                }
            }
            else
            {
                rc = ReturnCode.RC_RESOURCE_NOT_FOUND;
            }

            LogHelper.WriteWithMethod("asValues = " + asValues);
            LogHelper.WriteWithMethod("Leave GetValues()");

            return rc;
        }

        public static string ExtractPartNumFromOemString(string sOemString)
        {
            string sPartNumOem = "";

            char[] delims = { ',' };
            // Example: "ABC-123, rev 2" splits into "ABC-123" and " rev 2", giving ABC-123; ",,XY"
            // gives XY because empty entries are dropped; " , X" gives an empty result because the
            // first part is only a space.
            string[] parts = sOemString.Split(delims, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length > 0)
            {
                sPartNumOem = parts[0];
            }

            sPartNumOem = sPartNumOem.Trim();

            return sPartNumOem;
        }

        public ReturnCode GetPartNumOem(out string sPartNumOem)
        {
            sPartNumOem = "";

            string sOemString = "";
            // GetValue reports success even for a missing node, so in that case the part number
            // becomes n/a.
            ReturnCode rc = GetValue(out sOemString, eGetValue.GetOemString);
            if (ReturnCode.RC_SUCCESS == rc)
            {
                sPartNumOem = ExtractPartNumFromOemString(sOemString);
            }

            return rc;
        }

        public ReturnCode GetBatterySerialNumberACPI(out string sBatterySerialNum, UInt32 nBattIndex)
        {
            ReturnCode rcResult = ReturnCode.RC_FAILURE;

            CBatteryACPI BatteryACPI = new CBatteryACPI();
            string sBattSerialNum = BatteryACPI.GetBatterySerialNumber(nBattIndex);

            sBatterySerialNum = "";
            // An empty string from the helper means no serial and maps to RC_FAILURE with an empty
            // out value.
            if ("" != sBattSerialNum)
            {
                sBatterySerialNum = sBattSerialNum;
                rcResult = ReturnCode.RC_SUCCESS;
            }

            return rcResult;
        }

        public ReturnCode GetBatterySerialNumberWMI(out string sBatterySerialNum)
        {
            ReturnCode rcResult = ReturnCode.RC_FAILURE;

            CBatteryWMI BatteryWMI = new CBatteryWMI();
            string sBattSerialNum = BatteryWMI.GetBatterySerialNumber();

            sBatterySerialNum = "";
            // Same rule as the ACPI variant: only a non-empty serial counts as success.
            if ("" != sBattSerialNum)
            {
                sBatterySerialNum = sBattSerialNum;
                rcResult = ReturnCode.RC_SUCCESS;
            }

            return rcResult;
        }

        public ReturnCode GetFirstBootDate(out DateTime dtFirstBoot)
        {
            dtFirstBoot = DateTime.MinValue;

            ReturnCode rcResult = ReturnCode.RC_FAILURE;

            CFirstBoot FirstBoot = new CFirstBoot();
            string sDateFirstBoot = FirstBoot.getDateFirstBoot();

            // Success depends only on a non-empty date string; text that fails to parse still
            // returns RC_SUCCESS with DateTime.MinValue.
            if ("" != sDateFirstBoot)
            {
                dtFirstBoot = ParseDate(sDateFirstBoot);
                rcResult = ReturnCode.RC_SUCCESS;
            }

            return rcResult;
        }

        public ReturnCode GetManufacturer(out string sManufacturer)
        {
            return GetValue(out sManufacturer, eGetValue.GetManufacturer);
        }

        public ReturnCode GetRegion(out string sRegion)
        {
            // The result is always RC_SUCCESS; the region is whatever CPartNumManager derives from
            // the cached WMI document.
            ReturnCode rc = ReturnCode.RC_SUCCESS;

            string sInfoWMI_XML = "";
            GetInfoWMI_XML(ref sInfoWMI_XML);

            CPartNumManager PartNumManager = new CPartNumManager();
            PartNumManager.Initialize(sInfoWMI_XML);
            sRegion = PartNumManager.Region;

            return rc;
        }

        public ReturnCode ReadRegistry(out int nValue, string sRegKey, string sName)
        {
            string sValue = "0";
            // The default "0" makes a missing value parse to 0; on any other code nValue is 0 and
            // the code is passed back.
            ReturnCode rc = ReadRegistry(out sValue, sRegKey, sName, "0");
            if (ReturnCode.RC_SUCCESS != rc)
            {
                nValue = 0;
                return rc;
            }
            nValue = Int32.Parse(sValue);

            return rc;
        }

        public ReturnCode ReadRegistry(out int nValue, string sRegKey, string sName, int nDefault)
        {
            string sValue = "0";
            // RC_SUCCESS is returned in every case: a failed read gives nDefault, and a missing
            // value is replaced by nDefault's text before parsing.
            ReturnCode result = ReadRegistry(out sValue, sRegKey, sName, nDefault.ToString());
            if (ReturnCode.RC_SUCCESS == result)
            {
                nValue = Int32.Parse(sValue);
            }
            else
            {
                nValue = nDefault;
            }

            return ReturnCode.RC_SUCCESS;
        }

        public ReturnCode ReadRegistry(out string sValue, string sRegKey, string sName)
        {
            return ReadRegistry(out sValue, sRegKey, sName, "");
        }

        public ReturnCode ReadRegistry(out string sValue, string sRegKey, string sName, string sDefault)
        {
            ReturnCode rc = ReturnCode.RC_SUCCESS;
            // Abbreviated hive names are expanded first because Registry.GetValue accepts only
            // full root names.
            MapHKEY(ref sRegKey);

            try
            {
                // Registry.GetValue returns sDefault when the value name is absent but null when
                // the key itself is absent; that null throws on ToString and lands in the general
                // catch, giving sDefault with RC_RESOURCE_NOT_FOUND.
                sValue = Registry.GetValue(sRegKey, sName, sDefault).ToString();
                if (null == sValue)
                {
                    sValue = sDefault;
                }

            }
            catch (System.Security.SecurityException)
            {
                // Permission errors are kept apart as RC_ACCESS_DENIED.
                sValue = sDefault;
                rc = ReturnCode.RC_ACCESS_DENIED;
            }
            catch (Exception)
            {
                sValue = sDefault;
                rc = ReturnCode.RC_RESOURCE_NOT_FOUND;
            }

            return rc;
        }

        public ReturnCode WriteRegistryDword(string sRegKey, string sName, uint nValue)
        {
            CCmdReg CmdReg = new CCmdReg();
            // The number travels as decimal text, and CCmdReg is told to store it as a DWORD.
            return CmdReg.WriteReg(sRegKey, sName, nValue.ToString(), RegistryValueKind.DWord);
        }

        public ReturnCode WriteRegistry(string sRegKey, string sName, int nValue)
        {
            CCmdReg CmdReg = new CCmdReg();
            // Unlike WriteRegistryDword, this stores the int as a string value.
            return CmdReg.WriteReg(sRegKey, sName, nValue.ToString(), RegistryValueKind.String);
        }

        public ReturnCode WriteRegistry(string sRegKey, string sName, string sValue)
        {
            CCmdReg CmdReg = new CCmdReg();
            return CmdReg.WriteReg(sRegKey, sName, sValue, RegistryValueKind.String);
        }

        public ReturnCode DeleteRegistry(string sRegKey, string sName)
        {

            CCmdReg CmdReg = new CCmdReg();
            return CmdReg.DelReg(sRegKey, sName);
        }

        public ReturnCode EnumRegNames(out string[] rgsNames, string sRegKey)
        {
            CSerializeXML sr = new CSerializeXML();
            string sXML = null;
            // Value-name enumeration goes to the local service as a Reg.EnumRegNames command,
            // while subkey enumeration below reads the registry directly.
            sr.SerializeCmdXML(ref sXML, "Reg.EnumRegNames", new string[] { sRegKey });
            string[] rgsResult = null;
            ReturnCode RC = IssueRequestEx(ref rgsResult, sXML);
            rgsNames = rgsResult;
            return RC;
        }

        public ReturnCode EnumRegSubKeys(out string[] rgsKey, string sRegKey)
        {
            ReturnCode rc = ReturnCode.RC_SUCCESS;
            rgsKey = null;

            MapHKEY(ref sRegKey);
            // Only keys under the full HKEY_CURRENT_USER form of m_sSubKeyTSU are read; any other
            // key returns RC_SUCCESS with rgsKey still null, so a success code alone does not mean
            // rgsKey is set.
            if (sRegKey.StartsWith(m_sRegKeyFull, StringComparison.OrdinalIgnoreCase))
            {
                // Strips the hive prefix to get a path relative to Registry.CurrentUser.
                string sSubKeyPath = sRegKey.Replace(@"HKEY_CURRENT_USER\", "");
                try
                {
                    using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(sSubKeyPath))
                    {
                        ArrayList aBufKeys = new ArrayList();
                        foreach (string sChildKey in regKey.GetSubKeyNames())
                        {
                            aBufKeys.Add(sChildKey);
                        }

                        rgsKey = (string[])aBufKeys.ToArray(typeof(string));
                    }
                    rc = ReturnCode.RC_SUCCESS;
                }
                catch (NullReferenceException)
                {
                    // A missing subkey makes OpenSubKey return null, and the resulting
                    // NullReferenceException is reported as RC_RESOURCE_NOT_FOUND.
                    rc = ReturnCode.RC_RESOURCE_NOT_FOUND;
                }
                catch (Exception)
                {
                    rc = ReturnCode.RC_FAILURE;
                }
            }

            return rc;
        }

        public ReturnCode GetFileVersion(out string sVersion, string sFileSpec)
        {
            CFileInfo File = new CFileInfo();

            string sVersionOut = "";
            ReturnCode rc = File.GetFileVersion(ref sVersionOut, sFileSpec);

            sVersion = sVersionOut;

            return rc;
        }

        public ReturnCode GetFileDateTime(out DateTime dtFileDate, string sFileSpec)
        {
            CFileInfo File = new CFileInfo();

            string sDateFileOut = "";
            ReturnCode rc = File.GetFileDateTime(ref sDateFileOut, sFileSpec);

            // On failure the out value is the current time, not MinValue; on success unparsable
            // text becomes MinValue through ParseDate.
            dtFileDate = DateTime.Now;
            if (ReturnCode.RC_SUCCESS == rc)
            {
                dtFileDate = ParseDate(sDateFileOut);
            }

            return rc;
        }

        public ReturnCode GetFileSize(out Int64 nSizeFile, string sFileSpec)
        {
            CFileInfo File = new CFileInfo();

            Int64 nSizeFileOut = 0;
            ReturnCode rc = File.GetFileSize(ref nSizeFileOut, sFileSpec);

            // The size is forced to 0 on any code other than success.
            nSizeFile = (ReturnCode.RC_SUCCESS == rc) ? nSizeFileOut : 0;

            return rc;
        }

        public ReturnCode DeleteFile(string sFileSpec)
        {
            CFileInfo File = new CFileInfo();
            return File.DeleteFile(sFileSpec);
        }


        public ReturnCode SetCultureInfo(string sCultureInfo)
        {
            LogHelper.WriteWithMethod("Enter SetCultureInfo()");
            ReturnCode rc = ReturnCode.RC_FAILURE;

            m_sCultureInfoPreferred = sCultureInfo;

            // The value is stored before it is checked, so an empty or null culture still replaces
            // the previous one while RC_FAILURE is returned.
            if (m_sCultureInfoPreferred != "" && m_sCultureInfoPreferred != null)
            {
                rc = ReturnCode.RC_SUCCESS;
            }

            LogHelper.WriteWithMethod("m_sCultureInfoPreferred = " + m_sCultureInfoPreferred);
            LogHelper.WriteWithMethod("Leave SetCultureInfo()");

            return rc;
        }

        public ReturnCode SetProxyURI(string sProxyURI)
        {
            LogHelper.WriteWithMethod("Enter SetProxyURI()");
            ReturnCode rc = ReturnCode.RC_SUCCESS;

            // An empty string clears the proxy to null, so GetUpdateXML stops passing one; the
            // result is RC_SUCCESS either way.
            if (sProxyURI.Length > 0)
            {
                m_sProxyURI = sProxyURI;
            }
            else
            {
                m_sProxyURI = null;
            }

            LogHelper.WriteWithMethod("m_sProxyURI = " + m_sProxyURI);
            LogHelper.WriteWithMethod("Leave SetProxyURI()");

            return rc;
        }

        public ReturnCode GetHealthTxEnabled(out bool fEnabled)
        {
            string sValue = "False";
            fEnabled = false;
            ReturnCode rc = ReturnCode.RC_SERVICE_UNAVAILABLE;
            try
            {
                string sRegKey = @"HKEY_CURRENT_USER\" + m_sSubKeyTSU + @"\Health";
                // A missing value reads as False. Boolean.Parse accepts only True or False,
                // ignoring case and surrounding spaces, so text such as 1 throws, leaving fEnabled
                // false and rc as ReadRegistry returned it.
                rc = ReadRegistry(out sValue, sRegKey, "fEnabledHealthUpdate", "False");
                fEnabled = Boolean.Parse(sValue);
            }
            catch (Exception)
            { }

            return rc;
        }

        public static string Serialize<T>(T obj)
        {
            try
            {
                // Produces a Base64 string of the BinaryFormatter stream, so T must be
                // serializable. Any failure is rethrown as a plain Exception carrying only the
                // original message.
                BinaryFormatter bFormatter = new BinaryFormatter();
                MemoryStream mStream = new MemoryStream();
                bFormatter.Serialize(mStream, obj);
                mStream.Position = 0;
                byte[] bBuffer = new byte[mStream.Length];
                mStream.Read(bBuffer, 0, bBuffer.Length);
                mStream.Flush();
                mStream.Close();
                return Convert.ToBase64String(bBuffer);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static T Desrialize<T>(T obj, String str)
        {
            try
            {
                // The incoming obj is discarded; the result comes only from decoding str as Base64
                // and deserializing it, and a type mismatch in the cast to T is rethrown like any
                // other failure.
                obj = default(T);
                BinaryFormatter bFormatter = new BinaryFormatter();
                MemoryStream mStream = new MemoryStream(Convert.FromBase64String(str));
                obj = (T)bFormatter.Deserialize(mStream);
                mStream.Flush();
                mStream.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return obj;
        }

        public ReturnCode CreateFileAccessRight(string sFileSpec, string sFileContent)
        {
            LogHelper.WriteWithMethod("Enter CMachInfo CreateFileAccessRight()");
            CFileInfo File = new CFileInfo();
            // The code is logged by name, and because ReturnCode has aliases the logged name may
            // be any name sharing that value.
            ReturnCode rc = File.CreateFileAccessRight(sFileSpec, sFileContent);
            LogHelper.WriteWithMethod("CC = " + rc.ToString());
            LogHelper.WriteWithMethod("Leave CMachInfo CreateFileAccessRight()");
            return rc;
        }

    }
}
