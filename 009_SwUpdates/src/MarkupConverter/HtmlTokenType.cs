using MarkupConverter;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using PluginLib;
using QuataTec;

namespace MarkupConverter
{
    #region enum HtmlTokenType
    /// <summary>
    /// A token created by Tokenizing. These are sent from the parsing.
    /// </summary>
    internal enum HtmlTokenType
    {
        /// <summary>
        /// A '&lt;' seen
        /// </summary>
        OpeningTagStart,
        /// <summary>
        /// A '&lt;/' seen
        /// </summary>
        ClosingTagStart,
        /// <summary>
        /// A '&gt;' seen
        /// </summary>
        TagEnd,
        /// <summary>
        /// A '/&gt;' seen
        /// </summary>
        EmptyTagEnd,
        /// <summary>
        /// A '=' seen
        /// </summary>
        EqualSign,
        /// <summary>
        /// A word, that is, either a tag name or an attribute name
        /// </summary>
        Name,
        /// <summary>
        /// A value: any chunk of text enclosed in single or double quotes, not containing quote inside.
        /// </summary>
        Atom,
        /// <summary>
        /// Any inter-tag text in the input
        /// </summary>
        Text,

        /// <summary>
        /// Comment
        /// </summary>
        Comment,

        /// <summary>
        /// End of input
        /// </summary>
        EOF
    }
    #endregion
}
