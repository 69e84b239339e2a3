/*
 * Decides at start-up whether the multivariant preloaded-app install must run, using registry
 * DWORD and string values read through SiRuntime, and then either signals that work is done,
 * starts the install with DoStartWork, or waits for an RPC request. StartWork checks, in order,
 * the apps-install-completed flag, the MultivariantEnabled flag and the warmboot value. When it
 * returns WAITING, the BeginInstallRequestsReceived handler later queues a thread-pool task that
 * detaches the handler, stops the RPC manager and calls SendReadyToStartDelayedInstallation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nokia.SilentInstaller.Agent
{    
    public class MultivariantInstallManager : InstallManager
    {   
        #region Public Methods

        /// <summary>
        /// Sets MultivariantEnabled to true, so StartWork exits early on that flag only if it is
        /// cleared after construction.
        /// </summary>
        public MultivariantInstallManager(InstallDataProvider provider) :
            base(provider)
        {
            MultivariantEnabled = true;
        }
    
        /// <summary>
        /// The out state stays READY on every path except a successfully started RPC manager, where
        /// WAITING tells the caller that the next step will come from the RPC handler.
        /// </summary>
        public sealed override void StartWork(out InstallManagerState state)
        {
            state = InstallManagerState.READY;
            uint appsInstallCompleted = SiRuntime.GetRegDWORDValue(this.InstallDataProvider.SilentInstallerRootRegistryPath, this.InstallDataProvider.AppsInstallCompleted);
            // A completed-flag value of 2 ends the work at once with SendWorkDoneMessage alone,
            // without SendNotifyComplete.
            if(appsInstallCompleted == 2)
            {
                SendWorkDoneMessage();
                return;
            }
            if (!MultivariantEnabled)
            {
                SendWorkDoneMessage();   
                return;
            }
            uint warmBoot = SiRuntime.GetRegDWORDValue(this.InstallDataProvider.MultivariantRootKey, this.InstallDataProvider.Warmboot);
            InstacyvoTro.LogResult(String.Format("Warmboot value is {0}", warmBoot), LogType.Info);
            switch (warmBoot)
            {
                case 1:  //1: Multivariant has already been run at onboot (device 'warmboot') -> work  is done already.                        
                    InstacyvoTro.LogResult("Warmboot value is 1 , Multivariant configuration already run, we can update the flag indicating work is done", LogType.Info);
                    SendNotifyComplete(false);
                    SendWorkDoneMessage();
                    return;
                case 2: //2: Multivariant has not yet been successfully run.                    
                    ProcessMvPackagePaths();                    
                    return;
                default:
                    InstacyvoTro.LogResult(String.Format("Warmboot value is {0}, no need to check further , as MV service sets this value to 2 , if OBA should install multivariant preloaded application", warmBoot), LogType.Info);     
                    
                    // Example: warmboot 0 with the Enabled value 1 and a manager whose Start
                    // returns true gives WAITING; a null manager, a failed Start or Enabled not 1
                    // all end with SendNotifyComplete(false) and SendWorkDoneMessage.
                    if (IsMultivariantEnabled())
                    {                        
                        var manager = Nokia.SilentInstaller.Runtime.RPCManager.GetInstance();

                        if (manager != null && manager.Start())
                        {
                            // The handler is attached only after Start succeeds, and
                            // HandlebeginInstallRPCRequest detaches it again once a request is
                            // handled.
                            manager.BeginInstallRequestsReceived += manager_BeginInstallRequestsReceived;

                            state = InstallManagerState.WAITING;
                            return;
                        }

                        SendNotifyComplete(false);
                        SendWorkDoneMessage();
                        return;
                    }

                    SendNotifyComplete(false);
                    SendWorkDoneMessage();
                    return;
            }
        }
        #endregion

        /// <summary>
        /// Replaces the base loading step so the app list is filled by the multivariant loader, and
        /// its uint result is returned unchanged.
        /// </summary>
        protected sealed override uint LoadPreloadedApps(InstallDataProvider dataProvider, List<PreloadApplicationInfo> preloadApplicationInfos)
        {
            return InstacyvoTro.LoadPreloadedAppsForMultivariant(this.InstallDataProvider, preloadApplicationInfos);
        }

        /// <summary>
        /// The body runs on the thread pool through Task.Run: it waits 1000 ms, then releases the
        /// manager and calls SendReadyToStartDelayedInstallation; the result of Stop is only logged
        /// and does not change the flow.
        /// </summary>
        private async Task<int> HandlebeginInstallRPCRequest(Runtime.RPCManager manager)
        {           
            int ret = await Task.Run(async () =>
            {
                InstacyvoTro.LogResult("HandlebeginInstallRPCRequest-> About to wait for 1 seconds", LogType.Info);
                await Task.Delay(1000);
                InstacyvoTro.LogResult("About to call SendReadyToStartDelayedInstallation", LogType.Info);

                // Detaching before Stop keeps this handler from running again for the same manager
                // instance.
                manager.BeginInstallRequestsReceived -= manager_BeginInstallRequestsReceived;

                bool result = manager.Stop();
                SendReadyToStartDelayedInstallation();
                InstacyvoTro.LogResult("manager.Stop() returned " + result, LogType.Info);
                return 13;
            });

            return ret;
        }

        private bool IsMultivariantEnabled()
        {
            // Only the exact value 1 counts as enabled; every other value returns false.
            uint enabled = SiRuntime.GetRegDWORDValue(this.InstallDataProvider.MultivariantRootKey, "Enabled");
            if (enabled == 1)
            {
                return true;
            }
            return false;
        }

        void manager_BeginInstallRequestsReceived(object sender, object e)
        {
            // Events whose sender is not an RPCManager fail the cast and are ignored.
            var manager = sender as Runtime.RPCManager;
            if (manager != null)
            {

                // Important Note: The following call MUST BE AWAIT AND CALL Stop() method when done to release OBA RPC pipe !!!!
                // And for that reason the invocation below is also being queued to threadpool to decouple processing requests from the remoted object in implementer side (service agent)
                // Otherwise, state will break and all calls will fail after the first message received because they never invoked Stop()
                InstacyvoTro.LogResult("manager_BeginInstallRequestsReceived from client", LogType.Info);
                // The returned task is not awaited, so the handler returns right after queuing the
                // work and its second log line can appear before the 1 second delay ends.
                HandlebeginInstallRPCRequest(manager);
                InstacyvoTro.LogResult("manager_BeginInstallRequestsReceived from client, retruning from handler", LogType.Info);
            }
        }

        /// <summary>
        /// Reached only when warmboot is 2: a null or empty package-paths string ends the work with
        /// notify-complete and work-done messages, and any other value goes on to DoStartWork.
        /// </summary>
        private void ProcessMvPackagePaths()
        {
            string mvPackagePaths = SiRuntime.GetRegSZValueL(this.InstallDataProvider.MultivariantMVPackagePathsRootKey, this.InstallDataProvider.MVPackagePaths);
            if (String.IsNullOrEmpty(mvPackagePaths))
            {
                InstacyvoTro.LogResult("mVPackagePaths is empty, we can update the flag indicating work is done", LogType.Info);
                SendNotifyComplete(false);
                SendWorkDoneMessage();
                return;
            }
            DoStartWork();
        }
    }
}
