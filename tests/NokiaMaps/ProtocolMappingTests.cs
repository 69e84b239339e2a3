using System;
using Nokia.Maps.Navigation;
using Nokia.Maps.Navigation.Mapper;
using Nokia.Maps.Services;
using Nokia.Maps.UIProcess;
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
