using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace PluginLib
{
    /// <summary>
    /// Writes the RSS file of data items a plugin publishes for other programs:
    /// BeginPublishing, WriteChannelItem for each item, EndPublishing.
    /// </summary>
    public class RssXmlPublisher
    {
        private readonly DateTime m_dtPublished;
        private readonly string m_sFilePath;
        private XmlWriter m_xwWriter;

        public RssXmlPublisher(DateTime dtPublished, string sFilePath)
        {
            m_dtPublished = dtPublished;
            m_sFilePath = sFilePath;
        }

        public void BeginPublishing(string sGenerator, string sVersion, string sTitle, string sDescription)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            m_xwWriter = XmlWriter.Create(m_sFilePath, settings);
            m_xwWriter.WriteStartDocument();
            m_xwWriter.WriteStartElement("rss");
            m_xwWriter.WriteAttributeString("version", "2.0");
            m_xwWriter.WriteStartElement("channel");
            m_xwWriter.WriteElementString("title", sTitle);
            m_xwWriter.WriteElementString("description", sDescription);
            m_xwWriter.WriteElementString("generator", sGenerator);
            m_xwWriter.WriteElementString("version", sVersion);
            m_xwWriter.WriteElementString("pubDate", m_dtPublished.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture));
        }

        /// <summary> One item: its title, then an element for each entry of dictElements.
        /// </summary>
        public void WriteChannelItem(string sTitle, Dictionary<string, string> dictElements)
        {
            m_xwWriter.WriteStartElement("item");
            m_xwWriter.WriteElementString("title", sTitle);
            foreach (KeyValuePair<string, string> kvp in dictElements)
            {
                m_xwWriter.WriteElementString(kvp.Key, kvp.Value);
            }
            m_xwWriter.WriteEndElement();
        }

        public void EndPublishing()
        {
            m_xwWriter.WriteEndDocument();
            m_xwWriter.Close();
        }
    }
}
