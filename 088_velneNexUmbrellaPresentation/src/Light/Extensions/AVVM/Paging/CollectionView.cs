/*
 * Wraps the view of a WPF CollectionViewSource over an ObservableCollection and exposes it again
 * as ICollectionView, forwarding enumeration, sorting, filtering, grouping and currency calls. The
 * inner view is built by work scheduled on the dispatcher scheduler. Its change events are raised
 * again with this object as sender, through virtual handlers that subclasses override. With
 * auto-unselect on, the public current item reads as nothing. A move whose target is already the
 * current item then raises the change events here, so listeners still hear of the selection.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Windows.Data;

    /// <summary>
    /// Current item fake depending on configuration
    /// </summary>
    /// <see cref="http://msdn.microsoft.com/en-us/library/system.componentmodel.icollectionview.aspx" />
    /// <see cref="http://msdn.microsoft.com/en-us/library/system.componentmodel.currentchangedeventargs.cancel.aspx"/>
    public class CollectionView<TValue> : ICollectionView, IDisposable
				where TValue : class
    {
        /// <summary>
        /// Subclasses fill _collection; the inner view reflects its changes.
        /// </summary>
        protected IScheduler _dispatcherScheduler;
        protected ObservableCollection<TValue> _collection = new ObservableCollection<TValue>();

        private CollectionViewSource viewSource;

        public CollectionView(IScheduler dispatcherScheduler, bool isAutoUnselectEnabled)
        {
            IsAutoUnselectEnabled = isAutoUnselectEnabled;

            _dispatcherScheduler = dispatcherScheduler;
            // viewSource stays null until this scheduled work runs, so members that read it depend
            // on that having happened.
            _dispatcherScheduler.Schedule(() =>
                                              {
                                                  viewSource = new CollectionViewSource { Source = _collection };
                                                  viewSource.View.CollectionChanged += OnCollectionChanged;
                                                  viewSource.View.CurrentChanging += OnCurrentChanging;
                                                  viewSource.View.CurrentChanged += OnCurrentChanged;
                                              });
        }

        public bool IsAutoUnselectEnabled { get; set; }

        /// <summary>
        /// Unlike CurrentItem, this reads the inner view even with auto-unselect on;
        /// CommandCollectionView relies on that.
        /// </summary>
        public TValue Current
        {
            get
            {
                return
						(TValue) viewSource.View.CurrentItem;
            }
        }

        /// <summary>
        /// With auto-unselect on, selection is hidden from outside: this returns null and
        /// CurrentPosition returns -1, while the inner view keeps its real current item.
        /// </summary>
        public TValue CurrentItem
        {
            get
            {
                if (IsAutoUnselectEnabled)
                {
                    return null;
                }
                else
                {
                    return (TValue)viewSource.View.CurrentItem;
                }
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event CurrentChangingEventHandler CurrentChanging;

        public event EventHandler CurrentChanged;

        /// <summary>
        /// Enumeration, Contains and the other forwarded members read the inner view, so its filter
        /// and sort apply to them.
        /// </summary>
        public IEnumerator GetEnumerator() => viewSource.View.GetEnumerator();

        public bool Contains(object item) => viewSource.View.Contains(item);

        public void Refresh() => viewSource.View.Refresh();

        public System.IDisposable DeferRefresh() => viewSource.View.DeferRefresh();

        /// <summary>
        /// Each move passes a selector that predicts, from the state before the move, the item the
        /// move lands on.
        /// </summary>
        public bool MoveCurrentToFirst() => EnsureCurrentChangementEvents(() => viewSource.View.Cast<TValue>().FirstOrDefault(),
															 viewSource.View.MoveCurrentToFirst);

        public bool MoveCurrentToLast() => EnsureCurrentChangementEvents(() => viewSource.View.Cast<TValue>().LastOrDefault(),
															 viewSource.View.MoveCurrentToLast);

        public bool MoveCurrentToNext() => EnsureCurrentChangementEvents(GetItemAfterMoveCurrentToNext,
															 viewSource.View.MoveCurrentToNext);

        public bool MoveCurrentToPrevious() => EnsureCurrentChangementEvents(GetItemAfterMoveCurrentToPrevious,
                                                             () => viewSource.View.MoveCurrentToPrevious());

        public bool MoveCurrentTo(object item) => EnsureCurrentChangementEvents(() => item as TValue,
															 () => viewSource.View.MoveCurrentTo(item));

        public bool MoveCurrentToPosition(int position) => EnsureCurrentChangementEvents(() => viewSource.View.Cast<TValue>()
																						 .ElementAtOrDefault(position),
																	 () => viewSource.View.MoveCurrentToPosition(position));

        public CultureInfo Culture
        {
            get { return viewSource.View.Culture; }
            set { viewSource.View.Culture = value; }
        }

        public IEnumerable SourceCollection => viewSource.View.SourceCollection;

        object ICollectionView.CurrentItem
        {
            get
            {
                if (IsAutoUnselectEnabled)
                {
                    return null;
                }
                else
                {
                    return viewSource.View.CurrentItem;
                }
            }
        }

        public Predicate<object> Filter     
        {
            get { return viewSource.View.Filter; }
            set { viewSource.View.Filter = value; }
        }

        public bool CanFilter => viewSource.View.CanFilter;

        public SortDescriptionCollection SortDescriptions => viewSource.View.SortDescriptions;

        public bool CanSort => viewSource.View.CanSort;

        public bool CanGroup => viewSource.View.CanGroup;

        public ObservableCollection<GroupDescription> GroupDescriptions => viewSource.View.GroupDescriptions;

        public ReadOnlyObservableCollection<object> Groups => viewSource.View.Groups;

        public bool IsEmpty => viewSource.View.IsEmpty;

        public int CurrentPosition
        {
            get
            {
                if (IsAutoUnselectEnabled)
                {
                    return -1;
                }
                else
                {
                    return viewSource.View.CurrentPosition;
                }
            }
        }

        public bool IsCurrentAfterLast => viewSource.View.IsCurrentAfterLast;

        public bool IsCurrentBeforeFirst => viewSource.View.IsCurrentBeforeFirst;

        /// <summary>
        /// The handlers raise the events again with this object as sender, not the inner view.
        /// </summary>
        protected virtual void OnCollectionChanged(object snd, NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        protected virtual void OnCurrentChanging(object snd, CurrentChangingEventArgs e)
        {
            if (CurrentChanging != null)
            {
                CurrentChanging(this, e);
            }
        }

        protected virtual void OnCurrentChanged(object snd, EventArgs e)
        {
            if (CurrentChanged != null)
            {
                CurrentChanged(this, e);
            }
        }

        /// <summary>
        /// The target is computed before the action runs and compared by reference with the inner
        /// current item. Only when both hold are a non-cancelable CurrentChanging before the action
        /// and a CurrentChanged after it raised here.
        /// </summary>
        private TResult EnsureCurrentChangementEvents<TResult>(Func<TValue> targetItemSelector,
                                                               Func<TResult> action)
        {
            // Example: with auto-unselect on and B current, MoveCurrentTo(B) sets ensureEvents, so
            // both events fire although B stays current.
            bool ensureEvents = IsAutoUnselectEnabled && (viewSource.View.CurrentItem == targetItemSelector());
            if (ensureEvents)
            {
                OnCurrentChanging(this, new CurrentChangingEventArgs(false));
            }

            var result = action();

            if (ensureEvents)
            {
                OnCurrentChanged(this, new EventArgs());
            }

            return result;
        }

        /// <summary>
        /// This is the item before the current one, or the first item when the current one is
        /// first. With items A,B,C and current C, TakeWhile gives A,B, Skip(1) leaves B, and B is
        /// returned. With current B, TakeWhile gives A, Skip(1) leaves nothing, and the fallback
        /// gives A. When nothing is current, this is the last item after the last position, else null.
        /// </summary>
        private TValue GetItemAfterMoveCurrentToPrevious()
        {
            TValue current = viewSource.View.CurrentItem as TValue;
            if (current == null)
            {
                return viewSource.View.IsCurrentAfterLast ? viewSource.View.Cast<TValue>().LastOrDefault() : null;
            }

            TValue item =
            viewSource.View.Cast<TValue>().TakeWhile(t => !(t == current))
                          .Skip(1).LastOrDefault()
                      ?? viewSource.View.Cast<TValue>().FirstOrDefault();

            return item;
        }

        /// <summary>
        /// Finds the item after the current one, or the first item when the current one is last.
        /// With A,B,C and current A, SkipWhile keeps A,B,C, Skip(1) leaves B,C, and B is returned.
        /// With current C nothing is left, and the fallback gives A. With nothing current, the
        /// result is the first item when before the first position, else null.
        /// </summary>
        private TValue GetItemAfterMoveCurrentToNext()
        {
            TValue current = viewSource.View.CurrentItem as TValue;
            if (current == null)
            {
                return viewSource.View.IsCurrentBeforeFirst ? viewSource.View.Cast<TValue>().FirstOrDefault() : null;
            }

            TValue item =
            viewSource.View.Cast<TValue>().SkipWhile(t => !(t == current))
                          .Skip(1).FirstOrDefault()
						  ?? viewSource.View.Cast<TValue>().FirstOrDefault();

            return item;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing here; AsyncPagingCollectionView overrides it to complete its Executing
        /// stream after calling this.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        { }
    }
}
