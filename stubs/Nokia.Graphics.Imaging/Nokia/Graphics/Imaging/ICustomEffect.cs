// Replaces the Nokia Imaging SDK's custom effect interface (not served): work of the app's own (or a native component's)
// on the pixels, BGRA rows of the given width, from the source's into the target's.
namespace Nokia.Graphics.Imaging
{
    public interface ICustomEffect
    {
        void Process(byte[] source, byte[] target, int width, int height);
    }
}
