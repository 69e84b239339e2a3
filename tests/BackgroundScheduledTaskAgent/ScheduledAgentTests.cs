using System;
using System.Device.Location;
using System.IO;
using System.Threading;
using Alrovia.Foundation.Primitives;
using Alrovia.Service;
using BackgroundScheduledTaskAgent;
using com.alrovia.framework.protocol;
using EtaServer;
using PhoneHost;
using Xunit;

namespace Tests.BackgroundScheduledTaskAgent
{
    [Collection("PhoneHost")]
    public class ScheduledAgentTests : IDisposable
    {
        private const string ETADataFile = "backgroundetadata.bin";
        private const string Reset = "[tile] Update / FlipTileData Title=Ixnotia Navigator Count=0 BackgroundImage=/Assets/Tiles/FlipCycleTileMedium.png";

        // The phone stands at 60.1699,24.9384 (the stand-in's position): home is 16 km away, work 6 km.
        private static readonly GeoCoordinate Home = new GeoCoordinate(60.2055, 24.6559);
        private static readonly GeoCoordinate Work = new GeoCoordinate(60.1841, 24.8301);

        public ScheduledAgentTests()
        {
            // The user's profile as the app stores it: its program names the tile.
            MemoryStream profile = new MemoryStream();
            ProtoBuf.Serializer.Serialize(profile, new ProtoUserProfile { programCode = "ATTNAVPROG" });
            StorageFolders.Service.SaveFile<Stream>(profile, BackgroundTileHelper.UserProfileFile);
        }

        public void Dispose()
        {
            StorageFolders.Service.RemoveStoragedFile(BackgroundTileHelper.UserProfileFile);
            StorageFolders.Service.RemoveStoragedFile(ETADataFile);
        }

        private static void Save(Uri service, GeoCoordinate home, GeoCoordinate work)
        {
            BackgroundETAParameters.SaveFile(new BackgroundETAParameters
            {
                HomeAddress = home == null ? null : new POI { Address = new Address { Location = home } },
                WorkAddress = work == null ? null : new POI { Address = new Address { Location = work } },
                ETAServiceUri = service.ToString()
            });
        }

        private static string RunAgent(string until)
        {
            Host host = new Host();
            host.Start("BackgroundScheduledTaskAgent");
            string output = host.Execute("agent ScheduledAgent");
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end && !output.Contains(until);)
            {
                Thread.Sleep(50);
                output += host.Execute("show");
            }
            return output;
        }

        [Fact]
        public void Agent_ShowsTheTimesToHomeAndWorkOnTheTile()
        {
            using (EtaService server = new EtaService())
            {
                Save(server.Address, Home, Work);
                string output = RunAgent("[tile]");
                Assert.Contains("[tile] Update / FlipTileData Title=Ixnotia Navigator BackTitle=Ixnotia Navigator BackBackgroundImage=/Assets/Tiles/Medium.png BackContent=Home\r\n00:20\r\nWork\r\n00:08", output);
                Assert.Contains("WideBackContent=Home: 00:20\r\nWork: 00:08", output);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Agent_ResetsTheTile_WhenTheServiceRefusesOrIsNotThere(bool refuses)
        {
            using (EtaService server = new EtaService())
            {
                // The service refuses a place off the globe; a service that has stopped gives no answer at all.
                Save(server.Address, refuses ? new GeoCoordinate { Latitude = 95, Longitude = 24.9 } : Home, null);
                if (!refuses) server.Dispose();
                Assert.Contains(Reset, RunAgent(Reset));
            }
        }

        [Fact]
        public void Agent_AtHome_ResetsTheTileWithoutAskingTheService()
        {
            using (EtaService server = new EtaService())
            {
                int asked = 0;
                server.Answered += line => Interlocked.Increment(ref asked);
                // 200 m from the phone: within 1000 ft is here.
                Save(server.Address, new GeoCoordinate(60.1717, 24.9384), null);
                Assert.Contains(Reset, RunAgent(Reset));
                Assert.Equal(0, asked);
            }
        }

        [Theory]
        [InlineData(0, "00:00")]
        [InlineData(61, "00:02")]
        [InlineData(3599, "01:00")]
        public void FormatETA_RoundsUpToTheMinute(long seconds, string text)
        {
            Assert.Equal(text, BackgroundTileHelper.FormatETA(seconds));
        }

        [Fact]
        public void ProtoBufUtility_ReadsTheBlocksItWrites_AndNoPayloadPastTheEnd()
        {
            MemoryStream payload = new MemoryStream();
            payload.Write(new byte[] { 1, 2, 3 });
            byte[] block = ProtoBufUtility.Serialize("GET_ETA", payload);
            int offset = 0;
            Assert.Equal("GET_ETA", ProtoBufUtility.GetActionId(block, ref offset));
            Assert.Equal(new byte[] { 1, 2, 3 }, ProtoBufUtility.GetProtoData(block, ref offset));

            offset = 0;
            ProtoBufUtility.GetActionId(block, ref offset);
            Assert.Null(ProtoBufUtility.GetProtoData(block[..^1], ref offset));
        }
    }
}
