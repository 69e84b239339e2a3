using System;
using System.Collections.Generic;
using com.tortatra.app;
using com.tortatra.basis;

using com.tortatra.service;
using com.tortatra.service.phonebackupClient;
using com.tortatra.service.sync;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows.Threading;

using System.Xml.Serialization;
using PhoneBackupPrefDatabase;
using Microsoft.Phone.Scheduler;
using System.Windows;
using Microsoft.Phone.Shell;

namespace com.tortatra.phonebackupClient
{
    /// <summary>
    /// This is the foreground client; every service call goes through its Context as a broadcast or
    /// as a request/reply exchange.
    /// </summary>
    public class PhonebackupClient : IPhonebackupClient
    {
        /// <summary>
        /// TAG
        /// </summary>
        private const string TAG = "PhonebackupClient - ";

        #region Members
        /* client context */
        public Context context { get; private set; }

		public Wrapper.EngineWrapper EngineWrap { get; private set; }

        private DeviceService _DeviceService;
        public DeviceService DeviceService { get { return _DeviceService; } }
        
		#endregion Members

        #region BackgroundTaskSyncService

        // Name of our periodic task exposed to the service
        private string periodicTaskName = "WhiteLabelBackgroundAgent_PeriodicTask";

        private string incomingMobileNetworkMessageTaskName = "WhiteLabelBackgroundAgent_IncomingMobileNetworkMessageTask";

        /// <summary>
        /// Name of our resource heavy task exposed to the service
        /// </summary>
        private string resourceIntensiveTaskName = "WhiteLabelBackgroundAgent_ResourceIntensiveTask";

        private PeriodicTask periodicTask;

        private ResourceIntensiveTask resourceIntensiveTask;

        #endregion BackgroundTaskSyncService

        public PhonebackupClient(bool a_FromBackgroundAgent)
        {
            context = new Context();
            
            // Inside the background agent, neither AppConfig nor DeviceService is created, so
            // StartService and StopService would hit a null _DeviceService there.
            if (!a_FromBackgroundAgent)
            {
                new AppConfig();                      // Static AppConfig constructor should only called once.
                _DeviceService = new DeviceService(context);
            }
        }

        public void InitializeEngineWrapper()
        {
            EngineWrap = new Wrapper.EngineWrapper(context);
            
            // The background tasks are registered every time the engine wrapper is created;
            // StartPeriodicAgent replaces any task already registered.
            if (BAppConfig.REGISTER_PERIODIC_TASK)
            {
                StartPeriodicAgent();
            }

        }




        public void StartService()
        {
            _DeviceService.Starting();
        }

        public void SuspendService()
        {
            // force to stop sync
            if (PhonebackupSyncCoreServices.isSyncing(this))
            {
                // The suspending flag is set before the stop request so that the sync side can see
                // the interruption was intended.
                FlagStateManager.updateSyncSuspendState(FlagStateManager.SYNC_SUSPEND_SUSPENDING);
                if (BAppConfig.DEBUG)
                {
                    Log.d("PhonebackupClient - Set suspending flag");
                }
                PhonebackupSyncCoreServices.stopSync(this, true);

                // This blocks the calling thread, polling every 250 ms, until the service reports
                // that the sync has stopped; there is no timeout.
                while (PhonebackupSyncCoreServices.isSyncing(this))
                {
                    Thread.Sleep(250);
                }
            }
            
            // The engine is destroyed only after the sync has ended, so a running sync never loses
            // its engine partway through.
            if (EngineWrap != null)
            {
                EngineWrap.Destroy();
                EngineWrap = null;
            }
        }

        public void ResumeService()
        {
        }

        public void StopService()
        {
            // Stopping always suspends first, so any running sync ends before DeviceService is
            // told the app is exiting.
            SuspendService();

            if (_DeviceService != null)
            {
                _DeviceService.Exiting();
            }
        }

        public Boolean sendBroadcastToService(Intent a_Intent)
        {
            context.sendBroadcast(a_Intent);
            // Always returns true; delivery is not confirmed.
            return true;
        }

