/*
 * Holds page URL constants, but every public constant equals viewFolder ("/View"), so all seven
 * resolve to the same path and differ only in name.
 */
namespace Valraria.Constants
{
    public sealed class PageUrlConstants
    {
        private const string viewFolder = "/View";

        public const string VideoPageUrl = viewFolder;

        public const string AudioPageUrl = viewFolder;

        public const string ValrariaPlusPageUrl = viewFolder;

        public const string UploadContentPageUrl = viewFolder;

        public const string SocialMediaPageUrl = viewFolder;

        public const string LoginPageUrl = viewFolder;

        public const string SettingsPageUrl = viewFolder;
    }

}
