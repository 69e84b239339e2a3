// Stands in for the phone's System.Windows.Ink.Stroke (Silverlight): the points of one pen stroke. (The parts name
// the namespace in using directives; this is its one type.)
using System.Collections.Generic;

namespace System.Windows.Ink
{
    public sealed class Stroke : DependencyObject
    {
        private readonly List<Point> points = new List<Point>();

        public Stroke() { }

        public IList<Point> Points { get { return points; } }

        public Rect GetBounds()
        {
            Rect bounds = Rect.Empty;
            foreach (Point p in points) bounds.Union(new Rect(p, p));
            return bounds;
        }
    }
}
