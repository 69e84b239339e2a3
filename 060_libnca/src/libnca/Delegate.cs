/*
 * Declares three event-handler signatures pairing the sender with status, notification or
 * notification-state event arguments.
 */
using System;

namespace libnca
{
    public delegate void StatusChangeHandler(Object sender, NCAStatusEventArgs e);
    public delegate void NotificationHandler(Object sender, NCANotificationHandlerEventArgs e);
    public delegate void NotificationStateChangeHandler(Object sender, NCANotificationStateChangeEventArgs e);
}
