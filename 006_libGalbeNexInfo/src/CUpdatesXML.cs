using System;
using System.IO;
using System.Xml;

using Microsoft.Win32;
using libGalbeNexInfo.Helper;

namespace libGalbeNexInfo
{
    public class CUpdatesXML
    {
        #region Member
        public bool m_fDebug = true;
        public string m_sPartNum = "pn.1234567890";
        public string m_sNumSer = "sn.1234567890";
        public string m_sProxyURI;
        private string m_sRegion;
        public bool m_fErrNetwork;
        public bool m_fErrValidation;
        #endregion

        #region NestedClass
        class CParam
        {
            public string m_sName;
            public string m_sElem;

            public CParam(string sName, string sElem)
            {
                m_sName = sName;
                m_sElem = sElem;
            }
        }
        #endregion

        public bool SetProxyURI(string sProxyURI)
        {
            m_sProxyURI = sProxyURI;
            return true;
        }

        #region Method_Debug
        private void DbPrint(params Object[] rgParams)
        {
            if (m_fDebug)
            {
                // Get the optional parameters
                rgParams[0].ToString();

                // ArrayList can make it easier to add params to the end
                new System.Collections.ArrayList(rgParams).RemoveAt(0);
            }
        }
        #endregion

        #region Method_RegGet
        bool GetPathUpdatesXML(out string sPathUpdatesXML)
        {
            string sRegPath = "SOFTWARE\\Solvimex\\TSU\\Updates";
            RegistryKey oRegKey;

            oRegKey = Registry.CurrentUser.OpenSubKey(sRegPath,true);
            using (oRegKey)
                sPathUpdatesXML = oRegKey.GetValue("sPathUpdatesXML", "tmp.xml").ToString();

            return true;
        }

        /// <summary>
        /// Writes Updates Data to the file whose path is stored in the registry.
        /// </summary>
        /// <param name="sUpdatesXML"></param>
        /// <returns></returns>
        bool SaveUpdateFileToCache(string sUpdatesXML)
        {
            DbPrint("<SaveUpdateFileToCache rev='$Revision: 1.69 $'/>");
            DbPrint("\t<calc sUpdatesXML.Length='{0}'/>", sUpdatesXML.Length);

            string sPathUpdatesXML = null;

            GetPathUpdatesXML(out sPathUpdatesXML);

            CFileInfo cFileInfo = new CFileInfo();
            cFileInfo.CreateFileAccessRight(sPathUpdatesXML, sUpdatesXML);

            return true;
        }
        #endregion

        bool isValidUpdateXML(string sUpdateXML, string sUpdateXML_Signed)
        {
            bool fRetVal = false;

            // get regional public keys
            CVerify cVerify = new CVerify(m_sRegion);
            string[] rgsPubKeysXML = cVerify.getPubKeysXML();

            // test with all public keys
            foreach (string sPubKeyXML in rgsPubKeysXML)
            {
                fRetVal = cVerify.VerifyData(sUpdateXML, sUpdateXML_Signed, sPubKeyXML);
                if (fRetVal)
                    break;
            }
            return fRetVal;
        }
        string GetBaseUpdatesURLRegPath()
        {
            return "SOFTWARE\\Solvimex\\TSU\\Updates\\" + m_sRegion;
        }
        bool GetBaseUpdatesURL(out string sUpdatesURL)
        {
            LogHelper.WriteWithMethod("Enter GetBaseUpdatesURL()");
            string              sRegPath   = GetBaseUpdatesURLRegPath();
            RegistryKey    oRegKey;
            oRegKey = Registry.CurrentUser.OpenSubKey(sRegPath);
            using (oRegKey)
                sUpdatesURL = oRegKey.GetValue("sUpdatesURL").ToString();
            LogHelper.WriteWithMethod("[Formal]: sUpdatesURL = " + sUpdatesURL);
            LogHelper.WriteWithMethod("Leave GetBaseUpdatesURL()");
            return true;
        }

        string getValXML(XmlDocument xmlDoc, string sSelectNode) 
        {
            XmlNode oXmlNode = xmlDoc.SelectSingleNode(sSelectNode);
            string sVal = "";

            if(oXmlNode != null)
                sVal = oXmlNode.InnerText.TrimEnd(new char[] { ' ' });
            
            return sVal;
        }

