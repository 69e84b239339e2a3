// Stands in for the phone's Microsoft.Xna.Framework.Media.MediaLibrary (Microsoft.Xna.Framework.dll): the
// pictures are the files of one folder on this machine, PHONE_MEDIALIBRARY when set, else
// <LocalApplicationData>/PhoneApps/MediaLibrary/Pictures; a picture's token is its file name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneHostRuntime;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary : IDisposable
    {
        internal static string PicturesFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PHONE_MEDIALIBRARY");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "PhoneApps", "MediaLibrary", "Pictures");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public IEnumerable<Picture> Pictures
        {
            get { return Directory.GetFiles(PicturesFolder).OrderBy(f => f, StringComparer.Ordinal).Select(f => new Picture(f)).ToList(); }
        }

        public Picture GetPictureFromToken(string token)
        {
            string path = Path.Combine(PicturesFolder, Path.GetFileName(token));
            if (!File.Exists(path))
            {
                throw new InvalidOperationException("No picture has the token " + token + ".");
            }
            return new Picture(path);
        }

        public Picture SavePicture(string name, Stream source)
        {
            string path = Path.Combine(PicturesFolder, Path.GetFileName(name));
            using (FileStream target = File.Create(path))
            {
                source.CopyTo(target);
            }
            HostRecords.Add("media", "SavePicture " + Path.GetFileName(name));
            return new Picture(path);
        }

        public void Dispose()
        {
        }
    }
}
