/*
 * Encrypts or decrypts a slice of a caller's buffer in place with AES, under a key and IV fixed at
 * construction. Encrypt copies the slice out, runs it through a CryptoStream and writes back only
 * as many bytes as went in. For a slice that is a whole number of blocks, Decrypt first chains two
 * extra cipher blocks onto a copy so decryption can complete, then copies the first aSz plain
 * bytes back. Failures are logged and returned as result codes.
 */
using System;
using System.Security.Cryptography;
using ElvaZo;
using System.IO;

namespace DRM
{
    public class AES
    {
        byte[] mKey;
        byte[] mIV;

        /// <summary>
        /// The key and IV are copied, so later changes to the caller's arrays do not affect this
        /// instance.
        /// </summary>
        public AES(byte[] aKey, byte[] aIV)
        {
            mKey = new byte[aKey.Length];
            Array.Copy(aKey, mKey, aKey.Length);
            mIV = new byte[aIV.Length];
            Array.Copy(aIV, mIV, aIV.Length);
        }

        static byte[] mPadd = {
                               16, 16, 16, 16,  16, 16, 16, 16,
                               16, 16, 16, 16,  16, 16, 16, 16,
                              };

        /// <summary>
        /// The padded cipher output is longer than the input, and only the first aSz bytes are
        /// written back. For aSz = 32 the encryptor yields 48 bytes and the last 16 are dropped.
        /// </summary>
        public int Encrypt(byte[] aData, uint aIdx, uint aSz)
        {
            int lRes = MKResult.MK_S_OK;
            try
            {
                byte[] Data = new byte[aSz];
                Array.Copy(aData, (int)aIdx, Data, 0, (int)aSz);
                byte[] EncData = _AES_Encrypt(mKey, mIV, Data);
                Array.Copy(EncData, 0, aData, (int)aIdx, (int)aSz);
            }
            catch (Exception e)
            {
                Log.MK_LOGERR("_AES_Encrypt failed: {0}", e.Message);
                return MKResult.MK_E_FAIL;
            }
            return lRes;
        }


        byte[] _AES_Encrypt(byte[] aKey, byte[] aIV, byte[] aData)
        {
            byte[] lEncrypted = null;
            Aes lAes = new AesManaged();
            lAes.Key = aKey;
            lAes.IV = aIV ;

            MemoryStream lMs = new MemoryStream();
            CryptoStream lCryptoStream = new CryptoStream(lMs, lAes.CreateEncryptor(), CryptoStreamMode.Write);
            lCryptoStream.Write(aData, 0, aData.Length);
            lCryptoStream.FlushFinalBlock();

            lEncrypted = lMs.GetBuffer();
            byte[] lData = new byte[lEncrypted.Length];
            Array.Copy(lEncrypted, lData, lEncrypted.Length);

            return lData;
        }

        byte[] _AES_Decrypt(byte[] aKey, byte[] aIV, byte[] aEnc)
        {
            byte[] lDecrypted = new byte[aEnc.Length];

            Aes lAes = new AesManaged();
            lAes.Key = aKey;
            lAes.IV = aIV;

            MemoryStream lMs = new MemoryStream();
            CryptoStream lCryptoStream = new CryptoStream(lMs, lAes.CreateDecryptor(), CryptoStreamMode.Read);
            lMs.Write(aEnc, 0, aEnc.Length);
            lMs.Position = 0;
            lCryptoStream.Read(lDecrypted, 0, aEnc.Length);

            return lDecrypted;			
        }

        /// <summary>
        /// Uses the slice's last cipher block as the IV and encrypts mPadd under it, giving 32
        /// bytes that continue the chain. For aBufLen = 48, the IV comes from aIdx+32..aIdx+47 and
        /// the result is 80 bytes: the 48 original bytes followed by the 32 new ones.
        /// </summary>
        private byte[] AES_AppendPadding(byte[] aKey, byte[] aBuf, uint aIdx, uint aBufLen)
        {
            uint lPaddLen = 16;

            byte[] lIV = new byte[16];
            Array.Copy(aBuf, (int)(aIdx + aBufLen - lPaddLen), lIV, 0, (int)lPaddLen);
            byte[] lPadding = _AES_Encrypt(aKey, lIV, mPadd);
            byte[] lBuf = new byte[aBufLen + 2 * DRM.AES_BLOCK_SIZE];
            Array.Copy(aBuf, (int)aIdx, lBuf, 0, (int)aBufLen);
            Array.Copy(lPadding, 0, lBuf, (int)aBufLen, 32);

            return lBuf;
        }

        public int Decrypt(byte[] aBuf, uint aIdx, uint aSz)
        {
            byte[] lBuf = aBuf;
            try
            {
                if (aSz % DRM.AES_BLOCK_SIZE == 0)
                {
                    lBuf = AES_AppendPadding(mKey, aBuf, aIdx, aSz);
                }
                byte[] lDec = _AES_Decrypt(mKey, mIV, lBuf);
                Array.Copy(lDec, 0, aBuf, (int)aIdx, (int)aSz);
            }
            catch (Exception e)
            {
                Log.MK_LOGERR("AES_Decrypt exception caugth {0}", e.Message);
                return DRMResult.MK_E_DRM_CRYPTFAIL;
            }
            return MKResult.MK_S_OK;
        }

    }
}
