// Stand-in for the phone's Windows.UI.Xaml.FrameworkElement (Windows Runtime XAML): size, margin, alignment,
// name and parent (FindName also finds what its XAML names). Setting Width or Height raises SizeChanged (there
// is no layout pass to do it).
using System;
using System.Collections.Generic;
using Windows.Foundation;

namespace Windows.UI.Xaml
{
    public class FrameworkElement : UIElement
    {
        private double width = double.NaN;
        private double height = double.NaN;
        private Dictionary<string, object> names;

        public FrameworkElement()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        public double Width
        {
            get { return width; }
            set { Size old = CurrentSize; width = value; OnSizeSet(old); }
        }

        public double Height
        {
            get { return height; }
            set { Size old = CurrentSize; height = value; OnSizeSet(old); }
        }

        public double ActualWidth { get { return double.IsNaN(width) ? 0 : width; } }
        public double ActualHeight { get { return double.IsNaN(height) ? 0 : height; } }

        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public string Name { get; set; }
        public object DataContext { get; set; }
        public object Tag { get; set; }
        public Style Style { get; set; }
        public DependencyObject Parent { get; internal set; }

        public Uri BaseUri
        {
            get { return new Uri("ms-appx:///"); }
        }

        public event SizeChangedEventHandler SizeChanged;

        public object FindName(string name)
        {
            object named;
            if (names != null && names.TryGetValue(name, out named)) return named;
            return Find(this, name);
        }

        // The XAML loader registers each x:Name of a component's markup here, elements or not.
        internal void RegisterName(string name, object scopedElement)
        {
            if (names == null) names = new Dictionary<string, object>();
            names[name] = scopedElement;
        }

        private static UIElement Find(UIElement element, string name)
        {
            FrameworkElement framework = element as FrameworkElement;
            if (framework != null && framework.Name == name) return element;
            foreach (UIElement child in element.VisualChildren)
            {
                UIElement found = Find(child, name);
                if (found != null) return found;
            }
            return null;
        }

        private Size CurrentSize
        {
            get { return new Size(ActualWidth, ActualHeight); }
        }

        private void OnSizeSet(Size old)
        {
            Size now = CurrentSize;
            if (old.Width == now.Width && old.Height == now.Height) return;
            SizeChangedEventHandler handler = SizeChanged;
            if (handler != null) handler(this, new SizeChangedEventArgs(old, now));
        }
    }
}
