using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Security
{
    /// <summary>
    /// Second step of signing in: with the identity session's cookie, the locker opens its own
    /// session; rememberMe asks for a cookie that outlives the app.
    /// </summary>
    public class InitiateLockerSession : GetOperation<Models.Security.SessionResponse>
    {
        private readonly bool _rememberMe;

        public InitiateLockerSession(bool rememberMe, ISession session)
            : base(Endpoints.ProperoApi, session)
        {
            _rememberMe = rememberMe;
            RequiresAuthorization = false;
        }

        protected override string OperationPath
        {
            get { return "app/initiateSession"; }
        }

        protected override string GetUriQuery()
        {
            var qs = new SimpleQueryString();
            qs["rememberMe"] = _rememberMe ? "true" : "false";
            qs["clientType"] = Session.ApiConfiguration.ClientType;
            qs["clientVersion"] = Session.ApiConfiguration.ClientVersion;
            return qs.ToString();
        }
    }
}
