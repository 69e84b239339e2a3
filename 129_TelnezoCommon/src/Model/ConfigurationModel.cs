/*
 * Plain settings holder with flags for saving to the camera roll, the two sharing options and push
 * notifications.
 */
namespace Telnezo.Common.Model
{
    public class ConfigurationModel
    {
        public bool SaveToCameraRoll { get; set; }
        public bool ShareToFacebook { get; set; }
        public bool ShareToTwitter { get; set; }
        public bool IsPushNotificationsEnabled { get; set; }
    }
}
