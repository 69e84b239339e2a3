// Stands in for the phone's call stack as the native spam-filter components see it: the calls are the lines of the
// file that PHONE_CALLS names, one change of a call a line, in order:
//   CALL-ID|NUMBER|STATE
// STATE: incoming or outgoing (a new call; its direction), connected, held, disconnected, or another word (unknown).
// From the first listener on (again once all are through), each line reaches the listeners (the call monitors) half a second after the one before.
// A new incoming call's screen then shows the caller: the name of the contact that holds the number, else the number
// with the annotation that the call annotation gives. The host prints each change ("[call] 1 incoming NUMBER shows
// "..."").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PhoneHostRuntime;
using Windows.Phone.PersonalInformation;

namespace Nokia.SpamFilter.PhoneCall
{
    public static class PhoneCalls
    {
        private static readonly List<Action<CallInfo, string>> listeners = new List<Action<CallInfo, string>>();
        private static readonly List<Func<string, string>> annotations = new List<Func<string, string>>();
        private static bool ringing;

        public static void Listen(Action<CallInfo, string> listener)
        {
            lock (listeners)
            {
                listeners.Add(listener);
                Ring();
            }
        }

        public static void Annotate(Func<string, string> annotation)
        {
            lock (listeners)
            {
                annotations.Add(annotation);
                Ring();
            }
        }

        public static void Stop(Action<CallInfo, string> listener, Func<string, string> annotation)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
                annotations.Remove(annotation);
            }
        }

        private static void Ring()
        {
            if (ringing) return;
            ringing = true;
            string file = Environment.GetEnvironmentVariable("PHONE_CALLS");
            string[][] calls = !string.IsNullOrEmpty(file) && File.Exists(file)
                ? File.ReadAllLines(file).Select(l => l.Split('|')).Where(f => f.Length >= 3).ToArray() : new string[0][];
            new Thread(() => Raise(calls)) { IsBackground = true }.Start();
        }

        private static void Raise(string[][] calls)
        {
            Dictionary<int, CallDirection> directions = new Dictionary<int, CallDirection>();
            foreach (string[] fields in calls)
            {
                Thread.Sleep(500);
                CallInfo call = new CallInfo { CallId = int.Parse(fields[0].Trim()), PhoneNumber = fields[1].Trim() };
                string state = fields[2].Trim().ToLowerInvariant();
                if (state == "incoming" || state == "outgoing") directions[call.CallId] = state == "incoming" ? CallDirection.INCOMING : CallDirection.OUTGOING;
                CallDirection direction;
                call.CallDirection = directions.TryGetValue(call.CallId, out direction) ? direction : CallDirection.INCOMING;
                Action<CallInfo, string>[] now;
                Func<string, string>[] annotating;
                lock (listeners)
                {
                    now = listeners.ToArray();
                    annotating = annotations.ToArray();
                }
                foreach (Action<CallInfo, string> listener in now) listener(call, state);
                HostRecords.Add("call", call.CallId + " " + state + " " + call.PhoneNumber + (state == "incoming" ? " shows \"" + Screen(call.PhoneNumber, annotating) + "\"" : string.Empty));
            }
            lock (listeners) ringing = false;
        }

        private static string Screen(string number, Func<string, string>[] annotating)
        {
            ContactStore store = ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadOnly, ContactStoreApplicationAccessMode.LimitedReadOnly).AsTask().Result;
            StoredContact contact = store.CreateContactQuery().GetContactsAsync().AsTask().Result
                .FirstOrDefault(c => c.GetPropertiesAsync().AsTask().Result.Values.Contains(number));
            if (contact != null) return contact.DisplayName;
            string annotation = annotating.Select(a => a(number)).FirstOrDefault(a => !string.IsNullOrEmpty(a));
            return annotation != null ? number + " " + annotation : number;
        }
    }
}
