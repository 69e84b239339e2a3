/*
 * Contract for image decoders that report by name, check whether they can decode a file or stream,
 * and produce a BitmapSource.
 */
using System.Windows.Media.Imaging;
using System.IO;

namespace velneNex.Umbrella.Views.Behaviors
{
    public interface IImageDecoder
    {
        string Name { get; }

        bool CanDecode(string fileName, Stream stream = null);

        BitmapSource Decode(string fileName, Stream stream, BitmapCreateOptions createOptions);
    }
}
