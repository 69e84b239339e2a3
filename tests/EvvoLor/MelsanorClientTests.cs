using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using EvvoLor;
using EvvoLor.DataModel;
using MelsanorServer;
using Xunit;

namespace Tests.EvvoLor
{
    [Collection("PhoneHost")]
    public class MelsanorClientTests : IDisposable
    {
        private readonly string dataFile = Path.GetTempFileName();
        private readonly SyncServer server;

        public MelsanorClientTests()
        {
            DispatcherLoop.Current.AttachToCurrentThread();
            server = new SyncServer(dataFile);
            Environment.SetEnvironmentVariable("EVVOLOR_SERVICE_URL", server.Address.ToString());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVVOLOR_SERVICE_URL", null);
            server.Dispose();
            File.Delete(dataFile);
        }

        internal static T Wait<T>(Func<T> result) where T : class
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (result() == null && DateTime.UtcNow < until)
            {
                DispatcherLoop.Current.Pump();
                System.Threading.Thread.Sleep(10);
            }
            return result();
        }

        private static MelsanorClient SignedIn(string user)
        {
            return new MelsanorClient(MelsanorEnvironment.ExternalProductionEnvironment) { UserId = user, BearerToken = "token" };
        }

        [Fact]
        public void Synchronize_SendsLocalPlacesToTheServiceAndBringsAnotherDevicesPlaces()
        {
            string user = Guid.NewGuid().ToString("N");
            var phone = SignedIn(user);
            MelsanorResponse<FavoritePlace> registered = null;
            phone.Register(new FavoritePlace { name = "Home" }, r => registered = r, OperationScope.LocalScope);
            Assert.Equal(MelsanorResponseStatus.Completed, registered.Status);
            Assert.True(registered.Data.localId > 0);

            MelsanorSynchronizeResponse<FavoritePlace> first = null;
            phone.Synchronize<FavoritePlace>(r => first = r);
            Assert.Equal(MelsanorResponseStatus.Completed, Wait(() => first).Status);
            var stored = Wait(() => server.Objects(user, "favoritePlace").Count == 1 ? server.Objects(user, "favoritePlace") : null);
            Assert.Equal("Home", (string)stored[0]["name"]);
            Wait(() => phone.LocalMelsanorObject<FavoritePlace>(registered.Data.localId).id);
            Assert.False(phone.LocalMelsanorObject<FavoritePlace>(registered.Data.localId).locallyModified);

            long recorded = (long)Wait(() => server.Objects(user, "favoritesUser").Count == 1 ? server.Objects(user, "favoritesUser") : null)[0]["lastModified"];

            // Another device of the user adds a place; the next sync brings it as new.
            var other = SignedIn(user);
            MelsanorResponse<FavoritePlace> remote = null;
            other.Register(new FavoritePlace { name = "Work" }, r => remote = r, OperationScope.RemoteScope);
            Assert.Equal(MelsanorResponseStatus.Completed, Wait(() => remote).Status);

            MelsanorSynchronizeResponse<FavoritePlace> second = null;
            phone.Synchronize<FavoritePlace>(r => second = r);
            Assert.Equal(new[] { "Work" }, Wait(() => second).New.Select(p => p.name));
            // Each sync records its time at the service; the test waits for it so that no request outlives the service.
            Assert.NotNull(Wait(() => (long)server.Objects(user, "favoritesUser")[0]["lastModified"] != recorded ? "" : null));
        }
    }
}
