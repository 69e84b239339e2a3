/*
 * Helps spot page leaks. After each back navigation, the page being left is watched through a weak
 * reference, and an error naming it is logged at intervals for as long as it survives forced
 * garbage collections. A separate timer forces a collection every second while the returned
 * disposable is alive. Disposing the result stops both the timer and all page tracking.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Microsoft.Phone.Controls;

namespace velneNex.Umbrella.Phone.Utilities.Diagnostics
{
    using System.Windows;
    using System.Windows.Navigation;
    using Extensions;

    public static class MemoryManagement
    {
        public static IDisposable TrackUnloadedPagesLeaks(PhoneApplicationFrame rootFrame, int startDelay = 5, int outputDelay = 5, bool heartBeatToLog = false)
        {
            // count numbers the tracked pages in the order they are left, and it is incremented
            // once per tracked navigation.
            int count = 0;

            CompositeDisposable subscription = new CompositeDisposable();
            Observable.Interval(TimeSpan.FromSeconds(1), Scheduler.Default).Subscribe(_ =>
                {
                    GC.Collect();
                },
                ex =>
                {
                }).DisposeWith(subscription);

            // Only back navigations that no handler has cancelled, and that leave a non-null page,
            // are tracked.
            Observable.FromEventPattern<NavigatingCancelEventHandler, NavigatingCancelEventArgs>(h => new NavigatingCancelEventHandler(h), h => rootFrame.Navigating += h, h => rootFrame.Navigating -= h)
                      .Where(args => args.EventArgs.NavigationMode == NavigationMode.Back &&
                                     !args.EventArgs.Cancel)
                      .Where(a => rootFrame.Content != null)
                      .Select(args => new { Count = count++, Weak = new WeakReference(rootFrame.Content), TypeName = rootFrame.Content.ToString() })
                      .SelectMany(x => Observable.Timer(TimeSpan.FromSeconds(startDelay), TimeSpan.FromSeconds(outputDelay), Scheduler.Default)
                                                 .TakeWhile(_ => x.Weak.Target != null)
                                                 .Do(_ =>
                                                 {
                                                     if (heartBeatToLog)
                                                     {
                                                         rootFrame.Log().Debug("Checking for pages memory leaks...");
                                                     }
                                                 })
                                                 .Do(_ => GC.Collect())
                                                 .Delay(TimeSpan.FromSeconds(outputDelay), Scheduler.Default)
                                                 .TakeWhile(_ => x.Weak.Target != null)
                                                 .Select(
                                                    i => "MEMORY LEAK WARNING! - page #" + x.Count + " - " + x.TypeName + " is still not collected after " + ((i + 1) * outputDelay + startDelay) + " seconds."))
                      .Subscribe(text => rootFrame.Log().Error(text),
                          ex =>
                          {
                          })
                      .DisposeWith(subscription);

            return subscription;
        }
    }
}
