using System;
using Nokia.Maps.Navigation;
using Nokia.Maps.Navigation.Mapper;
using Nokia.Maps.Services;
using Nokia.Maps.UIProcess;
using PhoneHost;
using Xunit;

namespace Tests.NokiaMaps
{
    /// <summary>The rules that a launch's mapping rests on: protocol versions, and the terms before any page.</summary>
    [Collection("PhoneHost")]
    public class ProtocolMappingTests
    {
        [Fact]
        public void ProtocolOfANewerVersion_OpensTheMap_MarkedUnsupported()
        {
            SettingsService.Current.ApplicationSettings.FTUAccepted = true;
            SettingsService.Current.ApplicationSettings.LastFTUVersion = FirstTimeUsagePage.Version;
            Uri page = new NokiaUriMapper().MapUri(new Uri("/Protocol?encodedLaunchUri=explore-maps%3A%2F%2Fv3.0%2Fshow%2Fmap%2F%3Flatlon%3D1%2C2", UriKind.Relative));
            Assert.Equal(Main.PageUrl, page.OriginalString);
            Assert.True(NokiaUriMapper.UnsupportedProtocolVersion);
        }

        [Fact]
        public void PlacesLinkOfVersion1_WithAPlaceLinkWithoutQuery_OpensThePlace()
        {
            SettingsService.Current.ApplicationSettings.FTUAccepted = true;
            SettingsService.Current.ApplicationSettings.LastFTUVersion = FirstTimeUsagePage.Version;
            new Host().Start("075_NokiaMaps", "/Map"); // the link is signed with the app's resources
            Uri page = new NokiaUriMapper().MapUri(new Uri("/Protocol?encodedLaunchUri=places%3A%2F%2Fv1.0%2F%3FplaceHref%3Dhttp%253A%252F%252Fplaces.example%252Fplaces%252Fabc", UriKind.Relative));
            Assert.StartsWith("/PlaceDetails?placeHref=", page.OriginalString);
            Assert.StartsWith("http://places.example/places/abc?app_id=", page.ParseQueryString()["placeHref"]);
        }

        [Fact]
        public void PlacesDetailsLinkOfVersion22_OpensThePlace()
        {
            SettingsService.Current.ApplicationSettings.FTUAccepted = true;
            SettingsService.Current.ApplicationSettings.LastFTUVersion = FirstTimeUsagePage.Version;
            Uri page = new NokiaUriMapper().MapUri(new Uri("/Protocol?encodedLaunchUri=places%3A%2F%2Fv2.2%2Fshow%2Fdetails%2F%3FbuildingId%3Db1%26spaceId%3Ds1", UriKind.Relative));
            Assert.Equal("/PlaceDetails?placeBid=b1&placeSid=s1", page.OriginalString);
        }

        [Fact]
        public void TermsOfAnOlderVersion_AreShownAgain_BeforeThePage()
        {
            NavigationMessage.Current = null;
            SettingsService.Current.ApplicationSettings.FTUAccepted = true;
            SettingsService.Current.ApplicationSettings.LastFTUVersion = FirstTimeUsagePage.Version - 1;
            try
            {
                Uri page = new NokiaUriMapper().MapUri(new Uri("/Map?latlon=60.1,24.9", UriKind.Relative));
                Assert.Equal(FirstTimeUsagePage.PageUrl, page.OriginalString);
                Assert.Equal(Main.PageUrl, ((Uri)NavigationMessage.Current.MessageData).OriginalString);
            }
            finally
            {
                SettingsService.Current.ApplicationSettings.LastFTUVersion = FirstTimeUsagePage.Version;
                NavigationMessage.Current = null;
            }
        }
    }
}
