using System;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Portable;
using Ixnotia.Locker.WP8.Common;

namespace Ixnotia.Locker.WP8.UploadAgent
{
    // Acquires a very quick "Periodic" agent type (1/3rd quota available) every 30 minutes to kick off more of our resource intensive agents while in transient mode
    public class PeriodicTransferAgent : ScheduledTransferAgent
    {
        protected override void InitializeServiceLocator()
        {
            ServiceLocator.Register<ILockerSettings>(new Settings());
            // IWp8LockerSettings resolves to the same Settings instance as ILockerSettings, so
            // both share state.
            ServiceLocator.Register<IWp8LockerSettings>(ServiceLocator.Get<ILockerSettings>());
            // Background transfer must be enabled and allowed in the background, but Wi-Fi is not
            // required, unlike the resource-intensive agent.
            ServiceLocator.Register<INetworkConnectionDetector>(new NetworkServices(requireBackgroundTransferEnabled: true, requireAllowedInBackground: true, requireWiFiConnection: false));
            ServiceLocator.Register<Api.Threading.IThreadDispatcher>(new MainThreadDispatcher());
            WP8ApiSession.InitDefault();
        }

        public override AgentTypes AgentType { get { return AgentTypes.Periodic; } }
        public override int AcquisitionTimeoutMilliseconds { get { return 2000; } }
        protected override TimeSpan ExecutionDurationLimit { get { return _executionDurationLimit; } }

        /// <summary>
        /// Measured from ExecutionStart. Processing stops at the first check after 23 seconds.
        /// </summary>
        private readonly TimeSpan _executionDurationLimit = TimeSpan.FromSeconds(23.0);
    }
}
