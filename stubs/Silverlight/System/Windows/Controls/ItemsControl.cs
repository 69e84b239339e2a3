// Stands in for the phone's System.Windows.Controls.ItemsControl (Silverlight): Items or ItemsSource, and one container
// per item (its child in the tree) showing the item through ItemTemplate, with the item as its DataContext.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Windows.Controls
{
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(null, OnItemsSourcePropertyChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata(null, OnItemTemplatePropertyChanged));
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), new PropertyMetadata(null));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ItemsControl), new PropertyMetadata(null, OnItemTemplatePropertyChanged));

        private readonly ItemCollection items = new ItemCollection();
        private readonly List<DependencyObject> containers = new List<DependencyObject>();
        private ItemContainerGenerator generator;

        public ItemsControl()
        {
            items.CollectionChanged += OnItemCollectionChanged;
        }

        public ItemCollection Items { get { return items; } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }
        public Style ItemContainerStyle { get; set; }

        public ItemContainerGenerator ItemContainerGenerator
        {
            get { if (generator == null) generator = new ItemContainerGenerator(this); return generator; }
        }

        internal List<DependencyObject> Containers { get { return containers; } }

        public static ItemsControl GetItemsOwner(DependencyObject element)
        {
            for (UIElement e = element as UIElement; e != null; e = e.TreeParent)
            {
                ItemsControl owner = e.TreeParent as ItemsControl;
                if (owner != null) return owner;
            }
            return null;
        }

        public static ItemsControl ItemsControlFromItemContainer(DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            ItemsControl owner = element != null ? element.Parent as ItemsControl : null;
            return owner != null && owner.containers.Contains(container) ? owner : null;
        }

        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentPresenter(); }

        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (element == item) return;
            object shown = item;
            string path = DisplayMemberPath;
            if (!string.IsNullOrEmpty(path) && ItemTemplate == null && item != null)
            {
                System.Reflection.PropertyInfo p = item.GetType().GetProperty(path);
                shown = p != null ? p.GetValue(item, null) : null;
            }
            ContentControl control = element as ContentControl;
            if (control != null)
            {
                control.ContentTemplate = ItemTemplate;
                control.Content = shown;
            }
            ContentPresenter presenter = element as ContentPresenter;
            if (presenter != null)
            {
                presenter.ContentTemplate = ItemTemplate;
                presenter.Content = shown;
            }
            FrameworkElement fe = element as FrameworkElement;
            if (fe != null)
            {
                fe.DataContext = item;
                if (ItemContainerStyle != null && fe.ReadLocalValue(FrameworkElement.StyleProperty) == DependencyProperty.UnsetValue) fe.Style = ItemContainerStyle;
            }
        }

        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item) { }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) { }

        internal override IEnumerable<UIElement> LogicalChildren
        {
            get
            {
                foreach (DependencyObject container in containers)
                {
                    UIElement element = container as UIElement;
                    if (element != null) yield return element;
                }
            }
        }

        private void RebuildContainers()
        {
            for (int i = 0; i < containers.Count; i++)
            {
                ClearContainerForItemOverride(containers[i], i < items.Count ? items[i] : null);
                RemoveTreeChild(containers[i]);
            }
            containers.Clear();
            foreach (object item in items)
            {
                DependencyObject container = IsItemItsOwnContainerOverride(item) ? (DependencyObject)item : GetContainerForItemOverride();
                containers.Add(container);
                AddTreeChild(container);
                PrepareContainerForItemOverride(container, item);
            }
        }

        private void OnItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildContainers();
            OnItemsChanged(e);
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl control = (ItemsControl)d;
            if (e.NewValue == null && !control.items.UsesSource) return;
            if (e.OldValue == null && !control.items.UsesSource && control.items.Count > 0)
            {
                throw new System.InvalidOperationException("Items collection must be empty before using ItemsSource.");
            }
            control.items.SetSource((IEnumerable)e.NewValue);
            control.OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);
        }

        private static void OnItemTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ItemsControl)d).RebuildContainers();
        }
    }
}
