/*
 * Lets a caller read ahead and then return. The scope records the reader's position when it is
 * created and seeks back to it on Dispose, so reads inside a using block are undone.
 */
using System;

namespace Umbrella.Web.Serialization.Json
{
    public static class JsonReaderExtensions
    {
        public static RollbackPositionScope WithPositionRollbackScope(this JsonReader reader)
        {
            return new RollbackPositionScope(reader);
        }
    }

    public class RollbackPositionScope : IDisposable
    {
        private JsonReaderPosition _position;
        private JsonReader _reader;

        public RollbackPositionScope(JsonReader reader)
        {
            _position = reader.Position;
            _reader = reader;
        }

        public void Dispose()
        {
            _reader.Seek(_position);
        }
    }
}
