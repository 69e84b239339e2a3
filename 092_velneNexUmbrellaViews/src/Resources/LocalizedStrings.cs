/*
 * Exposes one static MessagingStrings instance through an instance property, so every
 * LocalizedStrings object returns that same object.
 */
namespace velneNex.Umbrella.Views.Resources
{
    public class LocalizedStrings
    {
        private static readonly MessagingStrings _messaging = new MessagingStrings();

        public MessagingStrings Messaging
        {
            get
            {
                return _messaging;
            }
        }
    }
}
