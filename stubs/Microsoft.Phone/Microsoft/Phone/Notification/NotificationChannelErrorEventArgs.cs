// Stands in for the phone's Microsoft.Phone.Notification.NotificationChannelErrorEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Notification
{
    public class NotificationChannelErrorEventArgs : EventArgs
    {
        public NotificationChannelErrorEventArgs(ChannelErrorType errorType, string message, int errorCode, int errorAdditionalData)
        {
            ErrorType = errorType;
            Message = message;
            ErrorCode = errorCode;
            ErrorAdditionalData = errorAdditionalData;
        }

        public ChannelErrorType ErrorType { get; private set; }

        public string Message { get; private set; }

        public int ErrorCode { get; private set; }

        public int ErrorAdditionalData { get; private set; }
    }
}
