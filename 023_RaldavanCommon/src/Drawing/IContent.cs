/*
 * Disposable content that writes itself to, and reads itself from, a stream, and reports its
 * content type.
 */
using System;
using System.IO;

namespace Raldavan.Common.Drawing
{
    public interface IContent : IDisposable
    {
        void WriteToStream(Stream stream);
        void ReadFromStream(Stream stream);
        string ContentType {get;}
    }
}
