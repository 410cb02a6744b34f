using System;
using System.Management;
using System.Xml;
using System.Globalization;

namespace libGalbeNexInfo
{
    public class CInfoWMI
    {
        bool GatherInfoMiscTAIS(ref XmlTextWriter xWriter)
        {
            CFirstBoot oFirstBoot = new CFirstBoot();
            xWriter.WriteStartElement("TAIS");

            xWriter.WriteElementString("VerOS", Environment.OSVersion.Version.ToString());
            xWriter.WriteElementString("VerStringOS", Environment.OSVersion.VersionString);
            xWriter.WriteElementString("ServicePackOS", Environment.OSVersion.ServicePack.ToString());
            xWriter.WriteElementString("DateBootFirst", oFirstBoot.getDateFirstBoot());
            xWriter.WriteElementString("DateBootFirstSource", oFirstBoot.Source);

            xWriter.WriteElementString("SKU", "StockKeepingUnit.TBD");
            xWriter.WriteElementString("CultureInfo", CultureInfo.CurrentCulture.ToString());
            xWriter.WriteEndElement();

            return true;
        }

        /// <summary>
        /// A convenient method to gather an entire section
        /// </summary>
        /// <param name="xWriter"></param>
        /// <param name="sSectionWin32"></param>
        /// <returns></returns>
        bool GatherInfo(ref XmlTextWriter xWriter, string sSectionWin32)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(string.Format("SELECT * from {0}", sSectionWin32)))
            using (ManagementObjectCollection results = searcher.Get())
            {
            xWriter.WriteStartElement(sSectionWin32); // Header

            foreach (ManagementObject o in results)
            using (o)
            {

                // Loop through each object (WMI class) property.
                foreach (PropertyData xProp in o.Properties)
                {
                    if (xProp.Value != null)
                    {          
                        xWriter.WriteStartElement(xProp.Name.ToString());
                        foreach (QualifierData q in xProp.Qualifiers)
                        {
                            xWriter.WriteAttributeString(q.Name.ToString(), q.Value.ToString());
                        }
                        string xpType = xProp.Type.ToString();
                        xWriter.WriteAttributeString("Type", xProp.Type.ToString());
                            
                        if (xProp.IsArray)
                        {
                            xWriter.WriteAttributeString("IsArray", xProp.IsArray.ToString());
                            if (xpType == "String")
                            {
                                Object[] obj = (Object[])xProp.Value;
                                xWriter.WriteAttributeString("Length", obj.Length.ToString());
                                for (int i = 0; i < obj.Length; i++)
                                {
                                    xWriter.WriteElementString(xpType, obj[i].ToString());
                                }
                            }
                        }
                        else
                        {
                            xWriter.WriteString(xProp.Value.ToString());
                        }
                        xWriter.WriteEndElement();
                    }
                }
            }
            }
            xWriter.WriteEndElement();

            return true;
        }

        /// <summary>
        /// Gather relevant informations out of WMI and Win32 class
        /// </summary>
        public bool GatherInfo(ref string sInfoXML)
        {
            System.IO.MemoryStream _xmlMemory = new System.IO.MemoryStream();

            XmlTextWriter xWriter = new XmlTextWriter(_xmlMemory, null);

            xWriter.Namespaces = true;
            xWriter.Formatting = Formatting.None;
            xWriter.Formatting = Formatting.Indented;
            xWriter.WriteStartDocument();
            xWriter.WriteStartElement("SysInfoWMI");    /* root element  */
           
            GatherInfo(ref xWriter, "Win32_BIOS");
            GatherInfo(ref xWriter, "Win32_ComputerSystemProduct");
            GatherInfo(ref xWriter, "Win32_ComputerSystem");
            GatherInfo(ref xWriter, "Win32_Processor");
            GatherInfo(ref xWriter, "Win32_OperatingSystem");
            GatherInfo(ref xWriter, "Win32_PnPEntity");
            GatherInfoMiscTAIS(ref xWriter);
            
            xWriter.WriteEndElement();

            xWriter.WriteEndDocument();
            xWriter.Flush();

            _xmlMemory.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] buffer = new byte[(int)_xmlMemory.Length];
            _xmlMemory.Read(buffer, 0, (int)_xmlMemory.Length);
            sInfoXML = System.Text.Encoding.UTF8.GetString(buffer);

            return true;
        }
    }
}
