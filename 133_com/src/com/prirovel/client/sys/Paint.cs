/*
 * Image decoding, image and font creation, and bulk access to Var values; decode reports through
 * DecodeCb instead of returning.
 */
namespace com.prirovel.client.sys
{
    public interface Paint
    {
        void decode(byte[] bytes, int offset, int length, int w, int h, DecodeCb callback);
        ImageOp image(byte[] bytes, int offset, int length, int x, int y);
        SysFont font(string name, int color, int size, int style);
        void setvars(Var[] vars, object[] vals);
        void getvars(Var[] vars, int[] vals);
    }

    public struct Paint_Fields
    {
        /// <summary>
        /// BOLD and ITALIC are separate bits, so a style of 3 means both.
        /// </summary>
        public const int PLAIN = 0;
        public const int BOLD = 1;
        public const int ITALIC = 2;
    }
}
