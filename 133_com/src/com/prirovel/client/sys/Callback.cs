/*
 * A generic argument-array callback, and one that receives a decoded image with its width and
 * height.
 */
namespace com.prirovel.client.sys
{
    public interface Callback
    {
        void call(object[] args);
    }

    public interface DecodeCb
    {
        void onDecode(PaintOp img, int width, int height);
    }
}
