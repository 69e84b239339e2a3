/*
 * Presents a paging collection view as a progress source. A true Executing value maps to
 * PartialProgress and false maps to Complete, the stream starts with Complete, and the error
 * stream is always empty.
 */
using System;
using System.Reactive.Linq;
using velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging;

namespace velneNex.Umbrella.Phone.Utilities.Status
{
    public class PagedViewModelProgressSourceDecorator : IProgressSource
    {
        private readonly IAsyncPagingCollectionView view;

        public PagedViewModelProgressSourceDecorator(IAsyncPagingCollectionView view)
        {
            this.view = view;
        }

        public IObservable<ProgressState> StateChanged
        {
            get
            {
                return view.Executing.StartWith(false).Select(value => value ? ProgressState.PartialProgress : ProgressState.Complete);
            }
        }

        public IObservable<Exception> Errors
        {
            get { return Observable.Empty<Exception>(); }
        }
    }
}
