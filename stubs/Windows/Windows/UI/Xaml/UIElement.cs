// Stand-in for the phone's Windows.UI.Xaml.UIElement (Windows Runtime XAML): visibility, opacity, transform
// and the pointer and key events, which the host (or a test) raises with RaisePointerEvent / RaiseKeyDown.
// There is no layout or rendering, so UpdateLayout has nothing to do.
using System.Collections.Generic;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    public class UIElement : DependencyObject
    {
        public static readonly RoutedEvent PointerPressedEvent = new RoutedEvent("PointerPressed");
        public static readonly RoutedEvent PointerMovedEvent = new RoutedEvent("PointerMoved");
        public static readonly RoutedEvent PointerReleasedEvent = new RoutedEvent("PointerReleased");
        public static readonly RoutedEvent PointerCanceledEvent = new RoutedEvent("PointerCanceled");
        public static readonly RoutedEvent PointerCaptureLostEvent = new RoutedEvent("PointerCaptureLost");
        public static readonly RoutedEvent PointerExitedEvent = new RoutedEvent("PointerExited");

        private readonly Dictionary<RoutedEvent, List<KeyValuePair<PointerEventHandler, bool>>> pointerHandlers =
            new Dictionary<RoutedEvent, List<KeyValuePair<PointerEventHandler, bool>>>();

        public UIElement()
        {
            Opacity = 1.0;
            IsHitTestVisible = true;
        }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }
        public Transform RenderTransform { get; set; }
        public bool IsHitTestVisible { get; set; }

        public event PointerEventHandler PointerPressed { add { Add(PointerPressedEvent, value, false); } remove { Remove(PointerPressedEvent, value); } }
        public event PointerEventHandler PointerMoved { add { Add(PointerMovedEvent, value, false); } remove { Remove(PointerMovedEvent, value); } }
        public event PointerEventHandler PointerReleased { add { Add(PointerReleasedEvent, value, false); } remove { Remove(PointerReleasedEvent, value); } }
        public event PointerEventHandler PointerCanceled { add { Add(PointerCanceledEvent, value, false); } remove { Remove(PointerCanceledEvent, value); } }
        public event PointerEventHandler PointerCaptureLost { add { Add(PointerCaptureLostEvent, value, false); } remove { Remove(PointerCaptureLostEvent, value); } }
        public event PointerEventHandler PointerExited { add { Add(PointerExitedEvent, value, false); } remove { Remove(PointerExitedEvent, value); } }

        public event KeyEventHandler KeyDown;

        public void AddHandler(RoutedEvent routedEvent, object handler, bool handledEventsToo)
        {
            Add(routedEvent, (PointerEventHandler)handler, handledEventsToo);
        }

        public void RemoveHandler(RoutedEvent routedEvent, object handler)
        {
            Remove(routedEvent, (PointerEventHandler)handler);
        }

        // Raises a pointer event on this element: plain handlers run until one marks it handled,
        // those added with handledEventsToo run always.
        public void RaisePointerEvent(RoutedEvent routedEvent, PointerRoutedEventArgs e)
        {
            List<KeyValuePair<PointerEventHandler, bool>> list;
            if (!pointerHandlers.TryGetValue(routedEvent, out list)) return;
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (KeyValuePair<PointerEventHandler, bool> entry in list.ToArray())
            {
                if (!e.Handled || entry.Value) entry.Key(this, e);
            }
        }

        public void RaiseKeyDown(KeyRoutedEventArgs e)
        {
            KeyEventHandler handler = KeyDown;
            if (handler != null) handler(this, e);
        }

        public void UpdateLayout()
        {
        }

        internal virtual IEnumerable<UIElement> VisualChildren
        {
            get { return new UIElement[0]; }
        }

        private void Add(RoutedEvent routedEvent, PointerEventHandler handler, bool handledEventsToo)
        {
            if (handler == null) return;
            List<KeyValuePair<PointerEventHandler, bool>> list;
            if (!pointerHandlers.TryGetValue(routedEvent, out list))
            {
                list = new List<KeyValuePair<PointerEventHandler, bool>>();
                pointerHandlers[routedEvent] = list;
            }
            list.Add(new KeyValuePair<PointerEventHandler, bool>(handler, handledEventsToo));
        }

        private void Remove(RoutedEvent routedEvent, PointerEventHandler handler)
        {
            List<KeyValuePair<PointerEventHandler, bool>> list;
            if (!pointerHandlers.TryGetValue(routedEvent, out list)) return;
            int index = list.FindLastIndex(entry => entry.Key == handler);
            if (index >= 0) list.RemoveAt(index);
        }
    }
}
