// Stand-in for the phone's native Nokia.Beamer.Native.RT.ImageRotation: how far the frames are turned before upload.
namespace Nokia.Beamer.Native.RT
{
    public enum ImageRotation
    {
        TWOHUNDREDANDSEVENTY
    }
}
