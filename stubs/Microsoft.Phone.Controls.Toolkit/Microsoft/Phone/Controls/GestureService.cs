// Replaces the phone toolkit's Microsoft.Phone.Controls.GestureService: the GestureListener attached to an element,
// made on first request.
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public static class GestureService
    {
        public static readonly DependencyProperty GestureListenerProperty =
            DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            GestureListener listener = (GestureListener)obj.GetValue(GestureListenerProperty);
            if (listener == null)
            {
                listener = new GestureListener();
                SetGestureListener(obj, listener);
            }
            return listener;
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value)
        {
            obj.SetValue(GestureListenerProperty, value);
            UIElement element = obj as UIElement;
            if (value != null && element != null)
            {
                value.Attach(element);
            }
        }
    }
}
