/*
 * Contract for an authenticated session that exposes API configuration, request decoration and
 * storage, and that authenticates from a token or from reauthorization credentials. It holds
 * cookies both per Uri and in a CookieContainer, and can save them, load them from a string and
 * clear them. Reauthentication is offered as a check, a call, a task, a lock object and a flag.
 * Token and identity requests go through an event and through methods returning an ISession.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Interfaces
{
    public interface ISession
    {
        IApiConfiguration ApiConfiguration { get; }
        IHttpRequestDecorator HttpRequestDecorator { get; }
        IStorageProviders StorageProviders { get; }

        Task AuthenticateToken(ReauthorizationCredentials reauthorizationCredentials);
        Task Authenticate(string atsToken, bool rememberMe, string cookieFileName);
        bool CanReAuthenticate();
        Task<ISession> ReAuthenticate();
        void Clear();
        Dictionary<Uri, CookieCollection> CookieCollections { get; set; }
        CookieContainer Cookies { get; }
        void SaveCookies();
        string SaveToString();
        object ReauthorizationLock { get; }
        Task<ISession> ReauthorizationTask { get; }
        bool MustReAuthenticate { get; set; }
        void DeleteSavedState();
        void RestoreSavedState(string atsToken, bool rememberMe, string cookieFileName);
        ISession CreateNew();
        void LoadCookies(string cookiesXml);
        event EventHandler AtsTokenRequest;

        void FireAtsTokenRequest();

        bool AtsTokenRequested { get; }

        int? NetworkCacheTimeToLive { get; }

        int DataConsistencyTimeToLive { get; }

        void ClearAtsToken();

        Task<ISession> FireConfirmIdentityRequest();
    }
}
