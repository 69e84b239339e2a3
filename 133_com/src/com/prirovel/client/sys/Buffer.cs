/*
 * Render target contract: render takes a PaintOp in, and toImage gives one back.
 */
namespace com.prirovel.client.sys
{
    public interface Buffer
    {
        void render(PaintOp op);
        PaintOp toImage();
    }
}
