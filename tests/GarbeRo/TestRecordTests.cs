using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GarbeRo.Base;
using GarbeRo.Model;
using GarbeRo.ViewModel;
using libGalbeNexInfo;
using Microsoft.Win32;
using Xunit;

namespace Tests.GarbeRo
{
    // What a GarbeRo test run leaves behind: the report entry, the run log, the TSSV2 flags.
    public class TestRecordTests : IDisposable
    {
        const string S_TSSV2 = @"SOFTWARE\Solvimex\TSU\TSSV2";
        const BindingFlags PRIVATE = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        readonly string m_sDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string m_sCwd = Environment.CurrentDirectory;

        public TestRecordTests()
        {
            // The log paths are Windows literals; they land under this folder.
            Directory.CreateDirectory(m_sDir);
            Environment.CurrentDirectory = m_sDir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = m_sCwd;
        }

        [Fact]
        public void AddXMLItem_AppendsANumberedEntryToTheHistory()
        {
            string sXml = Path.Combine(m_sDir, "reportresult.xml");
            File.WriteAllText(sXml, "<Root><ReportResult><No>1</No></ReportResult></Root>");
            XmlHelper helper = new XmlHelper();
            typeof(XmlHelper).GetField("xmlPath", PRIVATE).SetValue(helper, sXml);
            typeof(XmlHelper).GetField("xmlParePath", PRIVATE).SetValue(helper, m_sDir);

            Assert.Equal("2", helper.addXMLItem("2026/01/02 03:04:05", "Diagnostic Tools", "Cooling Performance", "Good", "102", "Good"));
            Assert.Equal("3", helper.addXMLItem("2026/01/02 03:14:05", "Diagnostic Tools", "USB Port ", "Pass", "104", "Pass: 1 ; Fail: 0"));

            XElement last = XDocument.Load(sXml).Root.Elements("ReportResult").Last();
            Assert.Equal(new[] { "No=3", "Datetime=2026/01/02 03:14:05", "TestCategory=Diagnostic Tools", "Manitem=USB Port ",
                "Result=Pass", "ItemID=104", "defaultSting=Pass: 1 ; Fail: 0" }, last.Elements().Select(e => e.Name + "=" + e.Value));

            // A damaged history takes no entry, so no report number is handed out.
            File.WriteAllText(sXml, "<Root>");
            Assert.Equal("", helper.addXMLItem("2026/01/02 03:24:05", "Diagnostic Tools", "Cooling Performance", "Good", "102", "Good"));
        }

        [Fact]
        public void RunLog_IsNamedByItemAndRenamedWithTheReportNumber()
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\" + S_TSSV2, "UploadLog", "0");
            FieldInfo txtPath = typeof(SoltaVo).GetField("TxtPath", PRIVATE);
            string sStamp = (string)typeof(SoltaVo).GetField("Writerdatetime", PRIVATE).GetValue(null);
            SoltaVo log = new SoltaVo();

            log.AddtextDetail("Diagnostic Tools", "Cooling Performance", "2026/01/02 03:04:05", " Start test");
            Assert.EndsWith(@"\ZALVINIAImproveLog" + sStamp + "N.ZALVINIA", (string)txtPath.GetValue(null));
            log.AddtextDetail("Diagnostic Tools", "Motherboard Stability", "2026/01/02 03:04:05", " Start test");
            Assert.EndsWith(@"\ZALVINIAImproveLog" + sStamp + "M.ZALVINIA", (string)txtPath.GetValue(null));

            // The header write needs Windows file ACLs, so the run's file is put in place here.
            string sLog = Path.Combine(m_sDir, "run.ZALVINIA");
            File.WriteAllText(sLog, "Steps");
            txtPath.SetValue(null, sLog);
            // Where MONO_IOMAP puts the renamed file.
            Directory.CreateDirectory("C:/ProgramData/SOLVIMEX/ZALVINIA/ZALVINIALog");
            log.GetPCinfoUploadData("101", "Pass", "7");

            Assert.False(File.Exists(sLog));
            string sRenamed = Directory.GetFiles(m_sDir, "*", SearchOption.AllDirectories)
                .Single(s => s.EndsWith("ZALVINIAImproveLog" + sStamp + "M_7.ZALVINIA"));
            Assert.Equal("Steps", File.ReadAllText(sRenamed));
        }

        [Fact]
        public void TestFlags_RoundTripThroughTheRegistry()
        {
            CMachInfo info = new CMachInfo();
            Registry.CurrentUser.CreateSubKey(S_TSSV2).DeleteValue("COPCOMPStat", false);
            info.WriteRegistryDword(@"HKCU\" + S_TSSV2, "TMRCOMPStat", 1);
            // ZALVINIA reads 5 back at its next start as a full test that did not finish.
            info.WriteRegistryDword(@"HKCU\" + S_TSSV2, "TMRStat", (uint)TMRStat.QUICK_TEST_CONTINUING);

            Assert.Equal("1", RegistryBase.Get64BitRegistryKey("HKEY_CURRENT_USER", S_TSSV2, "TMRCOMPStat"));
            Assert.Equal("5", RegistryBase.Get64BitRegistryKey("HKEY_CURRENT_USER", S_TSSV2, "TMRStat"));
            Assert.Null(RegistryBase.Get64BitRegistryKey("HKEY_CURRENT_USER", S_TSSV2, "COPCOMPStat"));
            Assert.Null(RegistryBase.Get64BitRegistryKey("HKEY_CURRENT_USER", @"SOFTWARE\Solvimex\TSU\None", "TMRStat"));
        }
    }
}
