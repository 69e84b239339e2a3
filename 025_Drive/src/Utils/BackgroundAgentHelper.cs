/*
 * Keeps the periodic task named by AGENT_NAME in step with whether MyRoute is enabled. It
 * registers the task when MyRoute is enabled and removes it otherwise. Registration always removes
 * any existing task of that name first and then adds a fresh one. It swallows the three scheduler
 * exceptions it catches.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Scheduler;
using Drive.Common.Assets.i18n;
using Drive.Common.Utils;
using Nokia.NMAA;

namespace Drive.Utils
{
    public static class BackgroundAgentHelper
    {
        private const string AGENT_NAME = "MyRouteAgent";

        public static void SetupBackgroundAgent()
        {
            if (ApplicationContext.Services.MyRouteAvailability.IsEnabled)
            {
                RegisterBackgroundAgent();
            }
            else
            {
                UnregisterBackgroundAgent();
            }
        }

        private static void RegisterBackgroundAgent()
        {
            try
            {
                // Adding an action under a name that is already scheduled fails, so any old task
                // is removed before the new one is added.
                UnregisterBackgroundAgent();
                var task = new PeriodicTask(AGENT_NAME) { Description = StringResources.wp7_drive_mycommute_MenuEntry };
                // An InvalidOperationException here also clears the commute tile; the other two
                // caught exceptions leave the task unregistered without further action.
                ScheduledActionService.Add(task);
            }
            catch (InvalidOperationException)
            {
                // When background agent limit is reached so that agent cannot be added.
                MyRouteTileHelper.ClearCommuteTile();
            }
            catch (SchedulerServiceException)
            {
                // When trying to add background in invalid state.
            }
            catch (ArgumentException)
            {
                // When background agent identifier is not aligned with the package name.
            }
        }

        private static void UnregisterBackgroundAgent()
        {
            // Find returns null when no task has that name, so Remove runs only for an existing
            // task; any exception from Remove is ignored.
            ScheduledAction task = ScheduledActionService.Find(AGENT_NAME);
            if (task != null)
            {
                try
                {
                    ScheduledActionService.Remove(AGENT_NAME);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
