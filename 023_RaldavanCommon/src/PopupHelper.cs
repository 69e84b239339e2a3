/*
 * Wraps a Popup so callers can show a control in it and close it, with Closing raised before a
 * close through ClosePopup and Closed forwarded from the popup's own event. The constructor must
 * run first, since it hooks the popup's Closed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Raldavan.Common
{
    public class PopupHelper
    {
        private Popup popup;
        public Popup Popup
        {
            get { return popup; }
        }

        public PopupHelper(Popup popup)
        {
            this.popup = popup;

            popup.Closed -= popup_Closed;
            popup.Closed += popup_Closed;
        }

        public PopupHelper()
            : this(new Popup())
        { }

        public void ShowPopup(Control child)
        {
            popup.Child = child;
            popup.VerticalOffset = 0;
            // A NaN height means the child has no explicit height, so it is stretched to the host
            // content's current height.
            if (double.IsNaN(child.Height))
            {
                child.Height = Application.Current.Host.Content.ActualHeight;
            }
            popup.IsOpen = true;
        }

        public static PopupHelper ShowPopup(Popup popup)
        {
            var helper = new PopupHelper(popup);
            // The cast throws if the popup's existing child is not a Control.
            helper.ShowPopup((Control)popup.Child);
            return helper;
        }

        public void ClosePopup()
        {
            // Closing is raised only while the popup is open, so repeated calls do nothing.
            if (popup.IsOpen)
            {
                if (Closing != null)
                {
                    Closing(this, EventArgs.Empty);
                }
                popup.IsOpen = false;
            }
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            // Subscribers receive this helper, not the popup, as sender.
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        public bool IsOpen
        {
            get { return popup.IsOpen; }
        }
        public event EventHandler Closing;
        public event EventHandler Closed;
    }
}
