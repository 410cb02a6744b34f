using System.Reflection;
using Microsoft.Win32;
using Xunit;
using ZALVINIA;

namespace Tests.ZALVINIA
{
    public class AgreementGateTests
    {
        static int GetInstallFlag()
        {
            return (int)typeof(Program).GetMethod("GetInstallFlag", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void NoOemRegion_NoAgreementNeeded_InstallFlagRoundTrips()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\SOLVIMEX\TPHM", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\SOLVIMEX\TSU", false);
            // No WMI here, so no OEM string and no region.
            Assert.Null(Program.GetRegionCodeFromOEMString());
            Assert.False(Program.IsNeedShowEULA());

            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\SOLVIMEX\TSU\TSSV2", false);
            Assert.Equal(0, GetInstallFlag());
            Program.SetInstallFlag(1);
            Assert.Equal(1, GetInstallFlag());
            Program.SetInstallFlag(0);
            Assert.Equal(0, GetInstallFlag());
        }

        [Fact]
        public void AcceptanceCountsOnlyFromTheMachineKeys()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\SOLVIMEX\TPHM", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\SOLVIMEX\TSU", false);
            RegistrySeedingTests.Forget();
            new InitializeZALVINIARegistry().ImportTSSTSU("1.0.0");
            // The user's own seeded AccessAgreementAccepted does not pass the gate.
            Assert.False(Program.IsRegAccessAgreementAcceptedExist());
            Assert.False(Program.IsRegActiveExist());

            // A key without its value is not enough either.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SOLVIMEX\TPHM").Close();
            Assert.False(Program.IsRegActiveExist());
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\SOLVIMEX\TPHM", "Active", 1);
            Assert.True(Program.IsRegActiveExist());
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\SOLVIMEX\TSU\ZALVINIA", "AccessAgreementAccepted", 1);
            Assert.True(Program.IsRegAccessAgreementAcceptedExist());
        }

        [Fact]
        public void EulaWizard_StateIsReadOnlyWhileTheWizardExists()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Solvimex\GardavanEULAWiz", false);
            SolvimexEulaWizard wizard = new SolvimexEulaWizard();
            Assert.False(wizard.TEWActive());
            Assert.Null(wizard.CheckEULAState());

            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Solvimex\GardavanEULAWiz", "TEWExist", 1);
            Assert.True(wizard.TEWActive());
            Assert.False(wizard.CheckEULAState());
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Solvimex\GardavanEULAWiz\State", "ZALVINIA", 1);
            Assert.True(wizard.CheckEULAState());
        }
    }
}
