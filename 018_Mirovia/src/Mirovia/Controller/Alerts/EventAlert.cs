/*
 * Turns the four button and checkbox callbacks of an Alert into plain .NET events. The constructor
 * points each handler slot at a private method that raises the matching event, with the alert as
 * sender. Either button first hides the alert and then raises its event, while the checkbox events
 * leave the alert open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Mirovia.Radio;

namespace Mirovia.Controller.Alerts
{
    public class EventAlert : Alert
    {
        public event System.EventHandler<System.EventArgs> LeftButton;
        public event System.EventHandler<System.EventArgs> RightButton;
        public event System.EventHandler<System.EventArgs> CheckBoxChecked;
        public event System.EventHandler<System.EventArgs> CheckBoxUnchecked;

        public EventAlert()
        {
            LeftButtonHandler = LeftButtonEventHandler;
            RightButtonHandler = RightButtonEventHandler;
            CheckBoxCheckedHandler = CheckBoxCheckedEventHandler;
            CheckBoxUncheckedHandler = CheckBoxUncheckedEventHandler;
        }


        private void LeftButtonEventHandler(object sender, RoutedEventArgs e)
        {
            // The alert is hidden even when no one listens to LeftButton.
            BaseRadioApplication.HideAlert();
            if (LeftButton != null)
            {
                LeftButton(this, new System.EventArgs());
            }
        }


        private void RightButtonEventHandler(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.HideAlert();
            if (RightButton != null)
            {
                RightButton(this, new System.EventArgs());
            }
        }


        private void CheckBoxCheckedEventHandler(object sender, RoutedEventArgs e)
        {
            // An event with no subscriber is skipped, so attaching a listener is optional for
            // every control.
            if (CheckBoxChecked != null)
            {
                CheckBoxChecked(this, new System.EventArgs());
            }
        }


        private void CheckBoxUncheckedEventHandler(object sender, RoutedEventArgs e)
        {
            if (CheckBoxUnchecked != null)
            {
                CheckBoxUnchecked(this, new System.EventArgs());
            }
        }
    }
}
