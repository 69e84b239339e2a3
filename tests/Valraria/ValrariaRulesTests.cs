using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Phone.Shell;
using PhoneHost;
using Valraria.Client.Helpers;
using Valraria.InfraStructure.Utilities;
using Valraria.ViewModel;
using Xunit;
using static Tests.Valraria.ValrariaApp;
using ViewModelLocator = global::Valraria.ViewModel.ViewModelLocator;

namespace Tests.Valraria
{
    /// <summary>The rules the video app's jobs rest on: OAuth signing, the feed's paging, tombstoning.</summary>
    [Collection("PhoneHost")]
    public class ValrariaRulesTests
    {
        [Fact]
        public void OAuthSignature_IsTheHmacSha1OfTheSortedEscapedRequest()
        {
            // The worked example of the OAuth 1.0 specification (appendix A.5).
            var parameters = new Dictionary<string, string>
            {
                { "oauth_consumer_key", "dpf43f3p2l4k3l03" }, { "oauth_token", "nnch734d00sl2jdk" },
                { "oauth_signature_method", "HMAC-SHA1" }, { "oauth_timestamp", "1191242096" },
                { "oauth_nonce", "kllo9940pd9333jh" }, { "oauth_version", "1.0" },
                { "size", "original" }, { "file", "vacation.jpg" },
            };
            Assert.Equal("tR3+Ty81lMeYAr/Fid0kMTYa/WM=", OAuthSigner.Signature("GET", "http://photos.example.net/photos", parameters, "kd94hf93k423kf44", "pfkkdhi9sl3r4s00"));
            Assert.Equal("a%20b%2A%21%27%28%29~", OAuthSigner.Escape("a b*!'()~"));
        }

        [Fact]
        public void FeedPaging_AsksForTheNextPageOnce_UntilItIsIn()
        {
            Host host = SignIn();
            var feed = ViewModelLocator.MainStatic.SubscriptionsWithPaging;
            int asked = Server.Requests.Count(r => r == "valraria.videos.getSubscriptions");

            feed.GetNextPage();
            feed.GetNextPage();
            Assert.True(feed.IsFeching);
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); feed.IsFeching && DateTime.UtcNow < end; Thread.Sleep(50))
                host.Execute("show");

            Assert.False(feed.IsFeching);
            Assert.Equal(asked + 1, Server.Requests.Count(r => r == "valraria.videos.getSubscriptions"));
            Assert.Equal(2, ((ICollection)feed.OriginalCollection).Count);
        }

        [Fact]
        public void Tombstoning_SavesThePagesModels_AndRestoresThemOnActivation()
        {
            Host host = SignIn();
            host.Execute("appbar search");
            Until(host, "\"Ridge Walk\"", "text searchTextBox mountain\\n");

            PhoneApplicationService.Current.Deactivate(DeactivationReason.ApplicationAction);
            ViewModelLocator.Cleanup();
            PhoneApplicationService.Current.Activate(false);

            Assert.Equal("mountain", ViewModelLocator.SearchStatic.SearchText);
        }

        [Fact]
        public void CategoryReply_ThatCannotBeRead_IsReportedAsAFailedRequest()
        {
            Host host = Start();
            Until(host, "StaffPickButton (Button) content=\"Harbour at Dawn\"");
            typeof(RequestBase).GetField("_nextNetworkWarning", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTimeOffset.MinValue);
            var category = new CategoryDetailsViewModel { SyncCount = 1 };

            // The reply broken off in the middle of its list.
            typeof(CategoryDetailsViewModel).GetMethod("HandleResponse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(category, new object[]
            {
                "{\"stat\":\"ok\",\"videos\":{\"total\":\"1\",\"video\":[{\"id\":\"2001\",\"title\":\"Harb",
                new RequestInfo(RequestInfo.RequestType.CategoriesRelatedVideos, Server.Address + "rest/v2"),
            });

            Assert.Contains("[messagebox] No data connection: Check your data connection and try again.", host.Execute("show"));
            Assert.Equal(0, category.SyncCount);
        }
    }
}
