using System.Reflection;
using libGalbeNexInfo;
using Microsoft.Win32;
using Xunit;

namespace Tests.libGalbeNexInfo
{
    // CMachInfo's values and region, from a WMI snapshot put in its cache (WMI can't be had here).
    public class MachineValuesTests
    {
        const string S_UPDATES = @"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\Updates";

        static CMachInfo WithSnapshot(string sOemString)
        {
            string sXml = "<SysInfoWMI><Win32_BIOS><SMBIOSBIOSVersion>V1.20</SMBIOSBIOSVersion></Win32_BIOS>"
                + "<Win32_ComputerSystemProduct><Name>Model 1</Name><IdentifyingNumber>SN42</IdentifyingNumber><Version>PSKA1J-00F00K</Version></Win32_ComputerSystemProduct>"
                + "<Win32_ComputerSystem><OEMStringArray><String>" + sOemString + "</String><String>second</String></OEMStringArray></Win32_ComputerSystem>"
                + "<TAIS><CultureInfo>de-DE</CultureInfo></TAIS></SysInfoWMI>";
            typeof(CMachInfo).GetField("m_sInfoWMI", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, sXml);
            return new CMachInfo();
        }

        [Fact]
        public void GetValue_ReadsTheSnapshot()
        {
            CMachInfo info = WithSnapshot("PT12AJ-0001,x");
            string sValue;
            Assert.Equal(CMachInfo.ReturnCode.Success, info.GetValue(out sValue, CMachInfo.eGetValue.MODEL));
            Assert.Equal("Model 1", sValue);
            info.GetValue(out sValue, CMachInfo.eGetValue.SmBiosVersion);
            Assert.Equal("V1.20", sValue);
            info.GetValue(out sValue, CMachInfo.eGetValue.GetCulture);
            Assert.Equal("de-DE", sValue);
            info.GetValue(out sValue, CMachInfo.eGetValue.GetOsName);
            Assert.Equal("n/a", sValue);

            string[] asValues;
            info.GetValues(out asValues, "/SysInfoWMI/Win32_ComputerSystem/OEMStringArray/String");
            Assert.Equal(new[] { "PT12AJ-0001,x", "second" }, asValues);
        }

        [Theory]
        [InlineData("PT12AJ-0001,x", "TJPN")]
        [InlineData("PT12AE-0001", "TRO")]
        [InlineData("PT12AQ", "TPCS")]
        [InlineData("PT12AX-0001", "TAIS")]
        [InlineData("PT12", "TAIS")]
        public void GetRegion_FromThePartNumber(string sOemString, string sRegion)
        {
            Registry.SetValue(S_UPDATES, "sOemPartNumber", "");
            string sResult;
            WithSnapshot(sOemString).GetRegion(out sResult);
            Assert.Equal(sRegion, sResult);
        }

        [Fact]
        public void GetRegion_KeepsThePartNumberItFound()
        {
            Registry.SetValue(S_UPDATES, "sOemPartNumber", "");
            string sRegion;
            WithSnapshot("PT12AK-0001, x").GetRegion(out sRegion);
            Assert.Equal("PT12AK-0001", Registry.GetValue(S_UPDATES, "sOemPartNumber", null));

            // A saved part number wins over the OEM string.
            WithSnapshot("PT12AJ-0001").GetRegion(out sRegion);
            Assert.Equal("TDMK", sRegion);
        }
    }
}
