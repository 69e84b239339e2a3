using RcseObaEnginePRT;

namespace RcseObaEngineWrapper
{
    /// <summary>
    /// The engine's services over the native RCS-e engine component: ITC messages both ways, toasts and tiles.
    /// </summary>
    internal class RcseEngineIpcHandler : IRcseServicesInterface, IItcReceiver
    {
        private readonly CRcseEnginePRT engine = new CRcseEnginePRT();
        private IRcseEngineNativeObserver observer;
        private IRcseEngineNativeObserver applicationModeObserver;

        public static bool IsRCSeEnabled()
        {
            return CRcseEnginePRT.IsRCSeEnabled();
        }

        public static bool IsAppInstalledHelper(System.Guid appGuid)
        {
            return CRcseEnginePRT.IsAppInstalled(appGuid);
        }

        public void SetObserver(IRcseEngineNativeObserver observer)
        {
            this.observer = observer;
        }

        public void SetApplicationModeObserver(IRcseEngineNativeObserver observer)
        {
            applicationModeObserver = observer;
        }

        public bool IsApplicationModeObserverSet()
        {
            return applicationModeObserver != null;
        }

        public void ShowToast(string appGuid, string navigationUri, string title, string content)
        {
            engine.ShowToast(appGuid, navigationUri, title, content);
        }

        public void UpdateTile(string appGuid, string tileXml)
        {
            engine.UpdateTile(appGuid, tileXml);
        }

        public void StartListening()
        {
            engine.StartListening(this);
        }

        public void SendItc(string text, bool queueData = true)
        {
            engine.SendItc(text, queueData);
        }

        public void Close()
        {
            engine.Close();
        }

        /// <summary>A message from the engine goes to the application-mode observer while one is set, else to the observer.</summary>
        public void ItcReceived(string commandName, string data, bool pending)
        {
            IRcseEngineNativeObserver target = applicationModeObserver ?? observer;
            if (target == null) return;
            if (pending) target.PendingItc(commandName, data);
            else target.ReceivedItc(commandName, data);
        }
    }

    /// <summary>
    /// The engine on an emulator or in test mode: the same services over the native component.
    /// </summary>
    internal class RcsEngineEmulation : RcseEngineIpcHandler
    {
    }
}
