using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;

using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// An image of the app package (a vignette or a table), decoded once and given at the size asked for.
    /// </summary>
    public class LookupImage : IDisposable
    {
        private readonly string _path;
        private byte[] _file;

        public LookupImage(string path)
        {
            _path = path;
        }

        public async Task<IImageProvider> GetAsync(Size size)
        {
            var bitmap = new Bitmap(size, ColorMode.Bgra8888);
            using (var source = new BufferImageSource(ReadFile().AsBuffer()))
            {
                await source.GetBitmapAsync(bitmap, OutputOption.Stretch).AsTask().ConfigureAwait(false);
            }
            return new BitmapImageSource(bitmap);
        }

        /// <summary>
        /// The file's bytes, read from the app package once.
        /// </summary>
        protected byte[] ReadFile()
        {
            if (_file == null)
            {
                var resource = System.Windows.Application.GetResourceStream(new Uri(_path.Replace('\\', '/'), UriKind.Relative));
                if (resource == null)
                {
                    throw new FileNotFoundException("The app package has no " + _path);
                }
                using (var stream = new MemoryStream())
                {
                    resource.Stream.CopyTo(stream);
                    resource.Stream.Dispose();
                    _file = stream.ToArray();
                }
            }
            return _file;
        }

        public void Dispose()
        {
            _file = null;
        }
    }
}
