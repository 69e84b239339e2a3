// Replaces the phone toolkit's Microsoft.Phone.Controls.PhoneTextBox: a text box with an action icon; a touch on the
// icon (the host's RaiseActionIconTapped) raises ActionIconTapped.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Phone.Controls
{
    public class PhoneTextBox : TextBox
    {
        public static readonly DependencyProperty ActionIconProperty =
            DependencyProperty.Register("ActionIcon", typeof(ImageSource), typeof(PhoneTextBox), null);

        public event EventHandler ActionIconTapped;

        public ImageSource ActionIcon
        {
            get { return (ImageSource)GetValue(ActionIconProperty); }
            set { SetValue(ActionIconProperty, value); }
        }

        /// <summary>The host's touch on the action icon; an icon that is not set can't be touched.</summary>
        public void RaiseActionIconTapped()
        {
            EventHandler handler = ActionIconTapped;
            if (ActionIcon != null && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
