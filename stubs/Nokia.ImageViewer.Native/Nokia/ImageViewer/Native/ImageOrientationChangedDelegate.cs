// Stands in for the phone's native image viewer component: the callback told the image's position, rotation and scale.
namespace Nokia.ImageViewer.Native
{
    public delegate void ImageOrientationChangedDelegate(float posx, float posy, float rot, float scale);
}
