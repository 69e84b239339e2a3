using System.Reflection;
using System.Windows;
using Nokia.Noa.Sdk;
using PhoneHost;
using Xunit;

namespace Tests.NokiaNoAContactStore
{
    public class ContactStoreTests
    {
        // Each test is a new run of the app: the account utility that App keeps for the process
        // (with the handlers of the pages that ran before) starts afresh.
        public ContactStoreTests()
        {
            typeof(Nokia.NoA.ContactStore.App).GetField("_noaUtility", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void SettingsLaunch_SignsIn_AndStaysOpenOnTheAccountScreen()
        {
            Host host = new Host();
            host.Start("Nokia.NoA.ContactStore");
            Assert.True(new NoaInterface().IsSignedIn());
            Assert.Contains("Header (TextBlock) text=\"account\"", host.Execute("show"));
            Assert.True(host.App.Resources.Contains("FromSettingsApp"), "the settings flow mark");
            Assert.False(host.Quit);
        }

        [Fact]
        public void DeleteAction_SignsOut_AndTerminates()
        {
            Host host = new Host();
            string started = host.Start("Nokia.NoA.ContactStore", "/MainPage.xaml?accountaction=delete");
            Assert.False(new NoaInterface().IsSignedIn());
            Assert.Contains("Terminate", started);
            Assert.Contains("Connecting (TextBlock) text=\"Removing the account...\"", host.Execute("show"));
        }

        [Fact]
        public void BackWithNothingPending_Terminates()
        {
            Host host = new Host();
            host.Start("Nokia.NoA.ContactStore", "/MainPage.xaml?accountaction=manage");
            host.Execute("go /MainPage.xaml?accountaction=other");
            Assert.Contains("Terminate", host.Execute("back"));
        }
    }
}
