// Stands in for the photo editor's native component: where the flood fill starts (pixels of the picture).
namespace Nokia_CreativeStudio_Utils_Native
{
    public struct FloodingParams
    {
        public int tapped_x;
        public int tapped_y;
    }
}
