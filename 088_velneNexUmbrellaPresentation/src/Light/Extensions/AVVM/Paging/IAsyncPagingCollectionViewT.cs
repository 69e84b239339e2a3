/*
 * Generic paging view that also enumerates its items as T and exposes an IAsyncValue of
 * IEnumerable<T> as its initial value.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging
{
    using System.Collections.Generic;

    public interface IAsyncPagingCollectionView<T> : IAsyncPagingCollectionView, IServiceLocatorProvider, IEnumerable<T>
    {
        IAsyncValue<IEnumerable<T>> InitialAsyncValue { get; }
    }
}
