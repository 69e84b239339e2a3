// Stands in for the phone's Microsoft.Xna.Framework.Media.Picture (Microsoft.Xna.Framework.dll): a picture
// file in the host's media library folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Picture : IDisposable
    {
        internal Picture(string path)
        {
            FilePath = path;
        }

        internal string FilePath { get; private set; }

        public string Name
        {
            get { return Path.GetFileName(FilePath); }
        }

        public Stream GetImage()
        {
            return File.OpenRead(FilePath);
        }

        public void Dispose()
        {
        }
    }
}
