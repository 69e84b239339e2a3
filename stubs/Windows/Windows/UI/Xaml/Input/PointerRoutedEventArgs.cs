// Stand-in for the phone's Windows.UI.Xaml.Input.PointerRoutedEventArgs (Windows Runtime XAML). There is no
// layout, so a point is the same relative to every element.
using System.Collections.Generic;
using Windows.UI.Input;

namespace Windows.UI.Xaml.Input
{
    public sealed class PointerRoutedEventArgs : RoutedEventArgs
    {
        private readonly PointerPoint current;
        private readonly IList<PointerPoint> intermediate;

        public PointerRoutedEventArgs(Pointer pointer, PointerPoint current, IList<PointerPoint> intermediatePoints)
        {
            Pointer = pointer;
            this.current = current;
            intermediate = intermediatePoints ?? new List<PointerPoint> { current };
        }

        public Pointer Pointer { get; private set; }

        public bool Handled { get; set; }

        public PointerPoint GetCurrentPoint(UIElement relativeTo)
        {
            return current;
        }

        public IList<PointerPoint> GetIntermediatePoints(UIElement relativeTo)
        {
            return intermediate;
        }
    }
}
