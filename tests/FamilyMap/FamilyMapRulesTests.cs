using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using DALVERO;
using LLDataManager;
using PhoneHost;
using Xunit;
using static Tests.FamilyMap.FamilyMapApp;

namespace Tests.FamilyMap
{
    /// <summary>The rules the locator's jobs rest on: signing in again when the session has expired, the locate
    /// time-out, the account's time zone with daylight saving time, and how a located place is written.</summary>
    [Collection("PhoneHost")]
    public class FamilyMapRulesTests
    {
        private static bool Wait(Func<bool> done)
        {
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !done() && DateTime.UtcNow < end; Thread.Sleep(50))
                DispatcherLoop.Current.Pump();
            return done();
        }

        [Fact]
        public void ExpiredSession_SignsInAgainAndRetries_ButGivesUpAfterFourRefusedSignIns()
        {
            SignIn("4255550600", "secret1");
            byte[] before = AccountManager.Instance.sessionToken.sessionId;
            int loaded = 0;
            LandmarkManager.Instance.successCallbackWithObject += places => loaded++;
            Server.ForgetSessions();
            LandmarkManager.Instance.GetLandmarks();
            Assert.True(Wait(() => loaded == 1));
            Assert.NotEqual(before, AccountManager.Instance.sessionToken.sessionId);

            // The password changes on the service behind the app's back: the automatic sign-ins are refused.
            bool changed = false, gaveUp = false;
            AccountManager.Instance.aSuccessCallback += () => changed = true;
            AccountManager.Instance.ChangePassword("secret1", "secret9");
            Assert.True(Wait(() => changed));
            AccountManager.Instance.reloginThreeAttempt += () => gaveUp = true;
            Server.ForgetSessions();
            LandmarkManager.Instance.GetLandmarks();
            Assert.True(Wait(() => gaveUp));
            Assert.Equal(1, loaded);
        }

