/*
 * Contract for reading the connection state, either directly or as a task, and for setting it;
 * forceCheck is passed to the implementation, which decides what a forced check does.
 */
using System.Threading.Tasks;

namespace CareUI.ContentProvider.Providers.Interfaces
{
    public enum ConnectivityStatus
    {
        Connected = 0,
        Disconnected = 1
    }

    public interface IConnectivityCheck
    {
        ConnectivityStatus GetConnectivityStatus(bool forceCheck);
        Task<ConnectivityStatus> GetConnectivityStatusAsync(bool forceCheck);
        void SetConnectivityStatus(ConnectivityStatus status);
    }
}
