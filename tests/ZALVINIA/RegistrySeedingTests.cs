using System;
using System.Security.Cryptography;
using libGalbeNexInfo;
using Microsoft.Win32;
using Xunit;
using ZALVINIA;

namespace Tests.ZALVINIA
{
    public class RegistrySeedingTests
    {
        const string S_INFO = @"SOFTWARE\Solvimex\SOLVIMEX QuaneLio";

        // A user for whom the program never ran.
        internal static void Forget()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Solvimex\TSU", false);
            Registry.CurrentUser.DeleteSubKeyTree(S_INFO, false);
        }

        [Fact]
        public void FirstStart_SeedsZalviniaTssv2AndRegionalUpdateKeys()
        {
            Forget();
            Assert.False(Program.IsTSURegistryExist());
            InitializeZALVINIARegistry registry = new InitializeZALVINIARegistry();
            registry.ImportZALVINIAVer("1.0.0");
            registry.ImportTSSTSU("1.0.0");
            Assert.True(Program.IsTSURegistryExist());

            Assert.Equal("1.0.0", Registry.CurrentUser.OpenSubKey(S_INFO).GetValue("CurrentVersion"));
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(S_INFO + @"\1.0.0").GetValue("installedsc"));

            // The values as the program reads them back (RetryCount is stored as the string "0").
            CMachInfo info = new CMachInfo();
            int nValue;
            Assert.Equal(CMachInfo.ReturnCode.RC_SUCCESS, info.ReadRegistry(out nValue, @"HKCU\SOFTWARE\Solvimex\TSU\ZALVINIA", "RetryCount"));
            Assert.Equal(0, nValue);
            Assert.Equal(0, Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\TSSV2", "TMRStat", null));

            RegistryKey updates = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Solvimex\TSU\Updates");
            Assert.Equal(9, updates.GetSubKeyNames().Length);
            foreach (string sRegion in updates.GetSubKeyNames())
            {
                RegistryKey region = updates.OpenSubKey(sRegion);
                Assert.StartsWith("http://wus.", (string)region.GetValue("sUpdatesURL"));
                RegistryKey keys = region.OpenSubKey("PubKeys");
                Assert.Equal(5, keys.GetValueNames().Length);
                foreach (string sKey in keys.GetValueNames())
                {
                    new RSACryptoServiceProvider().FromXmlString((string)keys.GetValue(sKey));
                }
            }
        }

        [Fact]
        public void LaterStart_RebuildsTheVersionKeyAndKeepsTsu()
        {
            Forget();
            InitializeZALVINIARegistry registry = new InitializeZALVINIARegistry();
            registry.ImportZALVINIAVer("1.0.0");
            registry.ImportTSSTSU("1.0.0");

            registry.ImportZALVINIAVer("1.1.0");
            Assert.True(Program.IsTSURegistryExist());
            Assert.Equal("1.1.0", Registry.CurrentUser.OpenSubKey(S_INFO).GetValue("CurrentVersion"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(S_INFO + @"\1.0.0"));
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(S_INFO + @"\1.1.0"));
        }
    }
}