        [Fact]
        public void LocateTimeOut_EndsAPendingLocate_ButNotOneAlreadyAnswered()
        {
            Host host = SignIn("4255550100", "anna123");
            Until(host, "\"Ben | locate now");
            long timedOut = 0;
            AssetsLocatingManager.Instance.failedTimeOutCallback += id => timedOut = id;
            AssetsLocatingManager.Instance.LocateAsset(11);
            Assert.True(Wait(() => AssetsLocatingManager.Instance.GetLocatingJobStatus(11) == TLocatedStatus.BEING_LOCATED));

            AssetsLocatingManager.Instance.AddLocatingTOInfo(new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) }, 11);
            DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(6));
            Thread.Sleep(1100);
            DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(11));
            Assert.True(Wait(() => timedOut == 11));
            Assert.Equal(TLocatedStatus.NOT_FOUND, AssetsLocatingManager.Instance.GetLocatingJobStatus(11));
            AssetsLocatingManager.Instance.LocatingTimeOutHelper.RemoveTOInforForAssetId(11);

            AssetsLocatingManager.Instance.LocateAsset(11);
            Thread.Sleep(1100);
            DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(11));
            Assert.True(Wait(() => AssetsLocatingManager.Instance.GetLocatingJobStatus(11) == TLocatedStatus.HAS_LOCATED));
            AssetsLocatingManager.Instance.AddLocatingTOInfo(new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) }, 11);
            DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(6));
            Assert.Equal(TLocatedStatus.HAS_LOCATED, AssetsLocatingManager.Instance.GetLocatingJobStatus(11));
        }

        [Fact]
        public void ConvertTime_GivesTheAccountsZone_WithDaylightSavingFromItsFirstToItsLastDay()
        {
            global::FamilyMap.App app = (global::FamilyMap.App)Start().App;
            Func<string, DateTime, DateTime> local = (zone, utc) =>
            {
                AccountManager.Instance.Timezone = zone;
                return app.ConvertTime(DateTime.SpecifyKind(utc, DateTimeKind.Utc));
            };
            Assert.Equal(new DateTime(2014, 7, 1, 12, 0, 0), local("US/Eastern", new DateTime(2014, 7, 1, 16, 0, 0)));
            Assert.Equal(new DateTime(2014, 1, 15, 8, 0, 0), local("US/Pacific", new DateTime(2014, 1, 15, 16, 0, 0)));
            // 2014's daylight saving days are March 9 to November 2, both counted, in the zone's standard time.
            Assert.Equal(new DateTime(2014, 3, 8, 23, 0, 0), local("US/Eastern", new DateTime(2014, 3, 9, 4, 0, 0)));
            Assert.Equal(new DateTime(2014, 3, 9, 1, 0, 0), local("US/Eastern", new DateTime(2014, 3, 9, 5, 0, 0)));
            Assert.Equal(new DateTime(2014, 11, 2, 23, 0, 0), local("US/Central", new DateTime(2014, 11, 3, 4, 0, 0)));
            Assert.Equal(new DateTime(2014, 11, 3, 0, 0, 0), local("US/Central", new DateTime(2014, 11, 3, 6, 0, 0)));
            // Hawaii keeps its time all year; a zone it does not know is UTC.
            Assert.Equal(new DateTime(2014, 7, 1, 6, 0, 0), local("US/Hawaii", new DateTime(2014, 7, 1, 16, 0, 0)));
            Assert.Equal(new DateTime(2014, 7, 1, 16, 0, 0), local("Europe/Paris", new DateTime(2014, 7, 1, 16, 0, 0)));
        }

        [Fact]
        public void LocatedAddress_IsWrittenFromTheKnownParts_AndASavedPlaceNearbyIsNamedInstead()
        {
            SignIn("4255550100", "anna123");
            Func<string, string, TLocateData> at = (street, city) => new TLocateData
            {
                longLat = new TLongLat { latitude = 37871600, longitude = -122272700 },
                accuracy = new TAccuracy { majorRadius = 40 },
                reverseGeocodedAddress = new TAddress { streetaddr = street, city = city, state = "CA", zipcode = "94704" },
            };
            HistoryManager history = HistoryManager.Instance;
            Assert.Equal("2200 Shattuck Ave\nBerkeley, CA 94704", history.FormatAddress(at("2200 Shattuck Ave", "Berkeley")));
            Assert.Equal("2200 Shattuck Ave\nCA 94704", history.FormatAddress(at("2200 Shattuck Ave", null)));
            Assert.Equal("Berkeley, CA 94704", history.FormatAddress(at(null, "Berkeley")));
            Assert.Equal("unknown address", history.FormatAddress(at(null, null)));
            Assert.Equal("was within 40 yards of 2200 Shattuck Ave, Berkeley, CA 94704",
                history.FormatAddressForMessageBoard(new TLocateJobSuccess { result = at("2200 Shattuck Ave", "Berkeley") }));

            Assert.True(Wait(() => LandmarkManager.Instance.Landmarks.Count == 1));
            Assert.Equal("2200 Shattuck Ave\nBerkeley, CA", history.GetLocateDescription(at("2200 Shattuck Ave", "Berkeley")));
            TLocateData home = at("5959 Shellmound St", "Emeryville");
            home.longLat = new TLongLat { latitude = 37834700, longitude = -122291900 };
            Assert.Equal("Home", history.GetLocateDescription(home));
        }

        [Fact]
        public void EveryMembersHistory_ReachesTheCallback_EachWithItsOwnDays()
        {
            SignIn("4255550100", "anna123");
            Assert.True(Wait(() => AssetsManager.Instance.GetItemViewModelByID(11) != null && AssetsManager.Instance.GetItemViewModelByID(12) != null));
            HistoryManager history = HistoryManager.Instance;
            var days = new Dictionary<long, List<HistoryViewModel>>();
            history.successCallbackWithID = (result, id) => days[id] = (List<HistoryViewModel>)result;
            var located = new TLocationEventSuccess
            {
                assetId = 11, assetName = "Ben", DateRecorded = DateTime.Now.AddMinutes(-1),
                result = new TLocateData { longLat = new TLongLat { latitude = 37834700, longitude = -122291900 }, accuracy = new TAccuracy { majorRadius = 30 } },
            };

            typeof(HistoryManager).GetMethod("GetAllHistoryResult", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(history, new object[] { null, new List<TLocationEventSuccess> { located } });

            Assert.Equal(new long[] { 11, 12 }, days.Keys.Where(id => id == 11 || id == 12).OrderBy(id => id));
            Assert.Equal(1, days[11][0].Items.Count);
            Assert.Equal(7, days[12].Count);
            Assert.All(days[12], day => Assert.Empty(day.Items));
        }
    }
}
