using Alrovia.Service.User;
using PhoneHost;
using Tests.EvmeVia;
using Xunit;

namespace Tests.GallaTo
{
    [Collection("PhoneHost")]
    public class EntryPageTests
    {
        [Fact]
        public void AFreshLogin_IsRoutedToTheLandingPage_AndTheNextStartIsNotFresh()
        {
            User.Current.IsFreshLogin = true;
            try
            {
                using (RenvarioTests.Collector collector = new RenvarioTests.Collector())
                {
                    Host host = new Host();
                    string printed = host.Start("GallaTo");
                    Assert.IsType<global::GallaTo.Pages.LandingPage>(host.Page);
                    Assert.Contains("[tile] Update / FlipTileData BackTitle= BackContent=", printed);
                    Assert.NotNull(Microsoft.Phone.Scheduler.ScheduledActionService.Find("AlroviaETATileAgent"));

                    // The landing page stored that the fresh login was seen: a People Hub start runs the entry command.
                    host = new Host();
                    host.Start("GallaTo", "/MainPage.xaml?contact_ids=7");
                    Assert.IsType<global::GallaTo.MainPage>(host.Page);
                    Assert.EndsWith("&n=Application_Launch&st1=Connect&l=1", collector.WaitFor("st1=Connect"));
                }
            }
            finally
            {
                User.Current.IsFreshLogin = true;
            }
        }

        [Fact]
        public void AKnownUser_RunsTheEntryCommand_OrStaysOnTheEntryPageWhenItNamesNoPage()
        {
            User.Current.IsFreshLogin = false;
            try
            {
                using (new RenvarioTests.Collector())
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
            }
            finally
            {
                User.Current.IsFreshLogin = true;
            }
        }
    }
}
