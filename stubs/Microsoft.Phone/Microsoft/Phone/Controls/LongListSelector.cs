// Stands in for the phone's Microsoft.Phone.Controls.LongListSelector (Microsoft.Phone.dll): nothing is drawn
// and nothing scrolls out of view, so every item of ItemsSource (and, when grouping, every group header) gets
// a container at once and is reported through ItemRealized; a removed item is reported through
// ItemUnrealized. The containers are the list's children in the tree; a tap on an item's container selects
// the item. SelectedItem raises SelectionChanged.
// It also answers to the older list's names that a part uses (IsFlatList, GroupItemTemplate...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class LongListSelector : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IList), typeof(LongListSelector), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(LongListSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty GroupHeaderTemplateProperty =
            DependencyProperty.Register("GroupHeaderTemplate", typeof(DataTemplate), typeof(LongListSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty IsGroupingEnabledProperty =
            DependencyProperty.Register("IsGroupingEnabled", typeof(bool), typeof(LongListSelector), new PropertyMetadata(false, OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(LongListSelector), new PropertyMetadata(null, OnSelectedItemChanged));

        private readonly List<KeyValuePair<object, ContentPresenter>> realized = new List<KeyValuePair<object, ContentPresenter>>();
        private INotifyCollectionChanged observed;

        public event EventHandler<ItemRealizationEventArgs> ItemRealized;

        public event EventHandler<ItemRealizationEventArgs> ItemUnrealized;

        public event SelectionChangedEventHandler SelectionChanged;

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public DataTemplate GroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
            set { SetValue(GroupHeaderTemplateProperty, value); }
        }

        public bool IsGroupingEnabled
        {
            get { return (bool)GetValue(IsGroupingEnabledProperty); }
            set { SetValue(IsGroupingEnabledProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        // The older list's names (a part written against it uses them): a flat list is one without grouping.
        public bool IsFlatList
        {
            get { return !IsGroupingEnabled; }
            set { IsGroupingEnabled = !value; }
        }

        public DataTemplate GroupItemTemplate { get; set; }

        public ItemsPanelTemplate GroupItemsPanel { get; set; }

        public bool DisplayAllGroups { get; set; }

        public bool ShowListFooter { get; set; }

        internal override IEnumerable<UIElement> LogicalChildren
        {
            get { foreach (KeyValuePair<object, ContentPresenter> item in realized.ToArray()) yield return item.Value; }
        }

        // A tap on (something in) an item's container selects that item.
        protected override void OnTap(System.Windows.Input.GestureEventArgs e)
        {
            base.OnTap(e);
            for (UIElement element = e.OriginalSource as UIElement; element != null; element = element.TreeParent)
            {
                ContentPresenter container = element as ContentPresenter;
                if (container != null && element.TreeParent == this && (LongListSelectorItemKind)container.Tag == LongListSelectorItemKind.Item)
                {
                    SelectedItem = container.Content;
                    return;
                }
            }
        }

        // Every item is already in view, so scrolling to one changes nothing.
        public void ScrollTo(object item)
        {
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LongListSelector)d).Realize();
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LongListSelector list = (LongListSelector)d;
            SelectionChangedEventHandler handler = list.SelectionChanged;
            if (handler != null)
            {
                IList removed = e.OldValue != null ? new List<object> { e.OldValue } : new List<object>();
                IList added = e.NewValue != null ? new List<object> { e.NewValue } : new List<object>();
                handler(list, new SelectionChangedEventArgs(removed, added) { OriginalSource = list });
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Realize();
        }

        // Brings the containers in step with ItemsSource: items no longer there are unrealized, new ones
        // realized, in the list's order.
        private void Realize()
        {
            IList source = ItemsSource;
            INotifyCollectionChanged notifying = source as INotifyCollectionChanged;
            if (!ReferenceEquals(notifying, observed))
            {
                if (observed != null)
                {
                    observed.CollectionChanged -= OnCollectionChanged;
                }
                observed = notifying;
                if (observed != null)
                {
                    observed.CollectionChanged += OnCollectionChanged;
                }
            }

            List<KeyValuePair<object, LongListSelectorItemKind>> wanted = new List<KeyValuePair<object, LongListSelectorItemKind>>();
            if (source != null)
            {
                foreach (object entry in source)
                {
                    IEnumerable group = entry as IEnumerable;
                    if (IsGroupingEnabled && group != null && !(entry is string))
                    {
                        wanted.Add(new KeyValuePair<object, LongListSelectorItemKind>(entry, LongListSelectorItemKind.GroupHeader));
                        foreach (object item in group)
                        {
                            wanted.Add(new KeyValuePair<object, LongListSelectorItemKind>(item, LongListSelectorItemKind.Item));
                        }
                    }
                    else
                    {
                        wanted.Add(new KeyValuePair<object, LongListSelectorItemKind>(entry, LongListSelectorItemKind.Item));
                    }
                }
            }

            foreach (KeyValuePair<object, ContentPresenter> old in realized.ToArray())
            {
                if (!wanted.Exists(w => ReferenceEquals(w.Key, old.Key)))
                {
                    realized.Remove(old);
                    RemoveTreeChild(old.Value);
                    Raise(ItemUnrealized, old.Value, (LongListSelectorItemKind)old.Value.Tag);
                }
            }
            foreach (KeyValuePair<object, LongListSelectorItemKind> item in wanted)
            {
                if (!realized.Exists(r => ReferenceEquals(r.Key, item.Key)))
                {
                    ContentPresenter container = new ContentPresenter();
                    container.Tag = item.Value;
                    container.ContentTemplate = item.Value == LongListSelectorItemKind.GroupHeader ? GroupHeaderTemplate : ItemTemplate;
                    container.Content = item.Key;
                    container.DataContext = item.Key;
                    realized.Add(new KeyValuePair<object, ContentPresenter>(item.Key, container));
                    AddTreeChild(container);
                    Raise(ItemRealized, container, item.Value);
                }
            }
        }

        private void Raise(EventHandler<ItemRealizationEventArgs> handler, ContentPresenter container, LongListSelectorItemKind kind)
        {
            if (handler != null)
            {
                handler(this, new ItemRealizationEventArgs(container, kind));
            }
        }
    }
}
