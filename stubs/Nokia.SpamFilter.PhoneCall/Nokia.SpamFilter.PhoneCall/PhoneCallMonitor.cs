// Stands in for the native Nokia.SpamFilter.PhoneCall.PhoneCallMonitor: the phone's calls as the monitor sees them.
// They are the lines of the file that PHONE_CALLS names, one change of a call a line, in order:
//   CALL-ID|NUMBER|STATE
// STATE: incoming or outgoing (a new call; its direction), connected, held, disconnected, or another word (unknown).
// From Start, the monitor raises each line's event half a second after the one before. When a new incoming call's
// handlers have run, the call screen shows the caller: the name of the contact that holds the number, else the
// number; the host prints each change ("[call] 1 incoming +8613812345678 shows ..."). Stop ends the events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PhoneHostRuntime;
using Windows.Phone.PersonalInformation;

namespace Nokia.SpamFilter.PhoneCall
{
    public sealed class PhoneCallMonitor
    {
        private volatile bool running;

        public event CallEventHandler NewCallIncoming;
        public event CallEventHandler NewCallOutgoing;
        public event CallEventHandler CallConnected;
        public event CallEventHandler CallDisconnected;
        public event CallEventHandler CallOnHold;
        public event CallEventHandler CallUnknownStatus;

        public bool Start()
        {
            string file = Environment.GetEnvironmentVariable("PHONE_CALLS");
            string[][] calls = !string.IsNullOrEmpty(file) && File.Exists(file)
                ? File.ReadAllLines(file).Select(l => l.Split('|')).Where(f => f.Length >= 3).ToArray() : new string[0][];
            running = true;
            new Thread(() => Raise(calls)) { IsBackground = true }.Start();
            return true;
        }

        public void Stop()
        {
            running = false;
        }

        private void Raise(string[][] calls)
        {
            Dictionary<int, CallDirection> directions = new Dictionary<int, CallDirection>();
            foreach (string[] fields in calls)
            {
                Thread.Sleep(500);
                if (!running) return;
                CallInfo call = new CallInfo { CallId = int.Parse(fields[0].Trim()), PhoneNumber = fields[1].Trim() };
                string state = fields[2].Trim().ToLowerInvariant();
                if (state == "incoming" || state == "outgoing") directions[call.CallId] = state == "incoming" ? CallDirection.INCOMING : CallDirection.OUTGOING;
                CallDirection direction;
                call.CallDirection = directions.TryGetValue(call.CallId, out direction) ? direction : CallDirection.INCOMING;
                CallEventHandler handler = state == "incoming" ? NewCallIncoming : state == "outgoing" ? NewCallOutgoing : state == "connected" ? CallConnected
                    : state == "held" ? CallOnHold : state == "disconnected" ? CallDisconnected : CallUnknownStatus;
                if (handler != null) handler(call);
                HostRecords.Add("call", call.CallId + " " + state + " " + call.PhoneNumber + (state == "incoming" ? " shows \"" + Caller(call.PhoneNumber) + "\"" : string.Empty));
            }
        }

        private static string Caller(string number)
        {
            ContactStore store = ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadOnly, ContactStoreApplicationAccessMode.LimitedReadOnly).AsTask().Result;
            StoredContact contact = store.CreateContactQuery().GetContactsAsync().AsTask().Result
                .FirstOrDefault(c => c.GetPropertiesAsync().AsTask().Result.Values.Contains(number));
            return contact != null ? contact.DisplayName : number;
        }
    }
}
