/*
 * Code-behind for an invite control that exposes a bindable command property and hides its invite
 * button once it is tapped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telnezo.Controls
{
    public partial class UserInviteControl : UserControl
    {

        /// <summary>
        /// Registering ButtonCommand as a dependency property lets XAML bind a command to it.
        /// </summary>
        public static DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand", typeof(ICommand), typeof(UserInviteControl),
                new PropertyMetadata((d, e) =>
                {
                }));

        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        public UserInviteControl()
        {
            InitializeComponent();
        }

        private void InviteButton_OnTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Collapsing the button also removes it from layout, so the button cannot be tapped a
            // second time.
            inviteButton.Visibility = Visibility.Collapsed;
        }
    }
}
