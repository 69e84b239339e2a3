using System.Globalization;
using System.Resources;

namespace Nokia.Maps.i18n
{
    /// <summary>The app's strings (AppResources.resx).</summary>
    public class AppResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get { return resourceManager ?? (resourceManager = new ResourceManager("Nokia.Maps.i18n.AppResources", typeof(AppResources).Assembly)); }
        }

        public static CultureInfo Culture { get; set; }

        public static string wplegal_notice_text
        {
            get { return ResourceManager.GetString("wplegal_notice_text", Culture); }
        }

        public static string wplegal_notice_text_safety
        {
            get { return ResourceManager.GetString("wplegal_notice_text_safety", Culture); }
        }

        public static string wplegal_improvement_program_notice
        {
            get { return ResourceManager.GetString("wplegal_improvement_program_notice", Culture); }
        }

        public static string wplegal_improvement_program_notice_controls_device
        {
            get { return ResourceManager.GetString("wplegal_improvement_program_notice_controls_device", Culture); }
        }

        public static string wplegal_improvement_program_notice_controls_app
        {
            get { return ResourceManager.GetString("wplegal_improvement_program_notice_controls_app", Culture); }
        }
    }
}
