/*
 * Serves an initial list as an ObservableCollection and adds later pages to it on demand.
 * GetNextPage invokes the supplied action with the next page number and sets IsFeching, which
 * blocks further requests until AddRange appends the results and clears the flag. Every other
 * interface member, and ServiceLocator, throws NotSupportedException.
 */
namespace Valraria.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using global::Valraria.Constants;
    using global::Valraria.Model.DataContracts;

    using Microsoft.Practices.ServiceLocation;

    using velneNex.Umbrella;
    using velneNex.Umbrella.Extensions;
    using velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging;

    public class AsyncPagingCollectionView<T> : IAsyncPagingCollectionView, IServiceLocatorProvider
    {
        private readonly ObservableCollection<T> _initialCollection;
        /// <summary>
        /// Incremented before each request, so the first GetNextPage asks for page 2 and the next
        /// for page 3.
        /// </summary>
        private int nextPage = 1;
        private readonly Action<int> _source;

        public AsyncPagingCollectionView(IEnumerable<T> initialCollection, Action<int> action)
        {
            
            // Copies the initial items into a new collection that later pages are appended to.
            _initialCollection = new ObservableCollection<T>(initialCollection);
            this._source = action;
        }

        #region Interface IAsyncPagingCollectionView
        public IObservable<bool> Executing
        {
            get { throw new NotSupportedException(); }
        }

        public int FirstLoadedItemIndex
        {
            get { throw new NotSupportedException(); }
        }

        public void GetNextPage()
        {
            if (!IsFeching)
            {
                FecchNextPage();
            }
        }

        private void FecchNextPage()
        {
            // IsFeching stays true until AddRange runs, so GetNextPage calls in between are
            // ignored.
            IsFeching = true;
            this.nextPage++;
            this._source(this.nextPage);
        }

        public void GetPreviousPage()
        {
            throw new NotSupportedException();
        }

        public Object OriginalCollection
        {
            // Exposes the same collection instance that AddRange appends to, so bound views see
            // new items.
            get { return this._initialCollection; }
        }
        #endregion

        public IServiceLocator ServiceLocator
        {
            get { throw new NotSupportedException(); }
        }

        internal void AddRange(T[] videos)
        {
            // Items are added one at a time, each raising its own change notification, before the
            // fetch flag is cleared.
            videos.ToList().ForEach(v => this._initialCollection.Add(v));
            this.IsFeching = false;
        }

        public bool IsFeching { get; set; }
    }
}
