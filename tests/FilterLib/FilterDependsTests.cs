using System.Collections.Generic;
using System.IO;
using FilterLib;
using Microsoft.Win32;
using QuataTec;
using Tests.PluginLib;
using Xunit;

namespace Tests.FilterLib
{
    // The alert filter as the Alerts plugin runs it: the feed's dependencies by id, each alert's list checked.
    public class FilterDependsTests
    {
        static Dictionary<string, MachDepends> Depends(string sExtraItems)
        {
            Processor proc = ProcessorTests.Read(ProcessorTests.S_FEED.Replace("</channel>", sExtraItems + "</channel>"),
                new List<string>());
            Dictionary<string, MachDepends> dict = new Dictionary<string, MachDepends>();
            foreach (MachDepends md in proc.MachDependsList)
            {
                dict.Add(md.DataId, md);
            }
            return dict;
        }

        static bool Check(string sDependencies, Dictionary<string, MachDepends> dict)
        {
            return new FilterDepends().CheckDepends(new LinkedList<string>(sDependencies.Split(' ')), dict);
        }

        static void SetOsVersion(int nMajor, int nMinor, string sBuild)
        {
            const string S_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            Registry.SetValue(S_KEY, "CurrentMajorVersionNumber", nMajor, RegistryValueKind.DWord);
            Registry.SetValue(S_KEY, "CurrentMinorVersionNumber", nMinor, RegistryValueKind.DWord);
            Registry.SetValue(S_KEY, "CurrentBuild", sBuild);
        }

        [Fact]
        public void CheckDepends_OsAndRegistry()
        {
            Dictionary<string, MachDepends> dict = Depends("");
            SetOsVersion(10, 0, "19045");
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\FilterTest", "Level", "3");
            Assert.True(Check("OS REG", dict));

            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\FilterTest", "Level", "4");
            Assert.False(Check("OS REG", dict));

            SetOsVersion(6, 0, "6002");
            Assert.False(Check("OS", dict));
        }

        [Fact]
        public void CheckDepends_FileSize_AndAnOptionalTargetThatIsAbsent()
        {
            string sFile = Path.GetTempFileName();
            File.WriteAllBytes(sFile, new byte[100]);
            string sAbsent = sFile + ".absent";
            Dictionary<string, MachDepends> dict = Depends(
                "<item><tsu:type>machine_depends</tsu:type><tsu:data_id>SIZE</tsu:data_id><tsu:depends_target>file_size</tsu:depends_target>"
                + "<tsu:depends_target_req>yes</tsu:depends_target_req><tsu:depends_path>" + sFile + "</tsu:depends_path>"
                + "<tsu:depends_op>==</tsu:depends_op><tsu:depends_data>100</tsu:depends_data></item>"
                + "<item><tsu:type>machine_depends</tsu:type><tsu:data_id>OPT</tsu:data_id><tsu:depends_target>file_size</tsu:depends_target>"
                + "<tsu:depends_target_req>no</tsu:depends_target_req><tsu:depends_path>" + sAbsent + "</tsu:depends_path>"
                + "<tsu:depends_op>==</tsu:depends_op><tsu:depends_data>100</tsu:depends_data></item>"
                + "<item><tsu:type>machine_depends</tsu:type><tsu:data_id>REQ</tsu:data_id><tsu:depends_target>file_size</tsu:depends_target>"
                + "<tsu:depends_target_req>yes</tsu:depends_target_req><tsu:depends_path>" + sAbsent + "</tsu:depends_path>"
                + "<tsu:depends_op>==</tsu:depends_op><tsu:depends_data>100</tsu:depends_data></item>");

            Assert.True(Check("SIZE", dict));
            Assert.True(Check("OPT", dict));
            Assert.False(Check("REQ", dict));
        }

        [Fact]
        public void CheckDepends_ComparesRegistryNumbersAndEcVersionsByValue()
        {
            const string S_BIOS = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS";
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\FilterTest", "Big", int.MaxValue, RegistryValueKind.DWord);
            Registry.SetValue(S_BIOS, "ECFirmwareMajorRelease", 10, RegistryValueKind.DWord);
            Registry.SetValue(S_BIOS, "ECFirmwareMinorRelease", 1, RegistryValueKind.DWord);
            Dictionary<string, MachDepends> dict = Depends(
                ProcessorTests.Depends_("BIG", "reg_dword", "&gt;", "-5", @"HKEY_CURRENT_USER\SOFTWARE\FilterTest\Big")
                + ProcessorTests.Depends_("EC", "ec_ver", "&gt;", "9.05", ""));

            Assert.True(Check("BIG", dict));
            Assert.True(Check("EC", dict));
        }

        [Fact]
        public void CheckDepends_ComServerVersionIsReadFromAQuotedCommandLine()
        {
            const string S_CLSID = "{5C0A9B3E-1111-4222-8333-944455556666}";
            Registry.SetValue(@"HKEY_CLASSES_ROOT\CLSID\" + S_CLSID + @"\LocalServer32", "",
                "\"" + typeof(FilterDepends).Assembly.Location + "\" /automation");
            Dictionary<string, MachDepends> dict = Depends(
                ProcessorTests.Depends_("COM", "com_obj", "&gt;=", "0.0.0.1", S_CLSID));

            Assert.True(Check("COM", dict));
        }

        [Fact]
        public void CheckDepends_UnknownOrDroppedDependencyIsNotMet()
        {
            SetOsVersion(10, 0, "19045");
            List<string> listResults = new List<string>();
            FilterDepends fd = new FilterDepends();
            fd.StopOnFirstFailure = false;
            fd.DependResultCallback = (s, b) => listResults.Add(s + "=" + b);

            Assert.False(fd.CheckDepends(new LinkedList<string>(new[] { "BAD", "OS" }), Depends("")));
            Assert.Equal(new[] { "BAD=False", "OS=True" }, listResults);
        }
    }
}
