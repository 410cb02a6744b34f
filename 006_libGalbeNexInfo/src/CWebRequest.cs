/*
 * Builds query-string parameters and fetches a URL's body as text over HTTP, optionally through a
 * proxy.
 */
using System;
using System.IO;
using System.Net;

namespace libGalbeNexInfo
{
    public class CWebRequest
    {
        #region Member

        string m_sProxyURI = "";
        #endregion

        public bool SetProxyURI(String sProxyURI)
        {
            m_sProxyURI = sProxyURI;
            return true;
        }
    

        /// <summary>
        /// Example: ("&amp;sNumSer", "AB 12") gives "&amp;sNumSer=AB%2012", and a null value gives
        /// "&amp;sNumSer=".
        /// </summary>
        public string EncodeParam(string sName, string sValue)
        {
            // The value is percent-encoded (a space as %20), otherwise EIMA will think a parameter
            // has ended.
            return String.Format("{0}={1}", sName, Uri.EscapeDataString(sValue ?? ""));
        }

        public bool IssueReqViaURL(ref string sResp, String sReqURL)
        {
            HttpWebRequest request = WebRequest.Create(sReqURL) as HttpWebRequest;

            // An empty proxy string leaves the request's own proxy setting unchanged.
            if (m_sProxyURI != "")
            {
                WebProxy oProxy = new WebProxy(m_sProxyURI);            

                if (oProxy.Address != null)
                {
                    request.Proxy = oProxy;
                }
            }
    
            request.AllowWriteStreamBuffering = false;
            request.Timeout = 30 * 1000;// 30 seconds

            bool fRetVal = false;

            // GetResponse throws on timeout, network failure or an error status, so the method
            // either returns true with sResp filled or throws; CUpdatesXML catches the
            // WebException.
            using (HttpWebResponse response = (request.GetResponse() as HttpWebResponse))
            {
                StreamReader reader = new StreamReader(response.GetResponseStream());
                sResp = reader.ReadToEnd();
                fRetVal = true;
            }

            return fRetVal;
        }
    }            
}