        #region Method_GetUpdatesURL
        ClientBehavior GetUpdatesURL(out string sUpdatesURL, string sInfoWMI_XML, string sCultureInfoPreferred)
        {
            CPartNumManager cPartNumManager = new CPartNumManager();
            cPartNumManager.Initialize(sInfoWMI_XML);
            m_sRegion = cPartNumManager.Region;

            // Obtain base URL + region from registry.

            GetBaseUpdatesURL(out sUpdatesURL);

            // Extract Parameter names and values from Sys Info WMI

	        //----------------------
            // Build invariant portion of URI
            // Note that we rely on the order of parameters in the GET.
	        //----------------------

            string sXml = sInfoWMI_XML;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            // Loading the Info WMI XML gotten from Input
            xmlDoc.LoadXml(sXml);

            CParam[] rgNum = new CParam[] 
            {
                new CParam("?sModel", "Win32_ComputerSystemProduct/Name"),
                new CParam("&sNumPartMktg", "Win32_ComputerSystemProduct/Version"),
                new CParam("&sUUID", "Win32_ComputerSystemProduct/UUID"),
                new CParam("&sNumSer", "Win32_ComputerSystemProduct/IdentifyingNumber"),
                new CParam("&sNumLang", "Win32_OperatingSystem/OSLanguage"),
                new CParam("&sVerOS", "Win32_OperatingSystem/Version"),
                new CParam("&sVerMajorSP", "Win32_OperatingSystem/ServicePackMajorVersion"),
                new CParam("&sDateBootFirst", "TAIS/DateBootFirst"),
                new CParam("&sDateBootFirstSource", "TAIS/DateBootFirstSource")
            };

            CWebRequest cWebRequest = new CWebRequest();

            foreach (CParam param in rgNum)
            {
                string sVal = getValXML(xmlDoc, "/SysInfoWMI/" + param.m_sElem);
                DbPrint("<ParamFromWMI sName='{0}' sVal='{1}'/", param.m_sName, sVal);
                sUpdatesURL = sUpdatesURL + cWebRequest.EncodeParam(param.m_sName, sVal);
            }

            // Append part number from Reg.
            string sNumPart = cPartNumManager.PartNumber;

            if (sNumPart.Length > 0)
            {
                sUpdatesURL = sUpdatesURL + cWebRequest.EncodeParam("&sNumPart", sNumPart);
            }

            // Append serial # from Sys Info WMI
            // Save serial number in CUpdatesXML.m_sNumSer from here and use
            // by elsewhere to construct order numbers on requests issued
            // to the CSO.
            m_sNumSer = getValXML(xmlDoc, "/SysInfoWMI/Win32_ComputerSystemProduct/IdentifyingNumber");
            m_sPartNum = cPartNumManager.PartNumber;

            // Use either the one in sCultureInfoPreferred if it's present,
            // or the default in SysInfoWMI, which is based on the OS default.

            // Both the UI (e.g., Updates.exe) / Command Interface and UpdatesXML
            // can specify cultureInfoPreferred to request contents for a
            // running language different from OS default.
            if (sCultureInfoPreferred != null)
            {
                sUpdatesURL = sUpdatesURL + cWebRequest.EncodeParam("&sCultureInfo", sCultureInfoPreferred);
            }
            else
            {
                string sCultureInfo = getValXML(xmlDoc, "/SysInfoWMI/TAIS/CultureInfo");
                sUpdatesURL = sUpdatesURL + cWebRequest.EncodeParam("&sCultureInfo", sCultureInfo);
            }
            string sVerZALVINIA = GetZALVINIAVer();

            if (!String.IsNullOrEmpty(sVerZALVINIA))
            {
                sUpdatesURL = sUpdatesURL + cWebRequest.EncodeParam("&sVerZALVINIA", sVerZALVINIA);
            }
            ClientBehavior cb = new ClientBehavior();            
            cb.ProcessPluginData();

            string sBehavior = cb.BuildQueryString();

            if (!String.IsNullOrEmpty(sBehavior))
            {
                sUpdatesURL = sUpdatesURL + cWebRequest.EncodeParam("&sBehavior", sBehavior);
            }

            return cb;
        }
        string GetZALVINIAVer()
        {
            // Get Version of SolvimexSupportTool from Registry

            string sVer = "";
            sVer = (string) Registry.GetValue (@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC6569FA-6919-442A-8552-073BE69E247A}", "DisplayVersion", null);
            if(sVer==null)
            {
                sVer = (string) Registry.GetValue (@"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{AC6569FA-6919-442A-8552-073BE69E247A}", "DisplayVersion", null);
            }
            return sVer;
        }
        #endregion

