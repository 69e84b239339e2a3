/*
 * Grid-based panel that turns a scroll offset into calls to overridable hooks. Offset is bound to
 * the horizontal or vertical offset of the ScrollViewer set as OriginalScrollViewer, with the axis
 * chosen by ScrollMode at that moment. Each change is forwarded to OffsetChanged with
 * OffsetNormalizer added, unless offset changes or the panel are disabled. Loaded and Unloaded
 * rerun the scroll viewer wiring, and they detach and then reattach the handlers of derived
 * classes.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Raldavan.Common.UI.Virtualization
{
    /// <summary>
    /// Define the base virtualizing panel for manipulating the offset of the containers
    /// </summary>
    public abstract class VirtualizingPanelBase : Grid
    {
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(double), typeof(VirtualizingPanelBase),
                new PropertyMetadata((double)0, OnOffsetChanged));

        public static readonly DependencyProperty ScrollModeProperty =
            DependencyProperty.Register("ScrollMode", typeof(ScrollMode), typeof(VirtualizingPanelBase),
                new PropertyMetadata(ScrollMode.Horizontal, OnScrollModeChanged));

        public static readonly DependencyProperty OriginalScrollViewerProperty =
            DependencyProperty.Register("OriginalScrollViewer", typeof(ScrollViewer), typeof(VirtualizingPanelBase),
                new PropertyMetadata(null, OnOriginalScrollViewerChanged));

        /// <summary>
        /// Defaults to true; when it is false, offset changes are not forwarded.
        /// </summary>
        public static readonly DependencyProperty IsPanelEnabledProperty =
            DependencyProperty.Register("IsPanelEnabled", typeof(bool), typeof(VirtualizingPanelBase), new PropertyMetadata(true));

        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register(
            "Padding", typeof(Thickness), typeof(VirtualizingPanelBase), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Offset forwarding starts enabled, and the Loaded and Unloaded events drive the wiring of
        /// the hooks.
        /// </summary>
        public VirtualizingPanelBase()
        {
            this.IsOffsetChangeEnabled = true;
            this.Loaded += VirtualizingPanel_Loaded;
            this.Unloaded += VirtualizingPanel_Unloaded;
        }

        /// <summary>
        /// Passing the same viewer as both old and new removes and then re-adds its SizeChanged
        /// handler, so a reload never subscribes twice; it does not rebind Offset.
        /// </summary>
        protected virtual void VirtualizingPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // HACK force UPDATE on attached properties                         
            (this as VirtualizingPanelBase).OriginalScrollViewerChanged(this.OriginalScrollViewer, this.OriginalScrollViewer);
            // Detaching first keeps handlers from being attached twice if Loaded fires again
            // without an Unloaded in between.
            this.DetachEventHandlers();
            this.AttachEventHandlers();
        }

        /// <summary>
        /// Passing null as the new viewer only removes the SizeChanged handler; the Offset binding
        /// stays in place.
        /// </summary>
        protected virtual void VirtualizingPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            // HACK force UPDATE on attached properties                          
            (this as VirtualizingPanelBase).OriginalScrollViewerChanged(this.OriginalScrollViewer, null);
            this.DetachEventHandlers();
        }

        protected virtual void AttachEventHandlers()
        {

        }
        protected virtual void DetachEventHandlers()
        {

        }

        public bool IsOffsetChangeEnabled { get; set; }
        /// <summary>
        /// Added to each offset before it reaches OffsetChanged; defaults to 0.
        /// </summary>
        public double OffsetNormalizer { get; set; }

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Ignores senders that are not panels, and skips changes made while IsOffsetChangeEnabled
        /// or IsPanelEnabled is false.
        /// </summary>
        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingPanelBase panel = o as VirtualizingPanelBase;
            if (panel == null)
                return;
            if (!panel.IsOffsetChangeEnabled || !panel.IsPanelEnabled)
                return;
            var offset = (double)e.NewValue;
            // Example: a scroll offset of 300 with OffsetNormalizer -50 reaches OffsetChanged as
            // 250.
            panel.OffsetChanged(offset + panel.OffsetNormalizer);
        }

        protected virtual void OffsetChanged(double offset)
        {

        }

        public ScrollMode ScrollMode
        {
            get { return (ScrollMode)GetValue(ScrollModeProperty); }
            set { SetValue(ScrollModeProperty, value); }
        }

        private static void OnScrollModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingPanelBase panel = o as VirtualizingPanelBase;
            if (panel == null)
                return;
            // The existing Offset binding keeps its original axis, because only setting
            // OriginalScrollViewer rebinds it.
            panel.ScrollModeChanged((ScrollMode)e.OldValue, (ScrollMode)e.NewValue);
        }

        protected virtual void ScrollModeChanged(ScrollMode oldScrollMode, ScrollMode newScrollMode)
        {

        }

        public virtual void OnDrag(double offset)
        {

        }

        public virtual void OnFlick(double from, double target, double duration)
        {

        }

        public virtual void OnStop()
        {

        }

        /// <summary>
        /// When false will disable the panel.
        /// </summary>
        public bool IsPanelEnabled
        {
            get { return (bool)GetValue(IsPanelEnabledProperty); }
            set { SetValue(IsPanelEnabledProperty, value); }
        }

        public ScrollViewer OriginalScrollViewer
        {
            get { return (ScrollViewer)GetValue(OriginalScrollViewerProperty); }
            set { SetValue(OriginalScrollViewerProperty, value); }
        }

        private static void OnOriginalScrollViewerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingPanelBase panel = o as VirtualizingPanelBase;
            if (panel == null) return;
            var scrollViewer = e.NewValue as ScrollViewer;
            // A null viewer returns here, so clearing OriginalScrollViewer keeps the old binding
            // and skips the SizeChanged handoff.
            if (scrollViewer == null) return;
            // The axis is read only at this point, so ScrollMode must be set before
            // OriginalScrollViewer for it to take effect.
            var pathString = panel.ScrollMode == ScrollMode.Horizontal ? "HorizontalOffset" : "VerticalOffset";
            panel.SetBinding(OffsetProperty, new Binding()
            {
                Source = scrollViewer,
                Path = new PropertyPath(pathString),
                Mode = BindingMode.TwoWay
            });
            // Moves the SizeChanged subscription from the old viewer to the new one.
            panel.OriginalScrollViewerChanged(e.OldValue as ScrollViewer, e.NewValue as ScrollViewer);
        }

        protected virtual void OriginalScrollViewerChanged(ScrollViewer oldScrollViewer, ScrollViewer newScrollViewer)
        {
            if (oldScrollViewer != null)
                oldScrollViewer.SizeChanged -= OriginalScrollViewer_SizeChanged;
            if (newScrollViewer != null)
                newScrollViewer.SizeChanged += OriginalScrollViewer_SizeChanged;
        }

        protected virtual void OriginalScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }
    }
}
