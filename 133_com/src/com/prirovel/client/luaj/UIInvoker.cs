/*
 * Runs delegates on the UI dispatcher. callOnUiThread blocks the calling thread until the delegate
 * has run there, then hands back its result or rethrows its exception. queueOnUiThread only posts
 * the delegate and returns at once.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace com.prirovel.client.luaj
{
    public static class UiInvoker
    {
        /// <summary>
        /// One shared event; callOnUiThread waits on its own event per call, so overlapping calls
        /// from different threads do not wake on each other's signal.
        /// </summary>
        static AutoResetEvent complete = new AutoResetEvent(false);

        /// <summary>
        /// Must not be called from the UI thread itself, because WaitOne would then block the
        /// dispatcher that has to run the posted delegate.
        /// </summary>
        public static object callOnUiThread(UICallDelegate d, params Object[] args)
        {
            Object result = null;
            Exception exception = null;
            AutoResetEvent complete = new AutoResetEvent(false);
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    try
                    {
                        result = d(args);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    finally
                    {
                        complete.Set();
                    }
                });
            complete.WaitOne();
            if (exception != null)
            {
                // The delegate's exception is rethrown on the calling thread.
                throw exception;
            }
            return result;
        }

        public static void queueOnUiThread(UIQueueDelegate d, params Object[] args)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                try
                {
                    // Exceptions are swallowed, so a failing queued delegate leaves no trace for
                    // the caller.
                    d(args);
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
