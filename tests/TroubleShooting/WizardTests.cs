using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using TroubleShooting.Base;
using TroubleShooting.Model;
using Xunit;

namespace Tests.TroubleShooting
{
    // The wizard's non-WPF jobs: the eco-charge check, the resume entry, the step log rename, the report entry.
    public class WizardTests
    {
        const string S_BATMAN = @"SOFTWARE\SOLVIMEX\eco Utility\BatteryManager";
        const string S_RUN = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        static bool EcoChargeModeEnabled()
        {
            Type type = typeof(RegistryBase).Assembly.GetType("TroubleShooting.Base.TGetRegistry");
            return (bool)type.GetMethod("IsEcoChargeModeEnabled").Invoke(Activator.CreateInstance(type), null);
        }

        static string TempDir()
        {
            string sDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        [Fact]
        public void EcoChargeCheck_ReadsEitherModeOfTheBatteryManager()
        {
            Registry.LocalMachine.DeleteSubKeyTree(S_BATMAN, false);
            Assert.False(EcoChargeModeEnabled());

            RegistryKey key = Registry.LocalMachine.CreateSubKey(S_BATMAN);
            key.SetValue("CurrentMode", 1, RegistryValueKind.DWord);
            Assert.True(EcoChargeModeEnabled());
            key.SetValue("CurrentMode", 0, RegistryValueKind.DWord);
            Assert.False(EcoChargeModeEnabled());
            key.SetValue("CurrentMode2", "1");
            Assert.True(EcoChargeModeEnabled());
            key.Close();
        }

        [Fact]
        public void ResumeEntry_IsWrittenToTheRunKeyAndRemoved()
        {
            RegistryBase regBase = new RegistryBase();
            string sCommand = "\"C:\\Program Files\\ZALVINIA\\dravaliaServiceStation.exe\" -TS_01 -Step_4";
            regBase.WriteRegistry("TTSNextStep", sCommand);
            Assert.Equal(sCommand, Registry.GetValue(S_RUN, "TTSNextStep", null));
            Assert.Equal(sCommand, regBase.ReadRegistry("TTSNextStep"));

            regBase.DeleteRegistry("TTSNextStep");
            Assert.Null(Registry.GetValue(S_RUN, "TTSNextStep", null));
        }

        [Fact]
        public void StepLog_IsRenamedForTheRestartAndBack()
        {
            string sT = Path.Combine(TempDir(), "ZALVINIAImproveLog20240102030405T.ZALVINIA");
            string sR = sT.Replace("T.ZALVINIA", "R.ZALVINIA");
            File.WriteAllText(sT, "TroubleShooting");
            SoltaVo vo = new SoltaVo();

            Assert.Equal(sR, vo.ChangeFileName(sT, sR));
            Assert.False(File.Exists(sT));
            Assert.Equal("TroubleShooting", File.ReadAllText(sR));

            // Back to T over an older T file; a missing source writes nothing.
            File.WriteAllText(sT, "old");
            Assert.Equal(sT, vo.ChangeFileName(sR, sT));
            Assert.Equal("TroubleShooting", File.ReadAllText(sT));
            string sNo = sT.Replace("T.ZALVINIA", "T_1.ZALVINIA");
            Assert.Equal(sNo, vo.ChangeFileName(sR, sNo));
            Assert.False(File.Exists(sNo));
        }

        [Fact]
        public void ReportEntry_IsAppendedWithTheNextNumber()
        {
            XmlHelper helper = new XmlHelper();
            helper.xmlParePath = TempDir();
            helper.xmlPath = Path.Combine(helper.xmlParePath, "reportresult.xml");
            File.WriteAllText(helper.xmlPath, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Root><ReportResult><No>1</No></ReportResult></Root>");

            Assert.Equal("2", helper.addXMLItem("2024/01/02 03:04:05", "Troubleshooting", "Camera does not work", "Solved", "202", "Solved"));
            XmlDocument doc = new XmlDocument();
            doc.Load(helper.xmlPath);
            Assert.Equal("<ReportResult><No>2</No><Datetime>2024/01/02 03:04:05</Datetime><TestCategory>Troubleshooting</TestCategory>"
                + "<Manitem>Camera does not work</Manitem><Result>Solved</Result><ItemID>202</ItemID><defaultSting>Solved</defaultSting></ReportResult>",
                doc.DocumentElement.ChildNodes[1].OuterXml);

            // A damaged history takes no entry, so no report number is handed out.
            File.WriteAllText(helper.xmlPath, "<Root>");
            Assert.Equal("", helper.addXMLItem("2024/01/02 03:14:05", "Troubleshooting", "Camera does not work", "Solved", "202", "Solved"));
        }
    }
}
