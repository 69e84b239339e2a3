using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Controls.MultiStrategy.Panels.Strategies;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Controls
{
    /// <summary>
    /// Hosts generated cells in a StrategyBasedPanel taken from the template and swaps each cell's
    /// visual when the active strategy brings a different template. Cells are created one at a time
    /// from a queue, only while the control is loaded.
    /// </summary>
    public class MultiStrategyItemsControl : Control
    {
        /// <summary>
        /// Static, so one observer serves every instance; each instance subscribes with
        /// NewValuesForObject(this).
        /// </summary>
        private static readonly DependencyPropertyObserver<StrategyCollection> StrategiesObserver = new DependencyPropertyObserver<StrategyCollection>();
        private static readonly DependencyPropertyObserver<IPanelStrategy> SelectedStrategyObserver = new DependencyPropertyObserver<IPanelStrategy>();
        private static readonly DependencyPropertyObserver<IEnumerable> ItemsSourceObserver = new DependencyPropertyObserver<IEnumerable>();
        private static readonly DependencyPropertyObserver<DataTemplate> ItemTemplateObserver = new DependencyPropertyObserver<DataTemplate>();

        public static readonly DependencyProperty StrategiesProperty = DependencyPropertyFactory.Register(() => StrategiesProperty, default(StrategyCollection), StrategiesObserver);

        public static readonly DependencyProperty SelectedStrategyProperty = DependencyPropertyFactory.Register(() => SelectedStrategyProperty, default(IPanelStrategy), SelectedStrategyObserver);

        public static readonly DependencyProperty ItemsSourceProperty = DependencyPropertyFactory.Register(() => ItemsSourceProperty, default(IEnumerable), ItemsSourceObserver);

        public static readonly DependencyProperty ItemTemplateProperty = DependencyPropertyFactory.Register(() => ItemTemplateProperty, default(DataTemplate), ItemTemplateObserver);

        /// <summary>
        /// Attached to each cell; maps every template the cell has shown to the visual built from
        /// it, so switching back to a template reuses that visual instead of loading a new one.
        /// </summary>
        public static readonly DependencyProperty OtherTemplatesProperty = DependencyProperty.RegisterAttached(
            "OtherTemplates",
            typeof(IDictionary<DataTemplate, UIElement>),
            typeof(MultiStrategyItemsControl),
            new PropertyMetadata(null));


        /// <summary>
        /// Pending cells as (item, target position) pairs, drained one per timer tick.
        /// </summary>
        private readonly Queue<Tuple<object, int>> addItemQueue = new Queue<Tuple<object, int>>();

        private readonly ISubject<Unit> addItemsCompleted = new Subject<Unit>();

        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        /// <summary>
        /// Allows definition of different sets of panels for different state.
        /// The panel to use is selected based on the availability of space in the client area.
        /// Priority is given to the first panel that can fit in the current window's dimensions.
        /// The larger the ActualHeight/ActualWidth value is, the smaller chance of the panel being selected.
        /// So for portrait, bigger is better
        /// </summary>
        public StrategyCollection Strategies
        {
            get { return (StrategyCollection)GetValue(StrategiesProperty); }
            set { SetValue(StrategiesProperty, value); }
        }

        /// <summary>
        /// Strategy that was used to arrange items on the panel in last layout pass.
        /// </summary>
        public IPanelStrategy SelectedStrategy
        {
            get { return (IPanelStrategy)GetValue(SelectedStrategyProperty); }
            set { SetValue(SelectedStrategyProperty, value); }
        }

        /// <summary>
        /// Items to be rendered
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Default template for every cell
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// False until OnApplyTemplate has built the first set of cells; until then _itemsPanel may
        /// be null, so the observers skip their work.
        /// </summary>
        protected bool IsReady
        {
            get
            {
                return _ready;
            }
        }

        public MultiStrategyItemsControl()
        {

           DefaultStyleKey = typeof (MultiStrategyItemsControl);

            // Captured in the constructor so it is the scheduler of the thread that created the
            // control.
            _dispatcher = DispatcherScheduler.Current;

            // let an updated value of the strategies dependency property initiate a change of the selected strategy
            StrategiesObserver.NewValuesForObject(this)
                         .Subscribe(
                             strategies =>
                             {
                                 // With no strategies left nothing can be selected.
                                 if (strategies == null)
                                 {
                                     SelectedStrategy = null;
                                     return;
                                 }

                                 // check that the currently selected strategy is still available, if not default to first available strategy, if any
                                 if (strategies.FirstOrDefault(x => x == SelectedStrategy) == null)
                                 {
                                     // Falls back to the first strategy, or to null when the
                                     // collection is empty.
                                     SelectedStrategy = strategies.FirstOrDefault();
                                 }
                             })
                         .DisposeWith(_disposables);


            // update ui when new strategy selected and once control ready
            SelectedStrategyObserver.NewValuesForObject(this)
                                    .Where(_ => IsReady)
                                    .Subscribe(_ => CheckTemplate())
                                    .DisposeWith(_disposables);

            // update all cells whenever itemssource changes (if we're ready to do this)
            ItemsSourceObserver.NewValuesForObject(this)
                               .Where(_ => IsReady)
                               .Subscribe(_ => CreateAllItems())
                               .DisposeWith(_disposables);

            // update all cells whenever the collection itself raises a change event
            ItemsSourceObserver.NewValuesForObject(this)
                               .Select(x => x as INotifyCollectionChanged)
                               .Select(x => x == null
                                   ? Observable.Empty<NotifyCollectionChangedEventArgs>()
                                   : Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                                         h => new NotifyCollectionChangedEventHandler(h.Invoke),
                                         h => x.CollectionChanged += h,
                                         h => x.CollectionChanged -= h)
                                         .Select(evt => evt.EventArgs))
                               .Switch()
                               .Subscribe(ProcessCollectionChanged)
                               .DisposeWith(_disposables);

            // if item template changes, will have to reload all cells in several panel types
            ItemTemplateObserver.NewValuesForObject(this)
                                .DistinctUntilChanged()
                                .Where(_ => IsReady)
                                .Subscribe(_ => CheckTemplate())
                                .DisposeWith(_disposables);

            // have to add the items here since itemscontrol.items doesn't get added to us
            var checkDelay = TimeSpan.FromMilliseconds(200);
            var checkInterval = Observable.Interval(checkDelay);
            
            // Each Loaded starts a 200 ms interval that stops at the next Unloaded, so cells are
            // only added while on screen, at most five per second.
            var loadedUnloaded = Observable.SelectMany(this.ObserveLoaded(), checkInterval.TakeUntil(this.ObserveUnloaded()));

            // Interval ticks arrive off the UI thread; the panel's children may only be changed on
            // the dispatcher.
            loadedUnloaded
                .ObserveOn(_dispatcher)
                .Where(_ => addItemQueue.Count > 0)
                .Subscribe(_ =>
                {
                    var odd = addItemQueue.Dequeue();
                    AddItem(odd.T, odd.U);

                    // Fires each time the queue runs empty, so it can fire more than once.
                    if (addItemQueue.Count == 0)
                    {
                        addItemsCompleted.OnNext();
                    }
                });
        }

        private void ProcessCollectionChanged(NotifyCollectionChangedEventArgs evtArgs)
        {
            switch (evtArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(evtArgs.NewItems, evtArgs.NewStartingIndex);
                    return;

                case NotifyCollectionChangedAction.Remove:
                    // Removes OldItems.Count cells starting at OldStartingIndex.
                    RemoveItems(evtArgs.OldStartingIndex, evtArgs.OldItems.Count);
                    return;

                case NotifyCollectionChangedAction.Replace:
                    ReplaceItems(evtArgs.OldStartingIndex, evtArgs.NewItems);
                    return;

                case NotifyCollectionChangedAction.Reset:
                    CreateAllItems();
                    return;
            }
        }

        
        private StrategyBasedPanel _itemsPanel;
        private readonly IScheduler _dispatcher;
        private bool _ready;
        private DataTemplate _currentTemplate;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // hack for demo, designer isn't liking the layout rule design time option for some reason
            _itemsPanel = GetTemplateChild("PART_ItemsPanel") as StrategyBasedPanel ?? new StrategyBasedPanel();
            // Two-way, so a strategy chosen by the panel flows back into SelectedStrategy and
            // triggers CheckTemplate.
            _itemsPanel.Bind(StrategyBasedPanel.StrategyProperty, this, () => SelectedStrategyProperty, BindingMode.TwoWay);
            // Cells carry their own DataContext; clearing the panel's stops it inheriting the
            // control's.
            _itemsPanel.DataContext = null;

            _currentTemplate = GetTemplate();

            CreateAllItems();

            // Set last so the observers only react once the panel and the first cells exist.
            _ready = true;
        }

        private DataTemplate GetTemplate()
        {
            // A strategy's TemplateOverride wins over ItemTemplate.
            return SelectedStrategy == null || SelectedStrategy.TemplateOverride == null ? ItemTemplate : SelectedStrategy.TemplateOverride;
        }

        protected void CheckTemplate()
        {
            var template = GetTemplate();

            // Reference comparison; a strategy change that keeps the same template leaves cells
            // untouched.
            if (template == _currentTemplate) return;

            _currentTemplate = template;
            ApplyNewTemplate();
        }

        private void ApplyNewTemplate()
        {
            for (int index = 0; index < _itemsPanel.Children.Count; index++)
            {
                var content = _itemsPanel.Children[index] as ContentControl;

                // Only cells created by AddItem are ContentControls.
                if (content == null) continue;

                var templates = GetOtherTemplates(content);

                // Reuses this cell's visual for the template if it was built before, otherwise
                // loads and caches a new one.
                var newVisual = templates.FindOrCreate(_currentTemplate, () => _currentTemplate.LoadContent() as UIElement);

                content.Content = newVisual;
            }
        }

        private void CreateAllItems()
        {
            var itemsToAdd = ItemsSource;

            // Clearing the panel also drops any cells still waiting in addItemQueue.
            _itemsPanel.Children.Clear();
            addItemQueue.Clear();
            
            if (itemsToAdd == null)
            {
                return;
            }

            AddItems(itemsToAdd, 0);
        }

        private void AddItems(IEnumerable items, int index)
        {
            // hack to get all current template page (in the designer) instantiated
            if (_currentTemplate == null) return;
            
            // Positions start at index. Adding three items at 0 queues positions 0, 1 and 2.
            // AddItem clamps each to the current child count.
            items.ForEach(item => addItemQueue.Enqueue(new Tuple<object, int> { T = item, U = index++ }));
        }

        /// <summary>
        /// Raised once all items in the itemscontrol have been converted to add operations
        /// </summary>
        public IObservable<Unit> AddItemsCompleted
        {
            get
            {
                return addItemsCompleted;
            }
        }

        private void AddItem(object item, int index)
        {
            var children = _itemsPanel.Children;

            // Queued positions can exceed the child count, since cells are added later than they
            // were queued. Clamped to 0..Count so Insert never throws.
            index = Math.Max(Math.Min(index, children.Count), 0);

            var newItem = new ContentControl
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };

            // Set before the content so the template's visual inherits the item as its
            // DataContext.
            newItem.SetValue(DataContextProperty, item);

            var newVisual = _currentTemplate.LoadContent();

            newItem.Content = newVisual;

            // add ui element to layout tree
            children.Insert(index, newItem);

            // now add this cell's template; presently unloaded
            var templates = GetOtherTemplates(newItem);

            // A freshly created cell has no dictionary yet.
            if (templates == null)
            {
                templates = new Dictionary<DataTemplate, UIElement>();
                SetOtherTemplates(newItem, templates);
            }

            // refill the other templates for this template, because the template got lost when we explicitly set the newitem.content
            templates[_currentTemplate] = newVisual as UIElement;
        }

        public static void SetOtherTemplates(DependencyObject target, IDictionary<DataTemplate, UIElement> templates)
        {
            target.SetValue(OtherTemplatesProperty, templates);
        }

        public static IDictionary<DataTemplate, UIElement> GetOtherTemplates(DependencyObject target)
        {
            return (IDictionary<DataTemplate, UIElement>)target.GetValue(OtherTemplatesProperty);
        }

        /// <summary>
        /// Raised when entire ItemsControl's hierarchy has been replaced by one that can fit inside the panel
        /// </summary>
        public class AllItemsGeneratedEventArgs : EventArgs
        {
            public int NbElements { get; private set; }

            public AllItemsGeneratedEventArgs(int nbElements)
            {
                NbElements = nbElements;
            }
        }

        private void RemoveItems(int index, int number)
        {
            for (int i = 0; i < number; i++)
            {
                // Each RemoveAt shifts later children down, so the same index is removed
                // repeatedly. Items without a cell yet are dropped from the queue instead.
                if (index < _itemsPanel.Children.Count)
                {
                    _itemsPanel.Children.RemoveAt(index);
                }
                else
                {
                    RemoveQueuedItem(index);
                }
            }
        }

        private void RemoveQueuedItem(int index)
        {
            var offset = index - _itemsPanel.Children.Count;
            var pending = addItemQueue.ToList();
            addItemQueue.Clear();
            for (int i = 0; i < pending.Count; i++)
            {
                if (i != offset) addItemQueue.Enqueue(pending[i]);
            }
        }

        private void ReplaceQueuedItem(int index, object item)
        {
            var offset = index - _itemsPanel.Children.Count;
            var pending = addItemQueue.ToList();
            addItemQueue.Clear();
            for (int i = 0; i < pending.Count; i++)
            {
                addItemQueue.Enqueue(i == offset ? new Tuple<object, int> { T = item, U = pending[i].U } : pending[i]);
            }
        }

        private void ReplaceItems(int index, IEnumerable items)
        {
            var curIndex = index;

            foreach (var item in items)
            {
                // Items without a cell yet are swapped in the queue.
                if (curIndex >= _itemsPanel.Children.Count)
                {
                    ReplaceQueuedItem(curIndex++, item);
                    continue;
                }

                // Replace keeps the existing cell and visual and only swaps its DataContext.
                var content = _itemsPanel.Children[curIndex++] as ContentControl;

                if (content == null) continue;

                // Gives each scheduled action its own copy of the item.
                object localItem = item;

                // Deferred onto the dispatcher scheduler rather than assigned during the change
                // notification.
                Scheduler.Schedule(_dispatcher, () => { content.DataContext = localItem; });                
            }
        }
    }
}
