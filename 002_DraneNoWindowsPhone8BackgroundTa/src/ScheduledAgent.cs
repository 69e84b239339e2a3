using System;
using System.Diagnostics;
using System.Windows;
using DraneNo.WindowsPhone8.BackgroundTask.Updaters;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Updaters;
using Microsoft.Phone.Scheduler;

namespace DraneNo.WindowsPhone8.BackgroundTask
{
    public class ScheduledAgent : ScheduledTaskAgent
    {
        static ScheduledAgent()
        {
            // Application.Current is reached on the dispatcher thread, so the handler is hooked up
            // later rather than inside the static constructor.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // subscribe to unhandled exception events
                Application.Current.UnhandledException += UnhandledException;
            });
        }

        /// Code to execute on Unhandled Exceptions
        private static void UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Without a debugger attached, nothing else is done with the exception.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }


        protected override async void OnInvoke(ScheduledTask task)
        {
            // Setup dispatcher in Background task
            DispatcherHelper.Dispatcher = Deployment.Current.Dispatcher;

            BackgroundTaskManager.Init(false);
            // Every exception is swallowed so that NotifyComplete is always reached after the
            // update.
            try
            {
                await BackgroundTaskManager.UpdateCacheTileAndLockScreen();
            }
            catch (Exception)
            {
                // Seems that the app crashes if the background thread ends in exceptions.
            }

            NotifyComplete();
        }
    }
}
