/*
 * Contract for showing a message, optionally with OK and Cancel, that returns a Boolean.
 */
namespace Telnezo.Common.ServicesDefinition.UIMessages
{
    public interface IUIMessagesService
    {
        bool ShowMessage(string body, string title, bool showOkCancel = false);
    }
}
