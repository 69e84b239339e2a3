/*
 * Loads a server-side paged list one page at a time and appends a view model for each item to a
 * caller-owned collection. The constructor rewinds the operation to marker zero with the given
 * page size. NextPage runs the operation, converts the page's items, hands the append to the main
 * thread, and then advances the marker by the page's count. Reset rewinds the marker and counters
 * but leaves the collection's contents alone.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Api.Threading;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.WP8.Common.GroupedLists;

namespace Ixnotia.Locker.WP8.Common
{
    public class PagedListLoader<TResult, TItem, TItemVm>
        where TResult : PagedList 
    {
        private readonly GetPagedList<TResult> _op;
        private readonly Func<TItem, TItemVm> _vmProvider;
        private readonly Func<TResult, IList<TItem>> _itemListProvider;
        private readonly IList<TItemVm> _collection;
        private int _loaded;

        public PagedListLoader(GetPagedList<TResult> op, Func<TItem, TItemVm> vmProvider, Func<TResult, IList<TItem>> itemListProvider, IList<TItemVm> collection, int pageSize)
        {
            if (op == null) throw new ArgumentNullException("op");
            if (vmProvider == null) throw new ArgumentNullException("vmProvider");
            if (itemListProvider == null) throw new ArgumentNullException("itemListProvider");
            if (collection == null) throw new ArgumentNullException("collection");

            _op = op;
            _op.Marker = 0;
            _op.Limit = pageSize;
            _vmProvider = vmProvider;
            _itemListProvider = itemListProvider;
            _collection = collection;
        }

        public int? Limit
        {
            get { return _op.Limit; }
            set { _op.Limit = value; }
        }

        public void Reset()
        {
            _op.Marker = 0;
            _loaded = 0;
            LoadedLastPage = false;
        }

        public bool Executing { get; private set; }
        public bool LoadedLastPage { get; private set; }

        public async Task NextPage()
        {
            // A call made while another is still awaiting returns at once rather than queueing.
            if (Executing) return;
            if (LoadedLastPage) return;
            
            Executing = true;

            await _op.Execute(retainStreams: false);
            // Succeeded is nullable, and only true counts. On any other outcome the marker stays
            // put, so the next call requests the same page again.
            if (_op.Succeeded == true)
            {
                if (_op.IsAtEnd) LoadedLastPage = true;
                
                var result = _op.Result;
                if (result.Count > 0)
                {
                    int total = _op.Result.Total;
                    var newVms = new List<object>();

                    foreach (var item in _itemListProvider(_op.Result))
                    {
                        // _loaded caps the appended items at Total. For example, with a total of
                        // 45 and 40 already loaded, a page of 10 adds only 5.
                        if (_loaded >= total) break;
                        newVms.Add(_vmProvider(item));
                        _loaded++;
                    }

                    // The view models are built on the calling thread but appended on the main
                    // thread. The collection must implement IOptimizedList, or the cast fails.
                    ServiceLocator.Get<IThreadDispatcher>().DispatchToMainThread(() =>
                    {
                        var list = (IOptimizedList)_collection;
                        list.AddRange(newVms);
                    });
                }
                // With pages of 20, the marker goes 0, 20, 40, so each call requests the next
                // offset.
                _op.Marker += _op.Result.Count;
            }
            Executing = false;

        }
    }
}
