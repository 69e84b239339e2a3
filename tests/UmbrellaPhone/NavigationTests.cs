using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Presentation.Navigation;
using Tests.UmbrellaPhone.Pages;
using Xunit;

namespace Tests.UmbrellaPhone
{
    [Collection("PhoneHost")]
    public class NavigationTests
    {
        public enum Pages { None, List, Details, Player }

        private const string Root = "/Tests;component/UmbrellaPhone/Pages/";

        private static NavigationController<Pages> Controller(out PhoneApplicationFrame frame)
        {
            var container = UmbrellaApp.Start();
            frame = new PhoneApplicationFrame();
            var controller = new NavigationController<Pages>(frame, container.Resolve<ISchedulers>().Dispatcher);
            controller.Register(Pages.List, Root + "ListPage.xaml");
            controller.Register(Pages.Details, Root + "DetailsPage.xaml");
            controller.Register(Pages.Player, Root + "PlayerPage.xaml");

            // The app's first page comes from the frame, as the phone opens the start page.
            frame.Navigate(new Uri(Root + "ListPage.xaml", UriKind.Relative));
            var shown = frame;
            PumpUntil(() => shown.Content is ListPage);
            return controller;
        }

        private static void PumpUntil(Func<bool> condition)
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); !condition(); Thread.Sleep(10))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("The condition never held.");
                DispatcherLoop.Current.Pump();
            }
        }

        private static KeyValuePair<string, string> Id(string id)
        {
            return new KeyValuePair<string, string>("id", id);
        }

        [Fact]
        public void NavigateTo_KeepsTheHistory_AndGoingBackDropsTheCurrentPage()
        {
            PhoneApplicationFrame frame;
            var controller = Controller(out frame);
            var navigated = new List<Pages>();
            controller.ObserveNavigated.Subscribe(e => navigated.Add(e.Page));

            controller.NavigateTo(Pages.Details, null, Id("7"));
            PumpUntil(() => frame.Content is DetailsPage);
            controller.NavigateTo(Pages.Player, "the video", Id("7"));
            PumpUntil(() => frame.Content is PlayerPage);

            Assert.Equal(new[] { "ListPage.xaml", "DetailsPage.xaml", "PlayerPage.xaml" }, controller.History.Items.Select(r => r.PageName.Substring(Root.Length)));
            Assert.Equal(Root + "PlayerPage.xaml", controller.CurrentRequest.PageName);
            Assert.Equal("the video", controller.CurrentRequest.GetEntity());
            Assert.Equal(new[] { Id("7") }, controller.PreviousRequest.Parameters);
            Assert.Equal("7", ((PlayerPage)frame.Content).NavigationContext.QueryString["id"]);

            controller.GoBackAsync().Subscribe();
            PumpUntil(() => frame.Content is DetailsPage);
            Assert.Equal(2, controller.History.Items.Count);
            Assert.Equal(Root + "DetailsPage.xaml", controller.CurrentRequest.PageName);
            Assert.Equal(new[] { Pages.Details, Pages.Player, Pages.Details }, navigated);
        }

        [Fact]
        public void NavigateTo_AUri_PassesItsOwnAndTheGivenParameters()
        {
            PhoneApplicationFrame frame;
            var controller = Controller(out frame);
            controller.NavigateTo(new Uri(Root + "DetailsPage.xaml?from=list", UriKind.Relative), null, Id("7"));
            PumpUntil(() => frame.Content is DetailsPage);

            var query = ((DetailsPage)frame.Content).NavigationContext.QueryString;
            Assert.Equal("list", query["from"]);
            Assert.Equal("7", query["id"]);
        }

        [Fact]
        public void NavigateTo_APageInTheHistory_GoesBackToIt_AndRemovePreviousTrimsTheBackStack()
        {
            PhoneApplicationFrame frame;
            var controller = Controller(out frame);
            controller.NavigateTo(Pages.Details, null, Id("7"));
            PumpUntil(() => frame.Content is DetailsPage);
            controller.NavigateTo(Pages.Player, null, Id("7"));
            PumpUntil(() => frame.Content is PlayerPage);

            // The list is two pages back: the controller steps back to it instead of stacking it again.
            controller.NavigateTo(Pages.List, null);
            PumpUntil(() => frame.Content is ListPage && controller.History.Items.Count == 1);
            Assert.False(frame.CanGoBack);

            controller.NavigateTo(Pages.Details, null, Id("8"));
            PumpUntil(() => frame.Content is DetailsPage);
            controller.NavigateTo(Pages.Player, null, Id("8"));
            PumpUntil(() => frame.Content is PlayerPage);
            bool? removed = null;
            controller.RemovePreviousAsync().Subscribe(r => removed = r);
            PumpUntil(() => removed.HasValue);
            Assert.True(removed.Value);
            Assert.Equal(2, controller.History.Items.Count);
            Assert.Equal(Root + "ListPage.xaml", controller.PreviousRequest.PageName);
            Assert.Single(frame.BackStack);
        }
    }
}
