// Stands in for the phone's System.Windows.FrameworkElement (Silverlight): Name, DataContext inherited down the tree,
// Parent, Resources, Style, Loaded, FindName over the element's tree, and bindings. No layout: sizes are plain values.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public abstract class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.RegisterInherited("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(null, OnStyleChanged));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register("MaxWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty FlowDirectionProperty = DependencyProperty.RegisterInherited("FlowDirection", typeof(FlowDirection), typeof(FrameworkElement), new PropertyMetadata(FlowDirection.LeftToRight));
        public static readonly DependencyProperty LanguageProperty = DependencyProperty.RegisterInherited("Language", typeof(System.Windows.Markup.XmlLanguage), typeof(FrameworkElement), new PropertyMetadata(null));
        public static readonly DependencyProperty ActualWidthProperty = DependencyProperty.Register("ActualWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ActualHeightProperty = DependencyProperty.Register("ActualHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));

        public static readonly RoutedEvent LoadedEvent = new RoutedEvent("Loaded");

        private FrameworkElement parent;
        private ResourceDictionary resources;
        private Dictionary<string, object> names;
        private bool isLoaded;

        protected FrameworkElement() { }

        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MaxWidth { get { return (double)GetValue(MaxWidthProperty); } set { SetValue(MaxWidthProperty, value); } }
        public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public FlowDirection FlowDirection { get { return (FlowDirection)GetValue(FlowDirectionProperty); } set { SetValue(FlowDirectionProperty, value); } }
        public System.Windows.Markup.XmlLanguage Language { get { return (System.Windows.Markup.XmlLanguage)GetValue(LanguageProperty); } set { SetValue(LanguageProperty, value); } }

        /// <summary>No layout is done: the set Width, else the size the host gave the element.</summary>
        public double ActualWidth
        {
            get
            {
                object local = ReadLocalValue(ActualWidthProperty);
                if (local != DependencyProperty.UnsetValue) return (double)local;
                return !double.IsNaN(Width) ? Width : RenderSize.Width;
            }
        }

        public double ActualHeight
        {
            get
            {
                object local = ReadLocalValue(ActualHeightProperty);
                if (local != DependencyProperty.UnsetValue) return (double)local;
                return !double.IsNaN(Height) ? Height : RenderSize.Height;
            }
        }

        /// <summary>The host's way to give an element its laid-out size (raises SizeChanged).</summary>
        public void SetActualSize(double width, double height)
        {
            Size previous = new Size(ActualWidth, ActualHeight);
            SetValue(ActualWidthProperty, width);
            SetValue(ActualHeightProperty, height);
            RenderSize = new Size(width, height);
            SizeChangedEventHandler handler = SizeChanged;
            if (handler != null && previous != RenderSize) handler(this, new SizeChangedEventArgs(previous, RenderSize));
        }

        public DependencyObject Parent { get { return parent; } }

        public ResourceDictionary Resources
        {
            get { if (resources == null) resources = new ResourceDictionary { OwnerElement = this }; return resources; }
            set { resources = value; if (value != null) value.OwnerElement = this; }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;
        public event EventHandler<ValidationErrorEventArgs> BindingValidationError;

        internal bool IsLoaded { get { return isLoaded; } }

        /// <summary>The control whose template built this element, if any.</summary>
        internal DependencyObject TemplatedParent { get; set; }

        internal override UIElement TreeParent { get { return parent; } }

        /// <summary>Makes this element the parent of the child (Panel.Children, Content, Child...): the child now inherits from it.</summary>
        internal void AddTreeChild(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element == null || element.parent == this) return;
            FrameworkElement oldParent = element.parent;
            element.parent = this;
            element.OnInheritanceParentChanged(oldParent);
            if (isLoaded && !DefersLoadOf(element)) element.RaiseLoaded();
        }

        /// <summary>Whether a child added now is loaded later than at once (a frame's new page).</summary>
        internal virtual bool DefersLoadOf(FrameworkElement child) { return false; }

        internal void RemoveTreeChild(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element == null || element.parent != this) return;
            element.parent = null;
            element.OnInheritanceParentChanged(this);
            if (element.isLoaded) element.RaiseUnloaded();
        }

        /// <summary>The host's signal that the element entered the live tree: raises Loaded here and below (once until unloaded).</summary>
        public void RaiseLoaded()
        {
            if (isLoaded) return;
            isLoaded = true;
            ApplyImplicitStyle();
            OnLoadedCore();
            RoutedEventHandler handler = Loaded;
            if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
            foreach (UIElement child in new List<UIElement>(TreeChildren))
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null && !DefersLoadOf(fe)) fe.RaiseLoaded();
            }
            EventHandler layout = LayoutUpdated;
            if (layout != null) layout(this, EventArgs.Empty);
        }

        /// <summary>The host's signal that the element left the live tree: raises Unloaded here and below.</summary>
        public void RaiseUnloaded()
        {
            if (!isLoaded) return;
            isLoaded = false;
            foreach (UIElement child in new List<UIElement>(TreeChildren))
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null) fe.RaiseUnloaded();
            }
            RoutedEventHandler handler = Unloaded;
            if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal virtual void OnLoadedCore() { }

        /// <summary>A style keyed by the element's type in the resources above it (or the application's) applies when none is set.</summary>
        private void ApplyImplicitStyle()
        {
            if (Style != null) return;
            object found;
            for (FrameworkElement e = this; e != null; e = e.parent)
            {
                if (e.resources != null && e.resources.TryGetValue(GetType(), out found) && found is Style) { Style = (Style)found; return; }
            }
            Application app = Application.Current;
            if (app != null && app.Resources != null && app.Resources.TryGetValue(GetType(), out found) && found is Style) Style = (Style)found;
        }

        /// <summary>Registers a named object (x:Name of an object that is no element, e.g. a storyboard) in this element's scope.</summary>
        public void RegisterName(string name, object scopedElement)
        {
            if (names == null) names = new Dictionary<string, object>();
            names[name] = scopedElement;
        }

        public void UnregisterName(string name)
        {
            if (names != null) names.Remove(name);
        }

        /// <summary>Finds the named object in this element's tree: from the root above it, down through every element.</summary>
        public object FindName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            object found = FindNameBelow(this, name);
            if (found != null) return found;
            FrameworkElement root = this;
            while (root.parent != null) root = root.parent;
            return root == this ? null : FindNameBelow(root, name);
        }

        private static object FindNameBelow(UIElement element, string name)
        {
            FrameworkElement fe = element as FrameworkElement;
            if (fe != null)
            {
                if (fe.Name == name) return fe;
                object scoped;
                if (fe.names != null && fe.names.TryGetValue(name, out scoped)) return scoped;
            }
            foreach (UIElement child in element.TreeChildren)
            {
                object found = FindNameBelow(child, name);
                if (found != null) return found;
            }
            return null;
        }

        public BindingExpressionBase SetBinding(DependencyProperty dp, Binding binding)
        {
            return BindingOperations.SetBinding(this, dp, binding);
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            return GetBindingExpressionCore(dp);
        }

        public virtual void OnApplyTemplate() { }

        protected virtual Size MeasureOverride(Size availableSize) { return new Size(); }

        protected virtual Size ArrangeOverride(Size finalSize) { return finalSize; }

        internal override Size MeasureCore(Size availableSize) { return MeasureOverride(availableSize); }

        internal void RaiseBindingValidationError(ValidationErrorEventArgs e)
        {
            EventHandler<ValidationErrorEventArgs> handler = BindingValidationError;
            if (handler != null) handler(this, e);
        }

        private static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            element.ClearStyleValues();
            Style style = e.NewValue as Style;
            if (style != null) style.ApplyTo(element);
        }
    }
}
