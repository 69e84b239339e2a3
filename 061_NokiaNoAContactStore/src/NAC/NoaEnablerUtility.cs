namespace Nokia.NoA.ContactStore.NAC
{
    using Nokia.Noa.Sdk;
    using Nokia.Noa.Sdk.Interface;

    /// <summary>
    /// Raised when the account SDK answers a sign-in or sign-out; needToQuit tells the page that the
    /// operation is over and the app may close.
    /// </summary>
    internal delegate void SDKResponseReceivedHandler(ErrorStatus status, IAccount accountInfo, bool needToQuit);

    /// <summary>
    /// Raised when the account SDK has started signing out.
    /// </summary>
    internal delegate void NoASignoutReceivedHandler();

    /// <summary>
    /// Holds the account SDK interface of the app and hands its responses to the main page.
    /// </summary>
    internal class NoaEnablerUtility
    {
        internal event SDKResponseReceivedHandler SDKResponseReceivedEvent;

        internal event NoASignoutReceivedHandler NoASignoutReceived;

        /// <summary>
        /// Gets the account SDK interface; null until InitializeNoA.
        /// </summary>
        internal INoaInterface NoA { get; private set; }

        /// <summary>
        /// Gets or sets whether a sign-in or sign-out is waiting for its response.
        /// </summary>
        internal bool OperationInProgress { get; set; }

        /// <summary>
        /// Opens the account SDK interface once; later calls keep the open one.
        /// </summary>
        internal void InitializeNoA()
        {
            if (this.NoA != null)
            {
                return;
            }

            this.NoA = new NoaInterface();
            this.NoA.Initialize(string.Empty, string.Empty, ServerUrl.Production, "ContactStore", null);
            this.NoA.SignInResponseEvent += (status, account) => this.OnResponse(status, account, false);
            this.NoA.SignOutResponseEvent += status => this.OnResponse(status, null, true);
        }

        internal void SignIn(bool invalidateToken)
        {
            this.OperationInProgress = true;
            this.NoA.SignIn(invalidateToken);
        }

        internal void SignOut()
        {
            this.OperationInProgress = true;
            if (this.NoASignoutReceived != null)
            {
                this.NoASignoutReceived();
            }

            this.NoA.SignOut();
        }

        internal void CloseNoAInterface()
        {
            if (this.NoA != null)
            {
                this.NoA.Close();
                this.NoA = null;
            }
        }

        private void OnResponse(ErrorStatus status, IAccount account, bool needToQuit)
        {
            if (this.SDKResponseReceivedEvent != null)
            {
                this.SDKResponseReceivedEvent(status, account, needToQuit);
            }
        }
    }
}
