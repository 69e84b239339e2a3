// Replaces the phone toolkit's Microsoft.Phone.Controls.ListPicker: picks one of its items (or, in Multiple mode,
// several). In Single mode an item is always selected once there are items: the first, unless another is chosen or a
// binding of SelectedItem or SelectedIndex is to choose it.
// SelectedIndex and SelectedItem are kept in step, and each change of selection raises SelectionChanged, but for the
// first of the items given in markup, which the picker holds selected from the start. Nothing is
// drawn: the host picks an item by setting SelectedIndex (in Multiple mode, checks or unchecks it). A change of
// SelectedItems in Multiple mode makes the summary again with SummaryForSelectedItemsDelegate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class ListPicker : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(ListPicker), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(ListPicker), new PropertyMetadata(null, OnSelectedItemChanged));
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList), typeof(ListPicker), new PropertyMetadata(null, OnSelectedItemsChanged));
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(ListPicker), new PropertyMetadata(SelectionMode.Single));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ListPicker), null);
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(ListPicker), null);
        public static readonly DependencyProperty FullModeItemTemplateProperty = DependencyProperty.Register("FullModeItemTemplate", typeof(DataTemplate), typeof(ListPicker), null);
        public static readonly DependencyProperty ItemCountThresholdProperty = DependencyProperty.Register("ItemCountThreshold", typeof(int), typeof(ListPicker), new PropertyMetadata(5));
        public static readonly DependencyProperty SummaryForSelectedItemsDelegateProperty =
            DependencyProperty.Register("SummaryForSelectedItemsDelegate", typeof(Func<IList, string>), typeof(ListPicker), null);

        private bool updating;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public IList SelectedItems { get { return (IList)GetValue(SelectedItemsProperty); } set { SetValue(SelectedItemsProperty, value); } }
        public SelectionMode SelectionMode { get { return (SelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }
        public DataTemplate FullModeItemTemplate { get { return (DataTemplate)GetValue(FullModeItemTemplateProperty); } set { SetValue(FullModeItemTemplateProperty, value); } }

        /// <summary>Up to this many items the list opens in place; more open the full-screen list.</summary>
        public int ItemCountThreshold { get { return (int)GetValue(ItemCountThresholdProperty); } set { SetValue(ItemCountThresholdProperty, value); } }

        /// <summary>Makes the text shown for the selected items in Multiple mode.</summary>
        public Func<IList, string> SummaryForSelectedItemsDelegate
        {
            get { return (Func<IList, string>)GetValue(SummaryForSelectedItemsDelegateProperty); }
            set { SetValue(SummaryForSelectedItemsDelegateProperty, value); }
        }

        /// <summary>Whether the full-screen list is open (after Open, until an item is picked).</summary>
        public bool IsOpen { get; private set; }

        /// <summary>Opens the full-screen list: recorded for the host, which then picks by SelectedIndex.</summary>
        public bool Open()
        {
            if (!IsEnabled || Items.Count == 0)
            {
                return false;
            }
            IsOpen = true;
            PhoneHostRuntime.HostRecords.Add("listpicker", (Name ?? "") + " opened with " + Items.Count + " items");
            return true;
        }

        /// <summary>The rows are those of the list that the picker opens: the full-screen list's (Multiple mode, or more
        /// items than ItemCountThreshold) show through FullModeItemTemplate when there is one.</summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ContentPresenter row = element as ContentPresenter;
            if (row != null && FullModeItemTemplate != null && (SelectionMode == SelectionMode.Multiple || Items.Count > ItemCountThreshold))
            {
                row.ContentTemplate = FullModeItemTemplate;
                row.Content = item;
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            object selected = SelectedItem;
            int index = selected != null ? Items.IndexOf(selected) : -1;
            if (index < 0 && SelectionMode == SelectionMode.Single && Items.Count > 0)
            {
                if (selected == null && (GetBindingExpression(SelectedItemProperty) != null || GetBindingExpression(SelectedIndexProperty) != null)) return;
                Select(0, selected == null && ItemsSource == null);
            }
            else if (index < 0)
            {
                Select(-1);
            }
            else if (index != SelectedIndex)
            {
                updating = true;
                try { SelectedIndex = index; } finally { updating = false; }
            }
        }

        private void Select(int index, bool initial = false)
        {
            object oldItem = SelectedItem;
            object newItem = index >= 0 ? Items[index] : null;
            updating = true;
            try
            {
                SelectedIndex = index;
                SelectedItem = newItem;
            }
            finally
            {
                updating = false;
            }
            IsOpen = false;
            if (Equals(oldItem, newItem) || initial)
            {
                return;
            }
            SelectionChangedEventHandler handler = SelectionChanged;
            if (handler != null)
            {
                IList removed = oldItem != null ? new List<object> { oldItem } : new List<object>();
                IList added = newItem != null ? new List<object> { newItem } : new List<object>();
                SelectionChangedEventArgs args = new SelectionChangedEventArgs(removed, added);
                args.OriginalSource = this;
                handler(this, args);
            }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListPicker picker = (ListPicker)d;
            if (picker.updating)
            {
                return;
            }
            int index = (int)e.NewValue;
            int count = picker.Items.Count;
            if (index >= count || (count > 0 && index < 0))
            {
                picker.updating = true;
                try { picker.SelectedIndex = (int)e.OldValue; } finally { picker.updating = false; }
                throw new InvalidOperationException("SelectedIndex must always be set to a valid value.");
            }
            if (picker.SelectionMode == SelectionMode.Multiple && index >= 0)
            {
                // In Multiple mode the host's pick checks or unchecks that item in the full-screen list, then confirms.
                List<object> chosen = picker.SelectedItems != null ? new List<object>(picker.SelectedItems.Cast<object>()) : new List<object>();
                if (!chosen.Remove(picker.Items[index])) chosen.Add(picker.Items[index]);
                picker.SelectedItems = chosen;
                // The pick leaves no index behind, so the same item picked again unchecks it.
                picker.updating = true;
                try { picker.SelectedIndex = (int)e.OldValue; } finally { picker.updating = false; }
                return;
            }
            picker.Select(index);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListPicker picker = (ListPicker)d;
            if (picker.updating)
            {
                return;
            }
            int index = e.NewValue != null ? picker.Items.IndexOf(e.NewValue) : -1;
            if (index < 0 && picker.Items.Count > 0)
            {
                picker.updating = true;
                try { picker.SelectedItem = e.OldValue; } finally { picker.updating = false; }
                throw new InvalidOperationException("SelectedItem must always be set to a valid value.");
            }
            picker.updating = true;
            try { picker.SelectedItem = e.OldValue; } finally { picker.updating = false; }
            picker.Select(index);
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListPicker picker = (ListPicker)d;
            SelectionChangedEventHandler handler = picker.SelectionChanged;
            if (handler != null && picker.SelectionMode == SelectionMode.Multiple)
            {
                IList removed = (IList)e.OldValue ?? new List<object>();
                IList added = (IList)e.NewValue ?? new List<object>();
                SelectionChangedEventArgs args = new SelectionChangedEventArgs(removed, added);
                args.OriginalSource = picker;
                handler(picker, args);
            }
            // The summary shown for the selected items is made again.
            if (picker.SelectionMode == SelectionMode.Multiple && picker.SummaryForSelectedItemsDelegate != null)
            {
                picker.SummaryForSelectedItemsDelegate((IList)e.NewValue);
            }
        }
    }
}