        /// <summary>
        /// Loads the cached Update response into the sUpdatesXML.
        /// </summary>
        /// <param name="sUpdatesXML"></param>
        /// <returns></returns>
        public bool GetUpdatesFromCache(ref string sUpdatesXML)
        {
            sUpdatesXML = "<UpdateFromCache/>";
            try
            {
                string sPathUpdatesXML = null;
                GetPathUpdatesXML(out sPathUpdatesXML);

                // Load UpdatesXML from file
                using (StreamReader strmr = new StreamReader(sPathUpdatesXML))
                {
                    sUpdatesXML = strmr.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        public bool GetUpdatesXML(ref string sUpdatesXML, string sInfoWMI_XML, string sCultureInfoPreferred)
        {
            DbPrint("<GetUpdatesXML rev='$Revision: 1.69 $'/>");
            bool fRetVal = false;

	        //---------------------
            // Get parameters to invariant HTTP GET-related services
            // sUpdatesURL
	        //---------------------

            try
            {
                // Get Updates URL
                string sUpdatesURL = null;
                ClientBehavior cb = GetUpdatesURL(out sUpdatesURL, sInfoWMI_XML, sCultureInfoPreferred);
                if( cb == null)throw new Exception("Failed to obtain URL from Registry!");

                CWebRequest cWebRequest = new CWebRequest();

                if (m_sProxyURI != null)
                {
                    cWebRequest.SetProxyURI(m_sProxyURI);
                }

	            //---------------------
                // Issue 1st HTTP GET
                // to obtain UpdatesPtrURL
	            //---------------------

                string sUpdatesPtrURL = null;// UpdatesPtrURL
                fRetVal = cWebRequest.IssueReqViaURL(ref sUpdatesPtrURL, sUpdatesURL);

                // Throw exception if unable to obtain UpdatesPtrURL.
                if (!fRetVal) throw new Exception("Failed to obtain URL Pointer - 1st request!");

                // Save states so we can notify server (CSO) on next round.
                cb.SaveLastReportedItemStates();

	            //---------------------
                // Issue 2nd HTTP GET
                // to obtain actual UpdatesXML file
	            //---------------------

                // Requests Update file
                fRetVal = cWebRequest.IssueReqViaURL(ref sUpdatesXML, sUpdatesPtrURL);


                // Throw exception if unable to obtain actual UpdatesXML file.
                if (!fRetVal) throw new Exception("Failed to obtain actual XML file - 2nd request!");

                string sUpdatesXML_Signed_URL = String.Format("{0}.md5.signed",sUpdatesPtrURL);

                string sUpdatesXML_Signed = null;

                fRetVal = cWebRequest.IssueReqViaURL(ref sUpdatesXML_Signed, sUpdatesXML_Signed_URL);

                // Throw exception if unable to obtain actual signed UpdatesXML file.
                if (!fRetVal) throw new Exception("Failed to obtain actual signed XML file - 3rd request!");

                fRetVal = isValidUpdateXML(sUpdatesXML, sUpdatesXML_Signed);

                // Throw exception if missing or unable to authenticate the file.
                if (!fRetVal)
                {
                    m_fErrValidation = true;
                    throw new Exception("Failed to authenticate with public key[s]!");
                }

                if (fRetVal)
                {
                    SaveUpdateFileToCache(sUpdatesXML);

                    SetUpdateUrlFromXml(sUpdatesXML);
                }
            }
            catch (System.Net.WebException)
            {
                // HTTP request error
                m_fErrNetwork = true;
                fRetVal = false;
            }
            catch (Exception)
            {
                // Generic exception we wanted to handle
                fRetVal = false;
            }

            return fRetVal;
        }

        private void SetUpdateUrl(String sUrl)
        {
            try
            {
                // Ensure the URL is valid.
                Uri uri = new Uri(sUrl);

                // Only take http and https -- no file, ftp, javascript, etc
                if (uri.Scheme.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    String sRegPath = GetBaseUpdatesURLRegPath();

                    // Open writeable key.
                    RegistryKey oRegKey = Registry.CurrentUser.OpenSubKey(sRegPath, true);

                    using (oRegKey)
                        oRegKey.SetValue("sUpdatesURL", sUrl);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                String.Format("Invalid Update URL specified in XML data [{0}]", sUrl);
            }
        }

        // Change our Update URL to that given in the passed-in updatesxml, if present.
        // (We will only set it if the updatesxml is validated as coming from our
        // server with the appropriate signature.)
        private void SetUpdateUrlFromXml(string sData)
        {
            if (sData != "")
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreComments = true;
                    settings.IgnoreWhitespace = true;

                    XmlReader reader = XmlReader.Create(new StringReader(sData), settings);

                    reader.MoveToContent();
                    if (reader.ReadToDescendant("tsu:update_url"))
                    {
                        // We got our URL -- now set it in our registry data.
                        String sUrl = reader.ReadElementContentAsString();

                        // Ensure the URL is valid.
                        SetUpdateUrl(sUrl);
                    }

                    reader.Close();
                }
                catch (Exception)
                {
                    // Invalid XML passed in
                }
            }
        }
    }
}
