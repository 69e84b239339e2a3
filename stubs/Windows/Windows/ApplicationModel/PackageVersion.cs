// Stand-in for the phone's Windows.ApplicationModel.PackageVersion (Windows Runtime).
namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }
}
