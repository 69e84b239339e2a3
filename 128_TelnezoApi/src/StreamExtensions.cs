using System.IO;
using System.IO.IsolatedStorage;
using System.Text;

namespace Telnezo.Api
{
    /// <summary>Reading a response's body as text, and copying a stored file's stream into memory.</summary>
    public static class StreamExtensions
    {
        public static string GetStringContent(this Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static Stream Clone(this IsolatedStorageFileStream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            return copy;
        }
    }
}
