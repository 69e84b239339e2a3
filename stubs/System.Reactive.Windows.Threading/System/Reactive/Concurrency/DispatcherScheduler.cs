// Replaces Rx's System.Reactive.Concurrency.DispatcherScheduler from its XAML support library (not in the
// System.Reactive package for net10.0): runs work on a Dispatcher of the Silverlight stand-in, delayed work
// through a DispatcherTimer.
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;

namespace System.Reactive.Concurrency
{
    public class DispatcherScheduler : LocalScheduler
    {
        public DispatcherScheduler(Dispatcher dispatcher)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }
            Dispatcher = dispatcher;
        }

        /// <summary>The scheduler of the application's dispatcher.</summary>
        public static DispatcherScheduler Current
        {
            get { return new DispatcherScheduler(Deployment.Current.Dispatcher); }
        }

        [Obsolete("Use DispatcherScheduler.Current.")]
        public static DispatcherScheduler Instance
        {
            get { return Current; }
        }

        public Dispatcher Dispatcher { get; private set; }

        public override IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            var work = new SingleAssignmentDisposable();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!work.IsDisposed)
                {
                    work.Disposable = action(this, state);
                }
            }));
            return work;
        }

        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var due = Scheduler.Normalize(dueTime);
            if (due.Ticks == 0)
            {
                return Schedule(state, action);
            }
            var work = new MultipleAssignmentDisposable();
            var timer = new DispatcherTimer { Interval = due };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                work.Disposable = action(this, state);
            };
            timer.Start();
            work.Disposable = Disposable.Create(timer.Stop);
            return work;
        }
    }
}
