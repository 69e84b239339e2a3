/*
 * Implements a vertical drawer that sits at the bottom of its area and slides up to full height
 * when open. Position is a single translate offset: Y = ActualHeight − VisibleHeight. When closed,
 * VisibleHeight is header height plus visible item height; when open, it equals ActualHeight,
 * which gives Y = 0. Drags on the header, and on the items area only while closed, move the offset
 * directly. When a drag ends, a tap, flick or distance rule picks open or closed, and a storyboard
 * animates to that target. While the storyboard is not stopped, drags and open/close requests are
 * ignored.
 */
namespace Drive.Controls
{
    using Drive;
    using Drive.FrameworkExtensions;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public class PanoramaDrawer : UserControl
    {
        /// <summary>
        /// Height of the default header created in the constructor; ClosedHeight then uses the
        /// header's actual height.
        /// </summary>
        private const double DEFAULT_HEADER_HEIGHT = 132.0;
        private const double DEFAULT_VISIBLE_ITEM_HEIGHT = 156.0;
        /// <summary>
        /// Minimum vertical release speed, in the units of FinalVelocities.LinearVelocity, that
        /// counts as a flick.
        /// </summary>
        private const double FLICK_MIN_SPEED = 1000.0;
        private EventHandler openedHandler;
        private EventHandler closedHandler;
        private bool isOpen; 
        /// <summary>
        /// Cleared whenever the drawer closes.
        /// </summary>
        private IDictionary<int, double> scrollPositions;
        private object itemsSource;
        private FrameworkElement headerElement;
        private ControlTemplate itemsTemplate;
        private double visibleItemHeight;
        internal Storyboard VerticalStoryboard;
        internal DoubleAnimation OpenCloseAnimation;
        internal Grid LayoutRoot;
        internal TranslateTransform OpenCloseTranslate;
        internal Grid ContentRoot;
        internal Grid ItemsContainer;
        internal PanoramaDrawerItem drawerItem;
        private bool _contentLoaded;

        public event EventHandler Opened
        {
            add
            {
                EventHandler original;
                EventHandler openedHandler = this.openedHandler;
                do
                {
                    original = openedHandler;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    openedHandler = Interlocked.CompareExchange<EventHandler>(ref this.openedHandler, updated, original);
                }
                while (openedHandler != original);
            }
            remove
            {
                EventHandler original;
                EventHandler openedHandler = this.openedHandler;
                do
                {
                    original = openedHandler;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    openedHandler = Interlocked.CompareExchange<EventHandler>(ref this.openedHandler, updated, original);
                }
                while (openedHandler != original);
            }
        }
        
        public event EventHandler Closed
        {
            add
            {
                EventHandler original;
                EventHandler closedHandler = this.closedHandler;
                do
                {
                    original = closedHandler;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    closedHandler = Interlocked.CompareExchange<EventHandler>(ref this.closedHandler, updated, original);
                }
                while (closedHandler != original);
            }
            remove
            {
                EventHandler original;
                EventHandler closedHandler = this.closedHandler;
                do
                {
                    original = closedHandler;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    closedHandler = Interlocked.CompareExchange<EventHandler>(ref this.closedHandler, updated, original);
                }
                while (closedHandler != original);
            }
        }
        
        public PanoramaDrawer()
        {
            // Must run first, because it assigns the named parts, such as VerticalStoryboard and
            // ItemsContainer, that the following lines use.
            this.InitializeComponent();
            this.visibleItemHeight = DEFAULT_VISIBLE_ITEM_HEIGHT;
            base.SizeChanged += delegate(object s, SizeChangedEventArgs e)
            {
                this.UpdateOpenClose();
            };
            this.scrollPositions = new Dictionary<int, double>();
            this.VerticalStoryboard.Completed += new EventHandler(this.OnVerticalStoryboardCompleted);
            // The drawer starts closed, so the items area is draggable; Open detaches these
            // handlers and Close re-attaches them.
            this.ItemsContainer.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(this.OnVerticalDrag);
            this.ItemsContainer.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(this.OnVerticalDragCompleted);
            // A fully transparent brush, rather than no background, keeps the empty default header
            // hit-testable, so it can still be dragged.
            this.Header = new Border { Height = DEFAULT_HEADER_HEIGHT, Background = new SolidColorBrush { Color = Color.FromArgb(0, 0, 0, 0) } };
        }
        
        /// <summary>
        /// Does nothing mid-animation, so it cannot fight a running open or close.
        /// </summary>
        public void RefreshOpenClosePosition(bool animate)
        {
            if (IsVerticalAnimationRunning())
            {
                return;
            }

            if (animate)
            {
                this.AnimateOpenClose();
            }
            else
            {
                this.UpdateOpenClose();
            }
        }
        
        public void AddContainer(PanoramaDrawerItem panoramaDrawerItem)
        {
            // Clearing first means the container holds at most one item after each call.
            this.ClearContainer();
            this.ItemsContainer.Children.Add(panoramaDrawerItem);
        }
        
        public void ClearContainer()
        {
            this.ItemsContainer.Children.Clear();
        }

        private bool IsVerticalAnimationRunning()
        {
            // Filling counts as running, which is why OnVerticalStoryboardCompleted must call Stop
            // for gestures to work again.
            return this.VerticalStoryboard.GetCurrentState() != ClockState.Stopped;
        }

        private void UpdateOpenClose()
        {
            // Until the application has a root visual, the position is not set yet; the method
            // hands itself to Deferred.Execute to try again.
            if(Application.Current.RootVisual != null)
            {
                // Example: ActualHeight 800, closed, 132 header and 156 item height gives Y = 800
                // − 288 = 512, so only the bottom 288 units show.
                this.OpenCloseTranslate.Y = base.ActualHeight - this.VisibleHeight;
            }
            else
            {
                Drive.FrameworkExtensions.Deferred.Execute(() => this.UpdateOpenClose(), 0);
            }
        }

        public double ClosedHeight
        {
            // A missing header counts as zero height, which leaves only the visible item strip
            // showing when closed.
            get { return (this.headerElement != null ? this.headerElement.ActualHeight : 0.0) + this.visibleItemHeight;}
        }
        
        public double VisibleItemHeight
        {
            get
            {
                return this.visibleItemHeight;
            }
            set
            {
                this.visibleItemHeight = value;
                this.UpdateOpenClose();
            }
        }
        
        public object ItemsSource
        {
            set
            {
                this.itemsSource = value;
                this.drawerItem.DataContext = this.itemsSource;
                if (this.headerElement != null)
                {
                    this.headerElement.DataContext = this.itemsSource;
                }
                // New content is scrollable only when the drawer is open, and it always starts
                // scrolled to the top.
                this.drawerItem.ScrollViewer.IsEnabled = this.isOpen;
                this.drawerItem.ScrollViewer.ScrollToVerticalOffset(0.0);
            }
        }
        
        public FrameworkElement Header
        {
            private get
            {
                return this.headerElement;
            }
            set
            {
                if (this.headerElement != null)
                {
                    // Detaches the old header from the layout and from the drag handlers before
                    // replacing it, so a replaced header no longer moves the drawer.
                    this.ContentRoot.Children.Remove(this.headerElement);
                    this.headerElement.ManipulationDelta -= new EventHandler<ManipulationDeltaEventArgs>(this.OnVerticalDrag);
                    this.headerElement.ManipulationCompleted -= new EventHandler<ManipulationCompletedEventArgs>(this.OnVerticalDragCompleted);
                }
                this.headerElement = value;
                if (this.headerElement != null)
                {
                    // Inserted at index 0 so the header is the first child of ContentRoot.
                    this.ContentRoot.Children.Insert(0, this.headerElement);
                    this.headerElement.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(this.OnVerticalDrag);
                    this.headerElement.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(this.OnVerticalDragCompleted);
                }
                if (this.itemsSource != null && this.headerElement != null)
                {
                    this.headerElement.DataContext = this.itemsSource;
                }
            }
        }
        
        public ControlTemplate ItemsTemplate
        {
            private get
            {
                return this.itemsTemplate;
            }
            set
            {
                this.itemsTemplate = value;
                this.drawerItem.ItemTemplate = this.itemsTemplate;
            }
        }

        public double VisibleHeight
        {
            get
            {
                return this.isOpen ? base.ActualHeight : this.ClosedHeight;
            }
        }

        public bool IsOpen
        {
            get
            {
                return this.isOpen;
            }
            set
            {
                // Both paths go through Open or Close, so assignments made during an animation are
                // ignored.
                if (value)
                    this.Open();
                else
                    this.Close();
            }
        }
        
        private void Open()
        {
            if (this.IsVerticalAnimationRunning())
            {
                return;
            }

            // While open, dragging on the items area is left to the scroll viewer, because its
            // drag handlers are removed just below; only the header still drags the drawer.
            this.drawerItem.ScrollViewer.IsEnabled = true;

            if (!this.isOpen)
            {
                this.ItemsContainer.ManipulationDelta -= new EventHandler<ManipulationDeltaEventArgs>(this.OnVerticalDrag);
                this.ItemsContainer.ManipulationCompleted -= new EventHandler<ManipulationCompletedEventArgs>(this.OnVerticalDragCompleted);
            }

            // Opened is raised on every call that gets past the animation check, even if the
            // drawer was already open.
            this.isOpen = true;

            if (this.openedHandler != null)
            {
                this.openedHandler(this, new EventArgs());
            }

            this.AnimateOpenClose();
        }
        
        private void Close()
        {
            if (this.IsVerticalAnimationRunning())
            {
                return;
            }

            // Closing disables scrolling and resets to the top, so the strip visible when closed
            // always shows the first items.
            this.drawerItem.ScrollViewer.IsEnabled = false;
            this.drawerItem.ScrollViewer.ScrollToVerticalOffset(0.0);
            this.scrollPositions.Clear();

            if (this.isOpen)
            {
                this.ItemsContainer.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(this.OnVerticalDrag);
                this.ItemsContainer.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(this.OnVerticalDragCompleted);
            }

            this.isOpen = false;

            if (this.closedHandler != null)
            {
                this.closedHandler(this, new EventArgs());
            }

            this.AnimateOpenClose();
        }
        
        private void AnimateOpenClose()
        {
            // No From value is set, so the animation runs from wherever a drag left the offset to
            // the open or closed target.
            this.OpenCloseAnimation.To = new double?(base.ActualHeight - this.VisibleHeight);
            this.VerticalStoryboard.Begin();
        }

        private void OnVerticalDrag(object sender, ManipulationDeltaEventArgs e)
        {
            if (this.IsVerticalAnimationRunning())
            {
                return;
            }

            // Adds the drag delta directly; there is no clamping, so a drag can move the drawer
            // beyond its open or closed positions.
            this.OpenCloseTranslate.Y += e.DeltaManipulation.Translation.Y;
        }
        
        private void OnVerticalDragCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // A release counts as a tap only with exactly zero vertical travel and an event no
            // child has handled, and it toggles the state. Otherwise the checks apply in order: a
            // downward flick over 1000 closes, and an upward flick over 1000 opens. Next, a drag
            // of more than a third of the height decides: with height 800, more than 266.7 down
            // closes and more than 266.7 up opens. Anything else snaps back to the current state.
            bool isZeroDistance = e.TotalManipulation.Translation.Y == 0.0;
            bool isTap = (e.Handled == false) && isZeroDistance;
            if (isTap)
            {
                if (!this.isOpen)
                {
                    this.Open();
                }
                else
                {
                    this.Close();
                }
            }
            else if (e.FinalVelocities.LinearVelocity.Y > FLICK_MIN_SPEED)
            {
                this.Close();
            }
            else if (-e.FinalVelocities.LinearVelocity.Y > FLICK_MIN_SPEED)
            {
                this.Open();
            }
            else if (e.TotalManipulation.Translation.Y > (base.ActualHeight / 3.0))
            {
                this.Close();
            }
            else if (-e.TotalManipulation.Translation.Y > (base.ActualHeight / 3.0))
            {
                this.Open();
            }
            else if (this.isOpen)
            {
                this.Open();
            }
            else
            {
                this.Close();
            }
        }
        
        private void OnVerticalStoryboardCompleted(object sender, EventArgs e)
        {
            // Writes the animated value back as the local value, so the drawer keeps its final
            // position after the animation is stopped.
            this.OpenCloseTranslate.Y = this.OpenCloseTranslate.Y;
            // Returns the clock to Stopped; without this, IsVerticalAnimationRunning would stay
            // true, and all later drags and open/close calls would be ignored.
            this.VerticalStoryboard.Stop();
        }
        
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Drive;component/Controls/PanoramaDrawer.xaml", UriKind.Relative));
            this.VerticalStoryboard = (Storyboard)base.FindName("VerticalStoryboard");
            this.OpenCloseAnimation = (DoubleAnimation)base.FindName("OpenCloseAnimation");
            this.LayoutRoot = (Grid)base.FindName("LayoutRoot");
            this.OpenCloseTranslate = (TranslateTransform)base.FindName("OpenCloseTranslate");
            this.ContentRoot = (Grid)base.FindName("ContentRoot");
            this.ItemsContainer = (Grid)base.FindName("ItemsContainer");
            this.drawerItem = (PanoramaDrawerItem)base.FindName("drawerItem");
        }
        
    }
}
