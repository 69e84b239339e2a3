namespace AlbumUserControlInterface
{
    public struct RGBColor
    {
        public byte R;
        public byte G;
        public byte B;
    }
}
