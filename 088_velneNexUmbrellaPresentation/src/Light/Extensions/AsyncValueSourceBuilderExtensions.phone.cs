/*
 * Fluent settings for async value view model builders: each method writes one builder member and
 * returns the same builder, mostly in a generic and a non-generic overload. Nothing is fetched
 * here; the values are only stored for whatever consumes the builder. Scalar settings such as
 * EmptyPredicate, AsyncValueFactory, AutoFetchDelay and StartFromCache are overwritten, so the
 * last call wins. Gate and RefreshTrigger append to lists and OnRemove chains handlers, so call
 * order matters for ClearRefreshTriggers and ClearOnRemove. Source, Execute and DependentSource
 * all set AsyncValueFactory; only DependentSource also sets Dependency, and the others leave an
 * earlier Dependency in place.
 */
using System;
using velneNex.Umbrella.Patterns;
using velneNex.Umbrella.Web.Query.Cache;
using System.Collections;
using velneNex.Umbrella.Concurrency;
using System.Reactive;
using velneNex.Umbrella.Extensions;
using System.Reactive.Linq;
using System.Linq;
using System.Collections.Generic;

namespace velneNex.Umbrella.Presentation.Light.Extensions
{
    public static class AsyncValueSourceBuilderExtensions
    {
        /// <summary>
        /// Replaces any predicate set earlier, including one from IsEmptyFromEnumerable.
        /// </summary>
        public static IAsyncValueViewModelBuilder<TSource, TResult> IsEmptySelector<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, Func<TResult, bool> predicate)
            where TSource : class
        {
            builder.EmptyPredicate = predicate;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> IsEmptyFromEnumerable<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
            where TResult : IEnumerable
        {
            // A null result or one with no items counts as empty; Cast<object>() lets a
            // non-generic IEnumerable use LINQ's Any, so an empty list gives true and a list of
            // one item gives false.
            builder.EmptyPredicate = x => x == null || !x.Cast<object>().Any();
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> Source<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, Func<IAsyncValue<TSource>> sourceFactory)
            where TSource : class
        {
            // The factory ignores its argument, the dependency value, and calls sourceFactory on
            // each invocation.
            builder.AsyncValueFactory = _ => sourceFactory();
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> DependentSource<TSource, TResult, TParam>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, IAsyncValueViewModel<TParam> dependency, Func<TParam, IAsyncValue<TSource>> sourceFactory)
            where TSource : class
        {
            builder.Dependency = dependency;
            // The untyped dependency value is cast to TParam, so a value of any other type throws
            // InvalidCastException when the factory runs.
            builder.AsyncValueFactory = o => sourceFactory((TParam)o);
            
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> Execute<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, Func<IAsyncValue<TSource>> source)
            where TSource : class
        {
            // Identical in effect to Source: both store a factory that ignores its argument.
            builder.AsyncValueFactory = _ => source();
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> RefreshCachePolicy<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, CachePolicy policy)
            where TSource : class
        {
            // Stores the cache policy for refreshes; a later call replaces it.
            builder.RefreshCachePolicy = policy;
            return builder;
        }

        public static IAsyncValueViewModelBuilder RefreshCachePolicy(this IAsyncValueViewModelBuilder builder, CachePolicy policy)
        {
            builder.RefreshCachePolicy = policy;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> ShowErrorWhenValuePresent<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
        {
            // Only sets the flag to true; no method here sets it back to false.
            builder.ShowErrorWhenValuePresent = true;
            return builder;
        }

        public static IAsyncValueViewModelBuilder ShowErrorWhenValuePresent(this IAsyncValueViewModelBuilder builder)
        {
            builder.ShowErrorWhenValuePresent = true;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> StartingData<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, Func<TSource> startingDataSelector, bool isFinal = false)
            where TSource : class
        {
            // Selector and finality flag are stored together, so a second call replaces both, and
            // isFinal falls back to false when omitted.
            builder.StartingDataSelector = startingDataSelector;
            builder.StartingDataIsFinal = isFinal;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> AutoFetch<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, TimeSpan delay)
            where TSource : class
        {
            // AutoFetch and ManualRefresh write the same member, so whichever is called last
            // decides: ManualRefresh stores null.
            builder.AutoFetchDelay = delay;

            return builder;
        }

        public static IAsyncValueViewModelBuilder AutoFetch(this IAsyncValueViewModelBuilder builder, TimeSpan delay)
        {
            builder.AutoFetchDelay = delay;

            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> ManualRefresh<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
        {
            builder.AutoFetchDelay = null;

            return builder;
        }

        public static IAsyncValueViewModelBuilder ManualRefresh(this IAsyncValueViewModelBuilder builder)
        {
            builder.AutoFetchDelay = null;

            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> Select<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, Func<TSource, TResult> toResult)
            where TSource : class
        {
            // Stores the mapping from source to result; a later Select replaces it.
            builder.ToResult = toResult;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> Gate<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, IInitializationGate gate)
            where TSource : class
        {
            // Appends rather than replaces, so each call adds one more gate.
            builder.InitGates.Add(gate);
            return builder;
        }

        public static IAsyncValueViewModelBuilder Gate(this IAsyncValueViewModelBuilder builder, IInitializationGate gate)
        {
            builder.InitGates.Add(gate);
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> Gate<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, GateStatus initalState, IObservable<bool> source)
            where TSource : class
        {
            // ToGate turns the bool stream into a gate that starts in initalState.
            builder.InitGates.Add(source.ToGate(initalState));
            return builder;
        }

        public static IAsyncValueViewModelBuilder Gate(this IAsyncValueViewModelBuilder builder, GateStatus initalState, IObservable<bool> source)
        {
            builder.InitGates.Add(source.ToGate(initalState));
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> StartFromCache<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
        {
            // StartFromCache and NoCache toggle the same flag, so the last call wins.
            builder.StartFromCache = true;
            return builder;
        }

        public static IAsyncValueViewModelBuilder StartFromCache(this IAsyncValueViewModelBuilder builder)
        {
            builder.StartFromCache = true;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> NoCache<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
        {
            builder.StartFromCache = false;
            return builder;
        }

        public static IAsyncValueViewModelBuilder NoCache(this IAsyncValueViewModelBuilder builder)
        {
            builder.StartFromCache = false;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> CacheOnlyMaxAge<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, TimeSpan? maxAge)
      where TSource : class
        {
            // A null maxAge is stored as is.
            builder.CacheOnlyMaxAge = maxAge;
            return builder;
        }

        public static IAsyncValueViewModelBuilder CacheOnlyMaxAge(this IAsyncValueViewModelBuilder builder, TimeSpan? maxAge)
        {
            builder.CacheOnlyMaxAge = maxAge;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> AutoRefresh<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, TimeSpan? delay)
            where TSource : class
        {
            // A null delay is stored as is.
            builder.AutoRefreshDelay = delay;
            return builder;
        }

        public static IAsyncValueViewModelBuilder AutoRefresh(this IAsyncValueViewModelBuilder builder, TimeSpan? delay)
        {
            builder.AutoRefreshDelay = delay;
            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> RefreshTrigger<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, Func<IObservable<Unit>> source)
            where TSource : class
        {
            // The parameterless factory is wrapped in one that accepts the view model argument and
            // ignores it.
            builder.RefreshTriggerFactories.Add(_ => source());

            return builder;
        }

        public static IAsyncValueViewModelBuilder RefreshTrigger(this IAsyncValueViewModelBuilder builder, Func<IObservable<Unit>> source)
        {
            builder.RefreshTriggerFactories.Add(_ => source());

            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> RefreshTrigger<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, Func<IAsyncValueViewModel<TResult>, IObservable<Unit>> source)
            where TSource : class
        {
            // The untyped view model argument is cast to IAsyncValueViewModel<TResult> before
            // source is called.
            builder.RefreshTriggerFactories.Add(avvm => source((IAsyncValueViewModel<TResult>)avvm));

            return builder;
        }

        public static IAsyncValueViewModelBuilder RefreshTrigger(this IAsyncValueViewModelBuilder builder, Func<IAsyncValueViewModel, IObservable<Unit>> source)
        {
            builder.RefreshTriggerFactories.Add(source);

            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> ClearRefreshTriggers<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
        {
            // Removes every trigger added so far, including earlier ones in the same chain, but
            // not triggers added after this call.
            builder.RefreshTriggerFactories.Clear();

            return builder;
        }

        public static IAsyncValueViewModelBuilder ClearRefreshTriggers(this IAsyncValueViewModelBuilder builder)
        {
            builder.RefreshTriggerFactories.Clear();

            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> OnRemove<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder, Action<TResult> onRemoveValue)
            where TSource : class
        {
            // Handlers chain in call order: OnRemove(a).OnRemove(b) runs a(r) and then b(r), and
            // if a throws, b does not run.
            var previousOnRemoveValue = builder.OnRemoveValue;

            if (previousOnRemoveValue == null)
            {
                builder.OnRemoveValue = onRemoveValue;
            }
            else
            {
                builder.OnRemoveValue = r =>
                {
                    previousOnRemoveValue(r);
                    onRemoveValue(r);
                };
            }

            return builder;
        }

        public static IAsyncValueViewModelBuilder OnRemoveAsObject(this IAsyncValueViewModelBuilder builder, Action<object> onRemoveValue)
        {
            // Same chaining as OnRemove, over the untyped OnRemoveValue.
            var previousOnRemoveValue = builder.OnRemoveValue;

            if (previousOnRemoveValue == null)
            {
                builder.OnRemoveValue = onRemoveValue;
            }
            else
            {
                builder.OnRemoveValue = r =>
                {
                    previousOnRemoveValue(r);
                    onRemoveValue(r);
                };
            }

            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> ClearOnRemove<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
        {
            // Drops every chained handler, including those added by DisposeValueOnRemove.
            builder.OnRemoveValue = null;

            return builder;
        }

        public static IAsyncValueViewModelBuilder ClearOnRemove(this IAsyncValueViewModelBuilder builder)
        {
            builder.OnRemoveValue = null;

            return builder;
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> DisposeValueOnRemove<TSource, TResult>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
            where TResult : IDisposable
        {
            // Goes through OnRemove, so disposal is added after any handlers already set.
            return builder.OnRemove(r => r.Dispose());
        }

        public static IAsyncValueViewModelBuilder<TSource, TResult> DisposeValueOnRemove<TSource, TResult, TResultItem>(this IAsyncValueViewModelBuilder<TSource, TResult> builder)
            where TSource : class
            where TResult : IEnumerable<TResultItem>
            where TResultItem : IDisposable
        {
            // Disposes each item through ForEach, not the collection object itself.
            return builder.OnRemove(r => r.ForEach(i => i.Dispose()));
        }

        public static IAsyncValueViewModelBuilder DisposeValueOnRemoveAsObject(this IAsyncValueViewModelBuilder builder)
        {
            return builder.OnRemoveAsObject(r => 
            {
                // IDisposable is checked first, so a collection that is itself disposable gets
                // only its own Dispose and its items are left alone. OfType skips items that are
                // not disposable, and a null value matches neither branch, so nothing is done.
                if(r is IDisposable)
                {
                    ((IDisposable)r).Dispose();
                }
                else if(r is IEnumerable)
                {
                    ((IEnumerable)r).OfType<IDisposable>().ForEach(d => d.Dispose());
                }
            });
        }
        
    }
}
