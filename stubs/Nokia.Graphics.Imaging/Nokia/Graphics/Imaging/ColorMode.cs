// Replaces the Nokia Imaging SDK's ColorMode (not served): the pixel layout a bitmap is asked for; this replacement keeps every bitmap as Bgra8888.
namespace Nokia.Graphics.Imaging
{
    public enum ColorMode
    {
        Bgra8888,
        Nv12,
        Gray8,
        Ayuv64,
        Rgba16161616
    }
}
