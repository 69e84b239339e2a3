// 019: the care app's content providers: a video feed's links, and which social services the care server offers.
using System;
using System.Globalization;
using System.Windows;
using CareUI.ContentProvider.Models;
using CareUI.ContentProvider.Providers;
using CareUI.ContentProvider.Providers.Interfaces;

namespace LibrariesExample
{
    internal static class Care
    {
        public static int Run(string[] args)
        {
            using (var factory = new WebClientFactory())
            {
                if (args[0] == "feed")
                {
                    var items = new YoutubeFeedlinksProvider(factory).GetFeedlinks(args[1]).Result;
                    if (items == null)
                    {
                        Console.WriteLine("No feed could be read from " + args[1]);
                        return 1;
                    }
                    foreach (FeedlinkItem item in items)
                        Console.WriteLine(item.Title + " | " + item.Url + " | " + item.ImageSource);
                    return 0;
                }
                // The app names its servers in its resources, as App.xaml does.
                new Application().Resources.Add("Social_server", args[1]);
                var provider = new SocialServiceAvailabilityProvider(new ServerSettingsProvider(), new UserCulture(), factory);
                foreach (SocialService service in Enum.GetValues(typeof(SocialService)))
                    Console.WriteLine(service + ": " + (provider.GetServiceAvailability(service).Result ? "offered" : "hidden"));
                return 0;
            }
        }

        /// <summary>The user's region and language, as the app reads them from the phone.</summary>
        private sealed class UserCulture : IApplicationCulture
        {
            public string Territory { get { return Region.TwoLetterISORegionName; } }
            public string Language { get { return UICulture.TwoLetterISOLanguageName; } }
            public CultureInfo UICulture { get { return CultureInfo.CurrentUICulture; } }
            public CultureInfo Culture { get { return CultureInfo.CurrentCulture; } }
            public RegionInfo Region { get { return new RegionInfo(CultureInfo.CurrentCulture.Name == "" ? "en-US" : CultureInfo.CurrentCulture.Name); } }
        }
    }
}
