/*
 * Reads and writes the DER/BER encodings of RSA keys, and wraps a few hash and cipher calls.
 * Parsing works from the outside in. Pkcs8_Parse finds the PKCS#1 body inside a PKCS#8
 * PrivateKeyInfo with Pkcs8_FindPkcs1, then hands its offset to Pkcs1_Parse. Pkcs1_Parse walks
 * each INTEGER with BerGetTlvTriplet and BerGetLength and copies its bytes into caller-allocated
 * arrays of an sCryptoTools_PrivKey. Packing works from the inside out: each Pack method appends
 * the inner TLV nodes to a local linked list, makes sure every node has its length-field size, and
 * pushes a header-only SEQUENCE node to the front whose length is the sum of the others; it then
 * sizes one buffer from that node and writes the list in order. All methods are static and no
 * state lives between calls, and most report their outcome as MK result codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using ElvaZo;

namespace DRM
{
    /// <summary>
    /// Container for static helpers; it has no fields of its own, so each call works only on the
    /// buffers and structures passed in.
    /// </summary>
    public class CryptoTools
    {
        /// <summary>
        /// One BER element as a node of a packing list: tag byte, content length, content bytes and
        /// the byte count of the encoded length field. Its encoded size is 1 + mSizeOfLength +
        /// mLength, as BER_TLV_SIZE computes it.
        /// </summary>
        public class sCryptoTools_BerTlvTriplet
        {
            /// <summary>
            /// Tag byte, written as-is, e.g. one of the DRM.BER_TYPE_* values.
            /// </summary>
            public byte mType = 0;
            /// <summary>
            /// Number of content bytes; for a node whose mValue is null this still counts the
            /// content that the following list nodes supply.
            /// </summary>
            public uint mLength = 0;
            /// <summary>
            /// Content bytes; null marks a header-only node whose content is written by the nodes
            /// after it in the list. It may reference the caller's array rather than a copy, see
            /// BerTlvListAddNode.
            /// </summary>
            public byte[] mValue = null;
            /// <summary>
            /// Bytes taken by the length field: 1 for the short form (length below 0x80), otherwise
            /// 1 plus the number of length bytes. It must be set correctly before the node is sized
            /// or stored.
            /// </summary>
            public uint mSizeOfLength;
        }

        /// <summary>
        /// Components of an RSA private key as read by Pkcs1_Parse. Each byte array is filled with
        /// Array.Copy, so the caller must allocate every array beforehand with room for its
        /// element, and each Len field tells how many bytes are valid.
        /// </summary>
        public struct sCryptoTools_PrivKey
        {
            /// <summary>
            /// Copied from the caller's argument by Pkcs1_Parse, not derived from the modulus.
            /// </summary>
            public uint mKeyBitLen;

            /// <summary>
            /// After parsing, the modulus byte count less its len mod 256 leading bytes, e.g. 257
            /// becomes 256 while 256 stays 256.
            /// </summary>
            public uint mModulusLen;
            public byte[] mModulus;

            public uint mPubExpLen;
            public byte[] mPubExp;
            /// <summary>
            /// Public exponent read as a big-endian number, e.g. bytes 01 00 01 give 65537; an
            /// exponent longer than 8 bytes yields 0.
            /// </summary>
            public uint mPubExpIntVal;

            public uint mPrivExpLen;
            public byte[] mPrivExp;

            /// <summary>
            /// Trimmed after parsing by len mod 128 leading bytes, e.g. 129 becomes 128; mPrime2Len
            /// is handled the same way.
            /// </summary>
            public uint mPrime1Len;
            public byte[] mPrime1;

            public uint mPrime2Len;
            public byte[] mPrime2;

            public uint mExp1Len;
            public byte[] mExp1;

            public uint mExp2Len;
            public byte[] mExp2;

            /// <summary>
            /// Coefficient bytes, copied whole without trimming, like the two CRT exponents above.
            /// </summary>
            public uint mCoeffLen;
            public byte[] mCoeff;
        }
        //struct sCryptoTools_PrivKey

        public static ulong CryptoToolsUtil_LoadBigEndianInteger(byte[] aBuf, UInt32 idx_aBuf, uint aSize)
        {
            // Folds aSize bytes starting at idx_aBuf into one integer, most significant byte
            // first. Each pass shifts the running value left by 8 and adds the next byte, so 01 00
            // 01 gives 65537; an aSize of 0 gives 0.
            uint Idx = 0;
            ulong Value = 0;

            ElvaZo.MKType.MK_ASSERT(null != aBuf);

            // More than 8 bytes cannot fit a ulong, so 0 is returned; callers cannot tell this
            // apart from an encoded zero.
            if (aSize > 8/*sizeof(ulong)*/)
            { return 0; }

            for (Idx = 0; Idx < aSize; ++Idx)
            {
                Value = (Value << 8) + Endian.MK_LdB_U8(aBuf, Idx + idx_aBuf);
            }

            return Value;
        }
        //CryptoToolsUtil_LoadBigEndianInteger
        public static bool CryptoToolsUtil_BerGetLength(byte[] aBuf, UInt32 idx_aBuf, ref UInt32 aLength, ref UInt32 aSizeOfLength)
        {
            uint SzOfLen;

            // A first byte of 0x80 or more selects the long form, whose low 7 bits count the
            // length bytes that follow; below 0x80 the byte is the length itself. aLength and
            // aSizeOfLength stay untouched when false is returned.
            if (Endian.MK_LdB_U8(aBuf, idx_aBuf) >= 0x80)
            {
                SzOfLen = (byte)(Endian.MK_LdB_U8(aBuf, idx_aBuf) & 0x7F);

                // A length needing more than 4 bytes would not fit the UInt32 output.
                if (SzOfLen > 4)
                {
                    Log.MK_LOGERR("<DRM> CryptoToolsUtil_BerGetLength value > UInt32, NbrBytes={0}", SzOfLen);
                    return false;
                }

                // Count byte plus the length bytes, e.g. 82 01 00 gives size 3 and length 256.
                aSizeOfLength = SzOfLen + 1;

                switch (SzOfLen)
                {
                    case 1:
                        aLength = Endian.MK_LdB_U8(aBuf, 1 + idx_aBuf);
                        break;
                    case 2:
                        aLength = Endian.MK_LdB_U16(aBuf, 1 + idx_aBuf);
                        break;
                    case 4:
                        aLength = Endian.MK_LdB_U32(aBuf, 1 + idx_aBuf);
                        break;
                    // Reached for 3 length bytes, and also for a count of 0 (first byte exactly
                    // 0x80), where a zero-byte load yields length 0 with size 1.
                    default:
                        aLength = (UInt32)CryptoToolsUtil_LoadBigEndianInteger(aBuf, 1 + idx_aBuf, SzOfLen);
                        break;
                }
            }
            else
            {
                aSizeOfLength = 1;
                aLength = Endian.MK_LdB_U8(aBuf, idx_aBuf);
            }

            return true;
        }
        //CryptoToolsUtil_BerGetLength
        public static bool CryptoToolsUtil_BerGetTlvTriplet(byte[] aBuf, UInt32 idx_aBuf, byte[] aType, ref UInt32 aLength, ref UInt32 aSizeOfLength, ref byte[] aValue)
        {
            // Reads the tag into aType[0], decodes the length that follows it, and stores the
            // first content byte into aValue[0], so both arrays must already exist with at least
            // one element. The content itself is not copied; callers copy it themselves, using 1 +
            // aSizeOfLength as the distance from tag to content.
            aType[0] = Endian.MK_LdB_U8(aBuf, idx_aBuf);
            if (!CryptoToolsUtil_BerGetLength(aBuf, 1 + idx_aBuf, ref aLength, ref aSizeOfLength))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_BerGetTlvTriplet BerGetLength failed");
                return false;
            }
            //WORKAROUND: in rare cases BER encodes with an additional zero byte, we have to skip it
            if (aBuf[1 + aSizeOfLength + idx_aBuf] == 0)
            {
                --aLength;
                ++aSizeOfLength;
            }

            // Read after any skipped zero byte, so this is the first significant content byte.
            aValue[0] = aBuf[1 + aSizeOfLength + idx_aBuf];
            return true;
        }
        //CryptoToolsUtil_BerGetTlvTriplet

        public static int CryptoToolsUtil_Pkcs8_FindPkcs1(byte[] aBuf, uint aSize, ref uint aPkcs1Offset)
        {
            // Steps through PrivateKeyInfo from offset 0. It enters the outer SEQUENCE, skips the
            // version INTEGER and the algorithm SEQUENCE whole, then enters the OCTET STRING,
            // whose content offset is the start of the PKCS#1 key. A tag mismatch, an undecodable
            // length or an element larger than the remaining buffer goes to finish with
            // MK_E_DRM_PKEYCRPT, and aPkcs1Offset is written only on success.
            byte[] Type = new byte[1];
            UInt32 Length = 0;
            UInt32 SizeOfLength = 0;
            byte[] Value = new byte[1];
            UInt32 Offset = 0;

            // The outer SEQUENCE must fit within aSize bytes; the version and algorithm elements
            // below are checked only for their tag.
            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset, Type, ref Length, ref SizeOfLength, ref Value)
                || (Type[0] != (byte)DRM.BER_TYPE_SEQUENCE)
                || (aSize - Offset < (1 + SizeOfLength + Length)))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs8_FindPkcs1 PrivateKeyInfo ::= SEQUENCE failed, Type=0x{0:x}, Length=0x{1:x}, BufSize=0x{2:x}",
                              Type, 1 + SizeOfLength + Length, aSize - Offset);
                goto finish;
            }
            // Advancing past tag and length only, not the content, moves into the SEQUENCE rather
            // than over it.
            Offset = Offset + 1 + SizeOfLength;




            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset, Type, ref Length, ref SizeOfLength, ref Value)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs8_FindPkcs1 Version of PKCS#8 ::= INTEGER failed, Type=0x{0:x}", 
                              Type);
                goto finish;
            }
            // Adding the whole element size skips the version and lands on the algorithm
            // identifier.
            Offset = Offset + 1 + SizeOfLength + Length;




            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset, Type, ref Length, ref SizeOfLength, ref Value)
                || (Type[0] != (byte)DRM.BER_TYPE_SEQUENCE))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs8_FindPkcs1 PrivateKeyAlgorithmIdentifier ::= AlgorithmIdentifier failed, Type=0x{0:x}", 
                              Type);
                goto finish;
            }
            // Same whole-element skip for the algorithm identifier.
            Offset = Offset + 1 + SizeOfLength + Length;




            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset, Type, ref Length, ref SizeOfLength, ref Value)
                || (Type[0] != (byte)DRM.BER_TYPE_OCTETSTRING)
                || (aSize - Offset < (1 + SizeOfLength + Length)))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs8_FindPkcs1 PrivateKey ::= OCTET STRING failed, Type=0x{0:x}, Length=0x{1:x}, BufSize=0x{2:x}",
                              Type, 1 + SizeOfLength + Length, aSize - Offset);
                goto finish;
            }
            // Stops after the OCTET STRING header. E.g. 4 bytes of outer header, 3 of version and
            // 15 of algorithm identifier put the header 04 82 04 A6 at offset 22, giving
            // aPkcs1Offset 26.
            Offset = Offset + 1 + SizeOfLength;

            aPkcs1Offset = Offset;
	        Log.MK_LOGTRAC("<DRM> PrivateKey PKCS#8 parsed");
	        return MKResult.MK_S_OK;

            // Reached from every failed check above; the partly advanced Offset is dropped.
            finish:

            Log.MK_LOGTRAC("<DRM> failure PKCS#8 parsing this PrivateKey:");
         
            return DRMResult.MK_E_DRM_PKEYCRPT;
        }
        //CryptoToolsUtil_Pkcs8_FindPkcs1





        public static int CryptoToolsUtil_Pkcs1_Parse(byte[] aBuf, UInt32 idx_aBuf, uint aSize, uint aKeyBitLen, 
                                                      ref sCryptoTools_PrivKey aPrivKey)
        {
            // Walks an RSAPrivateKey SEQUENCE that starts at idx_aBuf; Offset counts from
            // idx_aBuf, and aSize bounds the bytes available there. The version is skipped, then
            // eight INTEGERs are read in PKCS#1 order n, e, d, p, q, dp, dq, coefficient. Each is
            // copied into the matching preallocated array of aPrivKey, with its byte count stored
            // in the matching Len field. On failure MK_E_DRM_PKEYCRPT is returned, and fields read
            // before the failing element stay filled.
            byte[] Type = new byte[1];
            UInt32 Length = 0;
            UInt32 SizeOfLength = 0;
            byte[] Value = new byte[1];
            UInt32 Offset = 0;

            UInt32 ModOffset = 0;

            // Set first, so it is stored even when parsing fails.
            aPrivKey.mKeyBitLen = aKeyBitLen;
            
            // Only the outer SEQUENCE is checked against aSize here; the inner elements are
            // bounded together by the final Offset test.
            if ((!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref Length, ref SizeOfLength, ref Value))
                || (Type[0] != (byte)DRM.BER_TYPE_SEQUENCE)
                || (aSize - Offset < (1 + SizeOfLength + Length)))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse RSAPrivateKey ::= SEQUENCE failed, Type=0x{0:x}, Length=0x{1:x}, BufSize=0x{2:x}",
                              Type, 1 + SizeOfLength + Length, aSize - Offset);
                goto finish;
            }
            // Enter the SEQUENCE rather than skip it.
            Offset = Offset + 1 + SizeOfLength;



            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref Length, ref SizeOfLength, ref Value)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse Version ::= INTEGER failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // Skip the version element whole.
            Offset = Offset + 1 + SizeOfLength + Length;



            //modulus n

            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref aPrivKey.mModulusLen, ref SizeOfLength, ref aPrivKey.mModulus)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse modulus failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // Leading bytes beyond a whole multiple of 256 are not copied: a length of 257 gives
            // ModOffset 1 and keeps the last 256 bytes, while 256 gives ModOffset 0 and keeps all.
            ModOffset = aPrivKey.mModulusLen % 0x100;
            Array.Copy(aBuf, (int)(Offset + 1 + SizeOfLength + idx_aBuf + ModOffset), aPrivKey.mModulus, 0, (int)(aPrivKey.mModulusLen - ModOffset));
            // Offset advances by the untrimmed length, so the next element is found at the right
            // place; only then is the stored length reduced.
            Offset = Offset + 1 + SizeOfLength + aPrivKey.mModulusLen;
            aPrivKey.mModulusLen = aPrivKey.mModulusLen - ModOffset;





            //public exponent e

            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref aPrivKey.mPubExpLen, ref SizeOfLength, ref aPrivKey.mPubExp)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse publicExponent failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // The exponent is copied whole, with no trimming.
            Array.Copy(aBuf, (int)(Offset + 1 + SizeOfLength + idx_aBuf), aPrivKey.mPubExp, 0, (int)aPrivKey.mPubExpLen);
            Offset = Offset + 1 + SizeOfLength + aPrivKey.mPubExpLen;
            // Must follow the copy, since it reads from mPubExp; the ulong result is cast to 32
            // bits.
            aPrivKey.mPubExpIntVal = (UInt32)CryptoToolsUtil_LoadBigEndianInteger(aPrivKey.mPubExp, 0, aPrivKey.mPubExpLen);



            //private exponent d

            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref aPrivKey.mPrivExpLen, ref SizeOfLength, ref aPrivKey.mPrivExp)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse privateExponent failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // The private exponent is copied whole, with no trimming.
            Array.Copy(aBuf, (int)(Offset + 1 + SizeOfLength + idx_aBuf), aPrivKey.mPrivExp, 0, (int)aPrivKey.mPrivExpLen);
            Offset = Offset + 1 + SizeOfLength + aPrivKey.mPrivExpLen;





            // prime1 p

            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref aPrivKey.mPrime1Len, ref SizeOfLength, ref aPrivKey.mPrime1)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse prime1 failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // Primes are trimmed to a multiple of 128 bytes in the same way as the modulus, e.g.
            // 129 gives ModOffset 1 and keeps 128 bytes.
            ModOffset = aPrivKey.mPrime1Len % 0x80;
            Array.Copy(aBuf, (int)(Offset + 1 + SizeOfLength + idx_aBuf + ModOffset), aPrivKey.mPrime1, 0, (int)(aPrivKey.mPrime1Len - ModOffset));
            Offset = Offset + 1 + SizeOfLength + aPrivKey.mPrime1Len;
            aPrivKey.mPrime1Len = aPrivKey.mPrime1Len - ModOffset;





            // prime2 q

            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref aPrivKey.mPrime2Len, ref SizeOfLength, ref aPrivKey.mPrime2)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse prime2 failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // Same trimming as for prime1, with Offset again advanced by the untrimmed length.
            ModOffset = aPrivKey.mPrime2Len % 0x80;
            Array.Copy(aBuf, (int)(Offset + 1 + SizeOfLength + idx_aBuf + ModOffset), aPrivKey.mPrime2, 0, (int)(aPrivKey.mPrime2Len - ModOffset));
            Offset = Offset + 1 + SizeOfLength + aPrivKey.mPrime2Len;
            aPrivKey.mPrime2Len = aPrivKey.mPrime2Len - ModOffset;





            //exponent1 d mod (p - 1)

            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref aPrivKey.mExp1Len, ref SizeOfLength, ref aPrivKey.mExp1)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse exponent1 failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // The first CRT exponent is copied whole.
            Array.Copy(aBuf, (int)(Offset + 1 + SizeOfLength + idx_aBuf), aPrivKey.mExp1, 0, (int)aPrivKey.mExp1Len);
            Offset = Offset + 1 + SizeOfLength + aPrivKey.mExp1Len;




            //exponent2 d mod (q - 1)

            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref aPrivKey.mExp2Len, ref SizeOfLength, ref aPrivKey.mExp2)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse exponent2 failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // The second CRT exponent is copied whole.
            Array.Copy(aBuf, (int)(Offset + 1 + SizeOfLength + idx_aBuf), aPrivKey.mExp2, 0, (int)aPrivKey.mExp2Len);
            Offset = Offset + 1 + SizeOfLength + aPrivKey.mExp2Len;




            //coefficient (inverse of q) mod p
            if (!CryptoToolsUtil_BerGetTlvTriplet(aBuf, Offset + idx_aBuf, Type, ref aPrivKey.mCoeffLen, ref SizeOfLength, ref aPrivKey.mCoeff)
                || (Type[0] != (byte)DRM.BER_TYPE_INTEGER))
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse coefficient failed, Type=0x{0:x}",
                              Type);
                goto finish;
            }
            // The coefficient is copied whole; Offset now points just past the last element.
            Array.Copy(aBuf, (int)(Offset + 1 + SizeOfLength + idx_aBuf), aPrivKey.mCoeff, 0, (int)aPrivKey.mCoeffLen);
            Offset = Offset + 1 + SizeOfLength + aPrivKey.mCoeffLen;
            
            // One bound check on the total: the last element must end within aSize bytes of
            // idx_aBuf. Array.Copy itself throws if an element runs past the end of aBuf or of its
            // target array.
            if (Offset > aSize)
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs1_Parse Offset={0}, Size={1}", Offset, aSize);
                goto finish;
            }
            Log.MK_LOGTRAC("<DRM> PrivateKey PKCS#1 parsed");
            return MKResult.MK_S_OK;

            finish:
            Log.MK_LOGTRAC("<DRM> failure PKCS#1 parsing this PrivateKey:");
           
            return DRMResult.MK_E_DRM_PKEYCRPT;
        }
        //CryptoToolsUtil_Pkcs1_Parse

        public static int CryptoToolsUtil_Pkcs8_Parse(byte[] aBuf, uint aSize, uint aKeyBitLen, ref sCryptoTools_PrivKey aPrivKey)
        {
            // Two stages: locate the PKCS#1 body inside the PKCS#8 wrapper, then parse it where it
            // lies. Pkcs1Offset is an absolute index into aBuf, so it becomes idx_aBuf, and the
            // bytes still available after it are aSize - Pkcs1Offset.
            uint Pkcs1Offset = 0;
            int lRes = CryptoToolsUtil_Pkcs8_FindPkcs1(aBuf, aSize, ref Pkcs1Offset);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_Parse CryptoToolsUtil_Pkcs8_FindPkcs1 failed, lRes=0x{0:x}",
                              (lRes));
                goto finish;
            }







            // E.g. aSize 1216 and offset 26 leave 1190 bytes for the PKCS#1 key.
            lRes = CryptoToolsUtil_Pkcs1_Parse(aBuf, Pkcs1Offset, aSize - Pkcs1Offset, aKeyBitLen, ref aPrivKey);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_Parse CryptoToolsUtil_Pkcs1_Parse failed, lRes=0x{0:x}",
                              (lRes));
                goto finish;
            }

            // Both failure paths and the success path meet here; a failure code from either stage
            // is returned unchanged.
            finish:

            if (MKResult.MK_OK(lRes))
            {
                return MKResult.MK_S_OK;
            }
            else
            {
                return lRes;
            }
        }
        //CryptoToolsUtil_Pkcs8_Parse
        public static void CryptoToolsUtil_StoreBigEndianInteger(ulong aValue, uint aSize, byte[] aBuf, uint idx_aBuf)
        {
            // Emits aSize bytes of aValue, taking the lowest remaining byte of TmpVal on each pass
            // and shifting it right by 8; passes beyond the eighth emit zero.
            uint Idx = 0;
            ulong TmpVal = aValue;
            MKType.MK_ASSERT(null != aBuf);

            for (Idx = 0; Idx < aSize; ++Idx)
            {
                Endian.MK_StB_U8(aBuf, Idx, (byte)(TmpVal & 0xFF));
                TmpVal = TmpVal >> 8;
            }
            return;
        }
        public static uint CryptoToolsUtil_BerStoreLength(byte[] aBuf, uint idx_aBuf, sCryptoTools_BerTlvTriplet aTlv)
        {
            // Writes the length field of aTlv at idx_aBuf in the form set by aTlv.mSizeOfLength,
            // not by the length value, so mSizeOfLength must already match the length (see
            // BerSetSizeOfLength). Returns that size so the caller can advance.
            uint SzOfLen = 0;
           
            uint SepByte = aTlv.mLength;
            
            if (1 == aTlv.mSizeOfLength)
            {
                // Short form: one byte holds the length, which must then be below 0x80.
                Endian.MK_StB_U8(aBuf, idx_aBuf, (byte)(aTlv.mLength & 0x7F));
            }
            else
            {
                SzOfLen = aTlv.mSizeOfLength - 1;
                // Long-form first byte: 0x80 plus the count of length bytes, e.g. length 300 with
                // size 3 is written 82 01 2C.
                SepByte = (0x80u | (byte)(SzOfLen & 0x7F));
                Endian.MK_StB_U8(aBuf, idx_aBuf, (byte)SepByte);

                switch (SzOfLen)
                {
                    case 1:
                        Endian.MK_StB_U8(aBuf, 1 + idx_aBuf, (byte)aTlv.mLength);
                        break;
                    case 2:
                        Endian.MK_StB_U16(aBuf, 1 + idx_aBuf, (UInt16)aTlv.mLength);
                        break;
                    case 4:
                        Endian.MK_StB_U32(aBuf, 1 + idx_aBuf, aTlv.mLength);
                        break;
                    default:
                        CryptoToolsUtil_StoreBigEndianInteger(aTlv.mLength, SzOfLen, aBuf, 1);
                        break;
                }
            }

            return aTlv.mSizeOfLength;
        }
        //CryptoToolsUtil_BerStoreLength
        public static uint CryptoToolsUtil_BerStoreTlvTriplet(byte[] aBuf, uint idx_aBuf, sCryptoTools_BerTlvTriplet aTlv)
        {
            // Writes the tag, the length field and, if present, mLength content bytes at idx_aBuf,
            // and returns the number of bytes written. For a header-only node (mValue null) only 1
            // + mSizeOfLength bytes are written and returned, so the next list node lands where
            // this node's content begins.
            uint Offset = 0;
            // Offset++ is a post-increment, so the tag goes to idx_aBuf and the length field
            // starts one byte later.
            Endian.MK_StB_U8(aBuf, Offset++ + idx_aBuf, aTlv.mType);
            Offset = Offset + CryptoToolsUtil_BerStoreLength(aBuf, Offset + idx_aBuf, aTlv);

            if (null == aTlv.mValue)
            {
                return Offset;
            }

            // mValue must hold at least mLength bytes, and aBuf must have room for them.
            Array.Copy(aTlv.mValue, 0, aBuf, (int)(Offset + idx_aBuf), (int)aTlv.mLength);


            return Offset + aTlv.mLength;
        }
        //CryptoToolsUtil_BerStoreTlvTriplet
        public static uint BER_TLV_SIZE(sCryptoTools_BerTlvTriplet aTlv)
        {
            // Full encoded size of a node, including its content; e.g. a tag, a 3-byte length
            // field and 1190 content bytes give 1194. For a header-only node this also counts the
            // content that later nodes supply.
            return (1 + aTlv.mSizeOfLength + aTlv.mLength);
        }
        public static int CryptoToolsUtil_BerStoreTlvList(byte[] aBuf, uint aBufLen, LinkedList<sCryptoTools_BerTlvTriplet> aTlvList)
        {
            // Writes every node in list order, starting at offset 0. The bound check uses a node's
            // full size, while Offset advances only by what was written. So a header-only SEQUENCE
            // at the front must fit as a whole, and the nodes after it then fill its content. At
            // the first node that does not fit the loop stops with MK_E_IARG, and earlier nodes
            // stay written.
            int Res = MKResult.MK_S_OK;
            uint Offset = 0;
            LinkedListNode<sCryptoTools_BerTlvTriplet> Walker = null;

            for (Walker = aTlvList.First; null != Walker; Walker=Walker.Next)
            {
                if ((Offset + BER_TLV_SIZE(Walker.Value)) > aBufLen)
                {
                    Log.MK_LOGERR("<DRM> CryptoToolsUtil_BerStoreTlvList buffer too small");
                    Res = MKResult.MK_E_IARG;
                    break;
                }

                Offset = Offset + CryptoToolsUtil_BerStoreTlvTriplet(aBuf, Offset, Walker.Value);
            }
            return Res;
        }
        //CryptoToolsUtil_BerStoreTlvList
        public static uint CryptoToolsUtil_BerCalculateSizeOfLength(uint aLength)
        {
            // Returns 1 for the short form, else 1 plus the number of significant bytes of the
            // length: 0x7F gives 1, 0x80 gives 2, 300 gives 3 and 0x10000 gives 4. This is the
            // value BerStoreLength expects in mSizeOfLength.
            uint SizeOfLength = 0;
            uint Length = aLength;

            if (0x80 > aLength)
            {
                return 1;
            }

            while (0 != Length)
            {
                ++SizeOfLength;
                Length >>= 8;
            }

            return (uint)(1 + SizeOfLength);
        }
        //CryptoToolsUtil_BerCalculateSizeOfLength
        public static void CryptoToolsUtil_BerSetSizeOfLength(ref sCryptoTools_BerTlvTriplet aTlv)
        {
            // Recomputes mSizeOfLength from mLength; needed for nodes added with a size of 0
            // before they are summed or stored.
            aTlv.mSizeOfLength = CryptoToolsUtil_BerCalculateSizeOfLength(aTlv.mLength);
        }
        //CryptoToolsUtil_BerSetSizeOfLength
        public static uint CryptoToolsUtil_BerCalculateSizeOfTlvList(LinkedList<sCryptoTools_BerTlvTriplet> aTlvList)
        {
            // Sums BER_TLV_SIZE over all nodes, so each node's mSizeOfLength must already be
            // final; an empty list gives 0.
            uint SizeOfTlvList = 0;
            LinkedListNode<sCryptoTools_BerTlvTriplet> Walker = null;

            for (Walker = aTlvList.First; null != Walker; Walker = Walker.Next)
            {
                SizeOfTlvList = SizeOfTlvList + BER_TLV_SIZE(Walker.Value);
            }
            return SizeOfTlvList;
        }
        //CryptoToolsUtil_BerCalculateSizeOfTlvList
        public static int CryptoToolsUtil_BerTlvListAddNode(LinkedList<sCryptoTools_BerTlvTriplet> aTlvList, byte aType, UInt32 aLength, 
                                                            UInt32 aSizeOfLength, byte[] aValue, uint idx_aValue, bool aPushFirst)
        {
            // Builds a triplet from the arguments and adds it at the front when aPushFirst is
            // true, else at the end. aSizeOfLength is stored as given; 0 may be passed and fixed
            // later with BerSetSizeOfLength.
            sCryptoTools_BerTlvTriplet BerTlv = new sCryptoTools_BerTlvTriplet();
            LinkedListNode<sCryptoTools_BerTlvTriplet> Node = new LinkedListNode<sCryptoTools_BerTlvTriplet>(BerTlv);

            if (null == Node)
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_BerTlvListAddNode memory allocation failed");
                return MKResult.MK_E_NOMEM;
            }

            Node.Value.mType = (byte)aType;
            Node.Value.mLength = aLength;
            Node.Value.mSizeOfLength = (uint)aSizeOfLength;
            // A non-zero idx_aValue copies the tail of aValue from that index into a new array.
            // With index 0 or a null array the node keeps a reference to the caller's array, so
            // later changes to it show up when the list is stored.
            if (aValue != null && idx_aValue!=0)
            {
                Node.Value.mValue = new byte[aValue.Length - (int)idx_aValue];
                Array.Copy(aValue, (int)idx_aValue, Node.Value.mValue, 0, aValue.Length - (int)idx_aValue);
            }
            else
                Node.Value.mValue = aValue;
            Node.Value = BerTlv;

            if (aPushFirst)
            {
                // The list receives the triplet object itself; outer SEQUENCE nodes go to the
                // front so they are written before their contents.
                aTlvList.AddFirst(Node.Value);
            }
            else
            {
                aTlvList.AddLast(Node.Value);
            }

            return MKResult.MK_S_OK;
        }
        //CryptoToolsUtil_BerTlvListAddNode
        public static void CryptoToolsUtil_BerTlvListDeleteNode(LinkedListNode<sCryptoTools_BerTlvTriplet> aNode)
        {
            // Clears only this method's own copy of the reference; the node is taken off the list
            // by the caller's RemoveFirst.
            aNode = null;
        }
        //CryptoToolsUtil_BerTlvListDeleteNode

        public static void CryptoToolsUtil_BerTlvListCleanUp(LinkedList<sCryptoTools_BerTlvTriplet> aTlvList)
        {
            // Empties the list by removing from the front until First is null; an empty list is
            // left as it is.
            LinkedListNode<sCryptoTools_BerTlvTriplet> Tmp = null;

            while (null != ((Tmp = aTlvList.First)))
            {
                CryptoToolsUtil_BerTlvListDeleteNode(Tmp);
                
                aTlvList.RemoveFirst();
            }
        }
        //CryptoToolsUtil_BerTlvListCleanUp
        public static int CryptoToolsUtil_Pkcs8_PackPkcs1Priv(byte[] aPkcs1Priv, uint aPkcs1PrivLen, 
                                                              ref byte[] aPkcs8Priv, ref uint aPkcs8PrivLen)
        {
            // Wraps a PKCS#1 private key in a PKCS#8 PrivateKeyInfo. A version INTEGER, an
            // algorithm SEQUENCE and an OCTET STRING holding aPkcs1Priv are queued, then an outer
            // SEQUENCE carrying their total size is pushed in front. The output array is allocated
            // here at the exact encoded size. On failure aPkcs8Priv becomes null and aPkcs8PrivLen
            // 0, and the list is emptied on every path.
            string mkRes = null;
            int lRes = MKResult.MK_S_OK;
            byte[] Type;

            /*PKCS#8 constants taken from http://www.openssl.org/docs/apps/pkcs8.html 
            #define VERSION 0 
            #define ALGORITHM "\x06\x09\x2A\x86\x48\x86\xf7\x0d\x01\x01\x01" 
            #define ALGORITHM_SEQ_LEN "\x05" 
            #define ALGORITHM_NULL "\x05\x00" 
            #define ALGORITHM_NULL_LEN "\x02" 
            #define ALGORITHM_SEQ "\x30" 

            ASN.1 definition 
            PrivateKeyInfo ::= SEQUENCE { 
            version                   Version, 
            privateKeyAlgorithm       PrivateKeyAlgorithm, 
            privateKey                PrivateKey, 
            attributes           [0]  IMPLICIT Attributes OPTIONAL 
            } 
            PrivateKey ::= OCTET STRING
            */
            uint _VERSION = 0;
            Type = new byte[1];
            // The version node's single content byte is this 0, so the element is encoded 02 01
            // 00.
            Type[0] = (byte)_VERSION;
            uint _ALGORITHM_LEN = 13;
            // The ALGORITHM and ALGORITHM_NULL bytes from the comment above placed back to back,
            // an 11-byte TLV then a 2-byte TLV, 13 bytes in all, used as the content of the
            // algorithm SEQUENCE.
            byte[] _ALGORITHM = new byte[]{ 0x06, 9, 
                           (byte)0x2A, (byte)0x86, (byte)0x48, (byte)0x86, (byte)0xf7, (byte)0x0d, 0x01, 0x01, 0x01, 0x05, 0x00 };

            LinkedList<sCryptoTools_BerTlvTriplet> BerTlvList = new LinkedList<sCryptoTools_BerTlvTriplet>();

            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, 1, 1, Type, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode Version failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_SEQUENCE, _ALGORITHM_LEN, 1, _ALGORITHM, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode AlgorithmIdentifier failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }
            // The length-field size is passed as 0 because it depends on aPkcs1PrivLen; it is
            // computed just below, before anything is summed. With index 0 the node references
            // aPkcs1Priv instead of copying it.
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_OCTETSTRING, aPkcs1PrivLen, 0, aPkcs1Priv, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            // Must run before BerCalculateSizeOfTlvList; otherwise the OCTET STRING is counted
            // with a zero-byte length field and the outer length comes out short.
            LinkedListNode<sCryptoTools_BerTlvTriplet> Element = BerTlvList.Last;
            sCryptoTools_BerTlvTriplet val = Element.Value;
            CryptoTools.CryptoToolsUtil_BerSetSizeOfLength(ref val);
            Element.Value = val;
            
            // E.g. 1190 bytes of PKCS#1 give an OCTET STRING of 1 + 3 + 1190 = 1194, with 3 for
            // the version and 15 for the algorithm, so the outer SEQUENCE length is 1212.
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)(DRM.BER_TYPE_SEQUENCE), CryptoToolsUtil_BerCalculateSizeOfTlvList(BerTlvList),
                                                     0, null, 0, MKResult.MK_TRUE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKeyInfo failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            // After the push the outer node is First; 1212 needs a 3-byte length field, so the
            // whole encoding is 1 + 3 + 1212 = 1216 bytes.
            Element = BerTlvList.First;
            val = Element.Value;
            CryptoTools.CryptoToolsUtil_BerSetSizeOfLength(ref val);
            Element.Value = val;

            aPkcs8PrivLen = BER_TLV_SIZE(Element.Value);

            aPkcs8Priv = new byte[aPkcs8PrivLen];
            if (null == aPkcs8Priv)
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv memory allocation failed");
                lRes = MKResult.MK_E_NOMEM;
                goto finish;

            }

            // Writes the header-only outer SEQUENCE, then the three children in order, filling the
            // buffer exactly.
            lRes = CryptoToolsUtil_BerStoreTlvList(aPkcs8Priv, aPkcs8PrivLen, BerTlvList);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerStoreTlvList failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

        // Reached on success too, so cleanup always runs; only a failure code clears the outputs.
        finish:

            CryptoToolsUtil_BerTlvListCleanUp(BerTlvList);

            if (MKResult.MK_FAIL(lRes))
            {
	            aPkcs8Priv = null;
	            aPkcs8PrivLen = 0;
            }
                
            return lRes;
        }
        //CryptoToolsUtil_Pkcs8_PackPkcs1Priv

        public static int CryptoToolsUtil_Pkcs8_PackPkcs1Pub(byte[] aPkcs1Pub, uint idx_aPkcs1Pub, 
                                                             uint aPkcs1PubLen, ref byte[] aPkcs8Pub, ref uint aPkcs8PubLen)
        {
            // Same build as the private variant, but without a version element and with two
            // children: the algorithm SEQUENCE and a BIT STRING whose content is aPkcs1PubLen
            // bytes of aPkcs1Pub from idx_aPkcs1Pub on. The output array is allocated here; after
            // a failure it is null and its length 0.
            string mkRes = null;
            int lRes = MKResult.MK_S_OK;

            /*PKCS#8 constants taken from http://www.openssl.org/docs/apps/pkcs8.html 
            #define VERSION 0 
            #define ALGORITHM "\x06\x09\x2A\x86\x48\x86\xf7\x0d\x01\x01\x01" 
            #define ALGORITHM_SEQ_LEN "\x05" 
            #define ALGORITHM_NULL "\x05\x00" 
            #define ALGORITHM_NULL_LEN "\x02" 
            #define ALGORITHM_SEQ "\x30" 

            ASN.1 definition 
            PrivateKeyInfo ::= SEQUENCE { 
            version                   Version, 
            privateKeyAlgorithm       PrivateKeyAlgorithm, 
            privateKey                PrivateKey, 
            attributes           [0]  IMPLICIT Attributes OPTIONAL 
            } 
            PrivateKey ::= OCTET STRING
            */
            
            uint _ALGORITHM_LEN = 13;
            // The same 13 algorithm bytes as in the private variant.
            byte[] _ALGORITHM = new byte[]{ 0x06, 9, 
                           0x2A, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01, 0x05, 0x00 };

            LinkedList<sCryptoTools_BerTlvTriplet> BerTlvList = new LinkedList<sCryptoTools_BerTlvTriplet>();

            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_SEQUENCE, _ALGORITHM_LEN, 1, _ALGORITHM, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub CryptoToolsUtil_BerTlvListAddNode AlgorithmIdentifier failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            /*PKCS#1 constants taken from http://www.openssl.org/docs/apps/rsa.html 
            /PKCS#1 RSAPublicKey ::= SEQUENCE { 
            modulus           INTEGER,  -- n 
            publicExponent    INTEGER   -- e 
            }
            */
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_BITSTRING, aPkcs1PubLen, 0, aPkcs1Pub, idx_aPkcs1Pub, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub CryptoToolsUtil_BerTlvListAddNode PublicKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }
            


            // The BIT STRING node was added with a zero length-field size and is sized here before
            // the sum is taken. A non-zero idx_aPkcs1Pub made that node copy the tail of
            // aPkcs1Pub, which must still hold at least aPkcs1PubLen bytes.
            LinkedListNode<sCryptoTools_BerTlvTriplet> Element = BerTlvList.Last;
            sCryptoTools_BerTlvTriplet val = Element.Value;
            CryptoTools.CryptoToolsUtil_BerSetSizeOfLength(ref val);
            Element.Value = val;
            

            // Outer length is 15 for the algorithm plus the BIT STRING size; e.g. 270 content
            // bytes give 1 + 3 + 270 = 274, an outer length of 289 and 293 bytes in all.
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)(DRM.BER_TYPE_SEQUENCE), CryptoToolsUtil_BerCalculateSizeOfTlvList(BerTlvList),
                                                     0, null, 0, MKResult.MK_TRUE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub CryptoToolsUtil_BerTlvListAddNode PublicKeyInfo failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            // The outer node is now First; its size fixes the total length and the array allocated
            // below.
            Element = BerTlvList.First;
            val = Element.Value;
            CryptoTools.CryptoToolsUtil_BerSetSizeOfLength(ref val);
            Element.Value = val;

            aPkcs8PubLen = BER_TLV_SIZE(Element.Value);

            aPkcs8Pub = new byte[aPkcs8PubLen];
            if (null == aPkcs8Pub)
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub memory allocation failed");
                lRes = MKResult.MK_E_NOMEM;
                goto finish;

            }

            // Writes the outer header, then the algorithm and BIT STRING elements behind it.
            lRes = CryptoToolsUtil_BerStoreTlvList(aPkcs8Pub, aPkcs8PubLen, BerTlvList);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub CryptoToolsUtil_BerStoreTlvList failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

        finish:

            CryptoToolsUtil_BerTlvListCleanUp(BerTlvList);

            if (MKResult.MK_FAIL(lRes))
            {
                aPkcs8Pub = null;
	            aPkcs8PubLen = 0;
            }

            return lRes;
        }
        //CryptoToolsUtil_Pkcs8_PackPkcs1Pub

        public static int CryptoToolsUtil_Pkcs1_PackPub(byte[] aMod, uint aModSz, byte[] aExp, uint aExpSz, 
                                                        ref byte[] aPkcs1Pub, ref uint aPkcs1PubLen)
        {
            // Encodes an RSAPublicKey SEQUENCE of two INTEGERs, modulus then exponent, taking
            // aModSz bytes of aMod and aExpSz bytes of aExp as content exactly as given. Both
            // nodes get their length-field size when created, so resizing the last node below
            // recomputes the same value. The result array is allocated here; after a failure it is
            // null and its length 0.
            string mkRes = null;
            int lRes = MKResult.MK_S_OK;

            LinkedList<sCryptoTools_BerTlvTriplet> BerTlvList = new LinkedList<sCryptoTools_BerTlvTriplet>();

            /*PKCS#1 constants taken from http://www.openssl.org/docs/apps/rsa.html 
            /PKCS#1 RSAPublicKey ::= SEQUENCE { 
            modulus           INTEGER,  -- n 
            publicExponent    INTEGER   -- e 
            }
            */
            //modulus n
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, aModSz, CryptoToolsUtil_BerCalculateSizeOfLength(aModSz), aMod, 0, 
                                                     MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub CryptoToolsUtil_BerTlvListAddNode AlgorithmIdentifier failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            //public exponent e 
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, aExpSz, CryptoToolsUtil_BerCalculateSizeOfLength(aExpSz), aExp, 0,
                                                     MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub CryptoToolsUtil_BerTlvListAddNode PublicKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }


            

            LinkedListNode<sCryptoTools_BerTlvTriplet> Element = BerTlvList.Last;
            sCryptoTools_BerTlvTriplet val = Element.Value;
            CryptoTools.CryptoToolsUtil_BerSetSizeOfLength(ref val);
            Element.Value = val;
            

            // E.g. a 256-byte modulus encodes to 1 + 3 + 256 = 260 bytes and a 3-byte exponent to
            // 5, so the outer length is 265 and the whole encoding 269 bytes.
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)(DRM.BER_TYPE_SEQUENCE), CryptoToolsUtil_BerCalculateSizeOfTlvList(BerTlvList),
                                                     0, null, 0, MKResult.MK_TRUE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub CryptoToolsUtil_BerTlvListAddNode PublicKeyInfo failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            // The outer node is now First; its length-field size depends on the sum just taken.
            Element = BerTlvList.First;
            val = Element.Value;
            CryptoTools.CryptoToolsUtil_BerSetSizeOfLength(ref val);
            Element.Value = val;

            aPkcs1PubLen = BER_TLV_SIZE(Element.Value);

            aPkcs1Pub = new byte[aPkcs1PubLen]; 
            if (null == aPkcs1Pub)
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub memory allocation failed");
                lRes = MKResult.MK_E_NOMEM;
                goto finish;

            }

            // Writes the outer header, then the modulus and exponent INTEGERs.
            lRes = CryptoToolsUtil_BerStoreTlvList(aPkcs1Pub, aPkcs1PubLen, BerTlvList);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Pub CryptoToolsUtil_BerStoreTlvList failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

        finish:

            CryptoToolsUtil_BerTlvListCleanUp(BerTlvList);

            if (MKResult.MK_FAIL(lRes))
            {
                aPkcs1Pub = null;
	            aPkcs1PubLen = 0;
            }

            return lRes;
        }
        //CryptoToolsUtil_Pkcs1_PackPub

        public static int CryptoToolsUtil_Pkcs1_PackPriv(RSAParameters aParam, ref byte[] aPkcs1Pub, ref uint aPkcs1PubLen)
        {
            // Encodes an RSAPrivateKey from aParam: version 0, then Modulus, Exponent, D, P, Q,
            // DP, DQ and InverseQ as INTEGERs in that order, each array's bytes used unchanged as
            // content. All eight arrays must be non-null, since their Length is read. The encoding
            // comes back through aPkcs1Pub and aPkcs1PubLen, which are null and 0 after a failure.
            string mkRes = null;
            int lRes = MKResult.MK_S_OK;

            LinkedList<sCryptoTools_BerTlvTriplet> BerTlvList = new LinkedList<sCryptoTools_BerTlvTriplet>();

            /*PKCS#1 constants taken from http://www.openssl.org/docs/apps/rsa.html 
            /PKCS#1 RSAPublicKey ::= SEQUENCE { 
            modulus           INTEGER,  -- n 
            publicExponent    INTEGER   -- e 
            }
            */
            //version
            byte[] Version = new byte[1];
            // Version content byte 0, encoded 02 01 00.
            Version[0] = (byte)0;
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, 1, CryptoToolsUtil_BerCalculateSizeOfLength(1), 
                                         Version, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }


            //modulus n
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, (uint)aParam.Modulus.Length, CryptoToolsUtil_BerCalculateSizeOfLength((uint)aParam.Modulus.Length),
                                                     aParam.Modulus, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            //public exponent e 
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, (uint)aParam.Exponent.Length, CryptoToolsUtil_BerCalculateSizeOfLength((uint)aParam.Exponent.Length), 
                                                     aParam.Exponent, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            //private exponent d
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, (uint)aParam.D.Length, CryptoToolsUtil_BerCalculateSizeOfLength((uint)aParam.D.Length), 
                                                     aParam.D, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            //prime1 p
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, (uint)aParam.P.Length, CryptoToolsUtil_BerCalculateSizeOfLength((uint)aParam.P.Length), 
                                                     aParam.P, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }
            //prime2 q
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, (uint)aParam.Q.Length, CryptoToolsUtil_BerCalculateSizeOfLength((uint)aParam.Q.Length), 
                                                     aParam.Q, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            //exponent1 dp
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, (uint)aParam.DP.Length, CryptoToolsUtil_BerCalculateSizeOfLength((uint)aParam.DP.Length), 
                                                     aParam.DP, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            //exponent2 dq
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, (uint)aParam.DQ.Length, CryptoToolsUtil_BerCalculateSizeOfLength((uint)aParam.DQ.Length), 
                                                     aParam.DQ, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            //coefficient 
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)DRM.BER_TYPE_INTEGER, (uint)aParam.InverseQ.Length, CryptoToolsUtil_BerCalculateSizeOfLength((uint)aParam.InverseQ.Length), 
                                                     aParam.InverseQ, 0, MKResult.MK_FALSE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PrivateKey failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }



            // Already sized when created; recomputing gives the same value.
            LinkedListNode<sCryptoTools_BerTlvTriplet> Element = BerTlvList.Last;
            sCryptoTools_BerTlvTriplet val = Element.Value;
            CryptoTools.CryptoToolsUtil_BerSetSizeOfLength(ref val);
            Element.Value = val;

            // Outer length is the sum of the nine INTEGER sizes, e.g. 3 for the version and 260
            // for a 256-byte modulus.
            lRes = CryptoToolsUtil_BerTlvListAddNode(BerTlvList, (byte)(DRM.BER_TYPE_SEQUENCE), CryptoToolsUtil_BerCalculateSizeOfTlvList(BerTlvList),
                                                     0, null, 0, MKResult.MK_TRUE);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerTlvListAddNode PublicKeyInfo failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

            Element = BerTlvList.First;
            val = Element.Value;
            CryptoTools.CryptoToolsUtil_BerSetSizeOfLength(ref val);
            Element.Value = val;

            // Total = 1 + outer length-field size + outer length, which is the exact size of the
            // array allocated next.
            aPkcs1PubLen = BER_TLV_SIZE(Element.Value);

            aPkcs1Pub = new byte[aPkcs1PubLen]; 
            if (null == aPkcs1Pub)
            {
                Log.MK_LOGERR("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv memory allocation failed");
                lRes = MKResult.MK_E_NOMEM;
                goto finish;

            }

            // Writes the outer header, then the nine INTEGERs in the order they were added.
            lRes = CryptoToolsUtil_BerStoreTlvList(aPkcs1Pub, aPkcs1PubLen, BerTlvList);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> CryptoToolsUtil_Pkcs8_PackPkcs1Priv CryptoToolsUtil_BerStoreTlvList failed 0x{0:x} \"{1}\"",
                          lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));
                goto finish;
            }

        // Reached on success too; the list is emptied on every path.
        finish:

            CryptoToolsUtil_BerTlvListCleanUp(BerTlvList);

            if (MKResult.MK_FAIL(lRes))
            {
                aPkcs1Pub = null;
	            aPkcs1PubLen = 0;
            }

            return lRes;
        }
        //CryptoToolsUtil_Pkcs1_PackPriv

        public static int CryptoTools_SetAesKey(byte[] aKey, uint aKeyLen, byte[] aInitVector, uint aIVLen,
                                                ref byte[] aAESKey, ref byte[] aAESIV)
        {
            // Copies the key and IV into newly allocated arrays of DRM.AES_256_KEY_SIZE and
            // DRM.AES_BLOCK_SIZE bytes, so later changes to the caller's buffers do not reach
            // them. The asserts are its only checks, and it always returns MK_S_OK.
            int lRes = MKResult.MK_S_OK;
            string mkRes = null;

            Log.MK_LOGTRAC("<DRM> >>> enter CryptoTools_SetAesKey(0x{0:x}, {1}, 0x{2:x},{3})",
                        aKey, aKeyLen, aInitVector, aIVLen);

            MKType.MK_ASSERT(null != aKey);
            MKType.MK_ASSERT(null != aInitVector);
            MKType.MK_ASSERT(aKeyLen == DRM.AES_256_KEY_SIZE);
            MKType.MK_ASSERT(aIVLen == DRM.AES_BLOCK_SIZE);

	        aAESKey = new byte[DRM.AES_256_KEY_SIZE];
	        aAESIV = new byte[DRM.AES_BLOCK_SIZE];
	        // Array.Copy throws if aKey or aInitVector is shorter than the size being copied.
	        Array.Copy(aKey, aAESKey, (int)DRM.AES_256_KEY_SIZE);
	        Array.Copy(aInitVector, aAESIV, (int)DRM.AES_BLOCK_SIZE);

            Log.MK_LOGTRAC("<DRM> <<< leave CryptoTools_SetAesKey\t\t0x{0:x} \"{1}\"",
                      lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));

            return lRes;
        }
        // CryptoTools_SetAesKey
        public static int DecryptRSA(byte[] aKey, uint aKeySz, byte[] aBuf, uint aIdx, ref uint aBufLen)
        {
            // Creates a new RSA object for each call. It imports the key blob of aKeySz bytes
            // first, then decrypts aBufLen bytes of aBuf at aIdx; aBufLen is passed on by ref, so
            // Decrypt may change it. The first failing code is logged and returned.
            int lRes = MKResult.MK_S_OK;
            RSA Rsa = new RSA();
            lRes = Rsa.ImportKeys(aKey, aKeySz);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGERR("RSA::ImportKeys fails {0:x}", lRes);
                return lRes;
            }

            lRes = Rsa.Decrypt(aBuf, aIdx, ref aBufLen);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGERR("RSA::Decrypt fails {0:x}", lRes);
                return lRes;
            }
            return lRes;
        }
        // DecryptRSA

        public static int EncryptAES(byte[] aKey, byte[] aIV, byte[] aBuf, uint aIdx, ref uint aBufLen)
        {
            // Builds a new AES object from key and IV for each call. aBufLen is handed on by
            // value, so this method leaves the caller's length unchanged. A failure code is logged
            // and returned; otherwise MK_S_OK.
            int lRes = MKResult.MK_S_OK;
            AES Aes = new AES(aKey, aIV);
            lRes=Aes.Encrypt(aBuf,aIdx,aBufLen);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGERR("AES::Encrypt failed {0:x}", lRes);
                return lRes;
            }
            return MKResult.MK_S_OK;
        }
        // EncryptAES
        public static int DecryptAES(byte[] aKey, byte[] aIV, byte[] aBuf, uint aIdx, ref uint aBufLen)
        {
            // Mirrors EncryptAES with Decrypt; the caller's aBufLen is likewise left unchanged.
            int lRes = MKResult.MK_S_OK;
            AES Aes = new AES(aKey, aIV);
            lRes = Aes.Decrypt(aBuf, aIdx, aBufLen);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGERR("AES::Decrypt failed {0:x}", lRes);
                return lRes;
            }
            return MKResult.MK_S_OK;
        }
        // DecryptAES
        public static int CryptoTools_CalculateHash_SHA256(byte[] aBuf, UInt32 idx_aBuf, uint aBufLen, 
                                                           ref byte[] aHashValue, ref uint aHashLen)
        {
            // Hashes aBufLen bytes from idx_aBuf with SHA256Managed. aHashValue is replaced by the
            // new digest array whatever it held before, and aHashLen is set to
            // DRM.SHA256_DIGEST_LENGTH. An out-of-range idx_aBuf or aBufLen makes ComputeHash
            // throw instead of returning an error code.
            int lRes = MKResult.MK_S_OK;
            string mkRes = null;

            Log.MK_LOGTRAC("<DRM> >>> enter CryptoTools.CryptoTools_CalculateHash_SHA256(0x{0:x}, {1}, 0x{2:x}, 0x{3:x})",
                        aBuf, aBufLen, aHashValue, aHashLen);

            MKType.MK_ASSERT(null != aBuf);

            SHA256Managed sha256 = new SHA256Managed();
            aHashValue = sha256.ComputeHash(aBuf, (int)idx_aBuf, (int)aBufLen);
            aHashLen = DRM.SHA256_DIGEST_LENGTH;

            Log.MK_LOGTRAC("<DRM> <<< leave CryptoTools.CryptoTools_CalculateHash_SHA256\t0x{0:x} \"{1}\"",
                      lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));

            return lRes;
        }
        // CryptoTools_CalculateHash_SHA256
        public static int CryptoTools_CalculateHash_MD5(byte[] aBuf, UInt32 idx_aBuf, uint aBufLen, 
                                                        ref byte[] aHashValue, ref uint aHashLen)
        {
            int lRes = MKResult.MK_S_OK;
            string mkRes = null;

            Log.MK_LOGTRAC("<DRM> >>> enter CryptoTools.CryptoTools_CalculateHash_MD5(0x{0:x}, {1}, 0x{2:x}, 0x{3:x})",
                        aBuf, aBufLen, aHashValue, aHashLen);

            MKType.MK_ASSERT(null != aBuf);

            // The range is first copied into its own array, which is then passed whole to
            // MD5Core.GetHash; Array.Copy throws if the range runs past the end of aBuf.
            byte[] TmpBuf = new byte[aBufLen];
            Array.Copy(aBuf, (int)idx_aBuf, TmpBuf, 0, (int)aBufLen);
            aHashValue = MD5Core.GetHash(TmpBuf);
	        // The length is set from DRM.MD5_DIGEST_LENGTH, not from the returned array.
	        aHashLen = DRM.MD5_DIGEST_LENGTH;

            Log.MK_LOGTRAC("<DRM> <<< leave CryptoTools.CryptoTools_CalculateHash_MD5\t0x{0:x} \"{1}\"",
                      lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref mkRes));

            return lRes;
        }
        // CryptoTools_CalculateHash_MD5
    }
}
