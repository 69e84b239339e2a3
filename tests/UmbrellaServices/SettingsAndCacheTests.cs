using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using velneNex.Umbrella.Phone.Utilities;
using velneNex.Umbrella.Services.Contract.Settings;
using velneNex.Umbrella.Services.Settings;
using velneNex.Umbrella.Web.Cache;
using Xunit;

namespace Tests.UmbrellaServices
{
    public class SettingsAndCacheTests
    {
        [Fact]
        public void Settings_AreKeptAcrossARestart_AndAMissingOneTakesItsDefault()
        {
            using (var provider = new IsolatedStorageSettingProvider(Scheduler.Immediate, Scheduler.Immediate))
            {
                ISettingsService<string> settings = new SettingsService<string>(provider, Scheduler.Immediate);
                settings.SetValue("Quality", "HD").Wait();
            }
            IsolatedStorageSettings.Reload();

            using (var provider = new IsolatedStorageSettingProvider(Scheduler.Immediate, Scheduler.Immediate))
            {
                ISettingsService<string> settings = new SettingsService<string>(provider, Scheduler.Immediate);
                Assert.Equal("HD", settings.GetValue<string>("Quality").Take(1).Wait());
                Assert.Equal(3, settings.GetValue("Retries" + Guid.NewGuid(), () => 3).Take(1).Wait());
            }
        }

        [Fact]
        public void HashedCache_GivesBackWhatWasWritten_UntilItExpires()
        {
            var cache = new HashedIsoStoreCache(new IsolatedStorageService(), Scheduler.Immediate, false);
            var key = "http://example.org/thumb/" + Guid.NewGuid();
            cache.WriteStream(key, new MemoryStream(Encoding.UTF8.GetBytes("pixels")), TimeSpan.FromMilliseconds(1));

            var item = cache.GetStream(key);
            Assert.Equal("pixels", new StreamReader(item.Value).ReadToEnd());
            Assert.Null(cache.GetStream(key + "/other"));

            System.Threading.Thread.Sleep(20);
            cache.ScavengeEntries().Wait();
            Assert.Null(cache.GetStream(key));
        }

        [Fact]
        public void MemoryCache_GivesBackALiveItem_AndForgetsARemovedOne()
        {
            var cache = new WeakReferenceMemoryCache(Scheduler.Immediate, Scheduler.Immediate, Scheduler.Immediate, TimeSpan.FromMinutes(1));
            var video = new object[] { "video" };
            cache.AddItem("v1", video, TimeSpan.FromMinutes(1));

            Assert.Same(video, cache.GetItem<object[]>("v1").Wait().Value);
            cache.RemoveItemAsync("v1").Wait();
            Assert.Null(cache.GetItem<object[]>("v1").SingleOrDefaultAsync().Wait());
            GC.KeepAlive(video);
        }
    }
}
