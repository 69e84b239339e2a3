// Stand-in for the phone's Windows.Foundation.Size (Windows Runtime).
namespace Windows.Foundation
{
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }

        public override string ToString()
        {
            return Width + "," + Height;
        }
    }
}
