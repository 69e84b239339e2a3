/*
 * Opens the SMS compose screen prefilled with an optional body and recipient; either one stays
 * null when omitted.
 */
using Microsoft.Phone.Tasks;
using velneNex.Umbrella.Phone.Utilities.Tasks.SMS;

namespace velneNex.Umbrella.Phone.Utilities.Phone.Tasks.SMS
{
	public class SmsService : ISmsService
	{
		public void Send(string body = null, string to = null)
		{
			var messageTask = new SmsComposeTask
			{
				Body = body,
				To = to,

			};

			messageTask.Show();
		}
	}
}
