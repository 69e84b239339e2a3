/*
 * Contract for base Uris, either fixed or looked up per Endpoints value, app and client strings,
 * and a refresh from ClientProperties.
 */
using System;
using Ixnotia.Locker.Api;

namespace Ixnotia.Locker.Interfaces
{
    public interface IApiConfiguration
    {
        Uri MobileLockerUriBase { get; }
        Uri MobileFulcrumUriBase { get; }
        Uri MobileTGuardUriBase { get; }
        /// <summary>
        /// Aliased Endpoints members share a value, so ProperoApi and MobileLocker arrive here as
        /// the same key.
        /// </summary>
        Uri GetUriBase(Endpoints endpoint);
        string TGuardAppId { get; }
        string FulcrumExpectedAppId { get; }
        string ClientType { get; }
        string ClientVersion { get; }
        void UpdateFromClientProperties(ClientProperties clientProperties);
    }
}
