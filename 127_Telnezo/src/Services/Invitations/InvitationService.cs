/*
 * Opens the phone's mail or SMS compose screen filled in with the given recipient, subject and
 * body, and leaves it to the user to send or cancel the message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Telnezo.Services.Invitations
{
	public class InvitationService : IInvitationService
	{
		public void InviteByMail(string subject, string message, string email)
		{
			var service = new Microsoft.Phone.Tasks.EmailComposeTask();
			service.To = email;
			service.Subject = subject;
			service.Body = message;
			service.Show();
		}

		public void InviteBySms(string message, string phoneNumber)
		{
			var service = new Microsoft.Phone.Tasks.SmsComposeTask();
			service.To = phoneNumber;
			service.Body = message;
			service.Show();
		}
	}
}
