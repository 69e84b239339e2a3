/*
 * Runs an action on the UI thread: directly when already there, otherwise queued through the
 * application dispatcher without waiting for it to finish.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Platform
{
    public static class UIThread
    {
        private static readonly Dispatcher Dispatcher;

        static UIThread()
        {
            Dispatcher = Deployment.Current.Dispatcher;
        }

        public static void Invoke(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
                return;
            }

            Dispatcher.BeginInvoke(action);
        }
    }
}
