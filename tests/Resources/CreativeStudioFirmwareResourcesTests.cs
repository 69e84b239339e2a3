using System.Globalization;
using Xunit;

namespace Tests.Resources
{
    public class CreativeStudioFirmwareResourcesTests
    {
        // A manifest name other than the one each ResourceManager asks for makes these reads throw.
        [Fact]
        public void CreativeStudioResources_ReadFromEmbeddedResx()
        {
            Assert.Equal("Save", Nokia.CreativeStudio.L10n.Resx.AppResources.NLNokiaCreativeStudioSaveText);
            Assert.Equal("en-US", CultureInfo.GetCultureInfo(Nokia.CreativeStudio.L10n.Resx.AppResources.ResourceLanguage).Name);
        }

        [Fact]
        public void FirmwareUpdateNotifierResources_ReadFromBothEmbeddedResx()
        {
            Assert.Equal("SIM card replaced", FirmwareUpdateNotifier.Resources.AppResources.NwwpNetworkNewSIMCardToastReplaceTextText);
            Assert.Contains("{0}", global::Regulatory.Resources.AppResources.NwwpAdditionalInfoWeCareDialogText);
        }
    }
}
