// Stands in for the phone's System.Windows.Controls.PasswordBox (Silverlight).
namespace System.Windows.Controls
{
    public sealed class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata(string.Empty, OnPasswordPropertyChanged));
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(PasswordBox), new PropertyMetadata(0));
        public static readonly DependencyProperty PasswordCharProperty = DependencyProperty.Register("PasswordChar", typeof(char), typeof(PasswordBox), new PropertyMetadata('\u25CF'));

        public PasswordBox() { }

        public string Password { get { return (string)GetValue(PasswordProperty); } set { SetValue(PasswordProperty, value ?? string.Empty); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        public char PasswordChar { get { return (char)GetValue(PasswordCharProperty); } set { SetValue(PasswordCharProperty, value); } }

        public event RoutedEventHandler PasswordChanged;

        public void SelectAll() { }

        private static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = (PasswordBox)d;
            RoutedEventHandler handler = box.PasswordChanged;
            if (handler != null) handler(box, new RoutedEventArgs { OriginalSource = box });
        }
    }
}
