using System.Linq;
using Xunit;

namespace Tests.SwUpdates
{
    public class MarkupConverterTests
    {
        // An item's description as the home pages pass it: their style header, then the feed's HTML.
        [Fact]
        public void ConvertHtmlToRtf_KeepsTextFormattingAndLinks()
        {
            string sHtml = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />"
                + "<style type=\"text/css\">body {\r\noverflow-y:auto;\r\n}</style>"
                + "<p><b>Fix</b> for R&amp;D {x}\r\n  caf\u00e9</p><!-- note --><ul><li>One<li>Two</ul>"
                + "See <a href='http://127.0.0.1/notes'>notes</a><br/>end";

            string sRtf = new MarkupConverter.MarkupConverter().ConvertHtmlToRtf(sHtml);

            Assert.StartsWith(@"{\rtf1", sRtf);
            string sGroups = sRtf.Replace(@"\{", "").Replace(@"\}", "");
            Assert.Equal(sGroups.Count(c => c == '{'), sGroups.Count(c => c == '}'));
            Assert.DoesNotContain("overflow", sRtf);
            Assert.Contains(@"\b Fix\b0  for R&D \{x\} caf\u233?\par \bullet  One\par \bullet  Two\par See ", sRtf);
            Assert.Contains(@"{\field{\*\fldinst{HYPERLINK ""http://127.0.0.1/notes""}}{\fldrslt{\ul notes}}}\line end}", sRtf);
        }
    }
}
