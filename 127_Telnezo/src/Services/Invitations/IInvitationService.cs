using System.Windows.Controls;

namespace Telnezo.Services.Invitations
{
    /// <summary>
    /// Invitations sent to contacts who are not yet users, by text message or by mail.
    /// </summary>
    public interface IInvitationService
    {
        /// <summary>
        /// Sends an invitation by SMS
        /// </summary>
        /// <param name="message">SMS body content</param>
        /// <param name="phoneNumber">Phone number which we wish to send the message to.</param>
        void InviteBySms( string message, string phoneNumber );

        /// <summary>
        /// Sends an invitation by email
        /// </summary>
        /// <param name="subject">Email subject</param>
        /// <param name="message">Email body content</param>
        /// <param name="email">Email address of the contact</param>
        void InviteByMail( string subject, string message, string email );
    }
}
