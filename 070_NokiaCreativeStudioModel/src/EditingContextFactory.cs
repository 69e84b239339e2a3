/*
 * Creates an editing context for an image, from either a stream plus a name or a file path, and
 * keeps the most recent one in CurrentContext. Both paths build an ImageInfo and run the same
 * steps in the same order. They load the image data, call LoadDofMask, initialize the master image
 * data, then call LoadColorPopMask. Only then do they wrap the result in an EditingContext.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    public class EditingContextFactory
    {
        public IEditingContext CurrentContext { get; set; }
        public IFileManager Manager { get; set; }

        /// <summary>
        /// CurrentContext is assigned only after the image info is fully loaded. If validation or
        /// any loading step throws, the previous context stays current.
        /// </summary>
        public async Task<IEditingContext> CreateContextAsync(Stream stream, String imageName) 
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (String.IsNullOrEmpty(imageName))
            {
                throw new ArgumentException("imageName can't be null or empty");
            }
            var imageInfo = await CreateImageInfoAsync(stream, imageName);
            CurrentContext = new EditingContext(imageInfo);
            return CurrentContext;
        }

        public async Task<IEditingContext> CreateContextAsync(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentException("image path can't be null or empty");
            }

            var imageInfo = await CreateImageInfoAsync(path);
            CurrentContext = new EditingContext(imageInfo);
            return CurrentContext;
        }

        private async Task<ImageInfo> CreateImageInfoAsync(Stream imageStream, String imageName)
        {
            var imageInfo = new ImageInfo(imageName, imageStream);
            // Rewinds the stream so loading starts from the first byte even if the caller has
            // already read from it. The stream must support seeking, or Seek throws
            // NotSupportedException.
            imageStream.Seek(0, SeekOrigin.Begin);

            await imageInfo.LoadImageDataAsync(imageStream);
            imageInfo.LoadDofMask();
            await imageInfo.InitializeMasterImageData();

            imageInfo.LoadColorPopMask();

            return imageInfo;
        }

        /// <summary>
        /// Same sequence as the stream overload, except that ImageInfo is built from the path and
        /// LoadImageDataAsync gets no stream.
        /// </summary>
        private async Task<ImageInfo> CreateImageInfoAsync(string path)
        {
            var imageInfo = new ImageInfo(path);
            await imageInfo.LoadImageDataAsync();
            imageInfo.LoadDofMask();
            await imageInfo.InitializeMasterImageData();
            imageInfo.LoadColorPopMask();

            return imageInfo;
        }

        public enum MasterFilePolicy
        {
            CreateMasterFileIfDoesntExist,
            DoNotCreateMasterFile
        }
    }
}
