// Stand-in for the phone's Windows Runtime streams: a stream of this stand-in that a .NET Stream holds.
using System.IO;

namespace Windows.Storage.Streams
{
    internal interface IStreamBacked
    {
        Stream Stream { get; }
    }
}
