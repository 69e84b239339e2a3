/*
 * Static helpers for UI code that turn image bytes into a BitmapImage, run work on the UI
 * dispatcher while the caller waits, and parse hex color strings. Both dispatcher helpers follow
 * the same pattern. When the caller is already on the dispatcher thread, they run the action
 * inline. Otherwise they queue it with BeginInvoke and block on an AutoResetEvent, which the
 * queued action sets once it has finished. No state is kept between calls.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;

namespace Raldavan.Common
{
    public static class UIHelper
    {
        /// <summary>
        /// Returns null instead of throwing when the bytes are null or can't be decoded, because
        /// every exception inside is swallowed.
        /// </summary>
        public static BitmapImage GetImage(byte[] rawImageBytes)
        {
            BitmapImage bit = null;

            try
            {
                using (var ms = new MemoryStream(rawImageBytes))
                {
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    var img = new BitmapImage();
                    img.SetSource(ms);
                    bit = img;
                }

            }
            catch (System.Exception)
            {
            }

            return bit;
        }

        /// <summary>
        /// Runs action on the dispatcher thread and returns only after it has finished, whichever
        /// thread calls it.
        /// </summary>
        public static void RunOnDispatcherAndWait(System.Action action)
        {
            Action dispatchedAction = null;
            using (AutoResetEvent are = new AutoResetEvent(false))
            {
                try
                {
                    // Off the dispatcher thread, this throw only jumps into the catch block, which
                    // does the dispatching.
                    if (!Deployment.Current.Dispatcher.CheckAccess()) throw new InvalidOperationException();

                    action();

                }
                catch (Exception)
                {
                    // On the dispatcher thread the exception can only have come from action
                    // itself, so it is passed back to the caller unchanged.
                    if (Deployment.Current.Dispatcher.CheckAccess()) throw;
                    var dispatcher = Deployment.Current.Dispatcher;

                    // Off the dispatcher thread, the action runs on the dispatcher, and
                    // this thread blocks until the set after it.
                    dispatchedAction = dispatchedAction ?? new Action(() =>
                                                                 {
                                                                     action();
                                                                     are.Set();
                                                                 });
                    dispatcher.BeginInvoke(dispatchedAction);
                    are.WaitOne();
                }
            }
        }

        /// <summary>
        /// Awaits the action inline when on the UI thread; from any other thread it queues the
        /// action and blocks the calling thread until the dispatched task finishes.
        /// </summary>
        public static async Task RunOnDispatcherAndWaitForAsync(Func<Task> action)
        {
            Action dispatchedAction = null;
            using (AutoResetEvent are = new AutoResetEvent(false))
            {
                try
                {
                    if (!Application.Current.RootVisual.Dispatcher.CheckAccess()) throw new InvalidOperationException();

                    await action();

                }
                catch (Exception)
                {
                    if (Application.Current.RootVisual.Dispatcher.CheckAccess()) throw;
                    var dispatcher = Deployment.Current.Dispatcher;

                    // The lambda is async, so the event is set only after the awaited task
                    // completes, and WaitOne therefore covers the whole task.
                    dispatchedAction = dispatchedAction ?? new Action(async () =>
                                                                 {
                                                                     await action();
                                                                     are.Set();
                                                                 });
                    dispatcher.BeginInvoke(dispatchedAction);
                    are.WaitOne();
                }
            }
        }

        /// <summary>
        /// Accepts RRGGBB or AARRGGBB, with or without a leading hash; six digits get full alpha.
        /// For example, "#336699" becomes "#ff336699", which gives A=255, R=51, G=102, B=153.
        /// </summary>
        public static Color GetColorFromHex(string hexaColor)
        {
            if (hexaColor.StartsWith("#")) hexaColor = hexaColor.Substring(1);

            if (hexaColor.Length == 6) hexaColor = "ff" + hexaColor;
            hexaColor = "#" + hexaColor;

            // The pairs at offsets 1, 3, 5 and 7 are alpha, red, green and blue. Shorter input
            // makes Substring throw, and non-hex digits make Convert.ToByte throw.
            return Color.FromArgb(Convert.ToByte(hexaColor.Substring(1, 2), 16),
                              Convert.ToByte(hexaColor.Substring(3, 2), 16),
                              Convert.ToByte(hexaColor.Substring(5, 2), 16),
                              Convert.ToByte(hexaColor.Substring(7, 2), 16));
        }
    }
}
