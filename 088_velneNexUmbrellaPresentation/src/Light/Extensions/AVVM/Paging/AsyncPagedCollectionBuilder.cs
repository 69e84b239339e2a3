/*
 * Fluent builder for a paged asynchronous collection view: each option method stores one setting
 * and returns the same builder, and Build turns the settings into an AsyncPagingCollectionView.
 * Build takes the dispatcher from the owner's service locator and adds the view to the owner's
 * Subscriptions. It then wraps the view in each decorator in the order they were added. The page
 * function is read through a lambda that captures the builder, so the Execute value in effect when
 * a page is requested is the one used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using velneNex.Umbrella.Concurrency;

namespace velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging
{
    class AsyncPagedCollectionBuilder<TSource, TResult> : IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> where TSource : class
    {
        public AsyncPagedCollectionBuilder(IAsyncValueViewModelBuilder<IEnumerable<TSource>, TResult> parentBuilder)
        {
            _parentBuilder = parentBuilder;
        }
        public IAsyncPagingCollectionView<TSource> Build()
        {
            if (this._selectedIndex.HasValue)
            {
                // A selected index replaces any StartPage value with the page that holds it: index
                // 25 with page size 10 gives floor(2.5), start page 2.
                this._startPage = (int)System.Math.Floor((double)this._selectedIndex.Value / (double)this._pageSize);
            }
            // The page lambda hands the page number and page size straight to the Execute function
            // and passes each result through unchanged before AsAsyncValue.
            var asyncPagingCollectionView = new AsyncPagingCollectionView<TSource>(_parentBuilder.Owner.ServiceLocator, this._parentBuilder.Owner.ServiceLocator.GetInstance<ISchedulers>().Dispatcher, (int page, int pageSize) => this._source(page, pageSize).Select((IEnumerable<TSource> a) => a).AsAsyncValue(), this._selectCommand, this._autoUnselect, this._selectedIndex, this._startPage, this._pageSize, this._take, this._insertDelay);
            this._parentBuilder.Owner.Subscriptions.Add(asyncPagingCollectionView);
            // Each decorator wraps the result of the previous one, so with A added before B the
            // result is B(A(view)). With no decorators the plain view is returned.
            return this._decorators.Aggregate<Func<IAsyncPagingCollectionView<TSource>, IAsyncPagingCollectionView<TSource>>, IAsyncPagingCollectionView<TSource>>(asyncPagingCollectionView, (IAsyncPagingCollectionView<TSource> c, Func<IAsyncPagingCollectionView<TSource>, IAsyncPagingCollectionView<TSource>> decorator) => decorator(c));
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> SelectCommand(ICommand command)
        {
            this._selectCommand = command;
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> SelectedIndex(int index)
        {
            // Stored as nullable so Build can tell an explicit index, including 0, from no index.
            this._selectedIndex = new int?(index);
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> StartPage(int startPage)
        {
            // Build overwrites this when SelectedIndex has been set.
            this._startPage = startPage;
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> PageSize(int pageSize)
        {
            this._pageSize = pageSize;
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> InsertDelay(TimeSpan delay)
        {
            this._insertDelay = new TimeSpan?(delay);
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> Take(int take)
        {
            this._take = new int?(take);
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> Comparer(IComparer<TSource> comparer)
        {
            this._comparer = comparer;
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> Execute(Func<int, int, IAsyncValue<IEnumerable<TSource>>> func)
        {
            // The view calls this with a page number and page size, through the lambda built in
            // Build.
            this._source = func;
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> Decorator(Func<IAsyncPagingCollectionView<TSource>, IAsyncPagingCollectionView<TSource>> decorator)
        {
            // Decorators accumulate, so a second call adds another wrapper instead of replacing
            // the first.
            this._decorators.Add(decorator);
            return this;
        }
        public IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult> AutoUnselect(bool value)
        {
            this._autoUnselect = value;
            return this;
        }
        /// <summary>
        /// Defaults are page size 10, start page 0, auto-unselect on and no selected index. Take
        /// and insert delay stay null unless set, and Build passes them on as null.
        /// </summary>
        private ICommand _selectCommand;
        private int? _selectedIndex;
        private int _startPage;
        private int _pageSize = 10;
        private int? _take;
        private TimeSpan? _insertDelay;
        private readonly IAsyncValueViewModelBuilder<IEnumerable<TSource>, TResult> _parentBuilder;
        private IComparer<TSource> _comparer = Comparer<TSource>.Default;
        private Func<int, int, IAsyncValue<IEnumerable<TSource>>> _source;
        private readonly IList<Func<IAsyncPagingCollectionView<TSource>, IAsyncPagingCollectionView<TSource>>> _decorators = new List<Func<IAsyncPagingCollectionView<TSource>, IAsyncPagingCollectionView<TSource>>>();
        private bool _autoUnselect = true;
    }
}
