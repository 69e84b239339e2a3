// Replaces the phone toolkit's Microsoft.Phone.Controls.GestureListener: reports the gestures made on the element it is
// attached to. A tap on the element (the host's tap) is reported as Tap; a manipulation that ends fast enough is
// reported as Flick.
using System;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Phone.Controls
{
    public class GestureListener : DependencyObject
    {
        // Below this speed (pixels per second) a finished drag is not a flick.
        private const double FlickThreshold = 200.0;

        private UIElement element;

        public event EventHandler<GestureEventArgs> Tap;

        public event EventHandler<FlickGestureEventArgs> Flick;

        internal void Attach(UIElement target)
        {
            if (element == target)
            {
                return;
            }
            if (element != null)
            {
                element.Tap -= OnElementTap;
                element.ManipulationCompleted -= OnElementManipulationCompleted;
            }
            element = target;
            element.Tap += OnElementTap;
            element.ManipulationCompleted += OnElementManipulationCompleted;
        }

        private void OnElementTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            EventHandler<GestureEventArgs> handler = Tap;
            if (handler != null)
            {
                handler(element, new GestureEventArgs(e.OriginalSource, e.GetPosition(element)));
            }
        }

        private void OnElementManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            Point velocity = e.FinalVelocities != null ? e.FinalVelocities.LinearVelocity : new Point();
            if (Math.Abs(velocity.X) < FlickThreshold && Math.Abs(velocity.Y) < FlickThreshold)
            {
                return;
            }
            EventHandler<FlickGestureEventArgs> handler = Flick;
            if (handler != null)
            {
                handler(element, new FlickGestureEventArgs(e.OriginalSource, e.ManipulationOrigin, velocity));
            }
        }
    }
}
