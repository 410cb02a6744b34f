/*
 * Turns the HTML description of a feed item into the RTF its details pane loads: text with bold,
 * italic and underline, paragraphs, line breaks, headings, list bullets and links (RTF HYPERLINK
 * fields, which a RichTextBox turns into hyperlinks). Style, script, head and title content and
 * all other tags are dropped.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace MarkupConverter
{
    public interface IMarkupConverter
    {
        string ConvertHtmlToRtf(string htmlText);
    }

    public class MarkupConverter : IMarkupConverter
    {
        public string ConvertHtmlToRtf(string htmlText)
        {
            return HtmlToRtfConverter.ConvertHtmlToRtf(htmlText);
        }
    }

    public static class HtmlToRtfConverter
    {
        private const string S_RTF_HEADER = @"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Segoe UI;}}\f0\fs20 ";

        public static string ConvertHtmlToRtf(string htmlText)
        {
            StringBuilder sbRtf = new StringBuilder(S_RTF_HEADER);
            List<KeyValuePair<HtmlTokenType, string>> listTokens = Tokenize(htmlText ?? "");
            string sSkipUntil = null;   // closing tag that ends dropped content
            bool bLineHasText = false;  // something written since the last paragraph break
            bool bInLink = false;

            for (int i = 0; i < listTokens.Count; i++)
            {
                HtmlTokenType nType = listTokens[i].Key;
                if (nType == HtmlTokenType.Text && sSkipUntil == null)
                {
                    string sText = CollapseWhiteSpace(WebUtility.HtmlDecode(listTokens[i].Value));
                    if (!bLineHasText) sText = sText.TrimStart();
                    if (sText.Length > 0)
                    {
                        AppendEscaped(sbRtf, sText);
                        bLineHasText = true;
                    }
                }
                else if (nType == HtmlTokenType.OpeningTagStart || nType == HtmlTokenType.ClosingTagStart)
                {
                    // Collect the tag name and attributes up to the end of the tag.
                    bool bClosing = (nType == HtmlTokenType.ClosingTagStart);
                    string sTag = "";
                    Dictionary<string, string> dictAttrs = new Dictionary<string, string>();
                    string sAttr = null;
                    for (i++; i < listTokens.Count; i++)
                    {
                        HtmlTokenType nAttrType = listTokens[i].Key;
                        string sValue = listTokens[i].Value;
                        if (nAttrType == HtmlTokenType.TagEnd || nAttrType == HtmlTokenType.EmptyTagEnd || nAttrType == HtmlTokenType.EOF)
                        {
                            break;
                        }
                        if (nAttrType == HtmlTokenType.Name && sTag == "")
                        {
                            sTag = sValue.ToLowerInvariant();
                        }
                        else if (nAttrType == HtmlTokenType.Name && !(i > 0 && listTokens[i - 1].Key == HtmlTokenType.EqualSign))
                        {
                            sAttr = sValue.ToLowerInvariant();
                            dictAttrs[sAttr] = "";
                        }
                        else if ((nAttrType == HtmlTokenType.Atom || nAttrType == HtmlTokenType.Name) && sAttr != null)
                        {
                            dictAttrs[sAttr] = WebUtility.HtmlDecode(sValue);
                            sAttr = null;
                        }
                    }

                    if (sSkipUntil != null)
                    {
                        if (bClosing && sTag == sSkipUntil) sSkipUntil = null;
                        continue;
                    }

                    switch (sTag)
                    {
                        case "style": case "script": case "head": case "title":
                            if (!bClosing && (i >= listTokens.Count || listTokens[i].Key != HtmlTokenType.EmptyTagEnd)) sSkipUntil = sTag;
                            break;
                        case "b": case "strong":
                            sbRtf.Append(bClosing ? @"\b0 " : @"\b ");
                            break;
                        case "i": case "em":
                            sbRtf.Append(bClosing ? @"\i0 " : @"\i ");
                            break;
                        case "u":
                            sbRtf.Append(bClosing ? @"\ulnone " : @"\ul ");
                            break;
                        case "br":
                            sbRtf.Append(@"\line ");
                            bLineHasText = false;
                            break;
                        case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                            if (bLineHasText && !bClosing) sbRtf.Append(@"\par ");
                            sbRtf.Append(bClosing ? @"\b0\fs20\par " : @"\b\fs24 ");
                            bLineHasText = false;
                            break;
                        case "li":
                            if (bLineHasText) sbRtf.Append(@"\par ");
                            if (!bClosing) sbRtf.Append(@"\bullet  ");
                            bLineHasText = !bClosing;
                            break;
                        case "p": case "div": case "ul": case "ol": case "table": case "tr": case "blockquote":
                            if (bLineHasText) sbRtf.Append(@"\par ");
                            bLineHasText = false;
                            break;
                        case "a":
                            if (bClosing && bInLink)
                            {
                                sbRtf.Append("}}}");
                                bInLink = false;
                            }
                            else if (!bClosing && !bInLink && dictAttrs.ContainsKey("href"))
                            {
                                sbRtf.Append(@"{\field{\*\fldinst{HYPERLINK """);
                                AppendEscaped(sbRtf, dictAttrs["href"].Replace("\"", "%22"));
                                sbRtf.Append(@"""}}{\fldrslt{\ul ");
                                bInLink = true;
                            }
                            break;
                    }
                }
            }

            if (bInLink) sbRtf.Append("}}}");
            sbRtf.Append("}");
            return sbRtf.ToString();
        }

        /// <summary> Splits HTML into tokens; text between tags keeps its entities.
        /// </summary>
        internal static List<KeyValuePair<HtmlTokenType, string>> Tokenize(string sHtml)
        {
            List<KeyValuePair<HtmlTokenType, string>> listTokens = new List<KeyValuePair<HtmlTokenType, string>>();
            int i = 0, n = sHtml.Length;
            while (i < n)
            {
                if (sHtml[i] != '<')
                {
                    int nEnd = sHtml.IndexOf('<', i);
                    if (nEnd < 0) nEnd = n;
                    listTokens.Add(Token(HtmlTokenType.Text, sHtml.Substring(i, nEnd - i)));
                    i = nEnd;
                }
                else if (string.CompareOrdinal(sHtml, i, "<!--", 0, 4) == 0)
                {
                    int nEnd = sHtml.IndexOf("-->", i + 4, StringComparison.Ordinal);
                    nEnd = (nEnd < 0) ? n : nEnd + 3;
                    listTokens.Add(Token(HtmlTokenType.Comment, sHtml.Substring(i, nEnd - i)));
                    i = nEnd;
                }
                else
                {
                    bool bClosing = (i + 1 < n && sHtml[i + 1] == '/');
                    listTokens.Add(Token(bClosing ? HtmlTokenType.ClosingTagStart : HtmlTokenType.OpeningTagStart, null));
                    i += bClosing ? 2 : 1;
                    while (i < n)
                    {
                        char c = sHtml[i];
                        if (c == '>')
                        {
                            listTokens.Add(Token(HtmlTokenType.TagEnd, null));
                            i++;
                            break;
                        }
                        if (c == '/' && i + 1 < n && sHtml[i + 1] == '>')
                        {
                            listTokens.Add(Token(HtmlTokenType.EmptyTagEnd, null));
                            i += 2;
                            break;
                        }
                        if (c == '=')
                        {
                            listTokens.Add(Token(HtmlTokenType.EqualSign, null));
                            i++;
                        }
                        else if (c == '"' || c == '\'')
                        {
                            int nEnd = sHtml.IndexOf(c, i + 1);
                            if (nEnd < 0) nEnd = n;
                            listTokens.Add(Token(HtmlTokenType.Atom, sHtml.Substring(i + 1, nEnd - i - 1)));
                            i = nEnd + 1;
                        }
                        else if (char.IsWhiteSpace(c) || c == '/' || c == ';')
                        {
                            i++;
                        }
                        else
                        {
                            int nStart = i;
                            while (i < n && !char.IsWhiteSpace(sHtml[i]) && "=>\"'".IndexOf(sHtml[i]) < 0
                                   && !(sHtml[i] == '/' && i + 1 < n && sHtml[i + 1] == '>'))
                            {
                                i++;
                            }
                            listTokens.Add(Token(HtmlTokenType.Name, sHtml.Substring(nStart, i - nStart)));
                        }
                    }
                }
            }
            listTokens.Add(Token(HtmlTokenType.EOF, null));
            return listTokens;
        }

        private static KeyValuePair<HtmlTokenType, string> Token(HtmlTokenType nType, string sValue)
        {
            return new KeyValuePair<HtmlTokenType, string>(nType, sValue);
        }

        private static string CollapseWhiteSpace(string sText)
        {
            StringBuilder sb = new StringBuilder(sText.Length);
            foreach (char c in sText)
            {
                bool bSpace = char.IsWhiteSpace(c) && c != '\u00A0';
                if (!bSpace || sb.Length == 0 || sb[sb.Length - 1] != ' ')
                {
                    sb.Append(bSpace ? ' ' : c);
                }
            }
            return sb.ToString();
        }

        private static void AppendEscaped(StringBuilder sbRtf, string sText)
        {
            foreach (char c in sText)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    sbRtf.Append('\\').Append(c);
                }
                else if (c > 127)
                {
                    sbRtf.Append(@"\u").Append((int)(short)c).Append('?');
                }
                else
                {
                    sbRtf.Append(c);
                }
            }
        }
    }
}
