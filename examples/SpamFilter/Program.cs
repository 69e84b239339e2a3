// The spam filter as its app and agent use the call monitor (079) and the data library (080), on the phone's shared
// spam-filter folder in the data folder ($PHONE_APPDATA, else ~/.local/share/PhoneApps/SpamFilter.Example):
//   block NUMBER... | unblock NUMBER... | allow NUMBER...   080: the block or allow list written, then both lists printed
//   lists                                 080: the block list and the allow list
//   sms NUMBER TEXT                       080: a blocked message logged, as the message filter logs it
//   log                                   080: the log of blocked calls and messages
//   monitor [SECONDS]                     079: the call monitor runs for SECONDS (default 6) on the calls that
//                                         PHONE_CALLS gives; a number of the block list is blocked (and logged), the
//                                         call screen shows another's origin (PHONE_NUMBER_ORIGINS), or on 8.1
//                                         outside China its call lookup (PHONE_CALL_LOOKUP)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Nokia.SpamFilter;
using Nokia.SpamFilter.Agent;
using Nokia.SpamFilter.DataAccess;
using Nokia.SpamFilter.FilterEnginePrt;
using PhoneHostRuntime;
using Windows.Storage;

namespace SpamFilter.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // As the phone's shell does: the files that the settings name are taken from here, then the program runs in
            // its data folder, where the phone's paths land.
            foreach (DictionaryEntry setting in Environment.GetEnvironmentVariables())
            {
                string name = (string)setting.Key, value = (string)setting.Value;
                if (name.StartsWith("PHONE_") && File.Exists(value)) Environment.SetEnvironmentVariable(name, Path.GetFullPath(value));
            }
            Directory.SetCurrentDirectory(Path.GetDirectoryName(ApplicationData.Current.LocalFolder.Path));
            PhoneOS.Apply();
            HostRecords.Recorded += (kind, text) => Console.WriteLine("[" + kind + "] " + text);

            StorageAccessor storage = new StorageAccessor();
            string command = args.Length > 0 ? args[0] : string.Empty;
            List<string> numbers = args.Skip(1).ToList();
            switch (command)
            {
                case "block":
                    storage.AddBlacklist(numbers.Select(n => new BlacklistItem { PhoneNumber = n }).ToList());
                    return Lists(storage);
                case "unblock":
                    storage.RemoveBlacklist(numbers.Select(n => new BlacklistItem { PhoneNumber = PhoneNumbersUtils.RemovePhoneNumberSoymol(n) }).ToList());
                    return Lists(storage);
                case "allow":
                    storage.AddAllowlist(numbers.Select(n => new AllowListItem { PhoneNumber = n }).ToList());
                    return Lists(storage);
                case "lists":
                    return Lists(storage);
                case "sms":
                    storage.AddBlockedMessage(new Message { DateTime = DateTime.Now.Ticks.ToString(), PhoneNumber = numbers[0], Content = string.Join(" ", numbers.Skip(1)), Type = TypeOf(numbers[0]) });
                    return Log(storage);
                case "log":
                    return Log(storage);
                case "monitor":
                    return Monitor(storage, numbers.Count > 0 ? int.Parse(numbers[0]) : 6);
                default:
                    Console.Error.WriteLine("usage: block NUMBER... | unblock NUMBER... | allow NUMBER... | lists | sms NUMBER TEXT | log | monitor [SECONDS]");
                    return 2;
            }
        }

        private static int Lists(StorageAccessor storage)
        {
            Console.WriteLine("block list: " + string.Join(", ", (storage.GetAllBlacklist() ?? new List<BlacklistItem>()).Select(b => b.PhoneNumber)));
            Console.WriteLine("allow list: " + string.Join(", ", (storage.GetAllAllowlist() ?? new List<AllowListItem>()).Select(a => a.PhoneNumber)));
            return 0;
        }

        private static int Log(StorageAccessor storage)
        {
            storage.PrepareToReadBlockedCall();
            storage.PrepareToReadBlockedMessage();
            foreach (Call call in storage.GetAllBlockedCalls())
            {
                Console.WriteLine("call    " + new DateTime(long.Parse(call.DateTime)).ToString("yyyy-MM-dd HH:mm:ss") + " " + call.PhoneNumber + " (" + call.Type + ", by " + call.BlockedBy + ")");
            }
            foreach (Message message in storage.GetAllBlockedMessages())
            {
                Console.WriteLine("message " + new DateTime(long.Parse(message.DateTime)).ToString("yyyy-MM-dd HH:mm:ss") + " " + message.PhoneNumber + " (by " + message.BlockedBy + "): " + message.Content);
            }
            return 0;
        }

        private static int Monitor(StorageAccessor storage, int seconds)
        {
            IPhoneCallExtension extension = PhoneCallExtensionCreator.CreatePhoneCallExtensionInstance();
            extension.IsChinaVariant = SpamFilterFeatureManager.IsChinaVariant();
            extension.IsPhoneNumberBlocked += number =>
            {
                bool blocked = storage.InBlacklist(number);
                Console.WriteLine(number + (blocked ? ": blocked" : ": allowed"));
                if (blocked) storage.AddBlockedCall(new Call { DateTime = DateTime.Now.Ticks.ToString(), PhoneNumber = number, Type = TypeOf(number) });
                return blocked;
            };
            extension.EnsureIntializingFilterEngine += () => FilterEngine.Instance() != null;
            if (!extension.CheckIfMonitorNeeded())
            {
                Console.WriteLine("the call monitor is not needed on this phone");
                return 1;
            }
            extension.Initialize();
            Thread.Sleep(seconds * 1000);
            extension.Dispose();
            return 0;
        }

        private static Call.PhoneNumberType TypeOf(string number)
        {
            return PhoneNumbersUtils.IsPrivateNumber(number) ? Call.PhoneNumberType.Private : Call.PhoneNumberType.Normal;
        }
    }
}
