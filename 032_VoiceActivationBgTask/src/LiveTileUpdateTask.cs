/*
 * Sets the app's tile title from a background run to one of three resource strings. AppTileString3
 * is the default. When VoiceActivationUtilities.IsVoiceActivationSupported passes,
 * ModelController.Instance.IsActive selects AppTileString1 if true and AppTileString2 if false.
 * The chosen title is wrapped in a small notification XML and passed to PRTUtilities.UpdateTile
 * together with the app id in braces.
 */
namespace VoiceActivationBgTask
{
    using Windows.ApplicationModel;
    using Windows.ApplicationModel.Background;
    using Windows.ApplicationModel.Resources;
    using Windows.ApplicationModel.Store;
    using VoiceActivationRuntime;
    using Windows.UI.Notifications;
    using Windows.Data.Xml.Dom;

    public sealed class LiveTileUpdateTask : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            ModelController.Initialize();

            if (ETWLogger.Instance != null)
            {
                ETWLogger.Instance.LogInfo("VoiceActivationBgTask");
            }

            string tileStr = StringResources.GetString("AppTileString3");

            if (VoiceActivationUtilities.IsVoiceActivationSupported())
            {
                if (ModelController.Instance.IsActive)
                {
                    if (ETWLogger.Instance != null)
                    {
                        ETWLogger.Instance.LogInfo("Model active");
                    }
                    tileStr = StringResources.GetString("AppTileString1");
                }
                else
                {
                    if (ETWLogger.Instance != null)
                    {
                        ETWLogger.Instance.LogInfo("Model not active");
                    }
                    tileStr = StringResources.GetString("AppTileString2");
                }
            }
            // The tile is updated on every run, including when voice activation is unsupported.
            PRTUtilities.UpdateTile(GetAppGuid(), GetTileXml(tileStr));
        }

        private string GetAppGuid()
        {
            // Guid.ToString() gives the hyphenated form without braces, so this returns a string
            // shaped like "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}".
            return "{" + CurrentApp.AppId.ToString() + "}";
        }

        private string GetTileXml(string title)
        {
            // The title becomes the text of wp:Title inside wp:Tile, under the WPNotification
            // namespace prefix.
            string tileXmlString = "<?xml version=\"1.0\"?>" + "<wp:Notification xmlns:wp=\"WPNotification\">"
                + "<wp:Tile>"
                + "<wp:Title>"
                + title
                + "</wp:Title>"
                + "</wp:Tile>"
                + "</wp:Notification>";
            return tileXmlString;
        }
    }
}
