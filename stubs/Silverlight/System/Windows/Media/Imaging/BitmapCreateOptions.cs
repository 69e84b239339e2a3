// Stands in for the phone's System.Windows.Media.Imaging.BitmapCreateOptions (Silverlight).
using System;

namespace System.Windows.Media.Imaging
{
    [Flags]
    public enum BitmapCreateOptions
    {
        None = 0,
        DelayCreation = 2,
        IgnoreImageCache = 8,
        BackgroundCreation = 16
    }
}
