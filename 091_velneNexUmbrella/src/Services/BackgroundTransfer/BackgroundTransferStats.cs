/*
 * Keeps the queue, error, completed and canceled counters for background transfers and fans each
 * change out to per-scheduler wrappers held only by weak references. CreateClone hands out one
 * wrapper per scheduler, and every counter setter notifies the live wrappers with the property
 * name. A timer on the scavenging scheduler drops references whose wrappers have been collected,
 * and Dispose stops that timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
    public class BackgroundTransferStats : IDisposable
    {
        private readonly IDisposable _scavengingSubscription;
        /// <summary>
        /// Weak references let wrappers be collected once callers drop them; dead entries are
        /// skipped by OnPropertyChanged and later removed by the scavenger.
        /// </summary>
        private readonly List<WeakReference> _wrappers = new List<WeakReference>();
        private int _inQueueCount;
        private int _errorCount;
        private int _completedCount;
        private int _canceledCount;

        public BackgroundTransferStats(IScheduler scavengingScheduler, TimeSpan scavenginInterval)
        {
            // Each tick removes dead references; if the sequence fails, the error is only logged
            // and no further scavenging runs.
            _scavengingSubscription = Observable.Interval(scavenginInterval, scavengingScheduler)
                                                .Do(_ => { _wrappers.Remove(w => !w.IsAlive); })
                                                .Subscribe(_ => { }, e => this.Log().Error("Scavengin subscription failed"));
        }

        public int InQueueCount
        {
            get { return _inQueueCount; }
            set
            {
                // There is no equality check, so assigning the current value still notifies every
                // live wrapper.
                _inQueueCount = value;
                OnPropertyChanged("InQueueCount");
            }
        }

        public int ErrorCount
        {
            get { return _errorCount; }
            set
            {
                _errorCount = value;
                OnPropertyChanged("ErrorCount");
            }
        }

        public int CompletedCount
        {
            get { return _completedCount; }
            set
            {
                _completedCount = value;
                OnPropertyChanged("CompletedCount");
            }
        }

        public int CanceledCount
        {
            get { return _canceledCount; }
            set
            {
                _canceledCount = value;
                OnPropertyChanged("CanceledCount");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            _wrappers.Select(weak => weak.Target as BackgroundTransferStatsWrapper)
                     .Where(target => target != null)
                     .ForEach(target => target.OnPropertyChanged(propertyName));
        }

        public IBackgroundTransferStats CreateClone(IScheduler scheduler)
        {
            BackgroundTransferStatsWrapper result = null;
            // The predicate stores each candidate in result as a side effect, so on a match result
            // already holds that wrapper; otherwise the factory assigns the new one. Two calls
            // with the same scheduler thus return the same wrapper while it is alive, and a
            // different scheduler gets its own.
            _wrappers.FindOrCreate(w => (result = w.Target as BackgroundTransferStatsWrapper) != null
                                        && result.DispatcherScheduler == scheduler,
                                   () => new WeakReference(result = new BackgroundTransferStatsWrapper(this, scheduler)));
            return result;
        }

        public void Dispose()
        {
            _scavengingSubscription.Dispose();
        }
    }
}
