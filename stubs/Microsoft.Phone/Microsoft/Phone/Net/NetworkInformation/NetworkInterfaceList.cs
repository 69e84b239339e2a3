// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceList (Microsoft.Phone.dll):
// the host's interfaces, enumerable and itself an enumerator positioned on the first one.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public class NetworkInterfaceList : IEnumerable<NetworkInterfaceInfo>, IEnumerator<NetworkInterfaceInfo>
    {
        private readonly List<NetworkInterfaceInfo> interfaces = new List<NetworkInterfaceInfo> { NetworkInterfaceInfo.Host ?? NetworkInterfaceInfo.HostOff };
        private int position;

        public NetworkInterfaceInfo Current
        {
            get { return position < interfaces.Count ? interfaces[position] : null; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            if (position < interfaces.Count)
            {
                position++;
            }
            return position < interfaces.Count;
        }

        public void Reset()
        {
            position = 0;
        }

        public void Dispose()
        {
        }

        public IEnumerator<NetworkInterfaceInfo> GetEnumerator()
        {
            return interfaces.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
