/*
 * Wraps a Beamer server connection so the app can request a session and submit a scanned QR code
 * without using the connection type directly. The constructor subscribes to the connection's
 * connect-failed, connected and app-version events and re-raises each one through this class's own
 * events, with this object as sender. ConnectAsync passes the app version to the connection and
 * returns the server's JSON reply. AddQRCodeToSession turns the connection's boolean answer into
 * one of two events. A single connection instance is held for the object's lifetime and is shared
 * by every call.
 */
using Nokia.Beamer.Server;
using SimpleJson;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Net.NetworkInformation;

namespace Nokia.Beamer.NextGeneration
{
    public sealed class ServerCommunication
    {
        /// <summary>
        /// Set once by the constructor and read by every member. A null connection makes the
        /// constructor throw when it subscribes to the first event.
        /// </summary>
        private IBeamerServerConnection m_BeamerServerConnection;
        private bool IsNetworkAvailable
        {
            get
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
        }

        public bool IsConnecting
        {
            get
            {
                return this.m_BeamerServerConnection.IsConnecting;
            }
        }

        public event ErrorEventHandler BeamerServerConnectFailed;
        public event EventHandler BeamerServerConnected;
        public event ApplicationVersionEventHandler BeamerServerAppVersionInfo;
        public event EventHandler ServerCommunicationWrongQRCode;
        public event EventHandler ServerCommunicationQRCodeAdded;

        /// <summary>
        /// Builds the real connection over a new BeamerServerAPI. The other constructor accepts any
        /// IBeamerServerConnection implementation.
        /// </summary>
        public ServerCommunication()
            : this (new BeamerServerConnection(new BeamerServerAPI()))
        {}

        public ServerCommunication(IBeamerServerConnection serverConnection)
        {
            this.m_BeamerServerConnection = serverConnection;
            this.m_BeamerServerConnection.ConnectFailed += new ErrorEventHandler(this.BeamerServerConnection_ConnectFailed);
            this.m_BeamerServerConnection.Connected += new EventHandler(this.BeamerServerConnection_Connected);
            this.m_BeamerServerConnection.BeamerServerAppVersionInfo += new ApplicationVersionEventHandler(this.BeamerServerConnection_BeamerServerAppVersionInfo);
        }
        /// <summary>
        /// Connects to server which will return sessions url, share url (for qr code) and authentication token
        /// </summary>
        public async Task<JsonObject> ConnectAsync()
        {
            // Only one connect may be in flight. A second call while the first is still running
            // throws instead of starting a parallel request.
            if (this.m_BeamerServerConnection.IsConnecting)
            {
                throw new InvalidOperationException("BeamerServerConnection is connecting");
            }
            return await m_BeamerServerConnection.ConnectAsync(App.AppVersion.ToString());
        }
        /// <summary>
        /// Adds scanned QR-code to the session and raises an event telling whether it was accepted
        /// </summary>
        /// <param name="BaseSessionUrl">session url</param>
        /// <param name="qrCode">scanned QR-code</param>
        public async Task AddQRCodeToSession(string BaseSessionUrl, string qrCode)
        {
            // The connection's true or false decides which event fires. Both events carry null
            // event arguments, and nothing fires if no handler is attached.
            bool addQrCode = (await m_BeamerServerConnection.AddQRCodeToSession(BaseSessionUrl, qrCode));
            if (!addQrCode)
            {
                if (this.ServerCommunicationWrongQRCode != null)
                {
                    this.ServerCommunicationWrongQRCode(this, null);
                }
            }
            else
            {
                if (this.ServerCommunicationQRCodeAdded != null)
                {
                    this.ServerCommunicationQRCodeAdded(this, null);
                }
            }
        }

        private void BeamerServerConnection_Connected(object sender, EventArgs e)
        {
            if (this.BeamerServerConnected != null)
            {
                // Handlers are called one by one from the invocation list, in subscription order.
                // Each receives this object as sender rather than the connection, and an exception
                // from one handler stops the ones after it.
                Delegate[] invocationList = this.BeamerServerConnected.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    EventHandler eventHandler = (EventHandler)invocationList[i];
                    eventHandler(this, e);
                }
            }
        }
        private void BeamerServerConnection_ConnectFailed(object sender, ErrorEventArgs e)
        {
            if (this.BeamerServerConnectFailed != null)
            {
                Delegate[] invocationList = this.BeamerServerConnectFailed.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    ErrorEventHandler errorEventHandler = (ErrorEventHandler)invocationList[i];
                    errorEventHandler(this, e);
                }
            }
        }
        private void BeamerServerConnection_BeamerServerAppVersionInfo(object sender, ApplicationVersionEventArgs e)
        {
            // Unlike the other forwarders, the version event is raised inside a new task.
            // Subscribers therefore run off the thread that raised the connection's event, and
            // this handler returns at once.
            Task.Factory.StartNew(() =>
            {
                if (this.BeamerServerAppVersionInfo != null)
                {
                    ApplicationVersionEventHandler beamerServerAppVersionInfo = this.BeamerServerAppVersionInfo;
                    beamerServerAppVersionInfo(this, e);
                }
            });
        }
    }
}
