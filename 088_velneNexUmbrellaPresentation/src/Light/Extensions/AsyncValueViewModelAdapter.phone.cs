/*
 * Turns an async value view model of TSource into one of TResult. Each inner value is mapped
 * through To, and a ValuePresent state becomes Empty when IsEmpty accepts the last mapped value.
 * Fetch, Error, Clear, ViewInitialized, IsDisposed and Dispose all go straight to Inner.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using velneNex.Umbrella.Validation;
using velneNex.Umbrella.Web.Query.Cache;
using System.Reactive.Linq;
using System.Reactive;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Patterns;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Light.Extensions
{
    [DebuggerDisplay("AVVM Adapter '{Name}'")]
    public class AsyncValueViewModelAdapter<TSource, TResult> : IAsyncValueViewModel<TResult>
    {
        public AsyncValueViewModelAdapter(string name, IAsyncValueViewModel<TSource> inner, Func<TSource, TResult> to, Func<TResult, bool> isEmpty = null)
        {
            Name = name;
            Inner = inner;
            To = to;
            IsEmpty = isEmpty;
        }

        public IAsyncValueViewModel<TSource> Inner { get; private set; }

        public Func<TSource, TResult> To { get; private set; }

        public Func<TResult, bool> IsEmpty { get; private set; }

        /// <summary>
        /// Written by each Value emission and read by TranslateState, which links State to the
        /// Value stream.
        /// </summary>
        public TResult PreviousValue { get; private set; }

        public string Name { get; private set; }

        public bool IsDisposed
        {
            get { return Inner.IsDisposed; }
        }

        public void Clear()
        {
            Inner.Clear();
        }

        public IObservable<AsyncValueDataState> State
        {
            get { return Inner.State.Select(s => TranslateState(s)); }
        }

        public ICommand Fetch
        {
            get { return Inner.Fetch; }
        }

        public IObservable<ValueContext> Value
        {
            // Each read of this property builds a new pipeline that casts the inner value to
            // TSource, maps it through To and records the result in PreviousValue.
            get { return Inner.Value.Select(v => new ValueContext(To((TSource)v.Value), v.CachePolicy)).Do(x => PreviousValue = (TResult)x.Value); }
        }

        public IObservable<Exception> Error
        {
            get { return Inner.Error; }
        }

        public void ViewInitialized()
        {
            Inner.ViewInitialized();
        }

        private AsyncValueDataState TranslateState(AsyncValueDataState state)
        {
            // The check uses PreviousValue, so it reflects a value only after some Value
            // subscription has emitted; before that it tests default(TResult).
            if (IsEmpty != null && state == AsyncValueDataState.ValuePresent)
            {
                var isEmpty = IsEmpty(PreviousValue);

                return isEmpty ? AsyncValueDataState.Empty : AsyncValueDataState.ValuePresent;
            }

            return state;
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
