using System;
using System.IO.IsolatedStorage;
using Xunit;

namespace Tests.Silverlight
{
    public class IsolatedStorageSettingsTests
    {
        [Fact]
        public void SavedSettingsAreReadBackAfterReload()
        {
            string key = "tests.silverlight." + Guid.NewGuid().ToString("N");
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            settings[key] = new DateTime(2013, 5, 1, 8, 30, 0);
            settings[key + ".count"] = 3;
            settings.Save();

            IsolatedStorageSettings.Reload();
            IsolatedStorageSettings reloaded = IsolatedStorageSettings.ApplicationSettings;
            Assert.NotSame(settings, reloaded);
            DateTime when;
            Assert.True(reloaded.TryGetValue(key, out when));
            Assert.Equal(new DateTime(2013, 5, 1, 8, 30, 0), when);
            Assert.Equal(3, reloaded[key + ".count"]);

            reloaded.Remove(key);
            reloaded.Remove(key + ".count");
            reloaded.Save();
        }
    }
}
