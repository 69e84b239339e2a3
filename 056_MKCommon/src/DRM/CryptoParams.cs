/*
 * Holds the key path, the RSA keys and preallocated AES key and IV buffers that are passed to the
 * DRM parse calls.
 */
using System;

namespace DRM
{
#region helper functions
    public class CryptoParams
    {
        public String mPath;
        public byte[] mRSAPrivKey;
        public byte[] mRSAPubKey;
        public byte[] mAesKey = new byte[DRM.AES_256_KEY_SIZE];
        public byte[] mAesIvKey = new byte[DRM.AES_BLOCK_SIZE];
    };
#endregion
}
