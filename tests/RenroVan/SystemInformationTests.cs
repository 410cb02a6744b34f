using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Win32;
using RenroVan;
using RenroVan.ViewModel;
using Xunit;

namespace Tests.RenroVan
{
    public class SystemInformationTests
    {
        // What InitItemList shows for one item; the constructor (which starts
        // GardavanGetSysInfo.exe) is skipped.
        static string Read(ListItemName item)
        {
            object vm = FormatterServices.GetUninitializedObject(typeof(BasicInfoViewModel));
            MethodInfo read = typeof(BasicInfoViewModel).GetMethod("ToGetResultFromRegistry", BindingFlags.NonPublic | BindingFlags.Instance);
            return (string)read.Invoke(vm, new object[] { item });
        }

        [Fact]
        public void ReadsSingleAndNumberedValues()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Solvimex\SystemInformation", false);
            Assert.Equal("", Read(ListItemName.Model));

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Solvimex\SystemInformation"))
            {
                key.SetValue("Model", "X1");
                key.SetValue("IDE0", "Disk A,DVD B");
                key.SetValue("IDE1", "Disk C");
                key.SetValue("IDE3", "not joined after a gap");
                key.SetValue("Graphical0", "GPU, rev 2");
            }
            Assert.Equal("X1", Read(ListItemName.Model));
            Assert.Equal("Disk A\rDVD B\rDisk C", Read(ListItemName.IDE));
            Assert.Equal("GPU, rev 2", Read(ListItemName.Graphical));
            Assert.Equal("", Read(ListItemName.CPU));
        }
    }
}