        public int getBroadcastFromService(Intent a_InIntent, Intent a_OutIntent)
        {
            return context.SendAndReceiveBroadcast(a_InIntent, a_OutIntent);
        }

        public Boolean isServiceAgent()
        {
            return false;
        }

        #region PERIODIC SYNCHRO SCHEDULER
        public int readScheduleMode()
        {
            // The default is 6 when the service holds no "backupmode"; Convert.ToInt16 throws if
            // the stored value falls outside the Int16 range.
            Object oSyncValue = PhonebackupSyncCoreServices.getNativePreference(this, "backupmode", 6);
            return Convert.ToInt16(oSyncValue);
        }

        public void writeScheduleMode(int a_syncSchduleMode)
        {
            PhonebackupSyncCoreServices.setPreference(this, "backupmode", a_syncSchduleMode);
        }
        #endregion PERIODIC SYNCHRO SCHEDULER

        #region BackgroundTask Service

        private void RemoveAgent(string name)
        {
            try
            {
                // Remove throws if the task is already gone; that case is ignored on purpose, so
                // removal is idempotent.
                ScheduledActionService.Remove(name);
            }
            catch (System.Exception) { }
        }

        public void StartPeriodicAgent()
        {
            #region Resource Intensive Task
            // Obtain a reference to the period task, if one exists
            resourceIntensiveTask = ScheduledActionService.Find(resourceIntensiveTaskName) as ResourceIntensiveTask;

            // If the task already exists and background agents are enabled for the
            // application, you must remove the task and then add it again to update 
            // the schedule
            if (resourceIntensiveTask != null)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.e(TAG + "OLD ExpirationTime as " + resourceIntensiveTask.ExpirationTime.ToString());
                }
                RemoveAgent(resourceIntensiveTaskName);
            }

            resourceIntensiveTask = new ResourceIntensiveTask(resourceIntensiveTaskName);

            resourceIntensiveTask.Description = "Phonebackup resource intensive task.";
            #endregion Resource Intensive Task

            #region Periodic Task

            // Obtain a reference to the period task, if one exists
            periodicTask = ScheduledActionService.Find(periodicTaskName) as PeriodicTask;

            // If the task already exists and background agents are enabled for the
            // application, you must remove the task and then add it again to update 
            // the schedule
            if (periodicTask != null)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.e(TAG + "OLD ExpirationTime as " + periodicTask.ExpirationTime.ToString());
                }
                RemoveAgent(periodicTaskName);
            }

            periodicTask = new PeriodicTask(periodicTaskName);

            periodicTask.Description = "Phonebackup periodic task.";

            #endregion Periodic Task

            // Place the call to Add in a try block in case the user has disabled agents.
            try
            {
                // The resource-intensive task is added first; if that Add throws, the periodic
                // task is never added.
                ScheduledActionService.Add(resourceIntensiveTask);
                ScheduledActionService.Add(periodicTask);
            }
            catch (InvalidOperationException exception)
            {
                // Only the "agents disabled" message is shown to the user; any other
                // InvalidOperationException is swallowed without notice.
                if (exception.Message.Contains("BNS Error: The action is disabled"))
                {
                    MessageBox.Show("Background agents for this application have been disabled by the user.");
                }
            }
        }

        public void StopPeriodicAgent()
        {
            // Obtain a reference to the period task, if one exists
            resourceIntensiveTask = ScheduledActionService.Find(resourceIntensiveTaskName) as ResourceIntensiveTask;

            // If the task already exists, remove it
            if (resourceIntensiveTask != null)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.e(TAG + "OLD ExpirationTime as " + resourceIntensiveTask.ExpirationTime.ToString());
                }
                RemoveAgent(resourceIntensiveTaskName);
            }

            // Obtain a reference to the period task, if one exists
            periodicTask = ScheduledActionService.Find(periodicTaskName) as PeriodicTask;

            // If the task already exists, remove it
            if (periodicTask != null)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.e(TAG + "OLD ExpirationTime as " + periodicTask.ExpirationTime.ToString());
                }
                RemoveAgent(periodicTaskName);
            }
        }        
        #endregion BackgroundTask Service
    }
}
