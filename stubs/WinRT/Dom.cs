// Stand-in for Windows.Data.Xml.Dom (the Windows Runtime, whose contract package is not served
// here): the toast's XML content, kept in a System.Xml document.
namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        IXmlNode AppendChild(IXmlNode newChild);
    }

    public class XmlNode : IXmlNode
    {
        internal readonly System.Xml.XmlNode m_node;

        internal XmlNode(System.Xml.XmlNode node)
        {
            m_node = node;
        }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            m_node.AppendChild(((XmlNode)newChild).m_node);
            return newChild;
        }
    }

    public sealed class XmlText : XmlNode
    {
        internal XmlText(System.Xml.XmlText node) : base(node)
        {
        }
    }

    public sealed class XmlNodeList
    {
        private readonly System.Xml.XmlNodeList m_list;

        internal XmlNodeList(System.Xml.XmlNodeList list)
        {
            m_list = list;
        }

        public IXmlNode this[int index]
        {
            get { return new XmlNode(m_list[index]); }
        }
    }

    public sealed class XmlDocument : XmlNode
    {
        public XmlDocument() : base(new System.Xml.XmlDocument())
        {
        }

        internal System.Xml.XmlDocument Document
        {
            get { return (System.Xml.XmlDocument)m_node; }
        }

        public void LoadXml(string xml)
        {
            Document.LoadXml(xml);
        }

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(Document.GetElementsByTagName(tagName));
        }

        public XmlText CreateTextNode(string data)
        {
            return new XmlText(Document.CreateTextNode(data));
        }
    }
}
