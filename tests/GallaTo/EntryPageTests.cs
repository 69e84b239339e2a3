using Alrovia.Service.User;
using PhoneHost;
using Xunit;

namespace Tests.GallaTo
{
    [Collection("PhoneHost")]
    public class EntryPageTests
    {
        [Fact]
        public void AFreshLogin_IsRoutedToTheLandingPage()
        {
            Host host = new Host();
            string printed = host.Start("GallaTo");
            Assert.IsType<global::GallaTo.Pages.LandingPage>(host.Page);
            Assert.Contains("[tile] Update / FlipTileData BackTitle= BackContent=", printed);
            Assert.NotNull(Microsoft.Phone.Scheduler.ScheduledActionService.Find("AlroviaETATileAgent"));
        }

        [Fact]
        public void AKnownUser_RunsTheEntryCommand_OrStaysOnTheEntryPageWhenItNamesNoPage()
        {
            User.Current.IsFreshLogin = false;
            try
            {
                Host host = new Host();
                host.Start("GallaTo", "/MainPage.xaml?contact_ids=7&page=%2FPages%2FLandingPage.xaml");
                Assert.IsType<global::GallaTo.Pages.LandingPage>(host.Page);
                Assert.Equal(Alrovia.UI.Application.AppEntryPath.AppInvoker.PeopleHub, Alrovia.UI.Application.AlroviaApplication.Current.EntryPath.Invoker);

                host = new Host();
                host.Start("GallaTo");
                Assert.IsType<global::GallaTo.MainPage>(host.Page);
                Assert.Equal(Alrovia.UI.Application.AppEntryPath.AppInvoker.Start, Alrovia.UI.Application.AlroviaApplication.Current.EntryPath.Invoker);
            }
            finally
            {
                User.Current.IsFreshLogin = true;
            }
        }
    }
}
