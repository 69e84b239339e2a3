/*
 * Encoding and hashing helpers over ByteSegment. crc32 takes the running value, so a checksum can
 * continue across several slices.
 */
namespace com.prirovel.client.sys
{
    public interface Util
    {
        ByteSegment base32encode(ByteSegment bytes);
        ByteSegment base32decode(ByteSegment bytes);
        ByteSegment base64decode(ByteSegment bytes);
        ByteSegment base64encode(ByteSegment bytes);
        uint crc32(uint crc, byte[] bytes, int offset, int length);
        ByteSegment sha1(ByteSegment bytes);
        ByteSegment md5(ByteSegment bytes);
    }
}
