// Replaces the phone toolkit's System.Windows.Controls.AutoCompleteBox: a text box with a list of suggestions
// (ItemsSource, which the app fills as the text changes) and its drop-down's open state; nothing is drawn.
using System.Collections;
using System.Windows;

namespace System.Windows.Controls
{
    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(AutoCompleteBox), new PropertyMetadata(null));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public bool IsDropDownOpen { get; set; }

        /// <summary>The app's suggestions are in ItemsSource.</summary>
        public void PopulateComplete()
        {
        }
    }
}
