// Stands in for the phone's System.Windows.UIElement (Silverlight): the element's visual properties and its input
// events, which the host raises (RaiseTap etc.) as a touch would; nothing is drawn, sizes are plain values.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Register("RenderTransformOrigin", typeof(Point), typeof(UIElement), new PropertyMetadata(new Point()));
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(Projection), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty OpacityMaskProperty = DependencyProperty.Register("OpacityMask", typeof(Brush), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty CacheModeProperty = DependencyProperty.Register("CacheMode", typeof(CacheMode), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty UseLayoutRoundingProperty = DependencyProperty.Register("UseLayoutRounding", typeof(bool), typeof(UIElement), new PropertyMetadata(true));

        public static readonly RoutedEvent TapEvent = new RoutedEvent("Tap");
        public static readonly RoutedEvent DoubleTapEvent = new RoutedEvent("DoubleTap");
        public static readonly RoutedEvent HoldEvent = new RoutedEvent("Hold");
        public static readonly RoutedEvent KeyDownEvent = new RoutedEvent("KeyDown");
        public static readonly RoutedEvent KeyUpEvent = new RoutedEvent("KeyUp");
        public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent("MouseLeftButtonDown");
        public static readonly RoutedEvent MouseLeftButtonUpEvent = new RoutedEvent("MouseLeftButtonUp");
        public static readonly RoutedEvent ManipulationStartedEvent = new RoutedEvent("ManipulationStarted");
        public static readonly RoutedEvent ManipulationDeltaEvent = new RoutedEvent("ManipulationDelta");
        public static readonly RoutedEvent ManipulationCompletedEvent = new RoutedEvent("ManipulationCompleted");

        protected UIElement() { }

        /// <summary>Adds the handler to the element's event that the routed event names.</summary>
        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            System.Reflection.EventInfo info = GetType().GetEvent(routedEvent.Name);
            if (info == null) throw new ArgumentException("The element has no event " + routedEvent.Name + ".");
            info.AddEventHandler(this, Delegate.CreateDelegate(info.EventHandlerType, handler.Target, handler.Method));
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            System.Reflection.EventInfo info = GetType().GetEvent(routedEvent.Name);
            if (info == null) return;
            info.RemoveEventHandler(this, Delegate.CreateDelegate(info.EventHandlerType, handler.Target, handler.Method));
        }

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Point RenderTransformOrigin { get { return (Point)GetValue(RenderTransformOriginProperty); } set { SetValue(RenderTransformOriginProperty, value); } }
        public Projection Projection { get { return (Projection)GetValue(ProjectionProperty); } set { SetValue(ProjectionProperty, value); } }
        public Geometry Clip { get { return (Geometry)GetValue(ClipProperty); } set { SetValue(ClipProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public Brush OpacityMask { get { return (Brush)GetValue(OpacityMaskProperty); } set { SetValue(OpacityMaskProperty, value); } }
        public CacheMode CacheMode { get { return (CacheMode)GetValue(CacheModeProperty); } set { SetValue(CacheModeProperty, value); } }
        public bool UseLayoutRounding { get { return (bool)GetValue(UseLayoutRoundingProperty); } set { SetValue(UseLayoutRoundingProperty, value); } }

        public Size DesiredSize { get; private set; }
        public Size RenderSize { get; internal set; }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler LostMouseCapture;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        /// <summary>The element above this one in the tree (logical parent, or the control whose template this is).</summary>
        internal virtual UIElement TreeParent { get { return null; } }

        /// <summary>The elements below this one in the tree.</summary>
        internal virtual IEnumerable<UIElement> TreeChildren { get { yield break; } }

        internal override DependencyObject InheritanceParent { get { return TreeParent; } }

        internal override IEnumerable<DependencyObject> InheritanceChildren
        {
            get { foreach (UIElement child in TreeChildren) yield return child; }
        }

        /// <summary>The host's touch: the finger pressed and lifted on this element (MouseLeftButtonDown, MouseLeftButtonUp,
        /// each raised on this element and up its parents until handled), the element's own tap action on the release (a
        /// button's click), then the Tap gesture on this element and up its parents until handled, as the phone raises it
        /// after the release.</summary>
        public void RaiseTap()
        {
            MouseButtonEventArgs down = new MouseButtonEventArgs { OriginalSource = this };
            for (UIElement element = this; element != null && !down.Handled; element = element.TreeParent) element.OnMouseLeftButtonDown(down);
            MouseButtonEventArgs up = new MouseButtonEventArgs { OriginalSource = this };
            for (UIElement element = this; element != null && !up.Handled; element = element.TreeParent) element.OnMouseLeftButtonUp(up);
            OnTapAction();
            GestureEventArgs e = new GestureEventArgs();
            e.OriginalSource = this;
            for (UIElement element = this; element != null && !e.Handled; element = element.TreeParent) element.OnTap(e);
        }

        /// <summary>The host's double tap, raised on this element and up its parents until handled.</summary>
        public void RaiseDoubleTap()
        {
            GestureEventArgs e = new GestureEventArgs();
            e.OriginalSource = this;
            for (UIElement element = this; element != null && !e.Handled; element = element.TreeParent) element.OnDoubleTap(e);
        }

        /// <summary>The host's touch and hold, raised on this element and up its parents until handled.</summary>
        public void RaiseHold()
        {
            GestureEventArgs e = new GestureEventArgs();
            e.OriginalSource = this;
            for (UIElement element = this; element != null && !e.Handled; element = element.TreeParent) element.OnHold(e);
        }

        /// <summary>What the element itself does on a tap (ButtonBase: its click); nothing for other elements.</summary>
        internal virtual void OnTapAction() { }

        /// <summary>The host's key press: KeyDown then KeyUp on this element, with the platform's key code; what the key
        /// does (a character typed) is done between them.</summary>
        public void RaiseKey(Key key, int platformKeyCode = 0, Action pressed = null)
        {
            KeyEventArgs e = new KeyEventArgs(key, platformKeyCode);
            e.OriginalSource = this;
            OnKeyDown(e);
            if (pressed != null) pressed();
            KeyEventArgs up = new KeyEventArgs(key, platformKeyCode);
            up.OriginalSource = this;
            OnKeyUp(up);
        }

        public void RaiseManipulation(ManipulationStartedEventArgs started, ManipulationDeltaEventArgs delta, ManipulationCompletedEventArgs completed)
        {
            if (started != null) OnManipulationStarted(started);
            if (delta != null) OnManipulationDelta(delta);
            if (completed != null) OnManipulationCompleted(completed);
        }

        protected virtual void OnTap(GestureEventArgs e) { EventHandler<GestureEventArgs> h = Tap; if (h != null) h(this, e); }
        protected virtual void OnDoubleTap(GestureEventArgs e) { EventHandler<GestureEventArgs> h = DoubleTap; if (h != null) h(this, e); }
        protected virtual void OnHold(GestureEventArgs e) { EventHandler<GestureEventArgs> h = Hold; if (h != null) h(this, e); }
        protected virtual void OnKeyDown(KeyEventArgs e) { KeyEventHandler h = KeyDown; if (h != null) h(this, e); }
        protected virtual void OnKeyUp(KeyEventArgs e) { KeyEventHandler h = KeyUp; if (h != null) h(this, e); }
        protected virtual void OnGotFocus(RoutedEventArgs e) { RoutedEventHandler h = GotFocus; if (h != null) h(this, e); }
        protected virtual void OnLostFocus(RoutedEventArgs e) { RoutedEventHandler h = LostFocus; if (h != null) h(this, e); }
        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { MouseButtonEventHandler h = MouseLeftButtonDown; if (h != null) h(this, e); }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { MouseButtonEventHandler h = MouseLeftButtonUp; if (h != null) h(this, e); }
        protected virtual void OnMouseMove(MouseEventArgs e) { MouseEventHandler h = MouseMove; if (h != null) h(this, e); }
        protected virtual void OnMouseEnter(MouseEventArgs e) { MouseEventHandler h = MouseEnter; if (h != null) h(this, e); }
        protected virtual void OnMouseLeave(MouseEventArgs e) { MouseEventHandler h = MouseLeave; if (h != null) h(this, e); }
        protected virtual void OnLostMouseCapture(MouseEventArgs e) { MouseEventHandler h = LostMouseCapture; if (h != null) h(this, e); }
        protected virtual void OnManipulationStarted(ManipulationStartedEventArgs e) { EventHandler<ManipulationStartedEventArgs> h = ManipulationStarted; if (h != null) h(this, e); }
        protected virtual void OnManipulationDelta(ManipulationDeltaEventArgs e) { EventHandler<ManipulationDeltaEventArgs> h = ManipulationDelta; if (h != null) h(this, e); }
        protected virtual void OnManipulationCompleted(ManipulationCompletedEventArgs e) { EventHandler<ManipulationCompletedEventArgs> h = ManipulationCompleted; if (h != null) h(this, e); }

        internal void RaiseGotFocus() { RoutedEventArgs e = new RoutedEventArgs(); e.OriginalSource = this; OnGotFocus(e); }
        internal void RaiseLostFocus() { RoutedEventArgs e = new RoutedEventArgs(); e.OriginalSource = this; OnLostFocus(e); }

        public bool CaptureMouse() { return true; }
        public void ReleaseMouseCapture() { }

        public void Measure(Size availableSize) { DesiredSize = MeasureCore(availableSize); }
        public void Arrange(Rect finalRect) { RenderSize = new Size(finalRect.Width, finalRect.Height); }
        public void InvalidateMeasure() { }
        public void InvalidateArrange() { }
        public void UpdateLayout() { }

        internal virtual Size MeasureCore(Size availableSize) { return new Size(); }

        /// <summary>No layout is done, so elements stand at their origin: the transform is the identity.</summary>
        public GeneralTransform TransformToVisual(UIElement visual) { return new MatrixTransform(); }
    }
}
