using System;
using System.IO;
using PhoneHost;
using Product_Support_Tool;
using Xunit;

namespace Tests.ProductSupportTool
{
    [Collection("PhoneHost")]
    public class ServiceToolsTests : IDisposable
    {
        private readonly string radioFile = Path.GetTempFileName();

        public ServiceToolsTests()
        {
            // The radio's service pages: a plain page, two behind the unlock code, and a read-only one.
            File.WriteAllLines(radioFile, new[]
            {
                "spc|1234|2",
                "page|1|General", "group|Network", "item|0|0|Mode|LTE",
                "page|2|Protected", "group|Radio", "item|1|0|Band|Auto|Auto;PCS", "item|0|1|PRL|61234", "group|Audio",
                "page|2|Locked", "group|Secret",
                "page|3|Info", "group|Versions",
            });
            Environment.SetEnvironmentVariable("PHONE_RADIO_SERVICE", radioFile);
            // The app keeps its pages and groups in statics for its whole life; each test starts it afresh.
            GlobalPageSettings.pagesettings.Clear();
            GroupModel.GroupItems.Clear();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_RADIO_SERVICE", null);
            File.Delete(radioFile);
        }

        [Fact]
        public void MainPage_ListsTheRadiosPages_AndViewListsAPagesGroups()
        {
            Host host = new Host();
            host.Start("ProductSupportTool");
            string page = host.Execute("show");
            Assert.Contains("(Button) content=\"General\"", page);
            Assert.Contains("(Button) content=\"Info\"", page);

            host.Execute("tap General");
            Assert.Contains("PageTitle (TextBlock) text=\"General\"", host.Execute("show"));
            host.Execute("tap btnView");
            Assert.Equal("Product_Support_Tool.GroupList", host.Page.GetType().FullName);
            Assert.Contains("GroupListBox (ListBox) items=1", host.Execute("show"));
        }

        [Fact]
        public void ProtectedPage_OpensItsGroupsOnlyWithTheUnlockCode()
        {
            Host host = new Host();
            host.Start("ProductSupportTool");
            host.Execute("tap Protected");
            Assert.Equal("Product_Support_Tool.CheckSPC", host.Page.GetType().FullName);

            host.Execute("text PWDBox 1234");
            host.Execute("tap btn_OK");
            Assert.Equal("Product_Support_Tool.GroupList", host.Page.GetType().FullName);
            Assert.Contains("GroupListBox (ListBox) items=2", host.Execute("show"));
        }

        [Fact]
        public void DialledGroupList_OpensAGroupsItems_AndAnItemEditedIsWrittenToTheRadio()
        {
            Host host = new Host();
            host.Start("Launcher", "/MainPage.xaml?DialString=*%23778");
            host.Execute("tap Protected");
            host.Execute("text PWDBox 1234");
            host.Execute("tap btn_OK");
            host.Execute("select GroupListBox 0");
            Assert.Equal("Product_Support_Tool.ItemList", host.Page.GetType().FullName);
            Assert.Contains("\"PRL | 61234\"", host.Execute("show"));

            host.Execute("select ItemListBox 0");
            host.Execute("select OptionList 1");
            host.Execute("tap btnSave");
            Assert.Contains("\"Band | PCS\"", host.Execute("show"));
            host.Execute("back");
            host.Execute("select GroupListBox 0");
            Assert.Contains("\"Band | PCS\"", host.Execute("show"));
        }

        [Fact]
        public void ItemList_EditsNoReadOnlyItem_NorAnyItemOfAPageOpenedToView()
        {
            Host host = new Host();
            host.Start("ProductSupportTool");
            host.Execute("tap Protected");
            host.Execute("text PWDBox 1234");
            host.Execute("tap btn_OK");
            host.Execute("select GroupListBox 0");
            host.Execute("select ItemListBox 1");
            Assert.Contains("EditPanel (StackPanel) collapsed", host.Execute("show"));

            Host viewer = new Host();
            viewer.Start("ProductSupportTool");
            viewer.Execute("tap General");
            viewer.Execute("tap btnView");
            viewer.Execute("select GroupListBox 0");
            viewer.Execute("select ItemListBox 0");
            Assert.Contains("EditPanel (StackPanel) collapsed", viewer.Execute("show"));
        }

        [Fact]
        public void WrongUnlockCodes_AskAgain_ThenLockTheDevice()
        {
            Host host = new Host();
            host.Start("ProductSupportTool");
            host.Execute("tap Locked");
            host.Execute("text PWDBox 9999");
            Assert.Contains("Check unlock code failed. Please input again.", host.Execute("tap btn_OK"));
            Assert.Equal("Product_Support_Tool.CheckSPC", host.Page.GetType().FullName);

            host.Execute("text PWDBox 0000");
            Assert.Contains("[radio] function 903", host.Execute("tap btn_OK"));
            Assert.Equal("Product_Support_Tool.SPCFailure", host.Page.GetType().FullName);
        }

        [Fact]
        public void ReadOnlyPage_GoesStraightToItsGroups()
        {
            Host host = new Host();
            host.Start("ProductSupportTool");
            host.Execute("tap Info");
            Assert.Equal("Product_Support_Tool.GroupList", host.Page.GetType().FullName);
            Assert.Contains("PageTitle (TextBlock) text=\"Info\"", host.Execute("show"));
        }

        [Fact]
        public void EachGroupList_ShowsItsOwnPagesGroups()
        {
            Host host = new Host();
            host.Start("ProductSupportTool");
            host.Execute("tap Info");
            host.Execute("back");
            host.Execute("tap General");
            host.Execute("tap btnView");
            string shown = host.Execute("show");
            Assert.Contains("PageTitle (TextBlock) text=\"General\"", shown);
            Assert.Contains("GroupListBox (ListBox) items=1", shown);
            Assert.DoesNotContain("Versions", shown);
        }
    }
}
