/*
 * Shows the share-link sheet for a URL, title and message; a null or relative articleUrl makes the
 * Uri constructor throw before anything is shown.
 */
using System;
using Microsoft.Phone.Tasks;

namespace velneNex.Umbrella.Phone.Utilities.Phone.Tasks.Share
{
	public class ShareService : IShareService
	{
		public void ShareLink(string articleUrl, string title, string message)
		{
			var shareLinkTask = new ShareLinkTask()
			{
				LinkUri = new Uri(articleUrl),
				Message = message,
				Title = title
			};
			shareLinkTask.Show();
		}
	}
}
