// Replaces the ScrollableTextBlock control (Phone.Controls): its text, and the text blocks appended after it, stacked in
// one panel (the original scrolls it). Nothing is drawn.
using System.Windows;
using System.Windows.Controls;

namespace Phone.Controls
{
    public class ScrollableTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ScrollableTextBlock), new PropertyMetadata(null, OnTextChanged));

        private readonly StackPanel panel = new StackPanel();

        public ScrollableTextBlock()
        {
            Content = panel;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public void AppendTextBlock(TextBlock textBlock)
        {
            panel.Children.Add(textBlock);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScrollableTextBlock block = (ScrollableTextBlock)d;
            block.panel.Children.Clear();
            block.panel.Children.Add(new TextBlock { Text = (string)e.NewValue, TextWrapping = TextWrapping.Wrap });
        }
    }
}
