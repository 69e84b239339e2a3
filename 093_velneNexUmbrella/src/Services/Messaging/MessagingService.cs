/*
 * Shows message boxes through the UI dispatcher. The text-only form queues the box and returns at
 * once. The captioned form runs inline on the UI thread, or blocks the caller until the dispatcher
 * has shown the box and returned the user's choice.
 */
using System;
using System.Threading;
using System.Windows;

namespace velneNex.Umbrella.Services.Messaging
{
    public class MessagingService : IMessagingService
    {
        void IMessagingService.Show(string text)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => MessageBox.Show(text));
        }

        MessageBoxResult IMessagingService.Show(string text, string caption, MessageBoxButton buttons)
        {
            // Null text shows as empty, and bare \n breaks become platform newlines.
            string finalText = (text ?? string.Empty).Replace("\n", Environment.NewLine);
            Func<MessageBoxResult> show = () => MessageBox.Show(finalText, caption, buttons);

            if (Deployment.Current.Dispatcher.CheckAccess())
            {
                return show();
            }

            var result = MessageBoxResult.None;
            var ev = new AutoResetEvent(false);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    result = show();
                }
                finally
                {
                    // Set in finally, so the waiting caller is released even if Show throws; the
                    // result then stays None.
                    ev.Set();
                }                
            });

            ev.WaitOne();
            return result;
        }
    }
}
