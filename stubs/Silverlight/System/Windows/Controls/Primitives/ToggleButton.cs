// Stands in for the phone's System.Windows.Controls.Primitives.ToggleButton (Silverlight): a click moves IsChecked on
// (false, true, and null when three-state); Checked/Unchecked/Indeterminate follow the value.
namespace System.Windows.Controls.Primitives
{
    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedPropertyChanged));
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(ToggleButton), new PropertyMetadata(false));

        public ToggleButton() { }

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get { return (bool)GetValue(IsThreeStateProperty); } set { SetValue(IsThreeStateProperty, value); } }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public event RoutedEventHandler Indeterminate;

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }

        protected internal virtual void OnToggle()
        {
            bool? value = IsChecked;
            if (value == true) IsChecked = IsThreeState ? (bool?)null : false;
            else IsChecked = value.HasValue;
        }

        protected virtual void OnChecked(RoutedEventArgs e) { RoutedEventHandler h = Checked; if (h != null) h(this, e); }
        protected virtual void OnUnchecked(RoutedEventArgs e) { RoutedEventHandler h = Unchecked; if (h != null) h(this, e); }
        protected virtual void OnIndeterminate(RoutedEventArgs e) { RoutedEventHandler h = Indeterminate; if (h != null) h(this, e); }

        private static void OnIsCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton button = (ToggleButton)d;
            bool? value = (bool?)e.NewValue;
            RoutedEventArgs args = new RoutedEventArgs { OriginalSource = button };
            if (value == true) button.OnChecked(args);
            else if (value == false) button.OnUnchecked(args);
            else button.OnIndeterminate(args);
        }
    }
}
