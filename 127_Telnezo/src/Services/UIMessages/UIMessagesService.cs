/*
 * Shows a modal MessageBox with either OK or OK/Cancel buttons and reports whether the user chose
 * OK.
 */
using System.Windows;
using Telnezo.Common.ServicesDefinition.UIMessages;

namespace Telnezo.Services.UIMessages
{
    internal class UIMessagesService : IUIMessagesService
    {
        public bool ShowMessage(string body, string title, bool showOkCancel = false)
        {
            MessageBoxButton buttons = MessageBoxButton.OK;

            if (showOkCancel)
            {
                buttons = MessageBoxButton.OKCancel;
            }

            MessageBoxResult result = MessageBox.Show(body, title, buttons);

            // Cancel, or closing the box any other way, returns false.
            if (result == MessageBoxResult.OK)
            {
                return true;
            }

            return false;
        }
    }
}
