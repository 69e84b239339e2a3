/*
 * One display surface: its root PaintOp, id, size and frame counts. configure takes flags and a
 * new root and returns an int, where Screen_Fields names 0 as changed and negative values as
 * failures.
 */
namespace com.prirovel.client.sys
{
    public interface Screen
    {
        PaintOp Root { set; }
        int ScreenId { get; }
        int configure(int flags, PaintOp newRoot);
        int getWidth();
        int getHeight();
        void setSize(int newWidth, int newHeight, bool post);
        void frames(out int completed, out int started);
    }

    public struct Screen_Fields
    {
        /// <summary>
        /// Orientation values (1 to 3) and mode values (4 and 8) use separate bits, so a single
        /// flag word can hold both: PORTRAIT | MODE_FULL = 10.
        /// </summary>
        public const int LANDSCAPE = 1;
        public const int PORTRAIT = 2;
        public const int AUTO_ORIENTATION = 3;
        public const int MODE_NORMAL = 4;
        public const int MODE_FULL = 8;
        public const int CONFIG_CHANGED = 0;
        public const int CONFIG_NOT_IMPLEMENTED = -1;
        public const int ORIENTATION_NOT_IMPLEMENTED = -2;
        public const int MODE_NOT_IMPLEMENTED = -3;
        public const int CONFIG_ERROR_UNKNOWN = -4;
    }
}
