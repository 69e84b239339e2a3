// Stands in for the phone's Microsoft.Phone.NetworkOperators.IncomingMobileNetworkMessageTask (Microsoft.Phone.dll):
// the task an operator's background agent is invoked with when a network message arrives; it carries the message's
// digest, header and body as received.
using Microsoft.Phone.Scheduler;

namespace Microsoft.Phone.NetworkOperators
{
    public sealed class IncomingMobileNetworkMessageTask : ScheduledTask
    {
        public IncomingMobileNetworkMessageTask(string name, byte[] digest, byte[] header, byte[] body)
            : base(name)
        {
            Digest = digest;
            Header = header;
            Body = body;
        }

        public byte[] Digest { get; private set; }

        public byte[] Header { get; private set; }

        public byte[] Body { get; private set; }
    }
}
