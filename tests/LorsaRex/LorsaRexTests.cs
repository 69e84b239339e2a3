using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PhoneHost;
using Xunit;
using Pages = global::LorsaRex.Views;
using Models = global::LorsaRex.ViewModels;

namespace Tests.LorsaRex
{
    /// <summary>The carrier's service pages (CyreLia), dialled from the launcher on a phone with the carrier set.</summary>
    [Collection("PhoneHost")]
    public class LorsaRexTests : IDisposable
    {
        private readonly string deviceFile = Path.GetTempFileName();
        private readonly string registryFile = Path.GetTempFileName();

        public LorsaRexTests()
        {
            File.WriteAllLines(deviceFile, new[]
            {
                "group|5|Connection|dynamic", "item|49|Technology|0|0|LTE",
                "group|20|Data profile", "item|1|NAI|0|1|user@example.net", "item|3|Mobile IP|2|1|Simple IP|Simple IP;Mobile IP;Hybrid",
                "item|4|Roaming|3|1|Enable|Enable;Disable", "item|5|Home address|0|1|N/A", "item|6|Profile|0|0|1",
                "group|22|APN", "item|122|APN settings|4|1|name:internet,pdn:IPv4,rat:lte,timer:30,user:u,pass:p,auth:none",
                "group|24|LTE", "item|118|Band priority|4|1|B25,B41",
                "group|30|MEID", "item|1|MEID|0|0|A0000012345678",
                "group|40|User authentication|code=123456", "item|1|Lock code|1|1|",
                "group|50|USB mode|reboot", "item|1|USB configuration|0|1|RetailConfig",
                "group|60|RTN|reset", "item|1|Reset|0|1|",
            });
            Registry("");
            Environment.SetEnvironmentVariable("PHONE_LORSAREX", deviceFile);
            Environment.SetEnvironmentVariable("PHONE_REGISTRY", registryFile);
            // The lock code's tries last as long as the app, which a test starts afresh.
            typeof(Pages.UserAuthenticationPage).GetField("gAttemptCnt", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_LORSAREX", null);
            Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
            File.Delete(deviceFile);
            File.Delete(registryFile);
        }

        private void Registry(string operatorName)
        {
            File.WriteAllText(registryFile, "[Software\\Qualcomm\\RIL\\Common]\n\"SprintEnabled\"=dword:00000001\n" +
                (operatorName.Length > 0 ? "[SYSTEM\\Platform\\DeviceTargetingInfo]\n\"PhoneMobileOperatorName\"=\"" + operatorName + "\"\n" : ""));
        }

        private static Host Dial(string code)
        {
            Host host = new Host();
            host.Start("Launcher", "/MainPage.xaml?DialString=*%23" + code);
            return host;
        }

        /// <summary>Edit on the main page, the lock code, then the data group of that place in the list.</summary>
        private static Host EditGroup(int index)
        {
            Host host = Dial("3282");
            host.Execute("tap BtnEdit");
            host.Execute("text TxtBlockPwdBox 123456");
            host.Execute("tap BtnPwdOk");
            host.Execute("select GroupListBox " + index);
            return host;
        }

        private string Device()
        {
            return File.ReadAllText(deviceFile);
        }

        [Fact]
        public void View_ListsTheDataGroups_AndTheirDetailsReadOnly()
        {
            Host host = Dial("3282");
            host.Execute("tap BtnView");
            string groups = host.Execute("show");
            Assert.Contains("GroupListBox (ListBox) items=3", groups);
            Assert.DoesNotContain("Connection", groups);
            host.Execute("select GroupListBox 0");
            string details = host.Execute("show");
            Assert.Contains("\"NAI | user@example.net\"", details);
            Assert.Contains("BtnSave (Button) content=\"Save\" collapsed", details);

            Assert.Contains("\"MEID | A0000012345678\"", Dial("6343").Execute("show"));
        }

        [Fact]
        public void Edit_AfterTheLockCode_SavesTheEditedItemsToTheDevice()
        {
            Host host = EditGroup(0);
            host.Execute("text ItemText home@example.net");
            host.Execute("select ItemList 2");
            host.Execute("tap ItemToggle");
            host.Execute("tap BtnSave");
            Assert.Contains("\"Save Success\"", host.Execute("show"));
            string device = Device();
            Assert.Contains("item|1|NAI|0|1|home@example.net", device);
            Assert.Contains("item|3|Mobile IP|2|1|Hybrid|", device);
            Assert.Contains("item|4|Roaming|3|1|Disable|", device);
        }

        [Fact]
        public void Edit_AValueTheDeviceRefuses_FailsAndTheGroupIsReadAgain()
        {
            Host host = EditGroup(0);
            host.Execute("text ItemText home@example.net");
            // Meanwhile the device has come to keep the item itself.
            File.WriteAllText(deviceFile, Device().Replace("item|1|NAI|0|1|", "item|1|NAI|0|0|"));
            host.Execute("tap BtnSave");
            string shown = host.Execute("show");
            Assert.Contains("\"Save Failed\"", shown);
            Assert.Contains("\"NAI | user@example.net\"", shown);
            Assert.Contains("item|1|NAI|0|0|user@example.net", Device());
        }

        [Fact]
        public void Edit_LeavesNoItemOpenThatTheDeviceKeepsOrThatIsNotApplicable()
        {
            Host host = EditGroup(0);
            Assert.Equal(new[] { "NAI", "Mobile IP", "Roaming" },
                ((Models.ItemModel)((Pages.DetailsPage)host.Page).DataContext).DetailItems.Where(i => i.AllowEdit).Select(i => i.Name).ToArray());
        }

        [Fact]
        public void DualSim_ALinkedToggleSwitchesTheModeOn_AfterAnotherGroupsPageWasShown()
        {
            File.AppendAllLines(deviceFile, new[]
            {
                "group|26|Dual SIM", "item|115|Active dual SIM|3|1|Disable|Enable;Disable",
                "item|116|Dual standby|3|1|Disable|Enable;Disable", "item|114|Dual SIM mode|3|1|Disable|Enable;Disable",
            });
            Host host = EditGroup(3);
            // The MEID page (the launcher's *#6343) over the group's page, then back to it.
            host.Execute("go /CyreLia;component/Views/DetailsPage.xaml?id=30&editable=false");
            Assert.Contains("\"MEID | A0000012345678\"", host.Execute("show"));
            host.Execute("back");
            host.Execute("tap ItemToggle");
            host.Execute("tap BtnSave");
            Assert.Contains("item|115|Active dual SIM|3|1|Enable|", Device());
            Assert.Contains("item|114|Dual SIM mode|3|1|Enable|", Device());
        }

        [Fact]
        public void ApnSettings_EditedFieldsAreSavedAsTheItemsValue()
        {
            Host host = EditGroup(1);
            host.Execute("text ApnName ims");
            host.Execute("select ApnPdnType 2");
            host.Execute("select ApnRatType 1");
            host.Execute("tap BtnSave");
            Assert.Contains("|name:ims,pdn:IPv4v6,rat:ehrpd,timer:30,user:u,pass:p,auth:none", Device());
        }

        [Fact]
        public void BandPriority_TheBandsTappedAfterClearingAreTheNewOrder()
        {
            // The band priority is its group's only item: no list selection comes before the bands' taps.
            Host host = EditGroup(2);
            host.Execute("tap BtnClear");
            host.Execute("tap B41");
            host.Execute("tap B25");
            Assert.Contains("BandPriorityList (TextBlock) text=\"B41\nB25\"", host.Execute("show"));
            host.Execute("tap BtnSave");
            Assert.Contains("|Band priority|4|1|B41,B25", Device());
        }

        [Fact]
        public void LockCode_AWrongCodeAsksAgain_AndASecondRebootsTheDevice()
        {
            Host host = Dial("3282");
            host.Execute("tap BtnEdit");
            host.Execute("text TxtBlockPwdBox 111111");
            host.Execute("tap BtnPwdOk");
            Assert.Contains("Incorrect Lock code entered.", host.Execute("show"));
            Assert.Contains("[device] reboot", host.Execute("tap BtnPwdOk"));
            Assert.Equal("LorsaRex.Views.ResetWaitPage", host.Page.GetType().FullName);
            Assert.DoesNotContain("Lock code|1|1|111111", Device());
        }

        [Fact]
        public void LockCode_WhenTheDeviceCannotBeReached_TheFailureIsShown_AndASecondTryRebootsOnce()
        {
            Host host = Dial("3282");
            host.Execute("tap BtnEdit");
            Environment.SetEnvironmentVariable("PHONE_LORSAREX", deviceFile + ".absent");
            host.Execute("text TxtBlockPwdBox 123456");
            host.Execute("tap BtnPwdOk");
            Assert.Contains("Connection failed", host.Execute("show"));
            string second = host.Execute("tap BtnPwdOk");
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(second, @"\[device\] reboot"));
        }

