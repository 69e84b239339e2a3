/*
 * Installs a set of preloaded application packages without user action and records their progress
 * and outcome as registry values under the silent installer root path. StartWork asks
 * ShouldStartWork whether work is due. If it is, DoStartWork marks the session as running, and
 * PrepareInstall loads the apps through the subclass's LoadPreloadedApps, queues them and starts a
 * bounded number at once. Each package's status callback updates the shared counters, starts the
 * next queued package and calls SendNotifyComplete, which either requeues first-pass failures once
 * or writes the completion values and raises WorkCompleted. The subclasses differ in how apps are
 * loaded, when work starts and whether package files are deleted after each install.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Nokia.SilentInstaller.Runtime;
using Windows.Management.Deployment;
using Windows.Phone.Management.Deployment;

#endregion

namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// Keeps two counters that start equal: _preloadedPackagesCounter counts packages without a
    /// final state and _installationrequestsTracker counts requests still open. Completion is
    /// decided by both reaching zero together with the failure and boot counter checks in
    /// SendNotifyComplete.
    /// </summary>
    public abstract class InstallManager
    {
        #region Constructors

        /// <summary>
        /// The provider is required because every registry path and value name used below is read
        /// from it.
        /// </summary>
        protected InstallManager(InstallDataProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            InstallDataProvider = provider;
            WorkCompletedEventTriggered = false;
            RunningAfterOTAUpdate = false;
        }

        #endregion

        #region Fields 

        protected readonly InstallDataProvider InstallDataProvider;

        /// <summary>
        /// Holds packages whose first attempt ended NotInstalled. SendNotifyComplete copies them
        /// back into the main queue for a single retry pass.
        /// </summary>
        private readonly Queue<PreloadApplicationInfo> _failedinstallationQueue = new Queue<PreloadApplicationInfo>();
        /// <summary>
        /// Also used as the lock object by TriggerInstall and InfoInstallStatusChanged. C# locks
        /// are reentrant, so the handler can call TriggerInstall while it already holds this lock.
        /// </summary>
        private readonly Queue<PreloadApplicationInfo> _installationQueue = new Queue<PreloadApplicationInfo>();
        /// <summary>
        /// Incremented for each first-pass failure and decremented for each final state reached
        /// during the retry pass. It must equal _failedinstallationQueue.Count for a retry to
        /// start.
        /// </summary>
        private int _failedPreloadedPackagesCounter;

        /// <summary>
        /// Set by any NotInstalled result. It chooses between writing 1 and 2 to
        /// AppsInstallCompleted unless the boot counter has reached 2.
        /// </summary>
        private bool _installationFailureHappend;

        private int _installationrequestsTracker;

        private int _preloadedPackagesCounter;

        /// <summary>
        /// True during the retry pass. Failures are then counted down instead of requeued, and
        /// SendNotifyComplete will not start a second retry.
        /// </summary>
        private bool _retryingFailedInstallationRequests;

        private CSilentInstallerRuntime _runtime;

        #endregion

        #region Public Events

        public event WorkCompletedEventHandler WorkCompleted;
        public event StartDelayedInstallationEventHandler ReadyToStartDelayedInstallation;

        #endregion

        #region Public Properties

        /// <summary>
        /// When true, SendNotifyComplete increments the BootCounter registry value before raising
        /// WorkCompleted. The boot counter gates both the retry pass and the completion value.
        /// </summary>
        public bool CallFromOnBoot { get; set; }

        public bool CallFromOnRestartAfterUpdate { get; set; }

        /// <summary>
        /// Set by Tier3InstallManager.ShouldStartWork. QueuePreloadedAppsForInstall then writes 1
        /// to AppsInstallCompleted before queuing anything.
        /// </summary>
        protected bool RunningAfterOTAUpdate { get; set; }

        public bool MultivariantEnabled { get; set; }

        /// <summary>
        /// When true, SendNotifyComplete never writes AppsInstallCompleted. FwUpdateInstallManager
        /// sets it in its constructor.
        /// </summary>
        public bool IgnoreAppsInstallCompleted { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Prevents WorkCompleted from being raised twice. It is set only after the event is
        /// actually raised, so a call made with no subscriber leaves it false.
        /// </summary>
        private bool WorkCompletedEventTriggered { get; set; }

        #endregion

        internal CSilentInstallerRuntime SiRuntime
        {
            // Fetches the runtime singleton on first access and caches it for all later registry
            // calls.
            get { return _runtime ?? (_runtime = CSilentInstallerRuntime.GetInstance()); }
        }

        #region Public Methods

        /// <summary>
        /// The state is always set to READY. The method either starts installing or reports
        /// completion straight away.
        /// </summary>
        public virtual void StartWork(out InstallManagerState state)
        {
            state = InstallManagerState.READY;

            if (ShouldStartWork())
            {
                DoStartWork();
            }
            else
            {
                // No need to go Install, unless user restarts manually after OTA update
                SendWorkDoneMessage();
            }
        }

        #endregion

        #region Protected Methods

        protected abstract uint LoadPreloadedApps(InstallDataProvider dataProvider,
                                                  List<PreloadApplicationInfo> preloadApplicationInfos);

        /// <summary>
        /// Raises WorkCompleted at most once. With no subscriber it returns before
        /// DoFinalCleanupIfAny and leaves the flag unset, so a later call can still raise the
        /// event. Cleanup always runs before the event is raised.
        /// </summary>
        protected void SendWorkDoneMessage()
        {
            if (WorkCompletedEventTriggered)
            {
                InstacyvoTro.LogResult(
                    GetType().Name + ":WorkCompleted event already triggered, so need to trigger again",
                    LogType.Info);
                return;
            }

            InstacyvoTro.LogResult(
                GetType().Name +
                ":\tAll applications are installed ,No need to do any work, can send WorkCompleted notification now",
                LogType.Info);

            if (WorkCompleted == null)
            {
                return;
            }
            DoFinalCleanupIfAny();
            WorkCompleted(this, new InstallManagerEventArgs(this));
            WorkCompletedEventTriggered = true;
        }

        protected virtual void DoFinalCleanupIfAny()
        {
        }

        /// <summary>
        /// Raises ReadyToStartDelayedInstallation only when a handler is attached; otherwise it
        /// does nothing.
        /// </summary>
        protected void SendReadyToStartDelayedInstallation()
        {
            if (ReadyToStartDelayedInstallation == null)
            {
                return;
            }

            ReadyToStartDelayedInstallation(this, new InstallManagerEventArgs(this));
        }

        /// <summary>
        /// Writes 2 to WorkCompletedForSession to mark the session as running before any package is
        /// queued. SendNotifyComplete writes 1 when the work ends.
        /// </summary>
        protected void DoStartWork()
        {
            UpdateWorkStatusInRegistry(true);
            InstacyvoTro.FreeMemory();
            // The pending platform installs are only counted for the log; they do not change what
            // gets queued.
            var pendingPackages = InstallationManager.GetPendingPackageInstalls();
            if (pendingPackages != null)
            {
                var packageInstallObject = pendingPackages.ToArray();
                InstacyvoTro.LogResult(
                    string.Format("Currently  {0} installation requests pending", packageInstallObject.Count()),
                    LogType.Info);
            }
            PrepareInstall();
        }

        /// <summary>
        /// Called once per package final state and when there is nothing to install. It ends in one
        /// of three ways: completion (registry values written and WorkCompleted raised), a one-time
        /// retry of failed packages, or an early return while requests are still open.
        /// </summary>
        protected void SendNotifyComplete(bool triggerCompletedEvent = true)
        {
            uint bootCounter = GetBootCounter();
            InstacyvoTro.LogResult(
                string.Format(
                    "_preloadedPackagesCounter is {0}\t_failedPreloadedPackagesCounter is {1}\t_installationrequestsTracker is {2}\tBootCounter is {3}",
                    _preloadedPackagesCounter, _failedPreloadedPackagesCounter, _installationrequestsTracker,
                    bootCounter), LogType.Info);
            // True when no failures are pending or the boot counter is at least 2. For example,
            // with one failure and bootCounter 0 it is false, so the completion branch is skipped
            // and the retry branch can run.
            var otaFailureRetryConditionSatisfied = (_failedPreloadedPackagesCounter == 0) ||
                                                    ((bootCounter >= 2) && (_failedPreloadedPackagesCounter >= 0));
            uint registryCompleteWorkValue = 1;

            if ((_preloadedPackagesCounter == 0) && (_installationrequestsTracker == 0) &&
                (otaFailureRetryConditionSatisfied))
            {
                InstacyvoTro.LogResult(
                    string.Format("_installationFailureHappend value is {0}\t bootCounter is {1}",
                                  _installationFailureHappend, bootCounter), LogType.Info);
                // With no failure the value is 2. With a failure it is 2 only once bootCounter is
                // at least 2, and 1 otherwise. Tier3 ShouldStartWork treats any value other than 2
                // as unfinished, so 1 makes work run again on a later start.
                registryCompleteWorkValue = (uint) (_installationFailureHappend
                                                        ? (bootCounter >= 2) ? 2 : 1
                                                        : 2);

                _retryingFailedInstallationRequests = false;
            }
            else if (((_installationQueue != null) && (_preloadedPackagesCounter == 0) &&
                      (!_retryingFailedInstallationRequests) &&
                      (_failedinstallationQueue.Count == _failedPreloadedPackagesCounter) &&
                      (bootCounter == 0)))
            {
                // Reached only after every package has reported, with no retry running, every
                // counted failure held in the failed queue and a boot counter of 0. For example,
                // with 3 apps and 1 failure the counters are preloaded 0, tracker 0 and failed 1,
                // so the failed app is queued again.
                InstacyvoTro.LogResult(
                    string.Format("Retrying failed installation requests for {0} preloaded applications",
                                  _failedinstallationQueue.Count), LogType.Info);
                _retryingFailedInstallationRequests = true;
                // The failed queue itself is not emptied. Its items are copied into the main
                // queue, and its count keeps matching _failedPreloadedPackagesCounter until the
                // retry results come in.
                foreach (var queue in _failedinstallationQueue)
                {
                    _installationQueue.Enqueue(queue);
                    InstacyvoTro.LogResult(string.Format("Added {0} to Installation queue again", queue.Name),
                                           LogType.Info);
                }
                // Both counters are reset to the retry size and the failure flag is cleared, so
                // the completion value reflects only the retry outcome.
                _preloadedPackagesCounter = _installationQueue.Count;
                _installationrequestsTracker = _preloadedPackagesCounter;
                _installationFailureHappend = false;
                InstacyvoTro.LogResult("_installationrequestsTracker value reset to " + _installationrequestsTracker,
                                       LogType.Info);
                // Uses the default count of 1, so retried packages are installed one at a time
                // rather than with the configured parallel count.
                TriggerInstall();

                return;
            }
            if (IgnoreAppsInstallCompleted)
            {
                InstacyvoTro.LogResult(
                    String.Format("IgnoreAppsInstallCompleted set to true, so not setting {0} registry value",
                                  InstallDataProvider.AppsInstallCompleted), LogType.Info);
            }
            else
            {
                // This write also runs when neither branch above matched. For example, with 3 apps
                // and one installed, the counters are 2 and 2, so the value 1 is written on each
                // such callback before the early return below.
                var registryValueUpdated = UpdateRegistryValue(
                    InstallDataProvider.SilentInstallerRootRegistryPath,
                    InstallDataProvider.AppsInstallCompleted,
                    registryCompleteWorkValue);
                InstacyvoTro.LogResult(
                    string.Format(
                        "'{0}' value in registry updated with {1}, registry update return value is {2} , _installationrequestsTracker is {3}",
                        InstallDataProvider.AppsInstallCompleted, registryCompleteWorkValue, registryValueUpdated,
                        _installationrequestsTracker), LogType.Info);
            }
            // Requests are still open, so the version caches, session status and completion event
            // are left for a later callback.
            if (_installationrequestsTracker > 0)
            {
                InstacyvoTro.LogResult(string.Format("'{0}' requests in inprogress or yet to queue",
                                                     _installationrequestsTracker), LogType.Info);
                return;
            }

            // Caches the current label ID and firmware revision so the next ShouldStartWork
            // compares against what this run installed for.
            CheckLabelIdVersion(true);
            CheckFirmwareVersion(true);
            UpdateWorkStatusInRegistry(false);

            // FwUpdateInstallManager passes false when it has nothing to do and raises the done
            // message itself.
            if (!triggerCompletedEvent)
            {
                return;
            }

            // Without a subscriber the boot counter is not incremented either.
            if (WorkCompleted == null)
            {
                return;
            }

            InstacyvoTro.LogResult("CallFromOnBoot value is  " + CallFromOnBoot, LogType.Info);
            if (CallFromOnBoot)
            {
                // bootCounter is a local copy, so the pre-increment only changes the value
                // written. For example, a count of 1 is stored as 2.
                var tmpValue = bootCounter;
                UpdateRegistryValue(
                    InstallDataProvider.SilentInstallerRootRegistryPath,
                    InstallDataProvider.BootCounter, ++bootCounter);
                InstacyvoTro.LogResult(
                    string.Format("BootCounter value is {0}\t will be updated to {1}, updated value is {2}", tmpValue,
                                  bootCounter, GetBootCounter()),
                    LogType.Info);
            }

            SendWorkDoneMessage();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The base version returns false, so a base StartWork only reports completion. The
        /// subclasses override this.
        /// </summary>
        public virtual bool ShouldStartWork()
        {
            return false;
        }

        /// <summary>
        /// True only when the CanLaunchToast DWORD is exactly 1.
        /// </summary>
        private bool CanLaunchToast()
        {
            var canLaunchToast = SiRuntime.GetRegDWORDValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                                             InstallDataProvider.CanLaunchToast);

            return (canLaunchToast == 1);
        }

        /// <summary>
        /// Returns true when a current label ID exists and the cached one is missing or differs.
        /// The comparison is case-insensitive, so a current "X1" against a cached "x1" gives false.
        /// The current value is written to the cache only when updateInRegistry is true.
        /// </summary>
        protected bool CheckLabelIdVersion(bool updateInRegistry = false)
        {
            var currentLabelIdVersion = SiRuntime.GetRegSZValue(InstallDataProvider.NokiaVariantTargetinginfo,
                                                          InstallDataProvider.LabelId);
            var cachedLabelIdVersion = SiRuntime.GetRegSZValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                                               InstallDataProvider.LabelId);

            InstacyvoTro.LogResult(
                string.Format("Current LabelID is {0},  Cached LabelID is {1}", currentLabelIdVersion,
                              cachedLabelIdVersion), LogType.Info);

            // A missing cache with a present current value counts as a change. A missing current
            // value never does.
            var returnvalue = string.IsNullOrEmpty(cachedLabelIdVersion) && !string.IsNullOrEmpty(currentLabelIdVersion);

            if (!string.IsNullOrEmpty(currentLabelIdVersion) && !string.IsNullOrEmpty(cachedLabelIdVersion))
            {
                try
                {
                    var result = string.Compare(currentLabelIdVersion, cachedLabelIdVersion,
                                                StringComparison.InvariantCultureIgnoreCase) == 0;
                    if (!result)
                    {
                        returnvalue = true;
                    }
                }
                catch (Exception ee)
                {
                    InstacyvoTro.LogResult("Exception in CheckFirmwareVersion()\r\n" + ee, LogType.Info);
                }
            }

            if (returnvalue)
            {
                if (!string.IsNullOrEmpty(currentLabelIdVersion))
                {
                    if (updateInRegistry)
                    {
                        UpdateRegistryStringValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                                  InstallDataProvider.LabelId, currentLabelIdVersion);
                    }
                }
            }
            return returnvalue;
        }

        /// <summary>
        /// Follows the same rules as CheckLabelIdVersion, applied to the firmware revision read
        /// from the platform targeting key.
        /// </summary>
        protected bool CheckFirmwareVersion(bool updateInRegistry = false)
        {
            var currentFirmwareVersion = SiRuntime.GetRegSZValue(InstallDataProvider.SystemPlatformVariantTargetinginfo,
                                                                 InstallDataProvider.PhoneFirmwareRevision);
            var cachedFirmwareVersion = SiRuntime.GetRegSZValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                                                InstallDataProvider.PhoneFirmwareRevision);

            InstacyvoTro.LogResult(
                string.Format("Current FWVersion is {0},  Cached FWVersion is {1}", currentFirmwareVersion,
                              cachedFirmwareVersion), LogType.Info);

            var returnvalue = string.IsNullOrEmpty(cachedFirmwareVersion) && !string.IsNullOrEmpty(currentFirmwareVersion);

            if (!string.IsNullOrEmpty(currentFirmwareVersion) && !string.IsNullOrEmpty(cachedFirmwareVersion))
            {
                try
                {
                    var result = string.Compare(currentFirmwareVersion, cachedFirmwareVersion,
                                                StringComparison.InvariantCultureIgnoreCase) == 0;
                    if (!result)
                    {
                        returnvalue = true;
                    }
                }
                catch (Exception ee)
                {
                    InstacyvoTro.LogResult("Exception in CheckFirmwareVersion()\r\n" + ee, LogType.Info);
                }
            }

            if (returnvalue)
            {
                if (!string.IsNullOrEmpty(currentFirmwareVersion))
                {
                    if (updateInRegistry)
                    {
                        UpdateRegistryStringValue(InstallDataProvider.SilentInstallerRootRegistryPath, 
                            InstallDataProvider.PhoneFirmwareRevision, currentFirmwareVersion);
                    }
                }
            }
            return returnvalue;
        }

        /// <summary>
        /// Creates the subkey root\Id and stores the offer and instance IDs. TriggerInstall calls
        /// this before Install, so the key exists before any progress callback writes under it.
        /// </summary>
        private void CreateRegistryDataForPreloadedApp(PreloadApplicationInfo topApp)
        {
            var appRootPath = string.Format("{0}\\{1}", InstallDataProvider.SilentInstallerRootRegistryPath,
                                            topApp.Id);

            SiRuntime.CreateKey(appRootPath);
            UpdateRegistryStringValue(appRootPath, InstallDataProvider.OfferId, topApp.OfferId);
            UpdateRegistryStringValue(appRootPath, InstallDataProvider.InstanceId,
                                      topApp.InstanceId);
        }

        /// <summary>
        /// Reads the BootCounter DWORD on every call, so each caller sees the latest stored value.
        /// </summary>
        private uint GetBootCounter()
        {
            return SiRuntime.GetRegDWORDValue(InstallDataProvider.SilentInstallerRootRegistryPath, InstallDataProvider.BootCounter);
        }

        private void InfoInstallProgressChanged(object sender, InstallEventArgs args)
        {
            UpdateApplicationInstallStatus(args.ApplicationInfo);
        }

        /// <summary>
        /// Installed and NotInstalled are final states that close a request. Staged only records
        /// progress, and any other state is ignored. The whole body, including the catch, runs
        /// under the queue lock.
        /// </summary>
        private void InfoInstallStatusChanged(object sender, InstallEventArgs args)
        {
            lock (_installationQueue)
            try
            {
                if (args == null)
                {
                    return;
                }
                var info = args.ApplicationInfo;
                var installState = info.InstallState;
                switch (installState)
                {
                    case PackageInstallState.Installed:
                        // Counters change before TriggerInstall and SendNotifyComplete run, so the
                        // completion check sees this package as finished.
                        _preloadedPackagesCounter--;

                        // During the retry pass each final state, success or failure, counts down
                        // the pending retries.
                        if (_retryingFailedInstallationRequests)
                        {
                            _failedPreloadedPackagesCounter--;
                        }

                        UpdateApplicationInstallStatus(info);
                        _installationrequestsTracker--;
                        DoCleanUp(info);
                        // Starting the next queued package before the completion check keeps the
                        // number of running installs steady: one finishes, one starts.
                        TriggerInstall();
                        SendNotifyComplete();
                        break;
                    case PackageInstallState.Staged:
                        UpdateApplicationInstallStatus(info);
                        break;
                    case PackageInstallState.NotInstalled:
                        // A first-pass failure is queued for retry and counted. A failure during
                        // the retry pass only counts down and is not requeued.
                        _preloadedPackagesCounter--;

                        if (_retryingFailedInstallationRequests)
                        {
                            _failedPreloadedPackagesCounter--;
                        }
                        else
                        {
                            _failedinstallationQueue.Enqueue(info);
                            _failedPreloadedPackagesCounter++;
                        }

                        UpdateApplicationInstallStatus(info);
                        _installationrequestsTracker--;
                        _installationFailureHappend = true;
                        DoCleanUp(info);
                        TriggerInstall();
                        SendNotifyComplete();
                        break;
                }
            }
            catch (Exception ex)
            {
                // The handler still advances the queue and re-checks completion after an
                // exception, so one bad callback does not leave the remaining packages waiting.
                InstacyvoTro.LogResult("Exception in InfoInstallStatusChanged handler \r\n" + ex, LogType.Info);

                //To avoid unwanted stuck situations,  trigger from here
                SendNotifyComplete();
                TriggerInstall();
            }
        }

        /// <summary>
        /// Under ConditionalAttribute, calls to this method are kept only in builds that define
        /// DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void LaunchToast(bool begin)
        {
            if (!CanLaunchToast())
            {
                return;
            }

            if (begin)
            {
                SiRuntime.InstallBeginToast();
            }
            else
            {
                SiRuntime.InstallEndToast();
            }
        }

        /// <summary>
        /// Clamps the parallel start count from the registry: 0 becomes 1 and anything above 25
        /// becomes 25. For example, 40 starts 25 installs, or fewer if the queue is shorter.
        /// </summary>
        private void PrepareInstall()
        {
            QueuePreloadedAppsForInstall();
            var minParallelInstallCount = SiRuntime.GetRegDWORDValue(
                InstallDataProvider.SilentInstallerRootRegistryPath, InstallDataProvider.MinParallelInstallationCount);

            if (minParallelInstallCount == 0)
            {
                minParallelInstallCount = 1;
            }
            else if (minParallelInstallCount > 25)
            {
                minParallelInstallCount = 25;
            }

            // If nothing was queued, TriggerInstall only logs an empty queue for each slot.
            TriggerInstall(minParallelInstallCount);
        }

        /// <summary>
        /// Loads the app list, resets all counters for a fresh pass and fills the installation
        /// queue. Apps already recorded as staged are moved to the end of the queue.
        /// </summary>
        private void QueuePreloadedAppsForInstall()
        {
            var preloadApplicationInfos = new List<PreloadApplicationInfo>();
            // The returned total is stored as TotalAppCount and may differ from the number of list
            // entries, which drives the counters.
            var totalApps = LoadPreloadedApps(InstallDataProvider, preloadApplicationInfos);

            _preloadedPackagesCounter = preloadApplicationInfos.Count;
            _installationrequestsTracker = _preloadedPackagesCounter;
            _failedPreloadedPackagesCounter = 0;
            _installationFailureHappend = false;

            // With nothing to install, SendNotifyComplete sees all counters at zero and takes the
            // completion branch.
            if (totalApps == 0 || preloadApplicationInfos.Count == 0)
            {
                SendNotifyComplete();
                return;
            }

            if (RunningAfterOTAUpdate)
            {
                var registryValueUpdated =
                    UpdateRegistryValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                        InstallDataProvider.AppsInstallCompleted, 1);
                InstacyvoTro.LogResult(
                    String.Format(
                        "RunningAfterOTAUpdate is true , '{0}' value in registry updated with {1}, registry update return value is {2}",
                        InstallDataProvider.AppsInstallCompleted, 1, registryValueUpdated), LogType.Info);
            }
            InstacyvoTro.FreeMemory();

            UpdateRegistryValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                InstallDataProvider.TotalAppCount, totalApps);

            InstacyvoTro.LogResult(
                string.Format("QueuePreloadedAppsForInstall, number of preloaded applications to queue is  {0}",
                              preloadApplicationInfos.Count), LogType.Info);

            var stagedAppids =  new List<string>();
            // Collects the IDs that the registry records as already staged under the root path.
            InstacyvoTro.QueryStagedAppsFromRegistry(stagedAppids, InstallDataProvider.SilentInstallerRootRegistryPath);
            var appInfoToStageLater =  new List<PreloadApplicationInfo>();

            // Every app gets both handlers before it is queued, so its status changes reach the
            // shared counters.
            preloadApplicationInfos.ForEach(
                preloadApplicationInfo =>
                    {
                        preloadApplicationInfo.InstallProgressChanged +=
                            InfoInstallProgressChanged;
                        preloadApplicationInfo.InstallStatusChanged += InfoInstallStatusChanged;

                        if (stagedAppids.Contains(preloadApplicationInfo.Id))
                        {
                            appInfoToStageLater.Add(preloadApplicationInfo);
                            return;
                        }
                        _installationQueue.Enqueue(preloadApplicationInfo);
                        InstacyvoTro.LogResult(
                            string.Format(
                                "Enqueue'd the preloaded application into installation queue,  SourceLocation is {0}",
                                preloadApplicationInfo.SourceLocation), LogType.Info);
                    });

            // When only staged apps remain, the calling thread waits 10 seconds before queuing
            // them. An exception during the wait is logged and queuing continues.
            if(_installationQueue.Count ==0 && appInfoToStageLater.Count >0)
            {
                try
                {
                    Thread.Sleep(10000);
                }
                catch(Exception ex)
                {
                    InstacyvoTro.LogResult(
                        string.Format("Error occurred during wait, _installationQueue.Count is 0 and appInfoToStageLater.Count is {0}\r\n{1}", appInfoToStageLater.Count,ex), LogType.Info);
                }
            }

            appInfoToStageLater.ForEach(
                preloadApplicationInfo =>
                    {
                    _installationQueue.Enqueue(preloadApplicationInfo);
                    InstacyvoTro.LogResult(
                 string.Format(
                     "Enqueue'd the preloaded application ( as per silent installer cache staged already) into installation queue,  SourceLocation is {0}",
                     preloadApplicationInfo.SourceLocation), LogType.Info);
                    });
        }

        /// <summary>
        /// Runs the loop minParallelInstallCount times, each time dequeuing at most one package.
        /// For example, a count of 4 with 2 queued starts 2 installs and logs an empty queue twice.
        /// </summary>
        private void TriggerInstall(uint minParallelInstallCount = 1)
        {
            lock (_installationQueue)
            {
                for (var i = 0; i < minParallelInstallCount; i++)
                {
                    if ((_installationQueue != null) && (_installationQueue.Count > 0))
                    {
                        InstacyvoTro.FreeMemory();
                        var top = _installationQueue.Dequeue();

                        if (top != null)
                        {
                            InstacyvoTro.LogResult(
                                string.Format(
                                    "TriggerInstall, Dequeue'd the top application and triggering install SourceLocation is {0}",
                                    top.SourceLocation), LogType.Info);
                            //Store OfferID for this Id
                            CreateRegistryDataForPreloadedApp(top);
                            //Now Install
                            top.Install();
                        }
                    }
                    else
                    {
                        InstacyvoTro.LogResult("Application installation queue is empty", LogType.Info);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the package's progress, numeric install state and start and end times under
        /// root\Id. It runs on progress events and on each status change.
        /// </summary>
        private void UpdateApplicationInstallStatus(PreloadApplicationInfo info)
        {
            var appRootPath = string.Format("{0}\\{1}", InstallDataProvider.SilentInstallerRootRegistryPath,
                                            info.Id);
            UpdateRegistryValue(appRootPath, InstallDataProvider.Progress, info.Progress);
            UpdateRegistryValue(appRootPath, InstallDataProvider.Installed, (uint) info.InstallState);
            UpdateRegistryStringValue(appRootPath, InstallDataProvider.InstallStartTime, info.InstallStartTime);
            UpdateRegistryStringValue(appRootPath, InstallDataProvider.InstallEndTime, info.InstallEndTime);
            InstacyvoTro.LogResult(
                string.Format(
                    "Progress is '{0}' , status is '{1}' for application '{2}', PreloadedAppsCounter value is {3}",
                    info.Progress, info.InstallState, info.Name, _preloadedPackagesCounter),
                LogType.Info);
            InstacyvoTro.LogMemory();
        }

        private void UpdateRegistryStringValue(string rootPath, string keyValue, string content)
        {
            SiRuntime.SetRegSZValue(rootPath, keyValue, content);
        }

        /// <summary>
        /// Returns whatever the runtime reports for the DWORD write; SendNotifyComplete and
        /// QueuePreloadedAppsForInstall only log it.
        /// </summary>
        private bool UpdateRegistryValue(string rootPath, string keyValue, uint appcount)
        {
            return SiRuntime.SetRegDWORDValue(rootPath, keyValue, appcount);
        }

        /// <summary>
        /// WorkCompletedForSession is 2 while work is running and 1 once it has finished.
        /// </summary>
        private void UpdateWorkStatusInRegistry(bool start)
        {
            UpdateRegistryValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                InstallDataProvider.WorkCompletedForSession, (uint) (start ? 2 : 1));
        }

        /// <summary>
        /// Called under the queue lock after each Installed or NotInstalled state and before the
        /// next install starts.
        /// </summary>
        protected virtual void DoCleanUp(PreloadApplicationInfo info)
        {
        }

        #endregion
    }

    /// <summary>
    /// Loads apps through InstacyvoTro.LoadPreloadedApps. It starts work when installation is
    /// unfinished, or when the label ID, the firmware revision or a restart after update shows the
    /// device may carry new apps.
    /// </summary>
    public class Tier3InstallManager : InstallManager
    {
        #region Constructors

        public Tier3InstallManager(InstallDataProvider provider)
            : base(provider)
        {
            // The base constructor runs first and leaves the flags false.
            MultivariantEnabled = false;
        }

        #endregion

        #region Protected Methods

        protected sealed override uint LoadPreloadedApps(InstallDataProvider dataProvider,
                                                         List<PreloadApplicationInfo> preloadApplicationInfos)
        {
            return InstacyvoTro.LoadPreloadedApps(InstallDataProvider, preloadApplicationInfos);
        }

        #endregion

        /// <summary>
        /// Any value other than 2 means unfinished, so a missing or zero value also starts work.
        /// The checks run without updating the caches and stop at the first true result, so the
        /// firmware check is skipped when the label changed. SendNotifyComplete refreshes both
        /// caches once the work finishes.
        /// </summary>
        public override bool ShouldStartWork()
        {
            var appInstallCompleted = SiRuntime.GetRegDWORDValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                                                  InstallDataProvider.AppsInstallCompleted);
            var doNotCompleteWork = !(appInstallCompleted == 2);
            if (doNotCompleteWork)
            {
                return true;
            }
            if (CheckLabelIdVersion() || CheckFirmwareVersion() || CallFromOnRestartAfterUpdate)
            {
                RunningAfterOTAUpdate = true;
                InstacyvoTro.LogResult(
                    "CheckFirmwareVersion() detected new firmware, so need to check new applications are delivered via OTA",
                    LogType.Info);
                return true;
            }

            InstacyvoTro.LogResult(
                "CheckFirmwareVersion() detected nothing new",
                LogType.Info);
            return false;
        }
    }

    /// <summary>
    /// Deletes each package's license and source files after it reaches a final state. Its start
    /// check uses only AppsInstallCompleted and skips the label and firmware checks.
    /// </summary>
    public class EmbeddedTier3InstallManager : Tier3InstallManager
    {
        public EmbeddedTier3InstallManager(InstallDataProvider provider)
            : base(provider)
        {
        }

        #region Protected Methods

        /// <summary>
        /// Each delete has its own try block, so a failure on the license file still lets the
        /// source file be removed. The outcome is only logged.
        /// </summary>
        protected override void DoCleanUp(PreloadApplicationInfo info)
        {
            try
            {
                File.Delete(info.LicenseUri.AbsolutePath);
                InstacyvoTro.LogResult("Deleted file -> " + info.LicenseUri.AbsolutePath, LogType.Info);
            }
            catch (Exception ee)
            {
                InstacyvoTro.LogResult(
                    "Error Deleting file -> " + info.LicenseUri.AbsolutePath + Environment.NewLine + ee,
                    LogType.Info);
            }

            try
            {
                File.Delete(info.SourceLocationUri.AbsolutePath);
                InstacyvoTro.LogResult("Deleted file -> " + info.SourceLocationUri.AbsolutePath, LogType.Info);
            }
            catch (Exception ee)
            {
                InstacyvoTro.LogResult(
                    "Error Deleting file -> " + info.SourceLocationUri.AbsolutePath + Environment.NewLine + ee,
                    LogType.Info);
            }
        }

        #endregion
        /// <summary>
        /// Returns true unless AppsInstallCompleted is exactly 2.
        /// </summary>
        public override bool ShouldStartWork()
        {
            var appInstallCompleted = SiRuntime.GetRegDWORDValue(InstallDataProvider.SilentInstallerRootRegistryPath,
                                                                  InstallDataProvider.AppsInstallCompleted);
            var doNotCompleteWork = !(appInstallCompleted == 2);
            return doNotCompleteWork;
        }
    }

    /// <summary>
    /// Skips ShouldStartWork and decides whether to work from the PackagePaths value alone. It also
    /// ignores AppsInstallCompleted so that apps delivered with a firmware update get installed.
    /// </summary>
    public class FwUpdateInstallManager : InstallManager
    {
        public FwUpdateInstallManager(InstallDataProvider provider)
            : base(provider)
        {
            //Ignore contents inregistrykey to detect new applications during FIrmware update
            IgnoreAppsInstallCompleted = true;
        }

        /// <summary>
        /// State is set to READY, and ProcessMvPackagePaths decides whether to install or finish
        /// immediately.
        /// </summary>
        public override void StartWork(out InstallManagerState state)
        {   
            state = InstallManagerState.READY;
            ProcessMvPackagePaths();
        }

        /// <summary>
        /// Reads PackagePaths again and hands it, with a new empty list, to the update-specific
        /// loader.
        /// </summary>
        protected override uint LoadPreloadedApps(InstallDataProvider dataProvider,
                                                  List<PreloadApplicationInfo> preloadApplicationInfos)
        {
            var packagePaths = SiRuntime.GetRegSZValueL(
                InstallDataProvider.SIAgentRoot, InstallDataProvider.PackagePaths);

            List<string> lstPackagePaths = new List<string>();

            return InstacyvoTro.LoadPreloadedAppsForInstallAfterFwUpdate(InstallDataProvider, preloadApplicationInfos,
                                                                         packagePaths, lstPackagePaths);
        }

        /// <summary>
        /// With empty paths no package has been counted, so SendNotifyComplete(false) takes the
        /// completion branch: it skips the AppsInstallCompleted write, refreshes the version caches
        /// and writes session status 1. SendWorkDoneMessage then raises WorkCompleted without
        /// incrementing the boot counter.
        /// </summary>
        protected virtual void ProcessMvPackagePaths()
        {
            var packagePaths = SiRuntime.GetRegSZValueL(InstallDataProvider.SIAgentRoot, InstallDataProvider.PackagePaths);

            if (string.IsNullOrEmpty(packagePaths))
            {
                InstacyvoTro.LogResult("PackagePaths is empty, so no need to do any work", LogType.Info);
                SendNotifyComplete(false);
                SendWorkDoneMessage();
                return;
            }

            DoStartWork();
        }

        /// <summary>
        /// Deletes the license file and then the package source file, each attempt logged
        /// separately, so a failure on one does not stop the other.
        /// </summary>
        protected override void DoCleanUp(PreloadApplicationInfo info)
        {
            try
            {
                File.Delete(info.LicenseUri.AbsolutePath);
                InstacyvoTro.LogResult("Deleted file -> " + info.LicenseUri.AbsolutePath, LogType.Info);
            }
            catch (Exception ee)
            {
                InstacyvoTro.LogResult(
                    "Error Deleting file -> " + info.LicenseUri.AbsolutePath + Environment.NewLine + ee,
                    LogType.Info);
            }

            try
            {
                File.Delete(info.SourceLocationUri.AbsolutePath);
                InstacyvoTro.LogResult("Deleted file -> " + info.SourceLocationUri.AbsolutePath, LogType.Info);
            }
            catch (Exception ee)
            {
                InstacyvoTro.LogResult(
                    "Error Deleting file -> " + info.SourceLocationUri.AbsolutePath + Environment.NewLine + ee,
                    LogType.Info);
            }
        }
    }
}
