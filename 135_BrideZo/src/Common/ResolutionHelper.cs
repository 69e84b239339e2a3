using System;
using System.Windows;

namespace BrideZo.Common
{
    /// <summary>
    /// The screen's resolution family, from the content's scale factor (100: WVGA, 160: WXGA, 150: 720p).
    /// </summary>
    public static class ResolutionHelper
    {
        public static Resolutions CurrentResolution
        {
            get
            {
                switch (Application.Current.Host.Content.ScaleFactor)
                {
                    case 100: return Resolutions.WVGA;
                    case 160: return Resolutions.WXGA;
                    case 150: return Resolutions.HD720p;
                    default: throw new InvalidOperationException("Unknown resolution type");
                }
            }
        }
    }
}
