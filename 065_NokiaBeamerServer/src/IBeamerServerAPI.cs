using System;
using System.Threading.Tasks;
using SimpleJson;

namespace Nokia.Beamer.Server
{
    /// <summary>
    /// The Beamer server's REST calls: version check, session create, grant and delete.
    /// </summary>
    public interface IBeamerServerAPI
    {
        Task<string> GetVersionInfoAsync(String appVersion);

        Task<JsonObject> CreateSessionAsync();

        Task<bool> GrantSessionAsync(string sessionUrl, string clientId);

        Task DeleteSessionAsync(string sessionId, string token);
    }
}
