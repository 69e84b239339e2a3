using System;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Portable;
using Ixnotia.Locker.WP8.Common;

namespace Ixnotia.Locker.WP8.UploadAgent
{
    // Acquires a more resource intensive agent after an acquisition is granted with enough resources available (2/3rd quota vs 1/3rd for periodic under lock screen)
    public class ResourceIntensiveTransferAgent : ScheduledTransferAgent
    {
        protected override void InitializeServiceLocator()
        {
            ServiceLocator.Register<ILockerSettings>(new Settings());
            ServiceLocator.Register<IWp8LockerSettings>(ServiceLocator.Get<ILockerSettings>());
            // Requires Wi-Fi, as well as background transfer being enabled and allowed in the
            // background.
            ServiceLocator.Register<INetworkConnectionDetector>(new NetworkServices(requireBackgroundTransferEnabled: true, requireAllowedInBackground: true, requireWiFiConnection: true));
            ServiceLocator.Register<Api.Threading.IThreadDispatcher>(new MainThreadDispatcher());
            WP8ApiSession.InitDefault();
        }

        public override AgentTypes AgentType { get { return AgentTypes.ResourceIntensive; } }
        /// <summary>
        /// 5000 ms, compared with 2000 ms for the periodic agent.
        /// </summary>
        public override int AcquisitionTimeoutMilliseconds { get { return 5000; } }
        /// <summary>
        /// 9.75 minutes is 9 min 45 s, measured from ExecutionStart.
        /// </summary>
        protected override TimeSpan ExecutionDurationLimit { get { return TimeSpan.FromMinutes(9.75); } }
    }
}