        [Fact]
        public void RtnReset_AfterTheLockCodeAndTheWarning_AsksTheDeviceToReset()
        {
            Host host = Dial("786");
            host.Execute("tap BtnEdit");
            host.Execute("text TxtBlockPwdBox 123456");
            string reset = host.Execute("tap BtnPwdOk");
            Assert.Contains("[messagebox] WARNING:: This operation will reset your phone to factory defaults.", reset);
            Assert.Contains("[device] reset to factory defaults (RTN)", reset);
            Assert.Contains("Phone will reboot and reset.", host.Execute("show"));
        }

        [Fact]
        public void DiagnosticPort_SerialModeIsWritten_AndTheDeviceReboots()
        {
            Registry("SPT-US");
            Host host = Dial("3424");
            Assert.Contains("RB_default (RadioButton) content=\"Default\" checked=True", host.Execute("show"));
            host.Execute("tap RB_serial");
            Assert.Contains("[device] reboot (USB mode)", host.Execute("tap ActivateButton"));
            Assert.Contains("|USB configuration|0|1|SerialCompositeConfig", Device());
        }

        [Fact]
        public void DiagnosticCode_GoesThroughTheLockCode_UnlessTheOperatorIsSprint()
        {
            Assert.Equal("/CyreLia;component/Views/UserAuthenticationPage.xaml?action=Diag", Launcher.Mapper.MatchDialCode("3424"));
            Registry("BST-US");
            Assert.Equal("/CyreLia;component/Views/UserAuthenticationPage.xaml?action=Diag", Launcher.Mapper.MatchDialCode("3424"));
            Registry("SPT-US");
            Assert.Equal("/CyreLia;component/Views/DiagPage.xaml", Launcher.Mapper.MatchDialCode("*#3424"));
            Assert.Equal("/CyreLia;component/Views/ReadPage.xaml?group=debug&editable=false", Launcher.Mapper.MatchDialCode("33284"));
        }
    }
}
