using System;
using System.Threading.Tasks;
using SimpleJson;

namespace Nokia.Beamer.Server
{
    /// <summary>
    /// A connection to the Beamer server that reports its outcome through events.
    /// </summary>
    public interface IBeamerServerConnection
    {
        bool IsConnecting { get; }

        event EventHandler Connected;
        event ErrorEventHandler ConnectFailed;
        event ApplicationVersionEventHandler BeamerServerAppVersionInfo;

        Task<JsonObject> ConnectAsync(string appVersion);

        Task DeleteSessionAsync(string session, string token);

        Task<bool> AddQRCodeToSession(string sessionUrl, string qrCode);
    }
}
