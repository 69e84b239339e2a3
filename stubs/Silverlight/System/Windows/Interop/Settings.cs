// Stands in for the phone's System.Windows.Interop.Settings (Silverlight): the plug-in's debug settings, kept as set.
namespace System.Windows.Interop
{
    public sealed class Settings
    {
        internal Settings() { }

        public bool EnableFrameRateCounter { get; set; }
        public bool EnableCacheVisualization { get; set; }
        public bool EnableRedrawRegions { get; set; }
    }
}
