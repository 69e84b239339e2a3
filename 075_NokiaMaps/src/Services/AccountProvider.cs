namespace Nokia.Maps.Services
{
    using Ionic.Zlib;
    using Nokia.Maps.OneWorld;
    using Nokia.Maps.Services.Entities;
    using Nokia.Maps.Services.InlineHelpers;
    using Nokia.Maps.Services.OAuth;
    using Nokia.Noa.Sdk;
    using Nokia.Noa.Sdk.Interface;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Account provider. Handling all account related functionality.
    /// Use the only instance of this class thought out the maps application.
    /// AccountProvider.Instance
    /// </summary>
    public class AccountProvider
    {
        #region variable-definitions

        /// <summary>
        /// Current account status.
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// Account provider is in idle state (OK)
            /// </summary>
            Idle,
            /// <summary>
            /// Sign in request is in process.
            /// </summary>
            SigningIn,
            /// <summary>
            /// Sign out request is in process
            /// </summary>
            SigningOut
        }

        /// <summary>
        /// Even handler entry for successful events.
        /// </summary>
        private EventHandler<AccountSignInSuccessEventArgs> signInSuccess = (s, e) =>
        {
            // The fields start as no-op delegates, so they are never null unless every handler,
            // including this one, is removed. That lets the routers below invoke them without a
            // null check.
            return;
        };

        /// <summary>
        /// Even handler entry for faulted events.
        /// </summary>
        private EventHandler<AccountSignInFailureEventArgs> signInFailed = (s, e) =>
        {
            return;
        };

        /// <summary>
        /// Even handler entry for successful events.
        /// </summary>
        private EventHandler<AccountSignInSuccessEventArgs> signOutSuccess = (s, e) =>
        {
            return;
        };

        /// <summary>
        /// Even handler entry for failed events.
        /// </summary>
        private EventHandler<AccountSignInFailureEventArgs> signOutFailed = (s, e) =>
        {
            return;
        };

        /// <summary>
        /// Used to embrace sign in process.
        /// </summary>
        private readonly object signInTaskLock = new object();

        /// <summary>
        /// Used to embrace silent sign in process.
        /// </summary>
        private readonly object signInSilentlyTaskLock = new object();

        /// <summary>
        /// Used to embrace sign out process.
        /// </summary>
        private readonly object signOutTaskLock = new object();

        /// <summary>
        /// Event to wait for init to be completed.
        /// </summary>
        private readonly ManualResetEvent initStatusEvent;

        /// <summary>
        /// Defines the sign in task.
        /// </summary>
        private System.Threading.Tasks.TaskCompletionSource<bool> signInTaskSource;

        /// <summary>
        /// Defines the sign in silently task.
        /// </summary>
        private System.Threading.Tasks.TaskCompletionSource<bool> signInSilentlyTaskSource;

        /// <summary>
        /// Defines the sign out task.
        /// </summary>
        private System.Threading.Tasks.TaskCompletionSource<bool> signOutTaskSource;

        /// <summary>
        /// The current interface.
        /// </summary>
        private INoaInterface noaInterface;

        /// <summary>
        /// defines if the UI has been shown due to the sign in request.
        /// </summary>
        private bool isSignWindowShown;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountProvider" /> class.
        /// </summary>
        /// <param name="serverUrl">The server URL.</param>
        /// <param name="consumerKey">The consumer key.</param>
        /// <param name="consumerSecret">The consumer secret.</param>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="connectionSettings">The connection settings.</param>
        public AccountProvider(ServerUrl serverUrl, string consumerKey, string consumerSecret, string serviceName, Dictionary<string, string> connectionSettings)
        {
            this.initStatusEvent = new ManualResetEvent(false);
            INoaInterface noa;

            try
            {
                noa = new NoaInterface();
                noa.TokenStateChangeEvent += this.OnTokenChanged;
                noa.SignInResponseEvent += this.OnSignInResponseReceived;
                noa.SignOutResponseEvent += this.OnSignOutResponseReceived;
            }
            catch (Exception)
            {
                // The event is signalled even when construction fails, so NoaInterface never
                // blocks forever and simply returns null.
                this.initStatusEvent.Set();
                return;
            }

            // Initialize runs on a pool thread so that constructing the provider does not block.
            // Until it finishes, noaInterface stays null and every member that reads NoaInterface
            // waits on initStatusEvent.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    noa.Initialize(consumerKey, consumerSecret, serverUrl, serviceName, connectionSettings);
                }
                catch (Exception)
                {
                    // A failed Initialize leaves noaInterface null for good. Callers treat null as
                    // "init has failed" and return false or null instead of throwing.
                    noa = null;
                }

                this.noaInterface = noa;

                // The event is set only after noaInterface is assigned, so a waiter released by it
                // always sees the final value, whether that is the interface or null.
                this.initStatusEvent.Set();
            });
        }

        /// <summary>
        /// Notification of Successful login to account.
        /// </summary>
        public event EventHandler<AccountSignInSuccessEventArgs> SignInSuccess
        {
            add
            {
                EventHandler<AccountSignInSuccessEventArgs> post;
                EventHandler<AccountSignInSuccessEventArgs> expected = this.signInSuccess;

                // This is a lock-free add. The combined delegate is stored only if the field still
                // holds the value it was built from, and otherwise the loop retries with the newer
                // value, so concurrent subscribers are not lost.
                do
                {
                    post = expected;
                    expected = Interlocked.CompareExchange(ref this.signInSuccess, (EventHandler<AccountSignInSuccessEventArgs>)Delegate.Combine(post, value), post);
                }
                while (expected != post);
            }

            remove
            {
                EventHandler<AccountSignInSuccessEventArgs> post;
                EventHandler<AccountSignInSuccessEventArgs> expected = this.signInSuccess;

                // This is the same compare-and-swap retry as add, applied to Delegate.Remove.
                // Removing a handler that was never added leaves the field unchanged.
                do
                {
                    post = expected;
                    expected = Interlocked.CompareExchange(ref this.signInSuccess, (EventHandler<AccountSignInSuccessEventArgs>)Delegate.Remove(post, value), post);
                }
                while (expected != post);
            }
        }

        /// <summary>
        /// Notification of Failed login to account.
        /// </summary>
        public event EventHandler<AccountSignInFailureEventArgs> SignInFailed
        {
            add
            {
                EventHandler<AccountSignInFailureEventArgs> post;
                EventHandler<AccountSignInFailureEventArgs> expected = this.signInFailed;

                do
                {
                    post = expected;
                    expected = Interlocked.CompareExchange(ref this.signInFailed, (EventHandler<AccountSignInFailureEventArgs>)Delegate.Combine(post, value), post);
                }
                while (expected != post);
            }

            remove
            {
                EventHandler<AccountSignInFailureEventArgs> post;
                EventHandler<AccountSignInFailureEventArgs> expected = this.signInFailed;

                do
                {
                    post = expected;
                    expected = Interlocked.CompareExchange(ref this.signInFailed, (EventHandler<AccountSignInFailureEventArgs>)Delegate.Remove(post, value), post);
                }
                while (expected != post);
            }
        }

        /// <summary>
        /// Notification of Successful sign out from account.
        /// </summary>
        public event EventHandler<AccountSignInSuccessEventArgs> SignOutSuccess
        {
            add
            {
                EventHandler<AccountSignInSuccessEventArgs> post;
                EventHandler<AccountSignInSuccessEventArgs> expected = this.signOutSuccess;

                do
                {
                    post = expected;
                    expected = Interlocked.CompareExchange(ref this.signOutSuccess, (EventHandler<AccountSignInSuccessEventArgs>)Delegate.Combine(post, value), post);
                }
                while (expected != post);
            }

            remove
            {
                EventHandler<AccountSignInSuccessEventArgs> post;
                EventHandler<AccountSignInSuccessEventArgs> expected = this.signOutSuccess;

                do
                {
                    post = expected;
                    expected = Interlocked.CompareExchange(ref this.signOutSuccess, (EventHandler<AccountSignInSuccessEventArgs>)Delegate.Remove(post, value), post);
                }
                while (expected != post);
            }
        }

        /// <summary>
        /// Notification of Failed sign out from account.
        /// </summary>
        public event EventHandler<AccountSignInFailureEventArgs> SignOutFailed
        {
            add
            {
                EventHandler<AccountSignInFailureEventArgs> post;
                EventHandler<AccountSignInFailureEventArgs> expected = this.signOutFailed;

                do
                {
                    post = expected;
                    expected = Interlocked.CompareExchange(ref this.signOutFailed, (EventHandler<AccountSignInFailureEventArgs>)Delegate.Combine(post, value), post);
                }
                while (expected != post);
            }

            remove
            {
                EventHandler<AccountSignInFailureEventArgs> post;
                EventHandler<AccountSignInFailureEventArgs> expected = this.signOutFailed;

                do
                {
                    post = expected;
                    expected = Interlocked.CompareExchange(ref this.signOutFailed, (EventHandler<AccountSignInFailureEventArgs>)Delegate.Remove(post, value), post);
                }
                while (expected != post);
            }
        }

        /// <summary>
        /// Gets the current status.
        /// </summary>
        public AccountProvider.Status CurrentStatus { get; private set; }

       /// <summary>
        /// Gets OAuth token.
        /// </summary>
        public string OAuthToken
        {
            get
            {
                if (null != this.NoaInterface && null != this.NoaInterface.Account)
                {
                    return this.NoaInterface.Account.Token;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [signed in].
        /// </summary>
        public bool IsSignedIn
        {
            get
            {
                try
                {
                    if (null != this.NoaInterface)
                    {
                        // IsSignedIn may throw, and any exception is reported as not signed in.
                        return this.NoaInterface.IsSignedIn();
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [token valid].
        /// </summary>
        public bool IsTokenValid
        {
            get
            {
                if (null != this.NoaInterface
                    && null != this.NoaInterface.Account)
                {
                    // TokenExpiry is compared with the current UTC time, so the token counts as
                    // valid only until the instant of its expiry.
                    return this.NoaInterface.Account.TokenExpiry > DateTime.Now.ToUniversalTime();
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the account information.
        /// </summary>
        public IAccount AccountInfo
        {
            get
            {
                if (null != this.NoaInterface)
                {
                    return this.NoaInterface.Account;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the NoA interface.
        /// </summary>
        private INoaInterface NoaInterface
        {
            get
            {
                // The wait happens only while the field is null, so once init succeeds the reads
                // no longer block. After a failed init, each read calls WaitOne on the already-set
                // event and returns null immediately.
                if (null == this.noaInterface)
                {
                    this.initStatusEvent.WaitOne();
                }

                return this.noaInterface;
            }
        }

        /// <summary>
        /// Closes NoA client.
        /// </summary>
        public void Close()
        {
            if (null != this.NoaInterface)
            {
                try
                {
                    this.NoaInterface.Close();
                }
                catch (Exception)
                {
                    // The interface is dropped only when Close throws. After a successful Close,
                    // the field still holds the closed interface.
                    this.noaInterface = null;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this user is signed in.
        /// </summary>
        /// <returns>
        /// Sign state.
        /// </returns>
        public async Task<bool> GetSignInStatusAsync()
        {
            // The check runs on a pool thread because IsSignedIn can block on initStatusEvent.
            return await Task.Run<bool>(this.GetWorkload).ConfigureAwait(false);
        }

        /// <summary>
        /// Sign in via Nokia account.
        /// </summary>
        /// <returns>
        /// Task for sign in request.
        /// </returns>
        public async Task<bool> SignInAsync()
        {
            // init has failed
            if (null == this.NoaInterface)
            {
                return false;
            }

            // If already signed in, the call returns true without raising any event or creating a
            // task.
            if (await this.GetSignInStatusAsync().ConfigureAwait(false))
            {
                return true;
            }

            // if there is a sign in already in process, wait till it finishes
            if (null != this.signInSilentlyTaskSource && !this.signInSilentlyTaskSource.Task.IsFinished())
            {
                await this.signInSilentlyTaskSource.Task;
            }

            bool raiseEvent = false;
            lock (this.signInTaskLock)
            {
                // if there is a sign in already in process, raise same start/done events
                if (null != this.signInTaskSource && !this.signInTaskSource.Task.IsFinished())
                {
                    raiseEvent = true;
                }
                else
                {
                    this.signInTaskSource = new TaskCompletionSource<bool>();
                }
            }

            if (!raiseEvent)
            {
                // We do not need to wait because the event handlers are invoked only from background thread.
                System.Threading.ThreadPool.QueueUserWorkItem(this.DoSignIn);
            }

            return await this.signInTaskSource.Task;
        }

        /// <summary>
        /// Sign in silently to the previous session (if any exists).
        /// </summary>
        /// <returns>
        /// Task for silent sign in request.
        /// </returns>
        public async Task<bool> SignInSilentlyAsync()
        {
            // init has failed
            if (null == this.NoaInterface)
            {
                return false;
            }

            if (await this.GetSignInStatusAsync().ConfigureAwait(false))
            {
                return true;
            }

            // if there is a sign in already in process, wait till it finishes
            if (null != this.signInTaskSource && !this.signInTaskSource.Task.IsFinished())
            {
                await this.signInTaskSource.Task;
            }

            bool raiseEvent = false;
            lock (this.signInSilentlyTaskLock)
            {
                // if there is a sign in already in process, raise same start/done events
                if (null != this.signInSilentlyTaskSource && !this.signInSilentlyTaskSource.Task.IsFinished())
                {
                    raiseEvent = true;
                }
                else
                {
                    this.signInSilentlyTaskSource = new TaskCompletionSource<bool>();
                }
            }

            if (!raiseEvent)
            {
                // We do not need to wait because the event handlers are invoked only from background thread.
                ThreadPool.QueueUserWorkItem(this.DoSignInSilently);
            }

            return await this.signInSilentlyTaskSource.Task;
        }

        /// <summary>
        /// Sign out from Nokia account.
        /// </summary>
        /// <returns>
        /// Task for sign out request.
        /// </returns>
        public async Task<bool> SignOutAsync()
        {
            // init has failed
            if (null == this.NoaInterface)
            {
                return false;
            }

            // if NOT signed in, return
            if (!await this.GetSignInStatusAsync().ConfigureAwait(false))
            {
                return false;
            }

            bool raiseEvent = false;
            lock (this.signOutTaskLock)
            {
                // if there is a sign out already in process, raise same start/done events
                if (null != this.signOutTaskSource && !this.signOutTaskSource.Task.IsFinished())
                {
                    raiseEvent = true;
                }
                else
                {
                    this.signOutTaskSource = new TaskCompletionSource<bool>();
                }
            }

            if (!raiseEvent)
            {
                SignOutResponseHandler handler = null;
                // The handler removes itself before completing the task, so a later sign-out
                // creates a fresh subscription. It is separate from the constructor's
                // OnSignOutResponseReceived subscription, which raises the public events.
                handler = (ErrorStatus status) =>
                {
                    this.NoaInterface.SignOutResponseEvent -= handler;
                    this.signOutTaskSource.SetResult(status == ErrorStatus.ERROR_NONE);
                };

                try
                {
                    this.NoaInterface.SignOutResponseEvent += handler;
                    this.NoaInterface.SignOut();
                }
                catch (Exception)
                {
                    this.NoaInterface.SignOutResponseEvent -= handler;
                    // A throwing SignOut still raises SignOutFailed and completes the task with
                    // false, so awaiting callers are not left hanging.
                    this.OnSignOutResponseReceived(ErrorStatus.ERROR_ACCOUNTPROVIDER_COMPONENT_INIT_FAILED);
                    this.signOutTaskSource.SetResult(false);
                }
            }

            return await this.signOutTaskSource.Task;
        }

        /// <summary>
        /// Router for the Token changed event.
        /// </summary>
        /// <param name="state">The state.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters", MessageId = "state")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "state", Justification = "Currently not using TokenState, may use later")]
        private async void OnTokenChanged(TokenState state)
        {
            // Any token state change triggers a full interactive sign-in, and the state value
            // itself is ignored.
            await this.SignInAsync();
        }

        /// <summary>
        /// Router for the response received from the completed sign in request.
        /// </summary>
        /// <param name="status">Error type identifier.</param>
        /// <param name="responsedata">Data for login session end.</param>
        private void OnSignInResponseReceived(ErrorStatus status, IAccount responsedata)
        {
            if (status == ErrorStatus.ERROR_NONE)
            {
                // Raised for every sign-in response through the constructor subscription,
                // including responses that come from silent sign-in.
                this.signInSuccess(this, new AccountSignInSuccessEventArgs(responsedata, this.isSignWindowShown));
            }
            else
            {
                this.signInFailed(this, new AccountSignInFailureEventArgs(status));
            }
        }

        /// <summary>
        /// Router for the response received from the completed signout request
        /// </summary>
        /// <param name="status">Error type identifier.</param>
        private void OnSignOutResponseReceived(ErrorStatus status)
        {
            if (status == ErrorStatus.ERROR_NONE)
            {
                // AccountInfo is read after sign-out completes, so it holds whatever account the
                // interface still reports.
                this.signOutSuccess(this, new AccountSignInSuccessEventArgs(this.AccountInfo, false));
            }
            else
            {
                this.signOutFailed(this, new AccountSignInFailureEventArgs(status));
            }
        }

        /// <summary>
        /// Gets the current sign in state.
        /// </summary>
        /// <returns>If signed in or not.</returns>
        private bool GetWorkload()
        {
            return this.IsSignedIn;
        }

        /// <summary>
        /// Process sign in request.
        /// </summary>
        /// <param name="state">unused.</param>
        private void DoSignIn(object state)
        {
            SignInResponseHandler handler = null;
            handler = (ErrorStatus status, IAccount account) =>
            {
                // this need to be first since there is a switch for which the following code may not been executed.
                if (!this.isSignWindowShown)
                {
                    // These statuses mean the sign-in could not finish without the user, so the
                    // sign-in screen is launched once and the handler stays subscribed to receive
                    // the response that follows it. Because the flag is set first, a second
                    // failure of the same kind after the screen was shown completes the task
                    // instead of looping.
                    switch (status)
                    {
                        case ErrorStatus.ERROR_NOAUTH_WEBVIEW_UNAVAILABLE:
                        case ErrorStatus.ERROR_NOAUTH_USER_AUTHENTICATION_IN_PROGRESS:
                        case ErrorStatus.ERROR_HTTP_UNAUTHORIZED:
                        case ErrorStatus.ERROR_SERVER_TOKEN_CREATION_MINIMUM_DURATION:
                        case ErrorStatus.ERROR_SERVER_TOKEN_RETRIEVAL_REQUEST_CHANGE_FAILED:
                            this.isSignWindowShown = true;
                            this.NoaInterface.LaunchUI(NoAUIType.NOAUI_NOKIA_SIGNIN);
                            return;
                        default:
                            break;
                    }
                }

                // The flag is reset before completing so that the next sign-in request starts
                // without the screen. OnSignInResponseReceived reads this flag for the success
                // event, so its value at that moment depends on which handler runs first.
                this.isSignWindowShown = false;
                this.NoaInterface.SignInResponseEvent -= handler;

                // Every path that does not relaunch the sign-in screen unsubscribes and completes
                // the task, so each waiting SignInAsync caller gets exactly one result. Success
                // needs both ERROR_NONE and a non-null account.
                this.signInTaskSource.SetResult((status == ErrorStatus.ERROR_NONE) && (account != null));
            };

            try
            {
                this.NoaInterface.SignInResponseEvent += handler;
                // This passes the same false argument as DoSignInSilently. The interactive path
                // differs only through LaunchUI in the handler.
                this.NoaInterface.SignIn(false);
            }
            catch (Exception)
            {
                this.NoaInterface.SignInResponseEvent -= handler;
                // A throwing SignIn raises SignInFailed with the init-failed status and completes
                // the task with false.
                this.OnSignInResponseReceived(ErrorStatus.ERROR_ACCOUNTPROVIDER_COMPONENT_INIT_FAILED, null);
                this.signInTaskSource.SetResult(false);
            }
        }

        /// <summary>
        /// Process sign in silently request.
        /// </summary>
        /// <param name="state">unused.</param>
        private void DoSignInSilently(object state)
        {
            SignInResponseHandler handler = null;
            handler = (ErrorStatus status, IAccount account) =>
            {
                this.NoaInterface.SignInResponseEvent -= handler;
                // CurrentStatus is set back to Idle here and not changed anywhere else in the code
                // shown.
                this.CurrentStatus = Status.Idle;

                // Success requires both ERROR_NONE and a non-null account, and no sign-in screen
                // is ever launched on this path.
                this.signInSilentlyTaskSource.SetResult((status == ErrorStatus.ERROR_NONE) && (account != null));
            };

            try
            {
                this.NoaInterface.SignInResponseEvent += handler;
                this.NoaInterface.SignIn(false);
            }
            catch (Exception)
            {
                this.NoaInterface.SignInResponseEvent -= handler;
                this.OnSignInResponseReceived(ErrorStatus.ERROR_ACCOUNTPROVIDER_COMPONENT_INIT_FAILED, null);
                // A throwing SignIn completes the silent task with false after raising
                // SignInFailed.
                this.signInSilentlyTaskSource.SetResult(false);
            }
        }
    }
}
