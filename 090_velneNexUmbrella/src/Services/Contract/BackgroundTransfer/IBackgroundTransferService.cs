/*
 * Contract for a queue of background transfers split by scope. It creates items, queries the queue
 * with expression filters, observes a scope, starts the service and reads per-scope counters.
 * Queries return async values on the scheduler passed in.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.ComponentModel;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
    public interface IBackgroundTransferService
    {
        IBackgroundTransferItem Create(String scope, String uri);

        /// <summary>
        /// The filter is an expression tree rather than a delegate, so an implementation can
        /// inspect it as well as run it. page and perPage split the matches.
        /// </summary>
        IAsyncValue<IEnumerable<IBackgroundTransferItemStatusObservable>> GetQueue(String scope, Expression<Func<IBackgroundTransferItem, Boolean>> equalityComparer, Int32 page, Int32 perPage, IScheduler scheduler);
        IAsyncValue<Boolean> IsInQueue(String scope, Expression<Func<IBackgroundTransferItem, Boolean>> equalityComparer, IScheduler scheduler);
		/// <summary>
		/// The factory builds one filter per given item, and the result pairs those items with a
		/// Boolean.
		/// </summary>
		IAsyncValue<IEnumerable<KeyValuePair<T, Boolean>>> AreInQueue<T>(String scope, IEnumerable<T> items, Func<T, Expression<Func<IBackgroundTransferItem, Boolean>>> equalityComparerFactory, IScheduler scheduler)
            where T : IBackgroundTransferItem
            ;

        /// <summary>
        /// Gets the observable, an hot observable, of a particular scope.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <returns></returns>
        /// <remarks>
        /// The returned observable will not call IBackgroundTransferService.Start but will have no effect until this service will be in a Started state. 
        /// </remarks>
        IObservable<IBackgroundTransferItemStatusObservable> ObserveScope(String scope);

        IAsyncValue<Unit> Start(IScheduler scheduler);

        /// <summary>
        /// This overload takes the scheduler for property change notifications; the one below is
        /// obsolete.
        /// </summary>
        IBackgroundTransferStats GetStats(String scope, IScheduler notifyPropertyChangedScheduler);

        [Obsolete("Use overload with IScheduler parameter")]
        IBackgroundTransferStats GetStats(String scope);

        IAsyncValue<Int32> CanEnqueue(IScheduler scheduler, Int32 count = 1);
    }

    public enum ServiceState
    {
        Stopped = 0,
        Working = 1,
        Paused = 2
    }

    public interface IBackgroundTransferStats : INotifyPropertyChanged
    {
        Int32 InQueueCount { get; }
        Int32 ErrorCount { get; }
        Int32 CompletedCount { get; }
        Int32 CanceledCount { get; }
    }
}
