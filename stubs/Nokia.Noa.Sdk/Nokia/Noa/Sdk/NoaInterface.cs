// Stands in for the account sign-in SDK's NoaInterface. No sign-in service is rebuilt: a sign-in (or a sign-in
// screen asked for) completes at once for a local account of this host's user, shared by all instances in the
// process; sign-out forgets it. Service links cannot be had, so RetrieveNokiaUrls answers NetworkError.
using System;
using System.Collections.Generic;
using System.Globalization;
using Nokia.Noa.Sdk.Interface;

namespace Nokia.Noa.Sdk
{
    public class NoaInterface : INoaInterface
    {
        private static readonly object Sync = new object();
        private static LocalAccount _account;
        private bool _initialized;

        public event SignInResponseHandler SignInResponseEvent;

        public event SignOutResponseHandler SignOutResponseEvent;

        public event TokenStateChangeHandler TokenStateChangeEvent;

        public event RetrieveNokiaUrlsResponseHandler RetrieveNokiaUrlsResponseEvent;

        public IAccount Account
        {
            get
            {
                lock (Sync)
                {
                    return _account;
                }
            }
        }

        public void Initialize(string consumerKey, string consumerSecret, ServerUrl serverUrl, string serviceName, Dictionary<string, string> optionParameters)
        {
            _initialized = true;
            Console.WriteLine("[account] initialized for service " + serviceName + " (" + serverUrl + ")");
        }

        /// <summary>Signs in the local account; with invalidateToken a signed-in account gets a new token.</summary>
        public void SignIn(bool invalidateToken)
        {
            if (!_initialized)
            {
                Raise(SignInResponseEvent, ErrorStatus.ERROR_ACCOUNTPROVIDER_COMPONENT_INIT_FAILED, null);
                return;
            }
            LocalAccount account;
            lock (Sync)
            {
                if (_account == null || invalidateToken)
                {
                    _account = new LocalAccount(Environment.UserName, RegionInfo.CurrentRegion.TwoLetterISORegionName);
                }
                account = _account;
            }
            Console.WriteLine("[account] signed in: " + account.AccountId);
            var tokenHandler = TokenStateChangeEvent;
            if (tokenHandler != null)
            {
                tokenHandler(TokenState.Valid);
            }
            Raise(SignInResponseEvent, ErrorStatus.None, account);
        }

        public void SignOut()
        {
            lock (Sync)
            {
                _account = null;
            }
            Console.WriteLine("[account] signed out");
            var tokenHandler = TokenStateChangeEvent;
            if (tokenHandler != null)
            {
                tokenHandler(TokenState.Invalid);
            }
            var handler = SignOutResponseEvent;
            if (handler != null)
            {
                handler(ErrorStatus.None);
            }
        }

        public bool IsSignedIn()
        {
            return Account != null;
        }

        /// <summary>The sign-in screens complete a sign-in; other account screens are only printed.</summary>
        public void LaunchUI(NoAUIType uiType)
        {
            Console.WriteLine("[account] screen " + uiType);
            if (uiType != NoAUIType.AccountManagement)
            {
                SignIn(false);
            }
        }

        public void RetrieveNokiaUrls(string countryCode, string languageCode, URLFormat format)
        {
            var handler = RetrieveNokiaUrlsResponseEvent;
            if (handler != null)
            {
                handler(ErrorStatus.NetworkError, null);
            }
        }

        public void Close()
        {
            SignInResponseEvent = null;
            SignOutResponseEvent = null;
            TokenStateChangeEvent = null;
            RetrieveNokiaUrlsResponseEvent = null;
        }

        private static void Raise(SignInResponseHandler handler, ErrorStatus status, IAccount account)
        {
            if (handler != null)
            {
                handler(status, account);
            }
        }
    }
}
