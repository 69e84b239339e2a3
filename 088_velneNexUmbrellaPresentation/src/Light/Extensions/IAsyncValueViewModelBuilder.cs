/*
 * Mutable settings for building an asynchronous value view model: schedulers, a dependency,
 * starting data, cache use, fetch and refresh timing, error display, refresh triggers, gates and
 * an owner.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions
{
    using System;
    using System.Collections.Generic;
    using velneNex.Umbrella.Concurrency;
    using velneNex.Umbrella.Web.Query.Cache;

    public interface IAsyncValueViewModelBuilder
    {
        IAsyncValueViewModel Dependency { get; set; }

        ISchedulers Schedulers { get; set; }

        bool StartingDataIsFinal { get; set; }

        /// <summary>
        /// Nullable, like AutoRefreshDelay and CacheOnlyMaxAge, so no delay can be given at all.
        /// </summary>
        TimeSpan? AutoFetchDelay { get; set; }

        bool StartFromCache { get; set; }

        TimeSpan? CacheOnlyMaxAge { get; set; }

        CachePolicy RefreshCachePolicy { get; set; }

        bool ShowErrorWhenValuePresent { get; set; }

        /// <summary>
        /// Each factory gets an IAsyncValueViewModel and returns a Unit stream; a list, so several
        /// triggers can be added.
        /// </summary>
        IList<Func<IAsyncValueViewModel, IObservable<System.Reactive.Unit>>> RefreshTriggerFactories { get; }

        ViewModelBase Owner { get; set; }

        ICollection<IInitializationGate> InitGates { get; }

        string Name { get; set; }

        TimeSpan? AutoRefreshDelay { get; set; }

        Action<object> OnRemoveValue { get; set; }
    }
}
