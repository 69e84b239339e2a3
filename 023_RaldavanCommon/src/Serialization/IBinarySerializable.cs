/*
 * Types that write and read their own binary form for a given schema version, which Read takes by
 * ref.
 */
using System.IO;

namespace Raldavan.Common.Serialization
{
    public interface IBinarySerializable
    {
        void Write(BinaryWriter writer, int schemaVersion);
        void Read(BinaryReader reader, ref int schemaVersion);
    }
}
