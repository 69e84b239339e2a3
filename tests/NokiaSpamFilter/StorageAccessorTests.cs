using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nokia.SpamFilter;
using Nokia.SpamFilter.DataAccess;
using Xunit;

namespace Tests.NokiaSpamFilter
{
    /// <summary>The spam filter's lists, logs and settings in the phone's shared spam-filter folder.</summary>
    [Collection("PhoneHost")]
    public class StorageAccessorTests : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), "spamfilter-" + Guid.NewGuid().ToString("N"));
        private readonly string cwd = Directory.GetCurrentDirectory();

        public StorageAccessorTests()
        {
            Directory.CreateDirectory(data);
            Directory.SetCurrentDirectory(data);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_SIM", null);
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(data, true);
        }

        private static string Ticks(int minute)
        {
            return new DateTime(2014, 5, 6, 7, minute, 9, 10).Ticks.ToString();
        }

        [Fact]
        public void ListsAndLogs_AreWrittenAndReadBack()
        {
            StorageAccessor storage = new StorageAccessor();
            Assert.True(storage.AddBlacklist(new List<BlacklistItem> { new BlacklistItem { PhoneNumber = "139-1234-5678" }, new BlacklistItem { PhoneNumber = "13912345678" },
                new BlacklistItem { PhoneNumber = "+86 137 0000 0000" } }));
            Assert.True(storage.AddAllowlist(new List<AllowListItem> { new AllowListItem { PhoneNumber = "13811112222" } }));
            storage.RemoveBlacklist(new List<BlacklistItem> { new BlacklistItem { PhoneNumber = "8613700000000" } });
            Assert.Equal(new[] { "13912345678" }, storage.GetAllBlacklist().Select(b => b.PhoneNumber));
            Assert.Equal(new[] { "13811112222" }, storage.GetAllAllowlist().Select(a => a.PhoneNumber));
            Assert.True(storage.InBlacklist("139 1234 5678"));

            Assert.True(storage.AddBlockedCall(new Call { DateTime = Ticks(1), PhoneNumber = "13912345678", Type = Call.PhoneNumberType.Normal }));
            Assert.True(storage.AddBlockedCall(new Call { DateTime = Ticks(2), PhoneNumber = "private", Type = Call.PhoneNumberType.Private }));
            Assert.True(storage.AddBlockedMessage(new Message { DateTime = Ticks(3), PhoneNumber = "+86 139 1234 5678", Content = "win a prize" }));
            Assert.True(storage.PrepareToReadBlockedCall());
            Assert.True(storage.PrepareToReadBlockedMessage());
            IList<Call> calls = storage.GetAllBlockedCalls();
            Assert.Equal(new[] { "13912345678 Normal bl " + Ticks(1), "private Private bl " + Ticks(2) }, calls.Select(c => c.PhoneNumber + " " + c.Type + " " + c.BlockedBy + " " + c.DateTime));
            Message message = storage.GetAllBlockedMessages().Single();
            Assert.Equal("8613912345678 win a prize false", message.PhoneNumber + " " + message.Content + " " + message.HasBeenRead);

            // The log is kept: another accessor reads it again, and removes a call by its id.
            StorageAccessor again = new StorageAccessor();
            again.SetBlockedMessageToRead(again.GetAllBlockedMessages());
            Assert.Equal("true", again.GetAllBlockedMessages().Single().HasBeenRead);
            again.RemoveBlockedCall(new List<Call> { calls[0] });
            Assert.Equal(new[] { "private" }, again.GetAllBlockedCalls().Select(c => c.PhoneNumber));
        }

        [Fact]
        public void UnreadableCallLog_IsStartedAfresh_WithTheNewCalls()
        {
            StorageAccessor storage = new StorageAccessor();
            Assert.True(storage.AddBlockedCall(new Call { DateTime = Ticks(1), PhoneNumber = "13912345678", Type = Call.PhoneNumberType.Normal }));
            Assert.True(storage.PrepareToReadBlockedCall());
            Assert.Single(storage.GetAllBlockedCalls());
            File.WriteAllText(Path.Combine(data, "Data", "SharedData", "OEM", "Public", "SpamFilter", "blockedcall.xml"), "<BlockedCall totalItemsCount=\"1\"");

            Assert.True(storage.AddBlockedCall(new Call { DateTime = Ticks(2), PhoneNumber = "13812345678", Type = Call.PhoneNumberType.Normal }));
            Assert.True(storage.PrepareToReadBlockedCall());
            Assert.Equal(new[] { "13812345678" }, storage.GetAllBlockedCalls().Select(c => c.PhoneNumber));
        }

        [Fact]
        public void MessageBlockedReason_OnTheChinaVariant_IsTheBlockListOnlyWhenItsFilterIsOnAndHoldsTheNumber()
        {
            StorageAccessorEngine engine = new StorageAccessorEngine();
            Assert.True(engine.Construct());
            engine.AddBlacklist(new Blacklist(new List<BlacklistItem> { new BlacklistItem { PhoneNumber = "13912345678" } }));
            Assert.Equal("bl", engine.MessageBlockedReason("+8613912345678", null));

            Environment.SetEnvironmentVariable("PHONE_SIM", "460,00,1234567890");
            Assert.Equal("ky", engine.MessageBlockedReason("+8613912345678", null));
            engine.SetSettingValue(new Setting { SettingName = Setting.SettingItem.EnableBlacklistFilter, SettingValue = "True" });
            Assert.Equal("bl", engine.MessageBlockedReason("+8613912345678", null));
            Assert.Equal("bl", engine.MessageBlockedReason("13812345678", null)); // its last seven digits are the listed number's
            Assert.Equal("ky", engine.MessageBlockedReason("13812340000", null));
            Assert.Equal("ky", engine.MessageBlockedReason("private", null));
            // Setting one value keeps the others.
            engine.SetSettingValue(new Setting { SettingName = Setting.SettingItem.EnablePrivateFilter, SettingValue = "true" });
            Assert.Equal("bl", engine.MessageBlockedReason("private", null));
            Assert.Equal("True", engine.GetSettingValue(Setting.SettingItem.EnableBlacklistFilter));
            Assert.Equal("False", engine.GetSettingValue(Setting.SettingItem.EnableKeywordsFilter));
        }
    }
}
