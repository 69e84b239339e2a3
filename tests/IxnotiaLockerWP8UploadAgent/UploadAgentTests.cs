using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.WP8.Common;
using LockerServer;
using PhoneHost;
using Tests.IxnotiaLockerApi;
using Xunit;

namespace Tests.IxnotiaLockerWP8UploadAgent
{
    [Collection("PhoneHost")]
    public class UploadAgentTests : IDisposable
    {
        private readonly string phone = Path.Combine(Path.GetTempPath(), "locker-agent-" + Guid.NewGuid().ToString("N"));
        private readonly string appData = Environment.GetEnvironmentVariable("PHONE_APPDATA");

        public UploadAgentTests()
        {
            Environment.SetEnvironmentVariable("PHONE_APPDATA", phone);
            Directory.CreateDirectory(CameraRoll);
        }

        private string CameraRoll
        {
            get { return Path.Combine(phone, "Pictures", "Camera Roll"); }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_APPDATA", appData);
            Directory.Delete(phone, true);
        }

        /// <summary>Signs the user in afresh (no queue, no checks of earlier runs) with camera-roll uploads on.</summary>
        private static async Task SignIn(LockerService server, string user)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (var file in new[] { "/Transfers." + user + ".xml", "/lastForcedUpgradeCheck." + user + ".txt", "/uploadProgressTimeStampPlaceholder." + user + ".txt", "Cookies.Transfers.xml" })
                    if (store.FileExists(file)) store.DeleteFile(file);
            await Locker.SignIn(server, user);
            UserSettings.EasyUploadEnabled = true;
        }

        /// <summary>Runs `agent ScheduledAgent` and gives the agents' log once the run is over.</summary>
        private static string RunAgent()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateFile(TransferAgent.LogFileName).Dispose();
            TransferAgent.LogFileExists = true;
            Host host = new Host();
            host.Start("Ixnotia.Locker.WP8.UploadAgent");
            Assert.Contains("agent Ixnotia.Locker.WP8.UploadAgent.ScheduledAgent.OnInvoke", host.Execute("agent ScheduledAgent"));
            string log = "", seen = null;
            for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end && !(log == seen && Regex.IsMatch(log, "ExecuteCore - DONE|ExecuteCore: ABORT")); Thread.Sleep(500))
            {
                seen = log;
                host.Execute("show");
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var reader = new StreamReader(store.OpenFile(TransferAgent.LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    log = reader.ReadToEnd();
            }
            return log;
        }

        [Fact]
        public async Task PeriodicAgent_UploadsTheNewCameraRollPhotos_InChunks()
        {
            using (var server = new LockerService(Locker.Data("agent1")))
            {
                await SignIn(server, "agent1");
                var big = Enumerable.Range(0, 600 * 1024).Select(i => (byte)(i % 251)).ToArray();
                File.WriteAllBytes(Path.Combine(CameraRoll, "WP_20240101_001.jpg"), big);
                File.WriteAllBytes(Path.Combine(CameraRoll, "WP_20240101_002.png"), new byte[] { 1, 2, 3 });
                File.WriteAllText(Path.Combine(CameraRoll, "readme.txt"), "not a photo");

                var log = RunAgent();

                var files = server.Files("agent1");
                Assert.True(files.Any(f => f.Name == "WP_20240101_001.jpg"), log + string.Join("\n", server.Requests));
                Assert.Equal(big, Convert.FromBase64String(files.Single(f => f.Name == "WP_20240101_001.jpg").Content));
                Assert.Equal(new byte[] { 1, 2, 3 }, Convert.FromBase64String(files.Single(f => f.Name == "WP_20240101_002.png").Content));
                Assert.DoesNotContain(files, f => f.Name == "readme.txt");
                // 512 KB a chunk: the big photo goes in two, the second from where the first ended.
                Assert.Equal(3, server.Requests.Count(r => r.StartsWith("PUT /data/1_0_0/upload_partial/")));
                Assert.Contains("Periodic: ", log);

                // A second run finds nothing new.
                RunAgent();
                Assert.Equal(3, server.Files("agent1").Count);
            }
        }

        [Fact]
        public async Task Agent_BelowTheServersMinimumVersion_StopsBeforeAnyUpload()
        {
            using (var server = new LockerService(Locker.Data("agent2", minimumVersion: "99999")))
            {
                await SignIn(server, "agent2");
                File.WriteAllBytes(Path.Combine(CameraRoll, "WP_20240101_003.jpg"), new byte[] { 4, 5, 6 });

                var log = RunAgent();

                Assert.Contains("A forced upgrade is required", log);
                Assert.Contains("Aborting background agent.", log);
                Assert.Contains("GET /app/properties 200", server.Requests);
                Assert.DoesNotContain(server.Requests, r => r.Contains("upload"));
                Assert.Single(server.Files("agent2"));

                // The agent that aborted is off until its app schedules it again: the next run of the day does not start.
                Host host = new Host();
                host.Start("Ixnotia.Locker.WP8.UploadAgent");
                Assert.Contains("is off", host.Execute("agent ScheduledAgent"));
            }
        }

        [Fact]
        public async Task Agent_AQueuedPhotoThatIsGone_IsMarkedNotFound_AndTheRunEnds()
        {
            using (var server = new LockerService(Locker.Data("agent4")))
            {
                await SignIn(server, "agent4");
                var gone = Path.Combine(CameraRoll, "WP_20240101_005.jpg");
                TransfersDataContext.Using(2000, context =>
                {
                    TransferAgent.AddUploadItem(context, new UploadItem { Path = gone, Total = 3, DateCreated = DateTimeOffset.Now }, Guid.NewGuid(), null);
                    context.SubmitChanges();
                });

                var log = RunAgent();

                Assert.Contains("ExecuteCore - DONE", log);
                Assert.Single(Regex.Matches(log, "UploadItem: FileNotFound WP_20240101_005.jpg"));
                TransfersDataContext.Using(2000, context => Assert.Equal("FileNotFound", context.UploadItems.Single().Error));
            }
        }

        [Fact]
        public async Task Agent_PastTheQuota_ParksTheUpload()
        {
            using (var server = new LockerService(Locker.Data("agent3", quota: 100)))
            {
                await SignIn(server, "agent3");
                File.WriteAllBytes(Path.Combine(CameraRoll, "WP_20240101_004.jpg"), new byte[200]);

                RunAgent();

                Assert.Contains("POST /data/1_0_0/upload_partial/WP_20240101_004.jpg 507", server.Requests);
                Assert.Single(server.Files("agent3"));
                TransfersDataContext.Using(2000, context =>
                {
                    var parked = context.UploadItems.Single();
                    Assert.StartsWith("125: ", parked.Error);
                    Assert.Equal(0UL, parked.Transferred);
                });
            }
        }
    }
}
