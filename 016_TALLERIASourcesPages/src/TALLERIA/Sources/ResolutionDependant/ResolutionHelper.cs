namespace TALLERIA.Sources.ResolutionDependant
{
    using System.Windows;

    public static class ResolutionHelper
    {
        /// <summary>The screen's resolution, from the content's scale factor (100, 160 or 150).</summary>
        public static Resolutions CurrentResolution
        {
            get
            {
                switch (Application.Current.Host.Content.ScaleFactor)
                {
                    case 160: return Resolutions.WXGA;
                    case 150: return Resolutions.HD720p;
                    default: return Resolutions.WVGA;
                }
            }
        }
    }
}
