/*
 * Holds shared constants: one settings key name and an enum of internal glance app ids; the
 * private constructor blocks instances.
 */
using System.Windows;

namespace Nokia.StandbySettings
{
    public class Common
    {
        private Common()
        { }

        public const string SETTING_GLANCE_ACTIVE_MODE = "GlanceActiveMode";

        public enum InternalGlanceAppId
        {
            None = -1,
            LockInfo = 0,
            MyText = 10000
        };
    }
}
