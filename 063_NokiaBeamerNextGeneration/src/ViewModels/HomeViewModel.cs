/*
 * Drives the home and connected pages. Commands check network availability and the share session
 * URL. Each then navigates, changes the service mode, or stops sharing and shows a message.
 * Connecting goes through TryConnecting, which hooks the server's failure event for one attempt
 * and passes a successful JSON reply to the service parameters. The mode picker index and the
 * service mode are linked both ways: setting the property switches the mode, while
 * InitializeConnectedAction copies the current mode into the backing field without switching it.
 */
using Nokia.Beamer.NextGeneration.Commands;
using Nokia.Beamer.Native.RT;
using Nokia.Beamer.Server;
using SimpleJson;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Nokia.Beamer.NextGeneration.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        private bool m_showProgressBar = false;

        private bool m_Connected = false;

        private int m_modePickerSelectedIndex = 0;

        public bool m_CanStop = true;

        public ICommand StopSharingCommand { get; private set; }

        public ICommand InitializeHomeCommand { get; private set; }

        public ICommand InitializeConnectedCommand { get; private set; }

        public ICommand StartSingleModeCommand { get; private set; }

        public ICommand ScanQRCodeCommand { get; private set; }

        public ICommand ShareToRemoteCommand { get; private set; }

        public ICommand ButtonShareWhatCommand { get; private set; }

        public ICommand ButtonShareWhereCommand { get; private set; }

        public ICommand AddParticipantsCommand { get; private set; }

        public bool ShowProgressBar
        {
            get
            {
                return this.m_showProgressBar;
            }
            set
            {
                this.m_showProgressBar = value;
                base.NotifyPropertyChanged("ShowProgressBar");
            }
        }

        public bool Connected
        {
            get
            {
                return this.m_Connected;
            }
            set
            {
                this.m_Connected = value;
                base.NotifyPropertyChanged("Connected");
            }
        }

        public bool CanStop
        {
            get
            {
                return this.m_CanStop;
            }
            set
            {
                this.m_CanStop = value;
                base.NotifyPropertyChanged("CanStop");
            }
        }

        public int ModePickerSelectedIndex
        {
            get
            {
                return this.m_modePickerSelectedIndex;
            }
            set
            {
                this.m_modePickerSelectedIndex = value;
                base.NotifyPropertyChanged("ModePickerSelectedIndex");
                // Every assignment applies a mode again, even one with an unchanged index: index 0
                // selects remote and any other index selects local. When offline or when the
                // session URL is empty, sharing is stopped and the message is shown instead.
                if (App.IsNetworkAvailable && !App.ServiceCommunication.ShareSessionUrl.Equals(string.Empty))
                {
                    if (this.m_modePickerSelectedIndex == 0)
                    {
                        App.ServiceCommunication.SetMode(BeamerServiceMode.BEAMER_SERVICE_MODE_REMOTE, false);
                        return;
                    }
                    App.ServiceCommunication.SetMode(BeamerServiceMode.BEAMER_SERVICE_MODE_LOCAL, true);
                    return;
                }
                else
                {
                    this.StopSharingAction(true);
                }
            }
        }

        public HomeViewModel()
        {
            this.Connected = false;
            this.StopSharingCommand = new DelegateCommand(new Action<object>(this.StopSharingButtonAction));
            this.InitializeHomeCommand = new DelegateCommand(new Action<object>(this.InitializeHomeAction));
            this.InitializeConnectedCommand = new DelegateCommand(new Action<object>(this.InitializeConnectedAction));
            this.StartSingleModeCommand = new DelegateCommand(new Action<object>(this.StartSingleModeAction));
            this.ScanQRCodeCommand = new DelegateCommand(new Action<object>(this.ScanQRCodeAction));
            this.ShareToRemoteCommand = new DelegateCommand(new Action<object>(this.ShareToRemoteAction));
            this.ButtonShareWhatCommand = new DelegateCommand(new Action<object>(this.ShareWhatButtonAction));
            this.ButtonShareWhereCommand = new DelegateCommand(new Action<object>(this.ShareWhereButtonAction));
            this.AddParticipantsCommand = new DelegateCommand(new Action<object>(this.AddParticipantsAction));
        }

        private void StopSharingButtonAction(object p)
        {
            this.StopSharingAction(false);
        }

        private void ShareWhatButtonAction(object p)
        {
            // Navigation here needs both the network and a session URL, like AddParticipantsAction
            // and ShareWhereButtonAction; otherwise sharing is stopped and the message is shown.
            if (App.IsNetworkAvailable && !App.ServiceCommunication.ShareSessionUrl.Equals(string.Empty))
            {
                BeamerNavigator.NavigateToViewFinder();
                return;
            }
            this.StopSharingAction(true);
        }

        private async void ShareWhereButtonAction(object p)
        {
            if (App.IsNetworkAvailable && !App.ServiceCommunication.ShareSessionUrl.Equals(string.Empty))
            {
                await Windows.System.Launcher.LaunchUriAsync(new Uri("explore-maps://v2.0/show/map"));
            }
            else
            {
                this.StopSharingAction(true);
            }
        }

        private async void StopSharingAction(bool showMessageBox)
        {
            if (showMessageBox)
            {
                // Queued on the dispatcher, so the message box does not wait for the stop below.
                Deployment.Current.Dispatcher.BeginInvoke(new Action(App.DisplayCannotConnectMessageBox));
            }
            // SetMode(STOP) runs on the thread pool, with CanStop false while it runs. Navigation
            // home happens only after the call returns.
            await Task.Run(delegate
            {
                this.CanStop = false;
                App.ServiceCommunication.SetMode(BeamerServiceMode.BEAMER_SERVICE_MODE_STOP, false);
                this.CanStop = true;
            });
            BeamerNavigator.NavigateToHome();
        }

        private async void InitializeHomeAction(object p)
        {
            // When offline, a connection attempt is made first and the method continues only if it
            // succeeds. When online, no attempt is made here.
            if (App.IsNetworkAvailable || await this.TryConnecting())
            {
                // This reduces to a non-empty session URL with a mode other than stop, and the
                // inner check repeats the mode test. For example, a set URL with mode local goes
                // to the connected page and hides the progress bar. An empty URL or a stopped mode
                // tries connecting instead.
                if (!App.ServiceCommunication.ShareSessionUrl.Equals(string.Empty) && (App.ServiceCommunication.ShareSessionUrl.Equals(string.Empty) || App.ServiceCommunication.CurrentServiceMode != BeamerServiceMode.BEAMER_SERVICE_MODE_STOP))
                {
                    if (App.ServiceCommunication.CurrentServiceMode != BeamerServiceMode.BEAMER_SERVICE_MODE_STOP)
                    {
                        BeamerNavigator.NavigateToConnected();
                        this.ShowProgressBar = false;
                    }
                }
                else
                {
                    await this.TryConnecting();
                }
            }
        }

        private async Task<bool> TryConnecting()
        {
            // The failure handler is attached only for this attempt. Delegates to the same method
            // on the same target compare equal, so the new instance used with -= still detaches
            // it.
            App.ServerCommunication.BeamerServerConnectFailed += new ErrorEventHandler(this.ServerCommunication_BeamerServerConnectFailed);
            this.Connected = false;
            this.ShowProgressBar = true;
            bool connectedSuccessfully = false;
            // If a connection is already in progress, this returns false at once and leaves the
            // progress bar shown and Connected false.
            if (!App.ServerCommunication.IsConnecting)
            {
                JsonObject jsonObject = await App.ServerCommunication.ConnectAsync();
                // A null reply counts as failure, and the progress bar is then cleared only if the
                // failure event fired.
                if (jsonObject != null)
                {
                    App.ServiceCommunication.SetServerParameters(jsonObject);
                    this.Connected = true;
                    this.ShowProgressBar = false;
                    connectedSuccessfully = true;
                }
            }
            App.ServerCommunication.BeamerServerConnectFailed -= new ErrorEventHandler(this.ServerCommunication_BeamerServerConnectFailed);
            return connectedSuccessfully;
        }

        private void ServerCommunication_BeamerServerConnectFailed(object sender, Nokia.Beamer.Server.ErrorEventArgs e)
        {
            // Clears the connection and progress flags and the service parameters, then detaches
            // itself before TryConnecting's own -= runs.
            this.Connected = false;
            this.ShowProgressBar = false;
            App.ServiceCommunication.ResetServiceParameters();
            App.ServerCommunication.BeamerServerConnectFailed -= new ErrorEventHandler(this.ServerCommunication_BeamerServerConnectFailed);
        }

        private void InitializeConnectedAction(object p)
        {
            // When offline or with an empty session URL the connected page cannot be shown, so
            // sharing is stopped and the message is shown.
            if (App.ServiceCommunication.ShareSessionUrl.Equals(string.Empty) || !App.IsNetworkAvailable)
            {
                this.StopSharingAction(true);
                return;
            }
            // Writes the backing field rather than the property, so showing the page does not call
            // SetMode again; the notification after the switch updates the picker. Any mode other
            // than local or remote, stop for example, maps to index 0 and switches the service to
            // remote.
            switch (App.ServiceCommunication.CurrentServiceMode)
            {
                case BeamerServiceMode.BEAMER_SERVICE_MODE_LOCAL:
                    this.m_modePickerSelectedIndex = 1;
                    break;
                case BeamerServiceMode.BEAMER_SERVICE_MODE_REMOTE:
                    this.m_modePickerSelectedIndex = 0;
                    break;
                default:
                    this.m_modePickerSelectedIndex = 0;
                    App.ServiceCommunication.SetMode(BeamerServiceMode.BEAMER_SERVICE_MODE_REMOTE, false);
                    break;
            }
            this.NotifyPropertyChanged("ModePickerSelectedIndex");
        }

        private void StartSingleModeAction(object p)
        {
            App.ServiceCommunication.SetMode(BeamerServiceMode.BEAMER_SERVICE_MODE_REMOTE, false);
        }

        private async void ScanQRCodeAction(object p)
        {
            // Only the network is checked here, not the session URL. When offline, a connection
            // attempt is made and no navigation follows, even if it succeeds.
            if (App.IsNetworkAvailable)
            {
                BeamerNavigator.NavigateToQRScanner();
            }
            else
            {
                await this.TryConnecting();
            }
        }

        private async void ShareToRemoteAction(object p)
        {
            // Follows the same pattern as ScanQRCodeAction.
            if (App.IsNetworkAvailable)
            {
                BeamerNavigator.NavigateToShare();
            }
            else
            {
                await this.TryConnecting();
            }
        }

        private void AddParticipantsAction(object p)
        {
            if (App.IsNetworkAvailable && !App.ServiceCommunication.ShareSessionUrl.Equals(string.Empty))
            {
                BeamerNavigator.NavigateToAddParticipants();
                return;
            }
            this.StopSharingAction(true);
        }
    }
}
