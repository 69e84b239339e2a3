/*
 * Keeps a bindable list of paged items that can grow in both directions around a starting page.
 * InitialAsyncValue fetches the starting page through the paging delegate. ResetCollection fills
 * every earlier page with null slots, so list indexes match absolute item positions. GetNextPage
 * appends later pages at the end, and GetPreviousPage walks backward, overwriting the null slots
 * just before the first loaded item. Both go through GetPage, which allows one fetch at a time and
 * stops after an empty page or at the item cap, and the busy state is pushed to Executing.
 */
using System.Collections;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Windows.Input;
    using Logging;
    using Microsoft.Practices.ServiceLocation;

    public class AsyncPagingCollectionView<TValue> : CommandCollectionView<TValue>, 
        IAsyncPagingCollectionView<TValue> 
        where TValue : class
    {
        /// <summary>
        /// Returns the items of one zero-based page; an empty result is taken as the end of the
        /// list.
        /// </summary>
        public delegate IAsyncValue<IEnumerable<TValue>> AsyncPagingFunc(int page, int pageSize);

        private AsyncPagingFunc _source;

        private bool _gettingPage;

        private int _pageSize = 10;

        private int _initialPage;

        private int _startPage;

        /// <summary>
        /// _startPage is the next page GetPreviousPage will fetch and _endPage the next one
        /// GetNextPage will fetch. ResetCollection sets both one page on each side of the initial
        /// page, and each finished insert moves one of them outward.
        /// </summary>
        private int _endPage;

        /// <summary>
        /// Set once a page comes back empty; from then on GetPage refuses every fetch until
        /// ResetCollection clears it.
        /// </summary>
        private bool _lastPageReceived;

        TimeSpan _insertItemDelay = TimeSpan.FromMilliseconds(50);

        private Subject<bool> _executing = new Subject<bool>();

        private int? _initialSelectedIndex;

        /// <summary>
        /// Upper bound on the collection count, placeholder slots included; null means no bound.
        /// </summary>
        private int? _maxItems;
		 
		public AsyncPagingCollectionView(IServiceLocator serviceLocator, IScheduler dispatcherScheduler, AsyncPagingFunc source, 
                                         ICommand command, bool autoUnselectEnabled, 
                                         int? selectedIndex, int startPage, int pageSize, int? maxItems, TimeSpan? insertItemDelay) : base(dispatcherScheduler, command, autoUnselectEnabled)
        {
            _source = source;
            ServiceLocator = serviceLocator;
            _maxItems = maxItems;

            _initialSelectedIndex = selectedIndex;
            _startPage = _endPage = _initialPage = startPage;
            _pageSize = pageSize;
            _insertItemDelay = insertItemDelay ?? _insertItemDelay;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _executing.OnCompleted();
        }

        public IAsyncValue<IEnumerable<TValue>> InitialAsyncValue
        {
            get
            {
                // Defer holds back both the true signal and the call to the paging delegate until
                // subscription, so each subscription fetches the initial page again and rebuilds
                // the list on the dispatcher scheduler. Finally sends false on success, error or
                // disposal alike.
                return Observable.Defer(() =>
                                            {
                                                _executing.OnNext(true);

                                                return _source(_initialPage, _pageSize);
                                            })
                    .ObserveOn(_dispatcherScheduler)
                    .Select(a => ResetCollection(a))
                    .Finally(() => _executing.OnNext(false))
                    .AsAsyncValue();
            }
        }

        public object OriginalCollection
        {
            get { return this._collection; }
        }

       

		#region IEnumerable

		/// <summary>
		/// OfType drops null entries, so the placeholder slots of pages not yet loaded are skipped
		/// here.
		/// </summary>
		System.Collections.Generic.IEnumerator<TValue> System.Collections.Generic.IEnumerable<TValue>.GetEnumerator() 
			=> this.OfType<TValue>().GetEnumerator();

		#endregion IEnumerable


        #region IAsyncCollectionView

        private static readonly ILog _log = LogManager.GetLogger(typeof (AsyncPagingCollectionView<TValue>).FullName);

        public IServiceLocator ServiceLocator { get; private set; }
 
        public int FirstLoadedItemIndex { get; private set; }

        /// <summary>
        /// Example: with initial page 2 and page size 10, twenty null slots are added and
        /// FirstLoadedItemIndex becomes 20. The fetched items start at index 20, and the next
        /// fetches target page 1 going back and page 3 going forward.
        /// </summary>
        private IEnumerable<TValue> ResetCollection(IEnumerable<TValue> initialSource)
        {
            _startPage = _initialPage - 1;
            _endPage = _initialPage + 1;

            this._lastPageReceived = false;

            _collection.Clear();

            _collection
                .AddRange(Enumerable.Range(0, _initialPage*_pageSize).Select(a => default(TValue)));

            FirstLoadedItemIndex = _initialPage * _pageSize;

            _collection.AddRange(initialSource);

            if (_initialSelectedIndex != null)
            {
                this.MoveCurrentToPosition(_initialSelectedIndex.Value);
            }

            // A first load shorter than one page caps the list at its size. With initial page 0,
            // page size 10 and 7 items, the cap becomes 7 and GetPage fetches nothing more. With
            // initial page 1 and 7 items, the count is 17, so no cap is set.
            if (_pageSize > _collection.Count)
            {
                _maxItems = _collection.Count;
            }

            return this;
        }

        private void AppendCollection(IEnumerable<TValue> values)
        {
            values
                .GroupBy(3)
                .Select(g => g.ToArray())
                .ToObservableWithDelay(TimeSpan.Zero, _insertItemDelay, _dispatcherScheduler)
                .Finally(() =>
                             {
                                 _endPage++;
                                 IsGettingPage = false;
                             })
                .Subscribe(items => _collection.AddRange(items),
                exception => { _log.Error(exception); });
        }

        private void ReplaceCollection(IEnumerable<TValue> values)
        {
            // Reversing lets each item fill the slot just below the earliest loaded one. Example:
            // with FirstLoadedItemIndex 20 and page 1 holding a to j, j replaces the slot at 19
            // and a the slot at 10, leaving FirstLoadedItemIndex at 10.
            values.Reverse()
                .GroupBy(3)
                .Select(g => g.ToArray())
                .ToObservableWithDelay(TimeSpan.Zero, _insertItemDelay, _dispatcherScheduler)
                .Finally(() =>
                             {
                                 _startPage--;
                                 IsGettingPage = false;
                             })
                .Subscribe(items => items.ForEach(i =>
                                                      {
                                                          // The index is lowered first, then the placeholder
                                                          // at it is removed and the item inserted in its
                                                          // place, so the count never changes.
                                                          _collection.RemoveAt(FirstLoadedItemIndex = (FirstLoadedItemIndex) - 1);
                                                          _collection.Insert(FirstLoadedItemIndex, i);
                                                      }),
                exception => { _log.Error(exception); });
        }


        public void GetPreviousPage()
        {
            // After a reset with initial page 0 this is -1, so nothing before the first page is
            // requested.
            if (_startPage >= 0)
            {
                GetPage(_startPage, ReplaceCollection);
            }
        }

        public void GetNextPage()
        {
            GetPage(_endPage, AppendCollection);
        }

        private void GetPage(int page, Action<IEnumerable<TValue>> insertItems)
        {
            // Only one fetch runs at a time; a call made meanwhile is dropped, not queued.
            if (!IsGettingPage)
            {
                if (_lastPageReceived)
                {
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Reached last page of this list.");
                    }
                }
                else if (_maxItems!= null && _collection.Count >= _maxItems)
                {
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Reached maximum elements for this list");
                    }
                }
                else 
                {
                    IsGettingPage = true;
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Getting page {0}", page);
                    }

                    // Do hands the page to the insert step before the subscriber sees it. On
                    // success, the busy flag is cleared by the insert step's Finally; the error
                    // handler clears it only when the fetch itself fails.
                    Observable.Defer(() => _source(page, _pageSize))
                        .Do(insertItems)
                        .Subscribe(items => { _lastPageReceived = !items.Any(); },
                        e => { IsGettingPage = false; });
                }
            }
            else
            {
                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Get next page in progress...");
                }
            }
        }

        /// <summary>
        /// Each change is also pushed to _executing, so Executing observers follow page fetches.
        /// </summary>
        private bool IsGettingPage
        {
            get { return _gettingPage; }
            set
            {
                _gettingPage = value;
                _executing.OnNext(value);
            }
        }

        public IObservable<bool> Executing
        {
            get { return _executing; }
        }

        #endregion IAsyncCollectionView

    }
}
