using System;
using Microsoft.Phone.Tasks;
using Telnezo.Api;
using Telnezo.Common.ServicesDefinition.SystemInteraction;

namespace Telnezo.Services.SystemInteraction
{
    /// <summary>The phone's browser, mail and share tasks; a movie is shared as its link on the video service.</summary>
    public class SystemInteractionService : ISystemInteractionService
    {
        public void LaunchUri(string url)
        {
            new WebBrowserTask { Uri = new Uri(url, UriKind.Absolute) }.Show();
        }

        public void LaunchMail(string to)
        {
            new EmailComposeTask { To = to }.Show();
        }

        public void ShareVideoUrl(string movieID)
        {
            new ShareLinkTask { Title = "Telnezo", LinkUri = new Uri(new Uri(TelnezoQuery.TelnezoServices), "movie?id=" + Uri.EscapeDataString(movieID)) }.Show();
        }
    }
}
