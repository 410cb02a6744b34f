using System.IO;
using System.Linq;
using QuaneTix.ViewModel;
using Xunit;

namespace Tests.QuaneTix
{
    public class ReportListTests
    {
        // reportresult.xml as TroubleShooting and GarbeRo write it.
        static QuaneTixViewModel LoadReport()
        {
            string sPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(sPath,
                "<Root>" +
                Row(1, "2024/03/01 10:00:00", "Diagnostic", "Motherboard", "Pass", "101") +
                Row(2, "2024/03/03 09:00:00", "Troubleshooting", "Battery", "Fail", "113") +
                Row(3, "2024/03/02 08:00:00", "Diagnostic", "USB", "Pass", "") +
                "</Root>");
            QuaneTixViewModel.Items = null;
            QuaneTixViewModel vm = new QuaneTixViewModel();
            vm.xmlPathRep = sPath;
            vm.LoadData();
            File.Delete(sPath);
            return vm;
        }

        static string Row(int nNo, string sDate, string sCategory, string sItem, string sResult, string sItemID)
        {
            return "<ReportResult><No>" + nNo + "</No><Datetime>" + sDate + "</Datetime><TestCategory>" + sCategory +
                "</TestCategory><Manitem>" + sItem + "</Manitem><Result>" + sResult + "</Result><ItemID>" + sItemID +
                "</ItemID><defaultSting /></ReportResult>";
        }

        [Fact]
        public void LoadData_ListsTheNewestFirst_WithTheItemIcons()
        {
            LoadReport();

            Assert.Equal(new[] { "Battery", "USB", "Motherboard" }, QuaneTixViewModel.Items.Select(p => p.Manual));
            Assert.True(QuaneTixViewModel.Items[0].ItemImage13);
            Assert.True(QuaneTixViewModel.Items[2].ItemImage1);
            Assert.Equal("Fail", QuaneTixViewModel.Items[0].Result);
            Assert.Equal("Troubleshooting", QuaneTixViewModel.Items[0].ItemCategory);
        }

        [Fact]
        public void SortItem_OrdersByTheChosenColumn()
        {
            QuaneTixViewModel vm = LoadReport();

            vm.sortItem(3, true);
            Assert.Equal(new[] { "Pass", "Pass", "Fail" }, QuaneTixViewModel.Items.Select(p => p.Result));
            vm.sortItem(1);
            Assert.Equal("Troubleshooting", QuaneTixViewModel.Items.Last().ItemCategory);
            Assert.Equal(3, QuaneTixViewModel.Items.Count);
        }
    }
}
