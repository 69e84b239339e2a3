/*
 * Opens the email compose screen prefilled with any of subject, body, To and Cc; each omitted
 * argument stays null.
 */
using Microsoft.Phone.Tasks;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Email
{
	public class EmailService : IEmailService
	{
		public void Send(string subject = null, string body = null, string to = null, string cc = null)
		{
			var emailComposeTask = new EmailComposeTask
			{
				To = to,
				Subject = subject,
				Body = body,
				Cc = cc
			};
 
			emailComposeTask.Show();
		}
	}
}
