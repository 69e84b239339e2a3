/*
 * Settable internet-connection flag plus a change event carrying a read-only bool.
 */
using System;
using Ixnotia.Locker.Events;

namespace Ixnotia.Locker.Portable
{
    public interface INetworkConnectionDetector
    {
        bool IsInternetConnected { get; set; }
        event EventHandler<ReadOnlyEventArgs<bool>> InternetConnectionChanged;
    }
}
