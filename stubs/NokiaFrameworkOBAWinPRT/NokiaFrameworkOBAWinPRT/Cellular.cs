// Stands in for the accessory framework's Cellular: calls and messages that an accessory's keys start, recorded for
// the host to print.
using PhoneHostRuntime;

namespace NokiaFrameworkOBAWinPRT
{
    public sealed class Cellular
    {
        private static readonly Cellular instance = new Cellular();

        public static Cellular GetInstance()
        {
            return instance;
        }

        public void Dial(string phoneNumber, bool international)
        {
            HostRecords.Add("cellular", "dial " + phoneNumber);
        }

        public void SendSMS(string phoneNumber, string textMessage)
        {
            HostRecords.Add("cellular", "SMS to " + phoneNumber + ": " + textMessage);
        }

        public void RejectWithSMS(string message)
        {
            HostRecords.Add("cellular", "reject with SMS: " + message);
        }

        public void RejectCall()
        {
            HostRecords.Add("cellular", "reject call");
        }
    }
}
