// The app-list client as the app uses it: `DRANENO_API_URL=http://127.0.0.1:5410/APIv3/ dotnet run --project examples/DraneNoApi`
// registers Carla and logs her in, reads the featured and home data, builds a list, lets Anna (a user of the
// service's data, password hash a1b2c3) like, follow and comment on it, searches, and shows Carla's notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DraneNo.ApiV3;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.REST;

namespace DraneNoApiExample
{
    public static class Program
    {
        public static async Task Main()
        {
            string url = Environment.GetEnvironmentVariable("DRANENO_API_URL");
            if (string.IsNullOrEmpty(url))
            {
                Console.Error.WriteLine("Set DRANENO_API_URL to the service's address (the AppListServer's, plus APIv3/).");
                return;
            }
            var api = new DraneNoAPIV3(new WebAPI(url));

            RegisterResultV3 registered;
            try { registered = await api.User.Register(new RegisterRequest { Email = "carla@example.org", Username = "carla", PasswordHash = "c7d8e9" }); }
            catch (APIException<RegisterResultV3> e) { registered = e.Error; }
            string carla = (await api.User.Login(new LoginRequest { Username = "carla", PasswordHash = "c7d8e9" })).Entity.Token;
            string anna = (await api.User.Login(new LoginRequest { Username = "anna", PasswordHash = "a1b2c3" })).Entity.Token;
            Console.WriteLine("register carla: " + registered.ResultCode + "; logged in");

            FeaturedMetadata metadata = await api.Home.FeaturedMetadata(new RequestBaseV3());
            FeaturedResultV3 featured = await api.Home.FeaturedWP8(new FeaturedRequest { EntityId = metadata.EntityId });
            InitResultV3 home = await api.Home.GetInit(new PersonalizedRequest { Token = carla });
            Console.WriteLine("featured: " + (featured.AppList != null ? featured.AppList.Title : featured.App.Title) + "; home pages: " + string.Join(", ", home.PageConfiguration.Keys));

            AppListV3 list = (await api.AppLists.Create(new CreateListRequest { Token = carla, Title = "Stargazing" })).Entity;
            var items = new List<AppListItemV3>();
            foreach (string appId in new[] { "0b8c1d2e-3f40-4152-8a63-7b8c9d0e1f03", "2d0e3f40-5162-4374-8c85-9d0e1f2a3b05", "1c9d2e3f-4051-4263-9b74-8c9d0e1f2a04" })
                items.Add((await api.AppLists.AppendApp(new AppListOperationRequest { Token = carla, AppListId = list.AppListId, AppId = new Guid(appId) })).Entity);
            list = (await api.AppLists.ReorderItemsAsync(new ReorderListRequest { Token = carla, AppListId = list.AppListId, ItemIds = items.Select(i => i.AppListItemId).Reverse().ToList() })).Entity;
            await api.AppLists.RemoveApp(new RemoveAppRequest { Token = carla, AppListId = list.AppListId, AppListItemId = items[0].AppListItemId });
            list = (await api.AppLists.Details(new AppListDetailsRequest { AppListIds = new List<string> { list.AppListId } })).Items[0];
            Console.WriteLine("list " + list.Title + ": " + string.Join(", ", list.Apps.Select(i => i.Application.Title)));

            AppListItemV3 first = list.Apps[0];
            await api.AppLists.LikeAppListItem(new AppListItemRequest { Token = anna, AppListId = list.AppListId, AppListItemId = first.AppListItemId });
            await api.AppLists.Follow(new MultiListRequest { Token = anna, AppListIds = new List<string> { list.AppListId } });
            await api.Comments.Create(new CreateCommentRequest { Token = anna, AppListId = list.AppListId, AppListItemId = first.AppListItemId, Text = "Great pick" });
            ListResultV3<CommentV3> comments = await api.Comments.List(new ListCommentsRequest { AppListId = list.AppListId, AppListItemId = first.AppListItemId });
            Console.WriteLine("comments on " + first.Application.Title + ": " + string.Join(", ", comments.Items.Select(c => c.Sender.Username + ": " + c.Text)));

            SearchResultV3 found = await api.Search.Preview(new SearchRequest { Token = carla, Keyword = "star", PageSize = 10 });
            Console.WriteLine("search star: apps " + string.Join(", ", found.Applications.SelectMany(g => g.Items).Select(a => a.Title))
                + "; lists " + string.Join(", ", found.AppLists.Items.Select(l => l.Title)));

            NotificationsResult notifications = await api.Notification.List(new ListNotificationsRequest { Token = carla, PageSize = 10 });
            Console.WriteLine(notifications.NewNotificationsCount + " new notifications: " + string.Join(", ", notifications.Groups.Select(g => g.EventType)));
        }
    }
}
