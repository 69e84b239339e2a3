// Stands in for the account sign-in SDK's INoaInterface: sign-in, sign-out and the account screens.
using System.Collections.Generic;

namespace Nokia.Noa.Sdk.Interface
{
    public interface INoaInterface
    {
        event SignInResponseHandler SignInResponseEvent;

        event SignOutResponseHandler SignOutResponseEvent;

        event TokenStateChangeHandler TokenStateChangeEvent;

        event RetrieveNokiaUrlsResponseHandler RetrieveNokiaUrlsResponseEvent;

        IAccount Account { get; }

        void Initialize(string consumerKey, string consumerSecret, ServerUrl serverUrl, string serviceName, Dictionary<string, string> optionParameters);

        void SignIn(bool invalidateToken);

        void SignOut();

        bool IsSignedIn();

        void LaunchUI(NoAUIType uiType);

        void RetrieveNokiaUrls(string countryCode, string languageCode, URLFormat format);

        void Close();
    }
}
