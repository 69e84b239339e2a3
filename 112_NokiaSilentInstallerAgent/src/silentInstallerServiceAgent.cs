using Microsoft.Phone.DeviceManufacturers;
using System;
using System.Diagnostics;
using System.Reflection;

namespace Nokia.SilentInstaller.Agent
{
    public sealed class SilentInstallerServiceAgent : ServiceAgent, IDisposable
    {
        /// <summary>
        /// A single installer is reused by every entry point. The flags set below tell it which one
        /// started the run.
        /// </summary>
        private readonly ApplicationInstaller _applicationInstaller = new ApplicationInstaller();
        private Stopwatch _stopwatch;

        public bool ObaFwkActive { get; set; }

        #region Public Methods

        /// <summary>
        /// Get the name of the Service Agent
        /// </summary>
        public static string Name()
        {
            return "Silent Installer";
        }

        /// <summary>
        /// Provides information about whether or not the service should appear in the list of extra services in the control panel
        /// </summary>
        public static bool Shown()
        {
            return false;
        }

        /// <summary>
        /// Get the Service Agent assembly version. The major version should always be 1.
        /// </summary>
        public static string Version()
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            var name = thisAssembly.GetName();
            return name.Version.ToString();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The ObaFwk entry points set ObaFwkActive, which stops NotifyComplete from being called
        /// when installation ends.
        /// </summary>
        public void ObaFwkOnBoot()
        {
            InstacyvoTro.LogResult("SilentInstallerServiceAgent : ObaFwkOnBoot()", LogType.Info);
            this.ObaFwkActive = true;
            OnBoot();
        }

        public void ObaFwkOnRestartAfterUnexpectedTermination()
        {
            InstacyvoTro.LogResult("SilentInstallerServiceAgent : ObaFwkOnRestartAfterUnexpectedTermination()", LogType.Info);
            this.ObaFwkActive = true;
            OnRestartAfterUnexpectedTermination();
        }

        public void ObaFwkOnRestartAfterUpdate()
        {
            InstacyvoTro.LogResult("SilentInstallerServiceAgent : ObaFwkOnRestartAfterUpdate()", LogType.Info );
            this.ObaFwkActive = true;
            OnRestartAfterUpdate();
        }

        /// <summary>
        /// Called when the service agent is running due to a device boot.
        /// </summary>
        protected override void OnBoot()
        {
            InstacyvoTro.LogResult("SilentInstallerServiceAgent : OnBoot()", LogType.Info);
            _applicationInstaller.CallFromOnBoot = true;
            _applicationInstaller.CallFromOnRestartAfterUpdate = false;
            DoWork();
        }

        /// <summary>
        /// Called when the service agent is running due to a OnRestartAfterUnexpectedTermination due to a crash or memory gobling of the SchedData.exe.
        /// </summary>
        protected override void OnRestartAfterUnexpectedTermination()
        {            
            InstacyvoTro.LogResult("SilentInstallerServiceAgent : OnRestartAfterUnexpectedTermination()", LogType.Info);
            _applicationInstaller.CallFromOnBoot = false;
            _applicationInstaller.CallFromOnRestartAfterUpdate = false;
            DoWork();
        }

        /// <summary>
        /// Called when the service agent is running due to a OS update.
        /// </summary>
        protected override void OnRestartAfterUpdate()
        {
            InstacyvoTro.LogResult("SilentInstallerServiceAgent : OnRestartAfterUpdate()", LogType.Info);
            _applicationInstaller.CallFromOnBoot = false;
            _applicationInstaller.CallFromOnRestartAfterUpdate = true;
            DoWork();
        }

        /// <summary>
        /// Handles InstallCompleted event of the applicationInstaller.
        /// </summary>        
        private void ApplicationInstallerInstallCompleted(object sender, EventArgs args)
        {
            // _stopwatch is set in DoWork, which runs before this handler can be triggered.
            _stopwatch.Stop();            
            InstacyvoTro.LogResult("InstallCompleted event triggered , all applications are installed , can call NotifyComplete now" +
                string.Format("Time elapsed: {0}",_stopwatch.ElapsedMilliseconds), LogType.Info , true);
            InstacyvoTro.FreeMemory();
            if (!ObaFwkActive)
            {
                // Only the platform's own entry points report completion to the service host.
                NotifyComplete();
            }
        }

        /// <summary>
        /// Starts the install process.
        /// </summary>        
        private void DoWork()
        {
            InstacyvoTro.LogMemory();
            _stopwatch = Stopwatch.StartNew();
            InstacyvoTro.LogResult("SilentInstallerServiceAgent : DoWork . time to start work", LogType.Info);            
            // The handler is added again on every DoWork call. If DoWork runs more than once on
            // the same instance, completion is handled more than once.
            _applicationInstaller.InstallCompleted+=new InstallationCompleted(ApplicationInstallerInstallCompleted);            
            _applicationInstaller.Install();            
        }

        public void Dispose()
        {
            if (_applicationInstaller != null)
            {
                _applicationInstaller.Dispose();
            }
        }

        #endregion
    }
}
