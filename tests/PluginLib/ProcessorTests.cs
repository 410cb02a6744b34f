using System.Collections.Generic;
using System.Linq;
using PluginLib;
using QuataTec;
using Xunit;

namespace Tests.PluginLib
{
    public class ProcessorTests
    {
        public static readonly string S_FEED = "<rss xmlns:tsu=\"urn:tsu\"><pubDate>Mon, 01 Jun 2020 10:00:00 GMT</pubDate><channel>"
            + Alert_("A1", "1", "1/2/2019", "OS")
            + Alert_("A2", "11", "1/3/2019", "")                       // priority above 10: dropped
            + Alert_("A3", "2", "5/6/2020", "OS REG")
            + "<item><tsu:type>swupdate</tsu:type><tsu:data_id>U1</tsu:data_id><tsu:name>Driver</tsu:name>"
            + "<tsu:html_desc>d</tsu:html_desc><tsu:priority>3</tsu:priority><tsu:posted_date>7/8/2020</tsu:posted_date>"
            + "<tsu:upgrade_cat>driver</tsu:upgrade_cat><tsu:upgrade_ver>1.2</tsu:upgrade_ver>"
            + "<tsu:package_hash>AAECAwQFBgcICQoLDA0ODw==</tsu:package_hash><tsu:package_size>10</tsu:package_size>"
            + "<tsu:reboot_req>no</tsu:reboot_req><tsu:package_url>http://127.0.0.1/u1.exe</tsu:package_url>"
            + "<tsu:depends_show>OS</tsu:depends_show></item>"
            + Depends_("OS", "os_ver", "&gt;=", "6.1", "")
            + Depends_("REG", "reg_dword", "==", "3", @"HKEY_CURRENT_USER\SOFTWARE\FilterTest\Level")
            + Depends_("BAD", "os_ver", "&lt;&gt;", "6.1", "")           // unknown operator: dropped
            + "</channel></rss>";

        static string Alert_(string sId, string sPriority, string sUpdated, string sDepends)
        {
            return "<item><tsu:type>user_alert</tsu:type><tsu:data_id>" + sId + "</tsu:data_id><tsu:name>Alert " + sId
                + "</tsu:name><tsu:html_desc>&lt;b&gt;text&lt;/b&gt;</tsu:html_desc><tsu:priority>" + sPriority
                + "</tsu:priority><tsu:posted_date>1/1/2019</tsu:posted_date><tsu:updated_date>" + sUpdated
                + "</tsu:updated_date><tsu:depends_show>" + sDepends + "</tsu:depends_show></item>";
        }

        internal static string Depends_(string sId, string sTarget, string sOp, string sData, string sPath)
        {
            return "<item><tsu:type>machine_depends</tsu:type><tsu:data_id>" + sId + "</tsu:data_id><tsu:depends_target>"
                + sTarget + "</tsu:depends_target><tsu:depends_target_req>yes</tsu:depends_target_req>"
                + (sPath == "" ? "" : "<tsu:depends_path>" + sPath + "</tsu:depends_path>")
                + "<tsu:depends_op>" + sOp + "</tsu:depends_op><tsu:depends_data>" + sData + "</tsu:depends_data></item>";
        }

        public static Processor Read(string sFeed, List<string> listErrors)
        {
            Processor proc = new Processor();
            proc.EventLoggerCallback = delegate (SeverityLevel nSeverity, string sError) { listErrors.Add(sError); };
            Assert.True(proc.CreateXmlReader(sFeed));
            Assert.True(proc.ReadXmlData());
            proc.CloseXmlReader();
            return proc;
        }

        [Fact]
        public void ReadXmlData_KeepsValidItemsNewestFirst()
        {
            List<string> listErrors = new List<string>();
            Processor proc = Read(S_FEED, listErrors);

            Assert.Equal(new[] { "A3", "A1" }, proc.AlertsList.Select(a => a.DataId));
            Assert.Equal(new[] { "OS", "REG" }, proc.MachDependsList.Select(md => md.DataId));
            SwUpdate swu = Assert.Single(proc.SwUpdatesList);
            Assert.Equal(SwUpdate.CategoryType.Driver, swu.Category);
            Assert.Equal(16, swu.PackageHash.Length);
            Assert.Equal(new[] { "OS", "REG" }, proc.AlertsList[0].DependsShow);
            Assert.Contains(listErrors, s => s.Contains("Priority"));
            Assert.Contains(listErrors, s => s.Contains("<>"));
            Assert.Equal(2020, proc.PublishDate.Year);
        }

        [Fact]
        public void InterestedInItem_FiltersByType()
        {
            Processor proc = new Processor();
            proc.InterestedInItemCallback = s => s == Processor.S_XML_MACH_DEPENDS;
            proc.CreateXmlReader(S_FEED);
            proc.ReadXmlData();

            Assert.Empty(proc.AlertsList);
            Assert.Empty(proc.SwUpdatesList);
            Assert.Equal(2, proc.MachDependsList.Count);
        }
    }
}
