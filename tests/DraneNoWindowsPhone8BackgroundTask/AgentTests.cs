using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppListServer;
using DraneNo.WindowsPhone8.BackgroundTask.Updaters;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using PhoneHost;
using Raldavan.Common.IO;
using Xunit;

namespace Tests.DraneNoWindowsPhone8BackgroundTask
{
    [Collection("PhoneHost")]
    public class AgentTests : IDisposable
    {
        private const string Featured = "3e1f4051-6273-4485-9d96-0e1f2a3b4c06";
        private readonly AppListService server;
        private readonly Host host = new Host();

        public AgentTests()
        {
            string data = null;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); data == null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "stubs/AppListServer/applists.json")))
                    data = File.ReadAllText(Path.Combine(dir.FullName, "stubs/AppListServer/applists.json"));
            server = new AppListService(data);
            Environment.SetEnvironmentVariable("DRANENO_API_URL", server.Address + "APIv3/");
            Clear();
            host.Start("DraneNo.WindowsPhone8.BackgroundTask");
        }

        public void Dispose()
        {
            Clear();
            Environment.SetEnvironmentVariable("DRANENO_API_URL", null);
            server.Dispose();
        }

        // What the agent keeps between runs: its schedule in the settings, the caches and images in the store.
        private static void Clear()
        {
            foreach (string key in new[] { "TileDataUpdated", "LastAgentUpdatedFeatured", "LastAgentUpdatedNotification", "LastWasNotification", "LastFeaturedEntityID" })
                StorageHelper.DeleteKeyFromSettings(key);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory("FeaturedCache");
                store.CreateDirectory("Shared/ShellContent");
                foreach (string file in new[] { "tileData.bin", "multifeatured-cache.json", "user.json" }.Concat(store.GetFileNames("FeaturedCache/*").Select(f => "FeaturedCache/" + f))
                    .Concat(store.GetFileNames("Shared/ShellContent/*_" + Featured + ".png").Select(f => "Shared/ShellContent/" + f)))
                    if (store.FileExists(file)) store.DeleteFile(file);
            }
        }

        private string RunAgent(Func<string, bool> done)
        {
            string output = host.Execute("agent ScheduledAgent");
            for (DateTime end = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < end && !done(output); Thread.Sleep(50))
                output += host.Execute("show");
            return output;
        }

        private static bool Stored(string file)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                return store.FileExists(file);
        }

        [Fact]
        public void Agent_RefreshesTheFeaturedCache_ThenDrawsTheTileAndLockScreen()
        {
            RunAgent(o => Stored("tileData.bin"));
            Assert.True(Stored("FeaturedCache/" + Featured + ".json"), string.Join(" ", server.Requests));

            string output = RunAgent(o => o.Contains("[tile] Update"));

            Assert.Contains("[tile] Update / FlipTileData", output);
            Assert.Contains("WideBackgroundImage=isostore:/Shared/ShellContent/MainTile_wide_" + Featured + ".png", output);
            Assert.True(Stored("Shared/ShellContent/lockscreen_" + Featured + ".png"));
            Assert.Equal(new[] { "Home/MultiFeaturedMetadata", "Home/FeaturedWP8", "Home/FeaturedWP8" }, server.Requests.Where(r => r.StartsWith("Home/")));
        }

        [Fact]
        public void Agent_PutsTheSignedInUsersNewNotificationOnTheTile()
        {
            // Anna follows Ben's list, which makes Ben a notification; the app has Ben signed in.
            var api = new DraneNo.ApiV3.DraneNoAPIV3(new Raldavan.Common.REST.WebAPI(server.Address + "APIv3/"));
            UserV3 ben = null;
            Task.Run(async () =>
            {
                ben = (await api.User.Login(new LoginRequest { Username = "ben", PasswordHash = "d4e5f6" })).Entity;
                string anna = (await api.User.Login(new LoginRequest { Username = "anna", PasswordHash = "a1b2c3" })).Entity.Token;
                await api.AppLists.Follow(new MultiListRequest { Token = anna, AppListIds = new List<string> { Featured } });
            }).Wait();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream file = store.CreateFile("user.json"))
                JsonConvert.SerializeObject(file, new UserDataStore { UserModel = ben });

            RunAgent(o => Stored("tileData.bin"));
            string output = RunAgent(o => o.Contains("[tile] Update"));

            Assert.Contains("[tile] Update / FlipTileData Count=1", output);
        }

        [Fact]
        public void NotificationTileData_WithFieldsLeftUnset_IsStoredAndReadBack()
        {
            var tile = new NotificationTileData { NotificationType = EnumNotificationType.Comment, NotificationNum = 3, BigMessage = "Nice list" };
            var stream = new MemoryStream();
            new BinaryWriter(stream).WriteGeneric(tile, BaseResultV3.CurrentSchemaVersion);
            stream.Position = 0;

            NotificationTileData read = new BinaryReader(stream).ReadGeneric<NotificationTileData>(BaseResultV3.CurrentSchemaVersion);

            Assert.Equal(3, read.NotificationNum);
            Assert.Equal("Nice list", read.BigMessage);
        }

        [Fact]
        public void Agent_AsksNothingAgain_WithinTwoHoursOfAFeaturedRefresh()
        {
            RunAgent(o => Stored("tileData.bin"));
            RunAgent(o => o.Contains("[tile] Update"));
            int asked = server.Requests.Count;

            string output = host.Execute("agent ScheduledAgent") + string.Concat(Enumerable.Range(0, 20).Select(i => host.Execute("show")));

            Assert.Equal(asked, server.Requests.Count);
            Assert.DoesNotContain("[tile]", output);
        }
    }
}
