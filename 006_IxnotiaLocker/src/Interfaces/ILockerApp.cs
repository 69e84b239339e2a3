/*
 * Contract for the app's top-level state: the current user, diagnostics, and the network
 * connection detector. It also covers session setup, identity confirmation returning an ISession,
 * sign-out with a SignOutReason defaulting to None, and network-failure handling returning a bool.
 */
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Interfaces
{
    using System.Threading.Tasks;

    public interface ILockerApp
    {
        ILockerUser CurrentUser { get; }
        ISimpleDiagnostics Diagnostics { get;  }

        void InitApiSession();

        Task<ISession> HandleConfirmIdentity();

        void SignOut(SignOutReason reason = SignOutReason.None);

        void SignOutInternal(SignOutReason reason = SignOutReason.None);

        void ListenToDefaultSession(bool listen);

        Task<bool> HandleNetworkConnectionFailure();

        Portable.INetworkConnectionDetector NetworkConnectionDetector { get; }
    }
}
