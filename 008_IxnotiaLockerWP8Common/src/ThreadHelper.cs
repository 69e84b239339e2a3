/*
 * Runs an action on the UI dispatcher: synchronously when already on that thread, otherwise queued
 * with BeginInvoke, returning before it runs.
 */
using System;
using System.Windows.Threading;

namespace Ixnotia.Locker.WP8.Common
{
    public static class ThreadHelper
    {
        readonly static Dispatcher Dispatcher = System.Windows.Deployment.Current.
                                                                 Dispatcher;

        public static void SafeInvoke(Action action)
        {
            if (Dispatcher.CheckAccess())
                action.Invoke();
            else
                Dispatcher.BeginInvoke(action);
        }
    }
}
