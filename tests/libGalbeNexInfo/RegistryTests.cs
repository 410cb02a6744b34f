using libGalbeNexInfo;
using Microsoft.Win32;
using Xunit;
using RC = libGalbeNexInfo.CMachInfo.ReturnCode;

namespace Tests.libGalbeNexInfo
{
    public class RegistryTests
    {
        const string S_ZALVINIA = @"HKCU\SOFTWARE\Solvimex\TSU\ZALVINIA";

        [Fact]
        public void WriteReadDelete_UnderAWhitelistedKey()
        {
            CMachInfo info = new CMachInfo();
            Assert.Equal(RC.RC_SUCCESS, info.WriteRegistry(S_ZALVINIA, "RetryCount", 3));
            int nValue;
            Assert.Equal(RC.RC_SUCCESS, info.ReadRegistry(out nValue, S_ZALVINIA, "RetryCount"));
            Assert.Equal(3, nValue);
            Assert.Equal(RegistryValueKind.String,
                Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Solvimex\TSU\ZALVINIA").GetValueKind("RetryCount"));

            Assert.Equal(RC.RC_SUCCESS, info.DeleteRegistry(S_ZALVINIA, "RetryCount"));
            string sValue;
            info.ReadRegistry(out sValue, S_ZALVINIA, "RetryCount", "none");
            Assert.Equal("none", sValue);
        }

        [Fact]
        public void WhitelistRefusesOtherKeys()
        {
            CMachInfo info = new CMachInfo();
            Assert.Equal(RC.RC_ACCESS_DENIED, info.WriteRegistry(@"HKCU\SOFTWARE\Solvimex\TSU\Updates", "sUpdatesURL", "http://x"));
            Assert.Equal(RC.RC_ACCESS_DENIED, info.WriteRegistryDword(@"HKLM\SOFTWARE\Solvimex\TSU\ZALVINIA", "A", 1));
            // TSSV2 may be written but not deleted.
            Assert.Equal(RC.RC_SUCCESS, info.WriteRegistryDword(@"HKCU\SOFTWARE\Solvimex\TSU\TSSV2", "TMRStat", 2));
            Assert.Equal(RC.RC_ACCESS_DENIED, info.DeleteRegistry(@"HKCU\SOFTWARE\Solvimex\TSU\TSSV2", "TMRStat"));
            Assert.Equal(2, Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\TSSV2", "TMRStat", null));
        }

        [Fact]
        public void EnumRegSubKeys_ListsOnlyUnderTSU()
        {
            CMachInfo info = new CMachInfo();
            info.WriteRegistry(@"HKCU\SOFTWARE\Solvimex\TSU\Plugins\alerts\Data Items\A1", "Viewed", 1);
            string[] rgsKeys;
            Assert.Equal(RC.RC_SUCCESS, info.EnumRegSubKeys(out rgsKeys, @"HKCU\SOFTWARE\Solvimex\TSU\Plugins\alerts\Data Items"));
            Assert.Contains("A1", rgsKeys, System.StringComparer.OrdinalIgnoreCase);

            info.EnumRegSubKeys(out rgsKeys, @"HKCU\SOFTWARE\Microsoft");
            Assert.Null(rgsKeys);
        }
    }
}
