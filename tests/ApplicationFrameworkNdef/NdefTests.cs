using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Text;
using ApplicationFramework.Ndef;
using PhoneHostRuntime;
using Windows.Networking.Proximity;
using Xunit;

namespace Tests.ApplicationFrameworkNdef
{
    public class NdefTests
    {
        private static NdefMessage Link(string uri)
        {
            return new NdefMessage { new NdefRecord(TypeNameFormatType.ExternalRtd, Encoding.ASCII.GetBytes("valraria.com:link")) { Payload = Encoding.UTF8.GetBytes(uri) } };
        }

        [Fact]
        public void Publish_IsRecordedByTheRadio_AndASubscriptionGetsTheMessagesOfANearbyPhone()
        {
            Environment.SetEnvironmentVariable("PHONE_NFC", "on");
            try
            {
                var device = ProximityDevice.GetDefault();
                var message = Link("valraria://video/42");
                using (device.PublishMessage("NDEF:WriteTag", message, Scheduler.Immediate).Subscribe())
                {
                    Assert.Contains("nfc: Publish NDEF:WriteTag " + message.ToByteArray().Length + " bytes", WindowsRecords.All);
                }

                var received = new List<string>();
                using (device.SubscribeForCustomRecord(Scheduler.Immediate, record => record).Subscribe(r => received.Add(Encoding.UTF8.GetString(r.Payload))))
                {
                    NfcPeer.Send("NDEF", Link("valraria://video/7").ToByteArray());
                    NfcPeer.Send("WindowsUri", Encoding.Unicode.GetBytes("http://other"));
                }
                NfcPeer.Send("NDEF", Link("valraria://video/8").ToByteArray());

                Assert.Equal(new[] { "valraria://video/7" }, received);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_NFC", null);
            }
        }

        [Fact]
        public void ARecordSubscription_EndsWithAnErrorOnAMessageOfSeveralRecords()
        {
            Environment.SetEnvironmentVariable("PHONE_NFC", "on");
            try
            {
                Exception error = null;
                var two = Link("a:1");
                two.Add(new NdefRecord(TypeNameFormatType.ExternalRtd, Encoding.ASCII.GetBytes("valraria.com:note")) { Payload = new byte[] { 2, 0x65, 0x6e, 0x78 } });
                using (ProximityDevice.GetDefault().SubscribeForCustomRecord(Scheduler.Immediate, record => record).Subscribe(_ => { }, e => error = e))
                {
                    NfcPeer.Send("NDEF", two.ToByteArray());
                }
                Assert.IsType<InvalidOperationException>(error);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_NFC", null);
            }
        }
    }
}
