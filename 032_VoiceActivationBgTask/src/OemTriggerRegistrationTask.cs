/*
 * Registers ServiceUpdateTask once, under the name "NLO Service Update Task", so that it runs on a
 * device-manufacturer notification trigger. The run takes a deferral first, which keeps the
 * background task alive across the awaited access request, and completes the deferral at the end.
 * If any existing registration already has that name, no builder is created. Otherwise background
 * access is requested, and the task is registered only when the status is one of the two Allowed
 * values checked here.
 */
using System;
using System.Threading;

namespace VoiceActivationBgTask
{
    using Windows.ApplicationModel.Background;

    public sealed class OemTriggerRegistrationTask : IBackgroundTask
    {
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
            var cts = new CancellationTokenSource();

            taskInstance.Canceled += (sender, reason) =>
            {
                cts.Cancel();
            };

            // Register update task if it is not already done
            bool registered = false;
            String taskName = "NLO Service Update Task";
            foreach (var task in BackgroundTaskRegistration.AllTasks)
            {
                if (task.Value.Name == taskName)
                {
                    registered = true;
                    System.Diagnostics.Debug.WriteLine("Task already registered");

                    ServiceUpdaterComponent.EtwLogging.Instance().LogInfo("Task already registered");

                    break;
                }
            }
            if (registered == false)
            {
                BackgroundTaskBuilder serviceUpdateTaskBuilder = new BackgroundTaskBuilder();
                serviceUpdateTaskBuilder.Name = taskName;
                // This string must equal the namespace-qualified name of the ServiceUpdateTask
                // class for the system to start it.
                serviceUpdateTaskBuilder.TaskEntryPoint = "VoiceActivationBgTask.ServiceUpdateTask";

                ServiceUpdaterComponent.EtwLogging.Instance().LogInfo("Background Task Running State at line 50 is " + taskInstance.Progress);

                // The "Update" qualifier selects which manufacturer notifications fire the task,
                // and oneShot false keeps the trigger active after its first firing.
                DeviceManufacturerNotificationTrigger trigger = new DeviceManufacturerNotificationTrigger("Update", false);
                serviceUpdateTaskBuilder.SetTrigger(trigger);

                BackgroundAccessStatus status = await BackgroundExecutionManager.RequestAccessAsync();
                // Any other status, such as denied or unspecified, leaves the task unregistered
                // and is only logged.
                if (BackgroundAccessStatus.AllowedWithAlwaysOnRealTimeConnectivity == status ||
                    BackgroundAccessStatus.AllowedMayUseActiveRealTimeConnectivity == status)
                {
                    serviceUpdateTaskBuilder.Register();

                    ServiceUpdaterComponent.EtwLogging.Instance().LogInfo("Background Task Running State is " + taskInstance.Progress);

                    System.Diagnostics.Debug.WriteLine("Task registered");
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine("Failed to register task");
                    ServiceUpdaterComponent.EtwLogging.Instance().LogInfo("Failed to register task");
                }
            }

            deferral.Complete();
        }
    }
}
