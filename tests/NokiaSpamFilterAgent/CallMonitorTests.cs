using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Nokia.SpamFilter;
using Nokia.SpamFilter.Agent;
using Nokia.SpamFilter.DataAccess;
using Nokia.SpamFilter.FilterEnginePrt;
using PhoneHostRuntime;
using Windows.Phone.PersonalInformation;
using Xunit;

namespace Tests.NokiaSpamFilterAgent
{
    /// <summary>The spam filter's call monitor as its agent runs it: 8.0's temporary contacts, 8.1's call annotation.</summary>
    [Collection("PhoneHost")]
    public class CallMonitorTests : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), "spamfilter-" + Guid.NewGuid().ToString("N"));
        private readonly string cwd = Directory.GetCurrentDirectory();

        public CallMonitorTests()
        {
            Directory.CreateDirectory(data);
            Directory.SetCurrentDirectory(data);
            File.WriteAllText("calls.txt", "1|+8613812345678|incoming\n1|+8613812345678|disconnected\n2|13912345678|incoming\n2|13912345678|disconnected\n");
            File.WriteAllText("origins.txt", "1381234|北京|中国移动\n1391234|上海|中国移动\n");
            Set("PHONE_CALLS", Path.Combine(data, "calls.txt"));
            Set("PHONE_NUMBER_ORIGINS", Path.Combine(data, "origins.txt"));
            Set("PHONE_SIM", "460,00,1234567890");
            Set("PHONE_OS_VERSION", "8.0.10521.0");
            PhoneOS.Apply();
            HostRecords.Clear();
        }

        public void Dispose()
        {
            foreach (string name in new[] { "PHONE_CALLS", "PHONE_NUMBER_ORIGINS", "PHONE_SIM", "PHONE_OS_VERSION", "PHONE_FIRMWARE", "PHONE_CALL_LOOKUP" }) Set(name, null);
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(data, true);
        }

        private static void Set(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value);
        }

        private static bool Until(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(15)) Thread.Sleep(100);
            return done();
        }

        private static string[] TempContacts()
        {
            ContactStore store = ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadOnly, ContactStoreApplicationAccessMode.LimitedReadOnly).AsTask().Result;
            return store.CreateContactQuery().GetContactsAsync().AsTask().Result.Select(c => c.DisplayName).Where(n => n.StartsWith("来自")).ToArray();
        }

        [Fact]
        public void IncomingCalls_ABlockedNumberGetsNoOrigin_AnAllowedOneShowsItsOriginUntilTheCallEnds()
        {
            Set("PHONE_FIRMWARE", "02540.00019.1326.0001");
            StorageAccessor storage = new StorageAccessor();
            storage.AddBlacklist(new[] { new BlacklistItem { PhoneNumber = "139-1234-5678" } }.ToList());
            IPhoneCallExtension extension = PhoneCallExtensionCreator.CreatePhoneCallExtensionInstance();
            extension.IsChinaVariant = SpamFilterFeatureManager.IsChinaVariant();
            extension.IsPhoneNumberBlocked += number => storage.InBlacklist(number);
            extension.EnsureIntializingFilterEngine += () => FilterEngine.Instance() != null;
            Assert.True(extension.CheckIfMonitorNeeded());
            extension.Initialize();
            try
            {
                Assert.True(Until(() => HostRecords.All.Contains("call: 2 disconnected 13912345678")), string.Join("\n", HostRecords.All));
                Assert.Contains("call: 1 incoming +8613812345678 shows \"来自 北京 中国移动\"", HostRecords.All);
                Assert.Contains("call: 2 incoming 13912345678 shows \"13912345678\"", HostRecords.All);
                // The allowed caller's temporary contact is deleted once the call has ended.
                Assert.True(Until(() => TempContacts().Length == 0), string.Join(", ", TempContacts()));
            }
            finally
            {
                extension.Dispose();
            }
        }

        [Fact]
        public void OnWp81OutsideChina_TheCallLookupAnnotatesAnAllowedNumber_AndNotABlockedOne()
        {
            Set("PHONE_OS_VERSION", "8.10.14219.0");
            PhoneOS.Apply();
            Set("PHONE_SIM", null);
            File.WriteAllText("lookup.txt", "+8613812345678|Contoso Pizza\n13912345678|Spam Caller\n");
            Set("PHONE_CALL_LOOKUP", Path.Combine(data, "lookup.txt"));
            IPhoneCallExtension extension = PhoneCallExtensionCreator.CreatePhoneCallExtensionInstance();
            extension.IsChinaVariant = false;
            extension.IsPhoneNumberBlocked += number => number == "13912345678";
            Assert.True(extension.CheckIfMonitorNeeded());
            extension.Initialize();
            try
            {
                Assert.True(Until(() => HostRecords.All.Contains("call: 2 disconnected 13912345678")), string.Join("\n", HostRecords.All));
                Assert.Contains("call: 1 incoming +8613812345678 shows \"+8613812345678 Contoso Pizza\"", HostRecords.All);
                Assert.Contains("call: 2 incoming 13912345678 shows \"13912345678\"", HostRecords.All);
            }
            finally
            {
                // Disposing stops the monitor; the annotation is stopped by the class's own StopMonitor.
                extension.GetType().GetMethod("StopMonitor").Invoke(extension, null);
                extension.Dispose();
            }
        }

        [Theory]
        [InlineData("02540.00019.1326.0001", true)]
        [InlineData("02540.00019.1325.0001", false)]
        [InlineData("02540.00019.1326", false)]
        [InlineData("02540.00019.week.0001", false)]
        public void CheckIfMonitorNeeded_OnlyForTheChinaVariantFromFirmwareWeek1326(string firmware, bool needed)
        {
            Set("PHONE_FIRMWARE", firmware);
            IPhoneCallExtension extension = PhoneCallExtensionCreator.CreatePhoneCallExtensionInstance();
            extension.IsChinaVariant = true;
            Assert.Equal(needed, extension.CheckIfMonitorNeeded());
            extension.IsChinaVariant = false;
            Assert.False(extension.CheckIfMonitorNeeded());
        }
    }
}
