/*
 * Wraps RSACryptoServiceProvider to decrypt RSA blocks with a device private key, reporting
 * MKResult codes instead of throwing. The provider comes either with a default key or from a named
 * key container. ImportKeys parses PKCS#8 bytes through CryptoTools into RSAParameters and loads
 * them. Decrypt then works in place on a slice of a caller's buffer, so it relies on a key loaded
 * by ImportKeys or already held in the container.
 */
using System;
using System.Security.Cryptography;

using ElvaZo;
using DRM;

namespace DRM
{
    public class RSA
    {
        private RSACryptoServiceProvider mServiceProvider;

        public RSA()
        {
            mServiceProvider = new RSACryptoServiceProvider();
        }

        public RSA(string aPath)
        {
            // The flag is fixed false, so the branch below always runs and keys in this container
            // are marked non-exportable.
            bool fNeedWriteAccess = false;

	        CspParameters parms = new CspParameters();
	        parms.KeyContainerName = aPath;

	        if (!fNeedWriteAccess)
	        {
                parms.Flags = CspProviderFlags.UseNonExportableKey;
	        }

            // The container name is taken from aPath, and DRM.RSA_BLOCK_SIZE_ENCRYPT is passed as
            // the key size.
            mServiceProvider = new RSACryptoServiceProvider((int)DRM.RSA_BLOCK_SIZE_ENCRYPT, parms);
        }

        public int ImportKeys(
            byte[] aPriv, 
            uint aPrivSz)
        {
            int iRes = MKResult.MK_S_OK;
            RSAParameters parms = new RSAParameters();
            CryptoTools.sCryptoTools_PrivKey sKey = new CryptoTools.sCryptoTools_PrivKey();

            // These buffer sizes fit a 2048-bit key: a 256-byte modulus and private exponent,
            // 128-byte primes and CRT values, and a 3-byte public exponent.
            sKey.mModulus         = new byte[256];
            sKey.mPubExp          = new byte[3];
            sKey.mPrivExp         = new byte[256];
            sKey.mPrime1          = new byte[128];
            sKey.mPrime2          = new byte[128];
            sKey.mExp1            = new byte[128];
            sKey.mExp2            = new byte[128];
            sKey.mCoeff           = new byte[128];

            // On a parse failure, the parser's own result code is returned and nothing is
            // imported.
            if (MKResult.MK_FAIL(
                    iRes = CryptoTools.CryptoToolsUtil_Pkcs8_Parse(aPriv, aPrivSz, DRM.PRIV_KEY_BIT_LENGTH, ref sKey)))
            {
                Log.MK_LOGERR("CryptoToolsUtil_Pkcs8_Parse failed {0:x}", iRes);
                return iRes;
            }

            // Each array is sized to the length the parser reported rather than the buffer size
            // above, so no padding bytes reach ImportParameters.
            parms.Modulus        = new byte[sKey.mModulusLen];
            parms.Exponent       = new byte[sKey.mPubExpLen];
            parms.D              = new byte[sKey.mPrivExpLen];
            parms.P              = new byte[sKey.mPrime1Len];
            parms.Q              = new byte[sKey.mPrime2Len];
            parms.DP             = new byte[sKey.mExp1Len];
            parms.DQ             = new byte[sKey.mExp2Len];
            parms.InverseQ       = new byte[sKey.mCoeffLen];

            Array.Copy(sKey.mModulus,     parms.Modulus,     (int)sKey.mModulusLen);        
            Array.Copy(sKey.mPubExp,      parms.Exponent,    (int)sKey.mPubExpLen); 
            Array.Copy(sKey.mPrivExp,     parms.D,           (int)sKey.mPrivExpLen); 
            Array.Copy(sKey.mPrime1,      parms.P,           (int)sKey.mPrime1Len); 
            Array.Copy(sKey.mPrime2,      parms.Q,           (int)sKey.mPrime2Len); 
            Array.Copy(sKey.mExp1,        parms.DP,          (int)sKey.mExp1Len); 
            Array.Copy(sKey.mExp2,        parms.DQ,          (int)sKey.mExp2Len); 
            Array.Copy(sKey.mCoeff,       parms.InverseQ,    (int)sKey.mCoeffLen); 

	        // Any exception from ImportParameters, such as a rejected key, is logged and mapped to
	        // MK_E_FAIL.
	        try 
	        {
                mServiceProvider.ImportParameters(parms);
	        }
	        catch (Exception f)
	        {
                Log.MK_LOGERR("ImportParameters failed: {0}", f.Message);
                return MKResult.MK_E_FAIL;
	        }

	        return iRes;
        }

        /// <summary>
        /// Decrypts aBufSz bytes starting at aIdx, using PKCS#1 v1.5 padding because the OAEP
        /// argument is false. The clear text is written back over the same position, and aBufSz
        /// becomes its length. For example, a 256-byte block yields at most 245 bytes, and bytes
        /// past that keep their cipher values. On failure, aBuf and aBufSz stay unchanged.
        /// </summary>
        public int Decrypt(
            byte[] aBuf,
            uint aIdx,
            ref uint aBufSz)
        {
            byte[] cipher = new byte[aBufSz];
            byte[] clearText = null;
            Array.Copy(aBuf, (int)aIdx, cipher, 0, (int)aBufSz);

            try
            {
                clearText = mServiceProvider.Decrypt(cipher, false);
            }
            catch (Exception f)
            {
                Log.MK_LOGERR("Decrypt failed: {0}", f.Message);
                return MKResult.MK_E_FAIL;
            }

            Array.Copy(clearText, 0, aBuf, (int)aIdx, clearText.Length);
            aBufSz = (uint)clearText.Length;
            return MKResult.MK_S_OK;
        }
    }
}
