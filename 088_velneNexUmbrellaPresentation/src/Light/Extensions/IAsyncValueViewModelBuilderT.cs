/*
 * Typed builder that maps an IAsyncValue<TSource> to TResult and yields the typed view model
 * through ToSource.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions
{
    using System;

    public interface IAsyncValueViewModelBuilder<TSource, TResult> : IAsyncValueViewModelBuilder
        where TSource : class
    {
        Func<object, IAsyncValue<TSource>> AsyncValueFactory { get; set; }

        Func<TResult, bool> EmptyPredicate { get; set; }

        Func<TSource> StartingDataSelector { get; set; }

        Func<TSource, TResult> ToResult { get; set; }

        IAsyncValueViewModel<TResult> ToSource();

        /// <summary>
        /// Hides the object-typed base member; a caller reaches this one only through a reference
        /// of the generic interface type.
        /// </summary>
        new Action<TResult> OnRemoveValue { get; set; }
    }
}
