/*
 * Wraps an account SDK interface so the app can sign a user in and out and read the signed-in
 * account's token, id and country. The constructor reads the service name and consumer credentials
 * from application resources, initializes the SDK with an OAuth 2.0 token-type option, and
 * subscribes to its sign-in responses. SignIn stores a silent flag that the response handler later
 * reads to choose between raising SignInFailed and opening the SDK's UI. Sign-out responses go
 * straight to the SDK's own event.
 */
using Nokia.Noa.Sdk;
using Nokia.Noa.Sdk.Interface;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Drive.NoA
{
    public interface INoAService
    {
        event SignInSucceededResponseHandler SignInSucceeded;
        event SignInFailedResponseHandler SignInFailed;
        event SignOutResponseHandler SignOutResponseEvent;
        void SignIn(bool silent, bool invalidateToken = false);
        void SignOut();
        bool IsSignedIn { get; }
        string Token { get; }
        string AccountId { get; }
        string Country { get; }
    }

    public delegate void SignInSucceededResponseHandler(IAccount account);
    public delegate void SignInFailedResponseHandler(ErrorStatus status);

    public class NoAService : INoAService
    {
        /// <summary>
        /// Created with the service and used for its whole lifetime; every member below delegates
        /// to it.
        /// </summary>
        private readonly INoaInterface noaInterface = new NoaInterface();

        public event SignInSucceededResponseHandler SignInSucceeded;
        public event SignInFailedResponseHandler SignInFailed;

        /// <summary>
        /// Handlers are attached to the SDK event itself, so sign-out responses reach subscribers
        /// without passing through this class.
        /// </summary>
        public event SignOutResponseHandler SignOutResponseEvent { add { noaInterface.SignOutResponseEvent += value; } remove { noaInterface.SignOutResponseEvent -= value; } }

        /// <summary>
        /// Shared by SignIn and OnSignIn: the value from the latest SignIn call decides how the
        /// next pending-account response is handled, and it is true before any call.
        /// </summary>
        private bool silent = true;

        public NoAService() : this(ServerUrl.Production) { }

        public NoAService(ServerUrl serverType)
        {
            // Application.Current must exist when the service is constructed, because the
            // credentials come from its resources.
            var accountServiceName = (string)Application.Current.Resources["AccountServiceName"];
            var accountConsumerKey = (string)Application.Current.Resources["AccountConsumerKey"];
            var accountConsumerSecret = (string)Application.Current.Resources["AccountConsumerSecret"];

            var optionParameters = new Dictionary<string, string> { { "TOKENTYPE", "OAUTH2.0" } };

            noaInterface.Initialize(
                accountConsumerKey,
                accountConsumerSecret,
                serverType,
                accountServiceName,
                optionParameters);

            // Every sign-in response from the SDK, successful or not, arrives in OnSignIn.
            noaInterface.SignInResponseEvent += OnSignIn;
        }

        public void SignIn(bool silent, bool invalidateToken = false)
        {
            this.silent = silent;

            try
            {
                // A throw from the SDK call raises no response, so it is reported as a failure.
                noaInterface.SignIn(invalidateToken);
            }
            catch (Exception)
            {
                if (SignInFailed != null)
                    SignInFailed(ErrorStatus.SystemError);
            }
        }

        public void SignOut()
        {
            noaInterface.SignOut();
        }

        public bool IsSignedIn
        {
            get
            {
                bool result = noaInterface.IsSignedIn();
                return result;
            }
        }

        public string Token
        {
            // Each account property returns null while the SDK holds no account.
            get { return noaInterface.Account != null ? noaInterface.Account.Token : null; }
        }

        public string AccountId
        {
            get { return noaInterface.Account != null ? noaInterface.Account.AccountId : null; }
        }

        public string Country
        {
            get { return noaInterface.Account != null ? noaInterface.Account.Country : null; }
        }

        private void OnSignIn(ErrorStatus error, IAccount account)
        {
            switch (error)
            {
                case ErrorStatus.None:
                    // With no subscriber the response is dropped rather than throwing.
                    if (SignInSucceeded != null)
                        SignInSucceeded(account);
                    break;
                // For these five statuses, a silent sign-in reports the status through
                // SignInFailed, while a non-silent one, such as SignIn(false), opens the SDK's
                // pending UI and raises no event here.
                case ErrorStatus.AccountExpire:
                case ErrorStatus.AccountIdle:
                case ErrorStatus.PendingEmailAddressValidation:
                case ErrorStatus.PendingMobileNumberValidation:
                case ErrorStatus.AccountLocked:
                    if (silent)
                    {
                        if (SignInFailed != null)
                            SignInFailed(error);
                    }
                    else
                    {
                        noaInterface.LaunchUI(NoAUIType.SignInDuringPending);
                    }
                    break;
                // Any other status is passed to SignInFailed unchanged.
                default:
                    if (SignInFailed != null)
                        SignInFailed(error);
                    break;
            }
        }
    }
}
