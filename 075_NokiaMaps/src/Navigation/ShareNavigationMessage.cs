/*
 * Serializable navigation message carrying what to share: a title, a URL, a message and an
 * alternative message.
 */
using System.Runtime.Serialization;

namespace Nokia.Maps.Navigation
{
    [DataContract(Name = "ShareNavigationMessage")]
    public class ShareNavigationMessage : NavigationMessage
    {
        public ShareNavigationMessage()
            : base(NavigationMessageType.Share)
        {
        }
        /// <summary>
        /// Takes the message type from the caller, so the same shape serves other
        /// NavigationMessageType values. The parameterless form always uses Share, and the title
        /// defaults to an empty string.
        /// </summary>
        public ShareNavigationMessage(string url, string message, string altMessage, Navigation.NavigationMessageType type, string title = "")
            :base(type)
        {
            Url = url;
            Title = title;
            Message = message;
            AlternativeMessage = altMessage;
        }
        [DataMember(Name = "sharetitle")]
        public string Title { get; set; }

        [DataMember(Name = "shareurl")]
        public string Url { get; set; }

        [DataMember(Name = "sharemessage")]
        public string Message { get; set; }

        [DataMember(Name = "sharealtmessage")]
        public string AlternativeMessage { get; set; }
    }
}
