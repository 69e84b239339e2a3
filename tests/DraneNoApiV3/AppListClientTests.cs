using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AppListServer;
using DraneNo.ApiV3;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.REST;
using Xunit;

namespace Tests.DraneNoApiV3
{
    public class AppListClientTests : IDisposable
    {
        private const string StarMaps = "0b8c1d2e-3f40-4152-8a63-7b8c9d0e1f03";
        private const string TrailNotes = "1c9d2e3f-4051-4263-9b74-8c9d0e1f2a04";
        private const string StarChess = "2d0e3f40-5162-4374-8c85-9d0e1f2a3b05";

        private readonly AppListService server;
        private readonly DraneNoAPIV3 api;

        public AppListClientTests()
        {
            string data = null;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); data == null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "stubs/AppListServer/applists.json")))
                    data = File.ReadAllText(Path.Combine(dir.FullName, "stubs/AppListServer/applists.json"));
            server = new AppListService(data);
            api = new DraneNoAPIV3(new WebAPI(server.Address + "APIv3/"));
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private async Task<string> Login(string username, string passwordHash)
        {
            return (await api.User.Login(new LoginRequest { Username = username, PasswordHash = passwordHash })).Entity.Token;
        }

        private async Task<AppListV3> OwnersList(string owner, params string[] appIds)
        {
            AppListV3 list = (await api.AppLists.Create(new CreateListRequest { Token = owner, Title = "Stargazing" })).Entity;
            foreach (string appId in appIds)
                await api.AppLists.AppendApp(new AppListOperationRequest { Token = owner, AppListId = list.AppListId, AppId = new Guid(appId) });
            return (await api.AppLists.Details(new AppListDetailsRequest { AppListIds = new List<string> { list.AppListId } })).Items[0];
        }

        [Fact]
        public async Task Register_ThenLogIn_GivesTheUserAToken()
        {
            RegisterResultV3 registered = await api.User.Register(new RegisterRequest { Email = "carla@example.org", Username = "carla", PasswordHash = "c7" });
            EntityResultV3<UserV3> login = await api.User.Login(new LoginRequest { Username = "carla", PasswordHash = "c7" });

            Assert.Equal(EnumResultCode.Success, login.ResultCode);
            Assert.Equal(registered.User.UserId, login.Entity.UserId);
            Assert.False(string.IsNullOrEmpty(login.Entity.Token));
        }

        [Fact]
        public async Task FeaturedAndHomeData_AreRead()
        {
            FeaturedMetadata metadata = await api.Home.FeaturedMetadata(new RequestBaseV3());
            FeaturedResultV3 featured = await api.Home.FeaturedWP8(new FeaturedRequest { EntityId = metadata.EntityId });
            InitResultV3 home = await api.Home.GetInit(new PersonalizedRequest());

            Assert.Equal("Night sky", featured.AppList.Title);
            Assert.Equal(server.Address + "images/wide.png", featured.MainTileWideUrls[ScreenSize.WVGA]);
            Assert.True(home.PageConfiguration["Leaderboard"]);
        }

        [Fact]
        public async Task AList_IsCreated_Filled_Reordered_AndTrimmed()
        {
            string owner = await Login("ben", "d4e5f6");
            AppListV3 list = await OwnersList(owner, StarMaps, StarChess, TrailNotes);
            List<Guid> reversed = list.Apps.Select(i => i.AppListItemId).Reverse().ToList();

            AppListV3 reordered = (await api.AppLists.ReorderItemsAsync(new ReorderListRequest { Token = owner, AppListId = list.AppListId, ItemIds = reversed })).Entity;
            await api.AppLists.RemoveApp(new RemoveAppRequest { Token = owner, AppListId = list.AppListId, AppListItemId = reversed[1] });
            AppListV3 trimmed = (await api.AppLists.Details(new AppListDetailsRequest { AppListIds = new List<string> { list.AppListId } })).Items[0];

            Assert.Equal(new[] { "Trail Notes", "Star Chess", "Star Maps" }, reordered.Apps.Select(i => i.Application.Title));
            Assert.Equal(new[] { "Trail Notes", "Star Maps" }, trimmed.Apps.Select(i => i.Application.Title));
        }

        [Fact]
        public async Task AReorderByAnotherUser_IsRefusedWithTheServiceCode()
        {
            string owner = await Login("ben", "d4e5f6");
            string anna = await Login("anna", "a1b2c3");
            AppListV3 list = await OwnersList(owner, StarMaps, StarChess);
            var reorder = new ReorderListRequest { Token = anna, AppListId = list.AppListId, ItemIds = list.Apps.Select(i => i.AppListItemId).Reverse().ToList() };

            var refused = await Assert.ThrowsAsync<APIException<EntityResultV3<AppListV3>>>(() => api.AppLists.ReorderItemsAsync(reorder));

            Assert.Equal(EnumResultCode.InvalidCredentials, refused.Error.ResultCode);
        }

        [Fact]
        public async Task LikesFollowsAndComments_ReachTheOwnersNotifications()
        {
            string owner = await Login("ben", "d4e5f6");
            string anna = await Login("anna", "a1b2c3");
            AppListV3 list = await OwnersList(owner, StarMaps);
            Guid item = list.Apps[0].AppListItemId;

            await api.AppLists.LikeAppListItem(new AppListItemRequest { Token = anna, AppListId = list.AppListId, AppListItemId = item });
            await api.AppLists.Follow(new MultiListRequest { Token = anna, AppListIds = new List<string> { list.AppListId } });
            await api.Comments.Create(new CreateCommentRequest { Token = anna, AppListId = list.AppListId, AppListItemId = item, Text = "Great pick" });
            ListResultV3<CommentV3> comments = await api.Comments.List(new ListCommentsRequest { AppListId = list.AppListId, AppListItemId = item });
            NotificationsResult notifications = await api.Notification.List(new ListNotificationsRequest { Token = owner, PageSize = 2 });

            Assert.Equal("anna: Great pick", comments.Items.Select(c => c.Sender.Username + ": " + c.Text).Single());
            Assert.Equal(3, notifications.NewNotificationsCount);
            Assert.Equal(new[] { EnumNotificationType.Comment, EnumNotificationType.FollowAppList }, notifications.Groups.Select(g => g.EventType));
            Assert.Equal("anna", notifications.Groups[1].FollowAppListNotificationItem.Users[0].Item.Username);
        }

        [Fact]
        public async Task Search_FindsTheAppsByTitle()
        {
            SearchResultV3 found = await api.Search.Preview(new SearchRequest { Keyword = "star", PageSize = 10 });

            Assert.Equal(new[] { "Star Maps", "Star Chess" }, found.Applications.SelectMany(g => g.Items).Select(a => a.Title));
        }

        [Fact]
        public void Urls_CarryTheSetValuesEscaped_AndTheDefaultsWhereNoneIsSet()
        {
            var web = new WebAPI("http://127.0.0.1/APIv3/", new Dictionary<string, string> { { "countrycode", "US" }, { "comment", "default" } });
            string url = new DraneNoAPIV3(web).AppLists.GetUrlForAppendApp(new AppListOperationRequest { AppListId = "a b/c", Comment = "", CountryCode = "FI" });

            Assert.StartsWith("http://127.0.0.1/APIv3/AppLists/AppendApp?applistid=a%20b%2Fc&appid=00000000-0000-0000-0000-000000000000&comment=default&", url);
            Assert.Contains("&countrycode=FI&", url);
            Assert.DoesNotContain("token=", url);
        }

        [Fact]
        public async Task FailuresBecomeApiExceptions_WithTheServiceCode_NetworkError_OrUnknownError()
        {
            var follow = new MultiListRequest { Token = "nobody", AppListIds = new List<string> { "x" } };
            var denied = await Assert.ThrowsAsync<APIException<ActivityResultV3>>(() => api.AppLists.Follow(follow));
            using (var broken = new LocalServer(c =>
            {
                c.Response.StatusCode = c.Request.Url.AbsolutePath.StartsWith("/missing/") ? 404 : 500;
                c.Response.OutputStream.Write(Encoding.UTF8.GetBytes("oops"), 0, c.Response.StatusCode == 500 ? 4 : 0);
                c.Response.Close();
            }))
            {
                var missing = await Assert.ThrowsAsync<APIException<ActivityResultV3>>(() => new DraneNoAPIV3(new WebAPI(broken.Url + "missing/")).AppLists.Follow(follow));
                var garbled = await Assert.ThrowsAsync<APIException<ActivityResultV3>>(() => new DraneNoAPIV3(new WebAPI(broken.Url)).AppLists.Follow(follow));

                Assert.Equal(EnumResultCode.InvalidCredentials, denied.Error.ResultCode);
                Assert.Equal(EnumResultCode.NetworkError, missing.Error.ResultCode);
                Assert.Equal(WebExceptionStatus.ProtocolError, missing.Status);
                Assert.Equal(EnumResultCode.UnknownError, garbled.Error.ResultCode);
                Assert.Equal("oops", garbled.Error.DebugInfo);
            }
        }

        [Fact]
        public async Task AWrappedAnswer_IsReadFromItsContainer()
        {
            string answer = "{\"Response\":{\"Item\":{\"ResultCode\":\"Success\",\"Entity\":{\"AppListId\":\"l1\",\"Title\":\"Wrapped\"}}}}";
            using (var wrapping = new LocalServer(c => { byte[] b = Encoding.UTF8.GetBytes(answer); c.Response.OutputStream.Write(b, 0, b.Length); c.Response.Close(); }))
            {
                CreationResultV3<AppListV3> created = await new DraneNoAPIV3(new WebAPI(wrapping.Url)).AppLists.Create(new CreateListRequest { Title = "Wrapped" });

                Assert.Equal("Wrapped", created.Entity.Title);
            }
        }
    }
}
