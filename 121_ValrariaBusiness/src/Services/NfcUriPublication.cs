/*
 * An immutable result of one NFC publication: true when the peer acknowledged the custom record,
 * false when the plain URI fallback was sent.
 */
using Valraria.Business.Contracts;
namespace Valraria.Business.Services
{
    class NfcUriPublication : INfcUriPublication
    {
        public NfcUriPublication(bool publishedAppToApp)
        {
            PublishedAppToApp = publishedAppToApp;
        }

        #region INfcUriPublication Members

        public bool PublishedAppToApp { get; private set; }

        #endregion
    }
}
