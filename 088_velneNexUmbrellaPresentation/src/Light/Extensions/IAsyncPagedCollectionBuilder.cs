/*
 * Fluent builder for a paged, asynchronously loaded collection; every method returns the builder,
 * so selection, paging, ordering, delay, decoration and fetch settings chain in one expression.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging;

    /// <summary>
    /// TSource must be a reference type; TItem is the element type shared by the comparer, the
    /// fetch function and the paging view.
    /// </summary>
    public interface IAsyncPagedCollectionBuilder<TSource, TItem, TResult> where TSource : class
    {
        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> SelectCommand(ICommand command);

        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> SelectedIndex(int index);

        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> StartPage(int startPage);

        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> PageSize(int pageSize);

        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> Take(int maxItems);

        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> Comparer(IComparer<TItem> comparer);

        /// <summary>
        /// The function receives two ints and returns an IAsyncValue of the items for that request.
        /// </summary>
        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> Execute(Func<int, int, IAsyncValue<IEnumerable<TItem>>> func);

        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> InsertDelay(TimeSpan delay);

        /// <summary>
        /// Takes a paging view and returns one of the same interface, so a wrapper can stand in for
        /// the built view.
        /// </summary>
        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> Decorator(
            Func<IAsyncPagingCollectionView<TItem>, IAsyncPagingCollectionView<TItem>> decorator);

        IAsyncPagedCollectionBuilder<TSource, TItem, TResult> AutoUnselect(bool value);
    }
}
