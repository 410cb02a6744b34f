using System;
using System.Xml;
using System.Management;


namespace libGalbeNexInfo
{
    public class CCmdGet
    {
        private bool GetVerBIOS(ref string sVer, string sInfoWMI)
        {
            return true;
        }


        public string GetValueWMI(string sNameXPATH, string sInfoWMI_XML)
        {
            string sRetVal = null;
            try
            {
                //
                // Get nodes by XPATH (input param)
                //
                XmlDocument xDocWMI = new XmlDocument();
                xDocWMI.XmlResolver = null;
                xDocWMI.LoadXml(sInfoWMI_XML);
                XmlNode xNode = xDocWMI.SelectSingleNode(sNameXPATH);
                sRetVal = xNode.InnerText;
            }
            catch (System.Exception ) { }
            return sRetVal;            
        }


        public string[]  GetValuesWMI(string sNameXPATH, string sInfoWMI_XML)
        {
            string[] sRetVal = null;
            try
            {
                //
                // Get nodes by XPATH (input param)
                //
                XmlDocument xDocWMI = new XmlDocument();
                xDocWMI.XmlResolver = null;
                xDocWMI.LoadXml(sInfoWMI_XML);
                XmlNodeList xNodeList = xDocWMI.SelectNodes(sNameXPATH);
                sRetVal = new string[xNodeList.Count];
                int i = 0;
                foreach (XmlNode xNode in xNodeList)
                {
                    string sNodeName = xNode.Name;
                    string sVal = xNode.InnerText;
                    sRetVal[i++] = sVal;
                }
            }
            catch (System.Exception ) { }
            return sRetVal;
        }

    }  //class CCmdGet

}  //namespace libGalbeNexInfo
