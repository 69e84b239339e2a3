// Stand-in for the phone's Windows.ApplicationModel.PackageId (Windows Runtime).
using System;

namespace Windows.ApplicationModel
{
    public sealed class PackageId
    {
        internal PackageId(string name, string productId, Version version)
        {
            Name = name;
            ProductId = productId;
            Version = new PackageVersion
            {
                Major = (ushort)Math.Max(version.Major, 0),
                Minor = (ushort)Math.Max(version.Minor, 0),
                Build = (ushort)Math.Max(version.Build, 0),
                Revision = (ushort)Math.Max(version.Revision, 0),
            };
        }

        public string Name { get; private set; }

        public string ProductId { get; private set; }

        public PackageVersion Version { get; private set; }
    }
}
