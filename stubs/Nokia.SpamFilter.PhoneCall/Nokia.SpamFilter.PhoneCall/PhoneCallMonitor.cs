// Stands in for the native Nokia.SpamFilter.PhoneCall.PhoneCallMonitor: from Start to Stop it raises the event of
// each change of the phone's calls (see PhoneCalls: the calls that PHONE_CALLS gives).
namespace Nokia.SpamFilter.PhoneCall
{
    public sealed class PhoneCallMonitor
    {
        public event CallEventHandler NewCallIncoming;
        public event CallEventHandler NewCallOutgoing;
        public event CallEventHandler CallConnected;
        public event CallEventHandler CallDisconnected;
        public event CallEventHandler CallOnHold;
        public event CallEventHandler CallUnknownStatus;

        public bool Start()
        {
            PhoneCalls.Listen(Raise);
            return true;
        }

        public void Stop()
        {
            PhoneCalls.Stop(Raise, null);
        }

        private void Raise(CallInfo call, string state)
        {
            CallEventHandler handler = state == "incoming" ? NewCallIncoming : state == "outgoing" ? NewCallOutgoing : state == "connected" ? CallConnected
                : state == "held" ? CallOnHold : state == "disconnected" ? CallDisconnected : CallUnknownStatus;
            if (handler != null) handler(call);
        }
    }
}
