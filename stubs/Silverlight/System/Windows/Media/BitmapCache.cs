// Stands in for the phone's System.Windows.Media.BitmapCache (Silverlight).
namespace System.Windows.Media
{
    public sealed class BitmapCache : CacheMode
    {
        public BitmapCache() { RenderAtScale = 1.0; }

        public double RenderAtScale { get; set; }
    }
}
