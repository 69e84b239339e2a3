// Stands in for the phone's System.Windows.Controls.Primitives.ButtonBase (Silverlight): Click and Command, raised
// by OnClick; the host's tap (UIElement.RaiseTap) or PerformClick calls OnClick on an enabled button.
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), new PropertyMetadata(null));
        public static readonly DependencyProperty ClickModeProperty = DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(ButtonBase), new PropertyMetadata(ClickMode.Release));
        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register("IsPressed", typeof(bool), typeof(ButtonBase), new PropertyMetadata(false));

        protected ButtonBase() { }

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public ClickMode ClickMode { get { return (ClickMode)GetValue(ClickModeProperty); } set { SetValue(ClickModeProperty, value); } }
        public bool IsPressed { get { return (bool)GetValue(IsPressedProperty); } protected internal set { SetValue(IsPressedProperty, value); } }

        public event RoutedEventHandler Click;

        /// <summary>The host's press of the button: OnClick, when the button is enabled.</summary>
        public void PerformClick()
        {
            if (!IsEnabled) return;
            OnClick();
        }

        internal override void OnTapAction() { PerformClick(); }

        protected virtual void OnClick()
        {
            RoutedEventHandler handler = Click;
            if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
            ICommand command = Command;
            if (command != null && command.CanExecute(CommandParameter)) command.Execute(CommandParameter);
        }
    }
}
