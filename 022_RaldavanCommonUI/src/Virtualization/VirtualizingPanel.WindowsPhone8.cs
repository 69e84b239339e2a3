using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Raldavan.Common.UI.Virtualization
{
    /// <summary>
    /// Defines a generic virtualizing panel which will extend from VirtualizingPanelBase and can accept data items in the form of an IList
    /// </summary>
    /// <typeparam name="T">Type of the data item which will be passed into the virtualizing panel via the ItemsSource property</typeparam>

    public class VirtualizingPanel<T> : VirtualizingPanelBase where T : ISupportVirtualizingPanelViewModel
    {

        protected Dictionary<Type, List<ISupportVirtualizationControl>> controlPool;
        protected Dictionary<Type, IMeasureVirtualizationControl> _measurePool;
        /// <summary>
        /// Store the last offset which the items were redrawn. Used to check when virtualization is below a redraw threshold
        /// </summary>
        protected double? lastOffset;
        /// <summary>
        /// Store the offset change which will trigger the redraw method
        /// </summary>
        protected double redrawTrigger;
        /// <summary>
        /// Store the window size paramater (can be height or width depending on the virtualization direction)
        /// </summary>
        protected double windowSize;


        /// <summary>
        /// Pools, active items and the redraw threshold must exist before Loaded; lastOffset null
        /// forces the first redraw.
        /// </summary>
        public VirtualizingPanel()
        {
            this.controlPool = new Dictionary<Type, List<ISupportVirtualizationControl>>();
            this._measurePool = new Dictionary<Type, IMeasureVirtualizationControl>();
            this.ActiveItems = new Dictionary<T, ISupportVirtualizationControl>();
            this.WindowSizeChanged();
            this.lastOffset = null;
        }


        private void RootFrame_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowSizeChanged();
        }

        /// <summary>
        /// Window size is taken along the scroll axis from the application's root visual and sets
        /// how far the offset must move before a redraw.
        /// </summary>
        private void WindowSizeChanged()
        {
            var webAppRootFrame = Application.Current.RootVisual as FrameworkElement;
            if (webAppRootFrame != null)
            {
                windowSize =
                    ScrollMode == ScrollMode.Horizontal ? webAppRootFrame.ActualWidth : webAppRootFrame.ActualHeight;
            }
            redrawTrigger = GetRedrawTrigger(windowSize);
        }

        protected virtual double GetRedrawTrigger(double windowSize)
        {
            // Example: a window 800 wide redraws after each 400 of scrolling.
            return windowSize / 2;
        }

        #region IsHeuristicRedraw

        private bool isHeuristicRedrawEnabled;

        /// <summary>
        /// Enable items to be redrawn based on scroll delta not to entire datasource.
        /// </summary>
        public bool IsHeuristicRedrawEnabled
        {
            get
            {
                return isHeuristicRedrawEnabled;
            }
            // Heuristic redraw is switched on only by derived panels.
            protected set
            {
                if (isHeuristicRedrawEnabled == value) return;
                isHeuristicRedrawEnabled = value;
            }
        }

        #endregion


        #region ItemsPerColumn

        private int itemsPerColumn;

        public int ItemsPerColumn
        {
            get
            {
                return itemsPerColumn;
            }
            set
            {
                if (itemsPerColumn == value) return;
                itemsPerColumn = value;
            }
        }

        #endregion


        #region ItemsPerRow
        private int itemsPerRow;
        public int ItemsPerRow
        {
            get
            {
                return itemsPerRow;
            }
            protected set
            {
                if (itemsPerRow == value) return;
                itemsPerRow = value;
            }
        }

        #endregion


        #region ItemWidth
        private double itemWidth;
        public double ItemWidth
        {
            get
            {
                return itemWidth;
            }
            protected set
            {
                if (itemWidth == value) return;
                itemWidth = value;
            }
        }
        #endregion


        #region ItemHeight
        private double itemHeight;
        public double ItemHeight
        {
            get
            {
                return itemHeight;
            }
            protected set
            {
                if (itemHeight == value) return;
                itemHeight = value;
            }
        }
        #endregion


        #region LastItemWidth
        private double lastItemWidth;
        public double LastItemWidth
        {
            get
            {
                return lastItemWidth;
            }
            protected set
            {
                if (lastItemWidth == value) return;
                lastItemWidth = value;
            }
        }
        #endregion


        #region LastItemHeight
        private double lastItemHeight;
        public double LastItemHeight
        {
            get
            {
                return lastItemHeight;
            }
            protected set
            {
                if (lastItemHeight == value) return;
                lastItemHeight = value;
            }
        }
        #endregion


        #region MinimumWidth        

        public double MinimumWidth { get; set; }

        #endregion

        #region MinimumHeight

        public double MinimumHeight { get; set; }

        #endregion

        protected override void VirtualizingPanel_Loaded(object sender, RoutedEventArgs e)
        {
            base.VirtualizingPanel_Loaded(sender, e);
            // Pools must exist before the first redraw, which looks up pools by container type.
            CreateContainers();
            hasLoaded = true;
            lastOffset = null;
            // With lastOffset cleared, this redraw passes the threshold check and fills the
            // visible range at once.
            OffsetChanged(this.Offset);
        }


        private bool hasLoaded = false;

        /// <summary>
        /// Returns the measured size plus StaticSize, measuring at most once per item because the
        /// result is cached in CalculatedSize; types with no measurer use StaticSize alone.
        /// </summary>
        public double MeasureOrGetSize(ISupportVirtualizingPanelViewModel item)
        {
            if (item == null)
                return 0;
            if (!this._measurePool.ContainsKey(item.ContainerType))
                return item.StaticSize;
            if (item.CalculatedSize == null)
                item.CalculatedSize = this._measurePool[item.ContainerType].Measure(item);
            return item.CalculatedSize.Value + item.StaticSize;
        }

        /// <summary>
        /// Removes every pooled and active control from the visual tree and empties the pools;
        /// Loaded creates them again.
        /// </summary>
        protected override void VirtualizingPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.controlPool)
            {
                if (item.Value != null)
                {
                    foreach (var control in item.Value)
                    {
                        if (control == null)
                            continue;
                        this.Children.Remove(control.VirtualizedControl);
                    }
                    item.Value.Clear();
                }
            }
            this.controlPool.Clear();
            foreach (var item in this.ActiveItems)
            {
                if (item.Value != null)
                {
                    this.Children.Remove(item.Value.VirtualizedControl);
                }
            }
            this.ActiveItems.Clear();
            base.VirtualizingPanel_Unloaded(sender, e);
            hasLoaded = false;
        }

        protected override void AttachEventHandlers()
        {
            var webAppRootFrame = Application.Current.RootVisual as FrameworkElement;
            webAppRootFrame.SizeChanged += RootFrame_SizeChanged;
            base.AttachEventHandlers();
        }

        protected override void DetachEventHandlers()
        {
            var webAppRootFrame = Application.Current.RootVisual as FrameworkElement;
            webAppRootFrame.SizeChanged -= RootFrame_SizeChanged;
            base.DetachEventHandlers();
        }


        /// <summary>
        /// Store all the visible items in a virtualizing panel. Bind derived control for each item.
        /// Data type of key = data provider of type T. Data type of value = virtualization control inside virtualizing panel.
        /// </summary>
        public Dictionary<T, ISupportVirtualizationControl> ActiveItems { get; private set; }

        /// <summary>
        /// Creates containers which can virtualized the given data item. Different types containers can be created.
        /// </summary>
        protected virtual void CreateContainers()
        {
            // Only the key typeof(ISupportVirtualizationControl) is created here; items whose
            // ContainerType is a different type need a derived override that adds their pool.
            this.controlPool.Add(typeof(ISupportVirtualizationControl), new List<ISupportVirtualizationControl>());
        }

        public ISupportVirtualizationControl CreateExtraContainer(T viewModel)
        {
            var res = CreateSingleContainer(viewModel);
            if (ScrollMode == ScrollMode.Horizontal)
                res.VirtualizedControl.GetOrCreateCompositeTransform().TranslateX = -5000;
            else
                res.VirtualizedControl.GetOrCreateCompositeTransform().TranslateY = -5000;
            this.Children.Add(res.VirtualizedControl);
            return res;
        }

        protected virtual ISupportVirtualizationControl CreateSingleContainer(T viewModel)
        {
            return (ISupportVirtualizationControl)Activator.CreateInstance(viewModel.ContainerType);
        }

        /// <summary>
        /// Returns an active item's control to its type's pool, clearing its data and moving it
        /// off-screen; items that are not active are ignored.
        /// </summary>
        public void AddToControlPool(T model)
        {
            if (!this.ActiveItems.ContainsKey(model))
                return;
            ISupportVirtualizationControl control = this.ActiveItems[model];
            control.SetData(null);
            if (ScrollMode == ScrollMode.Horizontal)
                control.VirtualizedControl.GetOrCreateCompositeTransform().TranslateX = -5000;
            else
                control.VirtualizedControl.GetOrCreateCompositeTransform().TranslateY = -5000;
            this.controlPool[model.ContainerType].Add(control);
            this.ActiveItems.Remove(model);
        }

        protected override void ScrollModeChanged(ScrollMode oldScrollMode, ScrollMode newScrollMode)
        {
            this.WindowSizeChanged();
        }
        /// <summary>
        /// Set the offset value to a value. Redraw the containers based on the offset difference in the virtualization direction.
        /// </summary>
        /// <param name="offset">Move offset value of virtualizing panel</param>
        protected override void OffsetChanged(double offset)
        {
            if (!IsPanelEnabled)
                return;
            Redraw(offset);
            AnimateItemsOnOffsetChanged(offset);
        }

        /// <summary>
        /// Redraw the children in a virtualizing panel based on the offset value and current bounds. Reposition or replace the item position.
        /// </summary>
        /// <param name="offset">Current offset value of virtualizing panel</param>
        private void Redraw(double offset)
        {
            if (!hasLoaded)
                return;
            if (this.ItemsSource == null)
                return;
            // A redraw runs only once the offset has moved at least redrawTrigger from the last
            // redraw; a null lastOffset counts as -windowSize so the first call nearly always
            // passes.
            if (Math.Abs((lastOffset ?? -1 * windowSize) - offset) < redrawTrigger)
                return;
            lastOffset = offset;
            var minOffset = this.GetMinOffset(offset, windowSize);
            var maxOffset = this.GetMaxOffset(offset, windowSize);
            List<T> toBeRemoved = new List<T>();
            // Items are collected first and released afterwards because ActiveItems cannot change
            // while it is being enumerated.
            foreach (var item in this.ActiveItems.Keys)
            {
                // Items no longer in ItemsSource are always released, even those marked
                // SkipVirtualization.
                if (!this.ItemsSource.Contains(item))
                {
                    toBeRemoved.Add(item);
                    continue;
                }
                if (item.SkipVirtualization)
                    continue;
                if((item.Position < minOffset) || (item.Position > maxOffset))
                    toBeRemoved.Add(item);
            }
            foreach (var item in toBeRemoved)
            {
                if (this.ActiveItems.ContainsKey(item))
                    this.AddToControlPool(item);
            }
            int start = 0;
            int count = this.ItemsSource.Count;
            if (this.ItemWidth > 0 &&
                this.IsHeuristicRedrawEnabled)
            {
                // With heuristic redraw, only the index range covering the offset window is
                // scanned, using ItemWidth as a fixed item step. Example: window from 1200 to
                // 4000, width 400 gives start 3, count 7.
                start = (int)(Math.Floor(minOffset < 0 ? 0 : minOffset / this.ItemWidth));
                var max = (int)Math.Ceiling(maxOffset / this.ItemWidth);
                count = max - start;
            }
            foreach (var item in this.ItemsSource.Skip(start).Take(count))
            {
                if (item.Position < minOffset || item.Position > maxOffset)
                    continue;
                if (this.ActiveItems.ContainsKey(item))
                {
                    this.RepositionActiveItem(item, this.ActiveItems[item]);
                }
                else
                {
                    var c = this.GetControlFromControlPool(item);
                    if (c == null)
                        c = CreateExtraContainer(item);
                    // Takes the reused container out of the pool; for a newly created one the
                    // removal finds nothing.
                    this.controlPool[item.ContainerType].Remove(c);
                    this.ModifyBeforeBinding(item, c);
                    c.SetData(item);
                    if (this.ScrollMode == Raldavan.Common.UI.ScrollMode.Horizontal)
                        c.VirtualizedControl.GetOrCreateCompositeTransform().TranslateX = item.Position;
                    else
                        c.VirtualizedControl.GetOrCreateCompositeTransform().TranslateY = item.Position;
                    // Each item maps to one control; the ContainsKey check above keeps Add from
                    // receiving a duplicate key.
                    this.ActiveItems.Add(item, c);
                }
            }
        }

        protected virtual double GetMinOffset(double offset, double windowSize)
        {
            // Keeps items from 1.5 windows behind the offset. Example: offset 1000, window 800
            // gives 1000 - 800 - 400 = -200.
            return offset - windowSize - windowSize/2;
        }
        protected virtual double GetMaxOffset(double offset, double windowSize)
        {
            // Keeps items up to 2.5 windows ahead of the offset. Example: offset 1000, window 800
            // gives 3000.
            return offset + windowSize + windowSize + windowSize /2;
        }

        protected virtual ISupportVirtualizationControl GetControlFromControlPool(T viewModel)
        {
            // Takes the most recently pooled control, or null when the pool is empty so the caller
            // creates one.
            return this.controlPool[viewModel.ContainerType].LastOrDefault();
        }

        /// <summary>
        /// Reposition the items inside the virtualizing panel
        /// </summary>
        /// <param name="data">Data item which will be positioned</param>
        /// <param name="control">Virtualization control which will be positioned</param>
        protected virtual void RepositionActiveItem(T data, ISupportVirtualizationControl control)
        {
            var transform = control.VirtualizedControl.GetOrCreateCompositeTransform();
            // The transform is written only when the position actually differs, which avoids
            // needless layout work.
            if (this.ScrollMode == ScrollMode.Horizontal &&
                Math.Abs(transform.TranslateX - data.Position) > double.Epsilon)
            {
                transform.TranslateX = data.Position;
                return;
            }
            if (this.ScrollMode == ScrollMode.Vertical &&
                Math.Abs(transform.TranslateY - data.Position) > double.Epsilon)
            {
                transform.TranslateY = data.Position;
            }
        }
        /// <summary>
        /// Can be used to modify virtualization control before data item is bound to containers.
        /// </summary>
        /// <param name="data">Data item which will be bound to virtualization control</param>
        /// <param name="control">Virtualization control which data item will be bound</param>
        protected virtual void ModifyBeforeBinding(T data, ISupportVirtualizationControl control)
        {

        }
        /// <summary>
        /// Measure the items through the virtualizing panel and force the panel
        /// to recheck if containers need to be redrawn.
        /// </summary>
        public void Refresh()
        {
            this.MeasureViewModel();
            if (this.ItemsSource != null)
            {
                this.lastOffset = null;
                this.OffsetChanged(this.Offset);
            }

        }

        /// <summary>
        /// Clears the redraw threshold; when the offset is unchanged the property callback would
        /// not fire, so the redraw is run here directly.
        /// </summary>
        public void ForceRedraw(double newOffset)
        {
            lastOffset = null;
            if (newOffset == Offset)
            {
                OffsetChanged(newOffset);
                return;
            }
            Offset = newOffset;
        }

        public IList<T> ItemsSource
        {
            get { return (IList<T>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IList<T>), typeof(VirtualizingPanel<T>),
                new PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged)));


        private static void OnItemsSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingPanel<T> panel = o as VirtualizingPanel<T>;
            if (panel == null)
                return;
            panel.MeasureViewModel();
            // Before Loaded the redraw is left to the Loaded handler.
            if (panel.ItemsSource != null &&
                panel.hasLoaded)
            {
                panel.lastOffset = null;
                panel.OffsetChanged(panel.Offset);
            }
                
        }

        private double size;

        public double Size
        {
            get
            {
                return size;
            }
            set
            {
                if (size == value) return;
                size = value;
            }
        }

        /// <summary>
        /// Sets the panel's length along the scroll axis from Size, which is recomputed as the
        /// sum of the measured item sizes.
        /// </summary>
        protected virtual void MeasureViewModel()
        {
            if (this.ItemsSource == null)
            {
                Size = 0;
            }
            else
            {
                Size = 0;
                foreach (T item in this.ItemsSource)
                {
                    Size += MeasureOrGetSize(item);
                }
            }
            if (ScrollMode == ScrollMode.Horizontal)
            {
                this.Width = Size;
            }
            else
            {
                this.Height = Size;
            }
        }

        /// <summary>
        /// Force measuring the view model.
        /// </summary>
        public void ForceMeasureViewModel()
        {
            this.MeasureViewModel();
        }
        /// <summary>
        /// Define an extra animation while changing the container offset
        /// </summary>
        /// <param name="currentOffset">Current offset of the virtualizing panel</param>
        protected virtual void AnimateItemsOnOffsetChanged(double currentOffset)
        {

        }

        /// <summary>
        /// Returns every active control to the pool while keeping the controls as children of the
        /// panel.
        /// </summary>
        public void ClearPanel()
        {
            List<T> toBeRemoved = new List<T>();
            foreach (var item in this.ActiveItems)
            {
                toBeRemoved.Add(item.Key);
            }
            foreach (var item in toBeRemoved)
            {
                if (this.ActiveItems.ContainsKey(item))
                    this.AddToControlPool(item);
            }
        }
    }
}
