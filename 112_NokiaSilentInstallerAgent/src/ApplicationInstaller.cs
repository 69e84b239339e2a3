/*
 * Drives a one-at-a-time chain of install managers: the constructor builds a queue of managers,
 * `Install` starts the first one, and each `WorkCompleted` callback decrements a counter and
 * starts the next. Some managers are queued only if their payload files can first be copied out of
 * the package's install folder into a shared cache directory. Copied files are renamed by
 * extension so the manager finds them. When the counter reaches zero, the `InstallCompleted` event
 * is raised. A manager that reports `WAITING` blocks the starting thread on an `AutoResetEvent`
 * until its delayed-start callback fires, and is then resumed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nokia.SilentInstaller.Runtime;

using Windows.Storage;
using System.IO;
using Windows.ApplicationModel;

namespace Nokia.SilentInstaller.Agent
{
    public sealed class ApplicationInstaller : IDisposable
    {
        /// <summary>
        /// These cache directories are the copy targets of `CopyInstallationFile`. Each string is
        /// identical to the `DefaultProvXMlLocation` of the matching embedded manager below, so
        /// copied files land where that manager looks for them.
        /// </summary>
        private const string StorageCheckerInstallCache = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\StorageChecker";
        private const string TouchSettingsInstallCache = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\TouchSettings";
        private const string StandbySettingsInstallCache = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\StandbySettings";
        private const string MotionSettingsInstallCache = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\MotionSettings";
        private const string SpamFilterXapsInstallCache = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\SpamFilter";

        /// <summary>
        /// These two strings equal the `DefaultProvXMlLocation` values given to
        /// `_fwUpdateInstallManager` and `_fwUpdateInstallManagerAsw`.
        /// </summary>
        private const string FwUpdateXapsInstallCache = @"C:\Data\SharedData\Oem\Public\Nokia\FwUpdateApps";
        private const string FwUpdateXapsInstallAswCache = @"C:\Data\SharedData\Oem\Public\Nokia\FwUpdateAppsAswOTA";

        /// <summary>
        /// Cached values of the two public flags; their setters also push each new value into all
        /// nine manager fields, whether or not a manager was queued.
        /// </summary>
        private bool _callFromOnBoot = false;
        private bool _callFromOnRestartAfterUpdate = false;

        /// <summary>
        /// True while a started manager has not yet raised `WorkCompleted`. It is read and written
        /// both from the thread that starts work and from manager callbacks, hence `volatile`.
        /// </summary>
        private volatile bool _installationInProgress = false;
        /// <summary>
        /// Number of queued managers still expected to finish. It is set to the queue length in the
        /// constructor and decremented once per `WorkCompleted`. Reaching zero triggers
        /// `InstallCompleted`.
        /// </summary>
        private volatile int _managerCounter = 0;
        /// <summary>
        /// Managers waiting to be started, in constructor order. `TriggerApplicationInstall`
        /// dequeues one per call, and `HandleReadyToStartCallBack` may re-enqueue `_mvManager`.
        /// </summary>
        private readonly Queue<InstallManager> _managerQueue = new Queue<InstallManager>();
        /// <summary>
        /// This manager is the only one configured with `UsePreDeterminedPath = false` and no
        /// registry key for a provxml path. It is also the only sender that
        /// `manager_ReadyToStartDelayedInstallation` reacts to.
        /// </summary>
        private readonly InstallManager _mvManager = new MultivariantInstallManager(
            new InstallDataProvider
            {
                AppsInstallCompleted = "Completed",
                SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\Multivariant",
                SettingsProvXMLPrefix = "MPAP_Setting",
                UsePreDeterminedPath = false
            });

        /// <summary>
        /// Reads its provxml location from the `Tier3ProvxmlPath` registry value, with the
        /// preloaded-apps folder as the default. It is always the first manager queued.
        /// </summary>
        private readonly InstallManager _tier3InstallManager = new Tier3InstallManager(
        new InstallDataProvider
        {
            ProvxmlPathInRegistry = "Tier3ProvxmlPath",
            DefaultProvXMlLocation = @"C:\Programs\CommonFiles\OEM\Public\PreloadedApps\tier3Apps",
            AppsInstallCompleted = "Completed",
            SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\Tier3",
            SettingsProvXMLPrefix = "MPAP_Setting",
            UsePreDeterminedPath = true
        });

        /// <summary>
        /// The embedded managers share one pattern: a distinct registry value for the provxml path,
        /// a default location equal to one of the cache constants above, and a distinct registry
        /// root under which completion is recorded.
        /// </summary>
        private readonly InstallManager _storageCleanerInstallManager = new EmbeddedTier3InstallManager(
        new InstallDataProvider
        {
            ProvxmlPathInRegistry = "Tier3ProvxmlPathStorageCleaner",
            DefaultProvXMlLocation = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\StorageChecker",
            AppsInstallCompleted = "Completed",
            SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\EmbeddedApps",
            SettingsProvXMLPrefix = "MPAP_Setting",
            UsePreDeterminedPath = true
        });

        private readonly InstallManager _touchSettingsInstallManager = new EmbeddedTier3InstallManager(
        new InstallDataProvider
        {
            ProvxmlPathInRegistry = "Tier3ProvxmlPathTouchSettings",
            DefaultProvXMlLocation = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\TouchSettings",
            AppsInstallCompleted = "Completed",
            SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\TouchSettings",
            SettingsProvXMLPrefix = "MPAP_Setting",
            UsePreDeterminedPath = true
        });

        private readonly InstallManager _standbySettingsInstallManager = new EmbeddedTier3InstallManager(
        new InstallDataProvider
        {
            ProvxmlPathInRegistry = "Tier3ProvxmlPathStandbySettings",
            DefaultProvXMlLocation = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\StandbySettings",
            AppsInstallCompleted = "Completed",
            SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\StandbySettings",
            SettingsProvXMLPrefix = "MPAP_Setting",
            UsePreDeterminedPath = true
        });

        private readonly InstallManager _spamFilterInstallManager = new EmbeddedTier3InstallManager(
           new InstallDataProvider
           {
               ProvxmlPathInRegistry = "Tier3ProvxmlPathSpamFilter",
               DefaultProvXMlLocation = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\SpamFilter",
               AppsInstallCompleted = "Completed",
               SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\SpamFilter",
               SettingsProvXMLPrefix = "MPAP_Setting",
               UsePreDeterminedPath = true
           });


        /// <summary>
        /// Queued unconditionally, with no copy step, after all embedded managers.
        /// </summary>
        private readonly InstallManager _fwUpdateInstallManager = new FwUpdateInstallManager(
        new InstallDataProvider
        {
            ProvxmlPathInRegistry = "Tier3ProvxmlPathFw",
            DefaultProvXMlLocation = @"C:\Data\SharedData\Oem\Public\Nokia\FwUpdateApps",
            AppsInstallCompleted = "Completed",
            SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\FwUpdateApps",
            SettingsProvXMLPrefix = "MPAP_Setting",
            UsePreDeterminedPath = true
        });

        /// <summary>
        /// Differs from `_fwUpdateInstallManager` by also setting `CopyProvxmlFilesSubDirName`,
        /// which no other provider here sets.
        /// </summary>
        private readonly InstallManager _fwUpdateInstallManagerAsw = new FwUpdateInstallManagerASW(
        new InstallDataProvider
        {
            ProvxmlPathInRegistry = "Tier3ProvxmlPathFwASWOTA",
            DefaultProvXMlLocation = @"C:\Data\SharedData\Oem\Public\Nokia\FwUpdateAppsAswOTA",
            AppsInstallCompleted = "Completed",
            SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\FwUpdateAppsAswOTA",
            SettingsProvXMLPrefix = "MPAP_Setting",
            UsePreDeterminedPath = true,
            CopyProvxmlFilesSubDirName = "FwUpdateAppsAswOTA"
        });

        private readonly InstallManager _motionSettingsInstallManager = new EmbeddedTier3InstallManager(
        new InstallDataProvider
        {
            ProvxmlPathInRegistry = "Tier3ProvxmlPathMotionSettings",
            DefaultProvXMlLocation = @"C:\\Data\\SharedData\\Oem\\Public\\Nokia\EmbeddedApps\MotionSettings",
            AppsInstallCompleted = "Completed",
            SilentInstallerRootRegistryPath = "SOFTWARE\\OEM\\Nokia\\SIAgent\\MotionSettings",
            SettingsProvXMLPrefix = "MPAP_Setting",
            UsePreDeterminedPath = true
        });

        /// <summary>
        /// Created fresh each time a started manager returns `WAITING`.
        /// `manager_ReadyToStartDelayedInstallation` sets it, and `Dispose` closes it.
        /// </summary>
        private AutoResetEvent _autoResetEvent;
        /// <summary>
        /// Set only when `Dispose` actually closes an event, so a `Dispose` call made while no
        /// event exists leaves it false.
        /// </summary>
        private volatile bool _isDisposed = false;
        /// <summary>
        /// Backing delegate for `InstallCompleted`, updated lock-free by the accessors below.
        /// </summary>
        private InstallationCompleted _installationCompleted;

        /// <summary>
        /// Fixes the run order as: tier3, then any of storage cleaner, spam filter, standby, touch
        /// and motion whose files were copied, then the two firmware managers, and the multivariant
        /// manager last. For example, if only the touch copy succeeds, the queue holds 5 managers
        /// and `ManagerCounter` starts at 5.
        /// </summary>
        public ApplicationInstaller()
        {
            _managerQueue.Enqueue(_tier3InstallManager);

            // Each `Copy...InstallationFiles` call both decides whether its manager needs to run
            // and copies its files. A false result, for whatever reason, simply leaves that
            // manager out of the queue and out of the counter.
            if (CopyStorageCleanerInstallationFiles())
            {
                _managerQueue.Enqueue(_storageCleanerInstallManager);
            }
            if (CopySpamFilterInstallationFiles())
            {
                _managerQueue.Enqueue(_spamFilterInstallManager);
            }
            if(CopyStandbySettingsInstallationFiles())
            {
                _managerQueue.Enqueue(_standbySettingsInstallManager);
            }
            if (CopyTouchSettingsInstallationFiles())
            {
                _managerQueue.Enqueue(_touchSettingsInstallManager);
            }
            if (CopyMotionSettingsInstallationFiles())
            {
                _managerQueue.Enqueue(_motionSettingsInstallManager);
            }

            _managerQueue.Enqueue(_fwUpdateInstallManager);

            _managerQueue.Enqueue(_fwUpdateInstallManagerAsw);
            _managerQueue.Enqueue(_mvManager);

            // Must come after all enqueues, so that the counter matches the number of
            // `WorkCompleted` events the chain will wait for.
            ManagerCounter = _managerQueue.Count;
        }

        /// <summary>
        /// Installation complete event
        /// </summary>
        public event InstallationCompleted InstallCompleted
        {
            // Compare-and-swap loop: it combines the handler into a snapshot and retries if
            // another thread replaced `_installationCompleted` meanwhile. Concurrent subscriptions
            // are therefore not lost, and no lock is needed.
            add
            {
                InstallationCompleted originalInstall, install = _installationCompleted;
                do
                {
                    originalInstall = install;
                    InstallationCompleted updatedDelegate = (InstallationCompleted)Delegate.Combine(originalInstall, value);
                    // `CompareExchange` returns the value that was in the field. If that differs
                    // from the snapshot the swap did not happen, and the loop retries with the
                    // newer delegate.
                    install = Interlocked.CompareExchange(ref _installationCompleted, updatedDelegate, originalInstall);
                } while (install != originalInstall);
            }
            // Same retry pattern as `add`. Removing a handler that is not subscribed leaves the
            // delegate unchanged and the loop exits after one pass.
            remove
            {
                InstallationCompleted originalInstall, install = _installationCompleted;
                do
                {
                    originalInstall = install;
                    InstallationCompleted updatedDelegate = (InstallationCompleted)Delegate.Remove(originalInstall, value);
                    install = Interlocked.CompareExchange(ref _installationCompleted, updatedDelegate, originalInstall);
                } while (install != originalInstall);
            }
        }

        /// <summary>
        /// CallFromOnBoot flag
        /// </summary>
        public bool CallFromOnBoot
        {
            get
            {
                return _callFromOnBoot;
            }

            // Propagates the flag to all nine managers, including those left out of the queue, so
            // that any manager later started or re-enqueued sees the current value.
            set
            {
                _callFromOnBoot = value;

                if (_mvManager != null)
                {
                    _mvManager.CallFromOnBoot = _callFromOnBoot;
                }

                if (_tier3InstallManager != null)
                {
                    _tier3InstallManager.CallFromOnBoot = _callFromOnBoot;
                }

                if (_storageCleanerInstallManager != null)
                {
                    _storageCleanerInstallManager.CallFromOnBoot = _callFromOnBoot;
                }

                if (_spamFilterInstallManager != null)
                {
                    _spamFilterInstallManager.CallFromOnBoot = _callFromOnBoot;
                }

                if (_touchSettingsInstallManager != null)
                {
                    _touchSettingsInstallManager.CallFromOnBoot = _callFromOnBoot;
                }

                if (_standbySettingsInstallManager != null)
                {
                    _standbySettingsInstallManager.CallFromOnBoot = _callFromOnBoot;
                }

                if (_fwUpdateInstallManager != null)
                {
                    _fwUpdateInstallManager.CallFromOnBoot = _callFromOnBoot;
                }

                if (_fwUpdateInstallManagerAsw != null)
                {
                    _fwUpdateInstallManagerAsw.CallFromOnBoot = _callFromOnBoot;
                }

                if (_motionSettingsInstallManager != null)
                {
                    _motionSettingsInstallManager.CallFromOnBoot = _callFromOnBoot;
                }
            }
        }

        /// <summary>
        /// CallFromOnRestartAfterUpdate flag
        /// </summary>
        public bool CallFromOnRestartAfterUpdate
        {
            get
            {
                return _callFromOnRestartAfterUpdate;
            }

            // Same propagation as `CallFromOnBoot`, covering the same nine managers.
            set
            {
                _callFromOnRestartAfterUpdate = value;

                if (_mvManager != null)
                {
                    _mvManager.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }

                if (_tier3InstallManager != null)
                {
                    _tier3InstallManager.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }

                if (_storageCleanerInstallManager != null)
                {
                    _storageCleanerInstallManager.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }

                if (_spamFilterInstallManager != null)
                {
                    _spamFilterInstallManager.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }

                if (_touchSettingsInstallManager != null)
                {
                    _touchSettingsInstallManager.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }

                if (_standbySettingsInstallManager != null)
                {
                    _standbySettingsInstallManager.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }

                if (_fwUpdateInstallManager != null)
                {
                    _fwUpdateInstallManager.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }

                if (_fwUpdateInstallManagerAsw != null)
                {
                    _fwUpdateInstallManagerAsw.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }

                if (_motionSettingsInstallManager != null)
                {
                    _motionSettingsInstallManager.CallFromOnRestartAfterUpdate = _callFromOnRestartAfterUpdate;
                }
            }
        }

        /// <summary>
        /// Clamps at zero: for example, an extra completion callback when the value is already 0
        /// leaves it at 0 rather than -1.
        /// </summary>
        private int ManagerCounter
        {
            get
            {
                return _managerCounter;
            }

            set
            {
                _managerCounter = Math.Max(value, 0);
            }
        }

        /// <summary>
        /// Installing SPA and APPS
        /// </summary>
        public void Install()
        {
            // Blocks the calling thread for 30 seconds before the first manager is started. Later
            // managers are started from completion callbacks, not from here.
            System.Threading.Thread.Sleep(30000);
            TriggerApplicationInstall();
        }

        #region Private Methods

        /// <summary>
        /// Runs on the thread that was blocked in `TriggerApplicationInstall` once the wait ends.
        /// It always acts on `_mvManager`, whichever manager returned `WAITING`.
        /// </summary>
        private void HandleReadyToStartCallBack()
        {
            // Detaches the delayed-start handler, so a later signal from `_mvManager` cannot set
            // an event that is no longer waited on.
            _mvManager.ReadyToStartDelayedInstallation -= manager_ReadyToStartDelayedInstallation;

            // If another manager is running, `_mvManager` is appended to the queue instead, to be
            // started by a later `ManagerWorkCompleted` → `TriggerApplicationInstall`. Its pending
            // count was never decremented, so the counter still accounts for it.
            if (!_installationInProgress)
            {
                InstacyvoTro.LogResult("No Installation in progress, so starting work", LogType.Info);
                _installationInProgress = true;
                _mvManager.WorkCompleted += ManagerWorkCompleted;
                InstallManagerState state;
                _mvManager.StartWork(out state);
            }
            else
            {
                InstacyvoTro.LogResult("Installation in progress, so adding to queue", LogType.Info);
                _managerQueue.Enqueue(_mvManager);
            }
        }

        /// <summary>
        /// Only wakes the waiting thread when the sender is `_mvManager` and an event exists; a
        /// signal from any other sender is logged and otherwise ignored.
        /// </summary>
        private void manager_ReadyToStartDelayedInstallation(object sender, InstallManagerEventArgs e)
        {
            InstacyvoTro.LogResult("In manager_ReadyToStartDelayedInstallation", LogType.Info);

            if (sender == _mvManager && _autoResetEvent != null)
            {
                _autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Advances the chain after a manager finishes: decrements the pending count, marks nothing
        /// in progress, and unsubscribes so a repeated event from that manager is not counted
        /// twice.
        /// </summary>
        private void ManagerWorkCompleted(object sender, InstallManagerEventArgs args)
        {
            InstallManager manager = args.InstallationManager;
            if (manager != null)
            {
                InstacyvoTro.LogResult(manager.GetType().Name + " completed its work", LogType.Info);
                // Runs only when the event args carry a manager. Args with a null manager skip the
                // decrement, but the counter check below still runs.
                ManagerCounter -= 1;
                _installationInProgress = false;
                manager.WorkCompleted -= ManagerWorkCompleted;
            }

            // With managers still pending, the next one is dequeued. Example: with 4 queued, the
            // fourth completion brings the counter from 1 to 0 and raises `InstallCompleted`
            // instead.
            if (ManagerCounter > 0)
            {
                TriggerApplicationInstall();
            }
            else if (_managerCounter == 0 && _installationCompleted != null)
            {
                // Raised synchronously on the thread that delivered the last `WorkCompleted`.
                _installationCompleted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Starts at most one manager per call. With an empty queue it does nothing, and a null
        /// entry is skipped without touching the counter.
        /// </summary>
        private void TriggerApplicationInstall()
        {
            if (_managerQueue.Count != 0)
            {
                InstallManager manager = _managerQueue.Dequeue();
                if (manager != null)
                {
                    InstacyvoTro.LogResult(manager.GetType().Name + " about to start its work", LogType.Info);
                    manager.WorkCompleted += ManagerWorkCompleted;
                    _installationInProgress = true;
                    InstallManagerState state;
                    // `StartWork` reports its state through the out parameter. Any state other
                    // than `WAITING` means the manager runs, and the chain continues from its
                    // `WorkCompleted` event.
                    manager.StartWork(out state);
                    if (state == InstallManagerState.WAITING)
                    {
                        // A new event is created before the handler is attached, so a signal
                        // arriving right after subscription is not lost.
                        _autoResetEvent = new AutoResetEvent(false);
                        InstacyvoTro.LogResult("InstallManagerState returned WAITING, added ReadyToStartDelayedInstallation handler and continue with rest", LogType.Info);
                        // A waiting manager is detached from the completion path and the
                        // in-progress flag is cleared. Its pending count stays, and it is finished
                        // later through `HandleReadyToStartCallBack`.
                        manager.WorkCompleted -= ManagerWorkCompleted;
                        _installationInProgress = false;
                        manager.ReadyToStartDelayedInstallation += manager_ReadyToStartDelayedInstallation;
                        // Blocks this thread with no timeout until
                        // `manager_ReadyToStartDelayedInstallation` sets the event. Since the
                        // handler only signals for `_mvManager`, a different manager returning
                        // `WAITING` leaves this call blocked.
                        _autoResetEvent.WaitOne();
                        // Resumes `_mvManager` on this same thread once the wait ends.
                        HandleReadyToStartCallBack();
                    }
                }
            }
        }

        /// <summary>
        /// Copies in 1024-byte chunks. The result is true only if at least one byte was written, so
        /// an empty source file returns false. Any exception from opening, reading or writing also
        /// returns false.
        /// </summary>
        private bool CopyFile(string src, string dst)
        {
            bool result = false;
            try
            {
                using (FileStream s = File.OpenRead(src))
                {
                    // `File.OpenWrite` opens an existing file without truncating it. Callers only
                    // reach here when the target does not exist.
                    using (FileStream d = File.OpenWrite(dst))
                    {
                        byte[] buffer = new byte[1024];
                        int bytes;

                        while ((bytes = s.Read(buffer, 0, 1024)) > 0)
                        {
                            d.Write(buffer, 0, bytes);
                            result = true;
                        }
                        d.Flush();
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Needs three things to be true before copying: an OS version below 8.10, an existing
        /// `emmccleaner` folder, and `ShouldStartWork` on the manager returning true.
        /// </summary>
        private bool CopyStorageCleanerInstallationFiles()
        {
            // `Version.CompareTo` treats unspecified build and revision as lower. So any version
            // whose major.minor is 8.10 or greater returns false here.
            if (Environment.OSVersion.Version.CompareTo(new Version(8, 10)) >= 0)
            {
                return false;
            }
            if (!Directory.Exists(@"C:\Data\SharedData\Oem\Public\emmccleaner"))
            {
                InstacyvoTro.LogResult("EMCC cleaner service not installed", LogType.Info);
                return false;
            }
            if (!_storageCleanerInstallManager.ShouldStartWork())
            {
                InstacyvoTro.LogResult("Storage cleaner Application is already installed", LogType.Info);
                return false;
            }

            // Copies the package's `\xaps\StorageChecker` files into the cache that
            // `_storageCleanerInstallManager` reads.
            bool result = CopyInstallationFile(false, @"\xaps\StorageChecker", StorageCheckerInstallCache);
            return result;
        }

        /// <summary>
        /// Gates on a non-empty `AppId` registry string, the OS build number, an operator check for
        /// two specific builds, and `ShouldStartWork`, in that order. The first failing check
        /// returns false.
        /// </summary>
        private bool CopySpamFilterInstallationFiles()
        {

            string appId = InstacyvoTro.SiRuntime.GetRegSZValue(@"Software\OEM\PhoneSmsFilter", "AppId");

            if ((appId == null) || (appId.Length == 0))
            {

                return false;
            }

            // If reading the OS version throws, `buildNo` stays 0, so the build check below
            // rejects the install.
            int buildNo = 0;
            try
            {
                Version deviceSwVersion = Environment.OSVersion.Version;
                buildNo = deviceSwVersion.Build;
            }
            catch (Exception osv)
            {
                InstacyvoTro.LogResult(osv.ToString(), LogType.Info);
            }
            // only from gdr3 we have spamfilter. So no need to do installation.
            if (buildNo < 10327)
            {
                // Builds below 10327 are rejected, with 0 from a failed read included. Builds
                // 10327 and 10328 get the extra operator check.
                InstacyvoTro.LogResult("Spam fiter works with build higher than 10327 only", LogType.Info);
                return false;
            }
            // from gdr2 we have base lines VZW-us phones, VZW-US phone should never boot until all content available. that's why adding 
            // filter for only VZW-US

            if (buildNo == 10327 || buildNo == 10328)
            {
                // The operator name is read from the device-targeting registry location and
                // compared case-insensitively. A match skips the install for these two builds
                // only.
                string operatorName = InstacyvoTro.SiRuntime.GetRegSZValue(InstallDataProvider.DeviceTargetingInfo, InstallDataProvider.PhoneMobileOperatorName);
                if (String.Equals(operatorName, "VZW-US", StringComparison.OrdinalIgnoreCase))
                {

                    InstacyvoTro.LogResult("GDR2 VZW-US don't do anything", LogType.Info);
                    return false;
                }
            }

            // Checked after the registry and build gates, so `ShouldStartWork` is only consulted
            // when those pass.
            if (!_spamFilterInstallManager.ShouldStartWork())
            {
                InstacyvoTro.LogResult("SpamFilter Application is already installed", LogType.Info);
                return false;
            }

            bool result = CopyInstallationFile(false, @"\xaps\SpamFilter", SpamFilterXapsInstallCache);
            return result;
        }

        /// <summary>
        /// Installs only when the registry DWORD `Enabled` under `Software\OEM\Nokia\Sense` is
        /// exactly 1. Any other value, including 0, skips it before the manager is consulted.
        /// </summary>
        private bool CopyMotionSettingsInstallationFiles()
        {

            uint isSenseEnabled = InstacyvoTro.SiRuntime.GetRegDWORDValue(@"Software\OEM\Nokia\Sense", "Enabled");
            if (isSenseEnabled != 1)
            {
                InstacyvoTro.LogResult("Sense is disabled, No need to installl", LogType.Info);
                return false;
            }

            if (!_motionSettingsInstallManager.ShouldStartWork())
            {
                InstacyvoTro.LogResult("Motion settings Application is already installed", LogType.Info);
                return false;
            }

            bool result = CopyInstallationFile(false, @"\xaps\MotionSettings", MotionSettingsInstallCache);
            return result;
        }

        /// <summary>
        /// Same gate as motion settings, reading `Enabled` under `Software\OEM\Nokia\lpm`; only the
        /// value 1 proceeds.
        /// </summary>
        private bool CopyStandbySettingsInstallationFiles()
        {

            uint isLpmEnabled = InstacyvoTro.SiRuntime.GetRegDWORDValue(@"Software\OEM\Nokia\lpm", "Enabled");
            if (isLpmEnabled != 1)
            {
                InstacyvoTro.LogResult("LPM is disabled, No need to installl", LogType.Info);
                return false;
            }

            if (!_standbySettingsInstallManager.ShouldStartWork())
            {
                InstacyvoTro.LogResult("Standby settings Application is already installed", LogType.Info);
                return false;
            }

            // The source folder is `GlanceSettings`, but the files go into
            // `StandbySettingsInstallCache`, the location `_standbySettingsInstallManager` reads.
            bool result = CopyInstallationFile(false, @"\xaps\GlanceSettings", StandbySettingsInstallCache);
            return result;
        }

        /// <summary>
        /// Has no device gate: it is queued whenever the manager wants to start work and the copy
        /// succeeds.
        /// </summary>
        private bool CopyTouchSettingsInstallationFiles()
        {

            if (!_touchSettingsInstallManager.ShouldStartWork())
            {
                InstacyvoTro.LogResult("TouchSettings Application is already installed", LogType.Info);
                return false;
            }

            bool result = CopyInstallationFile(false, @"\xaps\TouchSettings", TouchSettingsInstallCache);
            return result;
        }

        /// <summary>
        /// Returns the incoming `result` unchanged when the package location is null or no file is
        /// processed. Otherwise it returns the outcome of the last renamed file handled, in the
        /// order `GetFiles` returns them. Example: `a.ta1` copied, then `b.txt` skipped, then
        /// `c.ta3` fails to copy gives false; `a.ta1` failing and `c.ta3` already existing gives
        /// true.
        /// </summary>
        private bool CopyInstallationFile(bool result, string embeddedXapPath, string installCache)
        {
            // The source is the app's own installed package folder; all embedded payloads live
            // under its `xaps` subfolders.
            StorageFolder sd = global::Windows.ApplicationModel.Package.Current.InstalledLocation;
            if (sd != null)
            {
                // Plain concatenation, not `Path.Combine`, so every `embeddedXapPath` passed in
                // starts with a backslash.
                string sourcePath = sd.Path + embeddedXapPath;
                if (Directory.Exists(sourcePath))
                {
                    InstacyvoTro.LogResult(sourcePath + " exists", LogType.Info);
                    try
                    {

                        // Lists only the top-level files of the source folder; subfolders are not
                        // copied.
                        string[] fileEntries = Directory.GetFiles(sourcePath, "*.*");

                        if (fileEntries.Length > 0)
                        {
                            // The cache directory is created on demand. If it cannot be found or
                            // created, no file is copied and `result` keeps its incoming value.
                            bool DirectoryFound = Directory.Exists(installCache);
                            if (!DirectoryFound)
                            {
                                DirectoryInfo di = Directory.CreateDirectory(installCache);
                                if (di.Exists)
                                {
                                    DirectoryFound = true;
                                }
                            }

                            if (DirectoryFound)
                            {
                                if (fileEntries.Length == 0)
                                {
                                    result = false;
                                }
                                // Each packaged file is renamed by extension on copy: `.ta1`
                                // becomes `.xap`, `.ta2` becomes `.xml`, `.ta3` becomes
                                // `.provxml`. For example, `app.ta1` is copied as `app.xap`.
                                foreach (String fileName in fileEntries)
                                {
                                    String fileFullName = fileName;
                                    String FileNametobeCopied = Path.GetFileNameWithoutExtension(fileFullName);
                                    String ext = Path.GetExtension(fileFullName);

                                    // `string.Equals` here is ordinal and case-sensitive, so a
                                    // file ending in `.TA1` falls into the unknown branch and is
                                    // skipped.
                                    if (string.Equals(".ta1", ext))
                                    {
                                        FileNametobeCopied = FileNametobeCopied + ".xap";
                                    }
                                    else if (string.Equals(".ta2", ext))
                                    {
                                        FileNametobeCopied = FileNametobeCopied + ".xml";
                                    }
                                    else if (string.Equals(".ta3", ext))
                                    {
                                        FileNametobeCopied = FileNametobeCopied + ".provxml";
                                    }
                                    else
                                    {
                                        InstacyvoTro.LogResult("Unknown file found , file name is " + fileFullName, LogType.Info);
                                        continue;
                                    }

                                    // Only the file name changes; the target is always flat inside
                                    // `installCache`.
                                    string targetFilePath = Path.Combine(installCache, FileNametobeCopied);

                                    // An existing target is never overwritten and counts as
                                    // success, so reruns after a partial copy still report true
                                    // for files already present.
                                    if (!File.Exists(targetFilePath))
                                    {
                                        // Each copy overwrites `result`, so an earlier failure is
                                        // forgotten if a later file copies or already exists.
                                        result = CopyFile(fileFullName, targetFilePath);
                                        InstacyvoTro.LogResult(String.Format("Copying {0}\t to \t{1} \t result is " + result, fileFullName, targetFilePath), LogType.Info);
                                    }
                                    else
                                    {
                                        InstacyvoTro.LogResult("File already exist, no need to copy to " + targetFilePath, LogType.Info);
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from listing files or creating the directory are logged and
                        // swallowed. `result` keeps whatever value it had reached, so copies done
                        // before the exception may still make the method return true.
                        InstacyvoTro.LogResult(ex.ToString(), LogType.Info);
                    }
                }
                else
                {
                    InstacyvoTro.LogResult(sourcePath + " not exists", LogType.Info);
                    result = false;
                }
            }
            // A false return keeps the corresponding manager out of the constructor's queue.
            return result;
        }

        /// <summary>
        /// Clears up the memory
        /// </summary>
        public void Dispose()
        {
            // Only acts when an event exists. It does not signal the event, so a thread blocked in
            // `TriggerApplicationInstall` is not released by this call.
            if (!_isDisposed && _autoResetEvent != null)
            {
                _autoResetEvent.Close();
                _autoResetEvent = null;
                _isDisposed = true;
            }
        }
        #endregion
    }
}
