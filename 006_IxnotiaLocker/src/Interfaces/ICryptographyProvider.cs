/*
 * Contract for a keyed hex digest of a stream, and AES byte encryption.
 */
using System.IO;

namespace Ixnotia.Locker.Interfaces
{
    public interface ICryptographyProvider
    {
        string GetHexDigest(Stream value, string key);
        byte[] AesDecrypt(byte[] encrypted);
        byte[] AesEncrypt(byte[] input);
    }
}
