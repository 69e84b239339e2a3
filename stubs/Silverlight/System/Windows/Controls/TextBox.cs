// Stands in for the phone's System.Windows.Controls.TextBox (Silverlight): Text with TextChanged, and the selection.
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(string.Empty, OnTextPropertyChanged));
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(TextBox), new PropertyMetadata(0));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBox), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty InputScopeProperty = DependencyProperty.Register("InputScope", typeof(InputScope), typeof(TextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(TextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(TextBox), new PropertyMetadata(null));

        private int selectionStart;
        private int selectionLength;

        public TextBox() { }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? string.Empty); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool AcceptsReturn { get { return (bool)GetValue(AcceptsReturnProperty); } set { SetValue(AcceptsReturnProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
        public InputScope InputScope { get { return (InputScope)GetValue(InputScopeProperty); } set { SetValue(InputScopeProperty, value); } }
        public Brush SelectionForeground { get { return (Brush)GetValue(SelectionForegroundProperty); } set { SetValue(SelectionForegroundProperty, value); } }
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }

        public event TextChangedEventHandler TextChanged;
        public event RoutedEventHandler SelectionChanged;

        public int SelectionStart
        {
            get { return selectionStart; }
            set
            {
                if (value < 0) throw new System.ArgumentOutOfRangeException("value");
                selectionStart = System.Math.Min(value, Text.Length);
                selectionLength = System.Math.Min(selectionLength, Text.Length - selectionStart);
                OnSelectionChanged();
            }
        }

        public int SelectionLength
        {
            get { return selectionLength; }
            set
            {
                if (value < 0) throw new System.ArgumentOutOfRangeException("value");
                selectionLength = System.Math.Min(value, Text.Length - selectionStart);
                OnSelectionChanged();
            }
        }

        public string SelectedText
        {
            get { return Text.Substring(selectionStart, selectionLength); }
            set
            {
                string text = Text;
                Text = text.Substring(0, selectionStart) + (value ?? string.Empty) + text.Substring(selectionStart + selectionLength);
                selectionLength = (value ?? string.Empty).Length;
            }
        }

        public void Select(int start, int length)
        {
            if (start < 0 || length < 0) throw new System.ArgumentOutOfRangeException("start");
            selectionStart = System.Math.Min(start, Text.Length);
            selectionLength = System.Math.Min(length, Text.Length - selectionStart);
            OnSelectionChanged();
        }

        public void SelectAll() { Select(0, Text.Length); }

        private void OnSelectionChanged()
        {
            RoutedEventHandler handler = SelectionChanged;
            if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox box = (TextBox)d;
            if (e.NewValue == null) { box.SetValue(TextProperty, string.Empty); return; }
            int length = box.Text.Length;
            if (box.selectionStart > length) box.selectionStart = length;
            if (box.selectionStart + box.selectionLength > length) box.selectionLength = length - box.selectionStart;
            TextChangedEventHandler handler = box.TextChanged;
            if (handler != null) handler(box, new TextChangedEventArgs { OriginalSource = box });
        }
    }
}
