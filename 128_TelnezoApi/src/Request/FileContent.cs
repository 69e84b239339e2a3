using Telnezo.Api.Model;
using Windows.Storage;

namespace Telnezo.Api.Request
{
    /// <summary>
    /// The body of an upload part: the bytes of the file that the part covers (its offset and content length).
    /// </summary>
    public class FileContent
    {
        public FileContent(StorageFile file, UploadPart part)
        {
            File = file;
            Part = part;
        }

        public StorageFile File { get; private set; }

        public UploadPart Part { get; private set; }
    }
}
