/*
 * Declares a non-generic paging view: callers ask for the previous or next page, watch Executing
 * as a bool stream, and reach the underlying collection.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging
{
    using System;

    public interface IAsyncPagingCollectionView : IServiceLocatorProvider
    {
        int FirstLoadedItemIndex { get; }

        void GetPreviousPage();

        void GetNextPage();

        IObservable<bool> Executing { get; }

        object OriginalCollection { get; }
    }
}
