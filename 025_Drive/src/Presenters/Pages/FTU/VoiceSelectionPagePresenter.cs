using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces.FTU;

namespace Drive.Presenters.Pages.FTU
{
    /// <summary>
    /// Lists the voices that can be downloaded; the one tapped is the first run's choice.
    /// </summary>
    public class VoiceSelectionPagePresenter : ApplicationPagePresenter
    {
        public override void Setup(IPage page)
        {
            var selectionPage = (IVoiceSelectionPage)page;
            foreach (var voice in ApplicationContext.Services.Voice.NotInstalledVoices)
            {
                int id = voice.ID;
                var item = new NotInstalledVoiceItem { Id = id, Name = voice.LocalizedLanguage, Title = voice.LocalizedLanguage, SubTitle = voice.Gender.ToString() };
                item.Click += (s, e) =>
                {
                    ApplicationModel.Instance.FTUSelectedVoice = id;
                    NavigationHelper.PopBack();
                };
                selectionPage.AddItemToVoiceList(item);
            }
        }
    }
}
