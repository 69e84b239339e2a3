/*
 * Parses and checks the DRM boxes of an MP4 stream and decrypts its protected parts. mbdl boxes
 * are licenses and mbdc boxes are content headers; moov, moof and samples are decrypted with AES,
 * and licenses and the device key file are read with helper parsers. MK_ElranexDrmCreateDecrypt
 * turns an already parsed license and its keys into an MK_ElranexDrmParams, whose CryptoParams
 * holds the active AES key and IV. MK_ElranexDrmDecryptBox walks boxes in an RBuf and hands each
 * one to a Handle helper that updates that shared state. An mbdc box must set mEncryptAlgorithm
 * before moov/moof decryption or MK_ElranexDrmDecryptSample does anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ElvaZo;

namespace DRM { 
public class DRM
{
    #region constants
    /// <summary>
    /// When true, MK_ElranexDrmCreateDecrypt rejects options that lack any of the user, device or
    /// Xvalue ID arrays.
    /// </summary>
    public static bool DRM_REQUIRE_ID_STRINGS_FOR_PLAY = false;
    public static bool DRM_REQUIRE_PRIV_KEY_FOR_LIC_INFO = false;
    /// <summary>
    /// When false, ElranexDrmLocal_HandleCntk consumes a cntk box whole without reading its
    /// contents.
    /// </summary>
    public static bool DRM_SUPPORT_CNTK_BOX = false;
    public static bool DRM_IGNORE_WINCRYPT_ERROR_80090005_BAD_DATA = true;
    public static bool DRM_IGNORE_WINCRYPT_ERROR_0xEA_MORE_DATA = false;

    /// <summary>
    /// Each box type is packed big-endian with its first character in the high byte. This is the
    /// value Endian.MK_LdB_U32 reads from bytes 4..7 of a box header, so the switch in
    /// MK_ElranexDrmDecryptBox and the type checks can compare it directly.
    /// </summary>
    public const UInt32 MBDC_STRING_AS_BE_INT = (UInt32)(((byte)'m') << 24 | ((byte)'b') << 16 | ((byte)'d') << 8 | ((byte)'c'));
    public const UInt32 MBDK_STRING_AS_BE_INT = (UInt32)(((byte)'m') << 24 | ((byte)'b') << 16 | ((byte)'d') << 8 | ((byte)'k'));
    public const UInt32 MBDL_STRING_AS_BE_INT = (UInt32)(((byte)'m') << 24 | ((byte)'b') << 16 | ((byte)'d') << 8 | ((byte)'l'));
    public const UInt32 MOOV_STRING_AS_BE_INT = (UInt32)(((byte)'m') << 24 | ((byte)'o') << 16 | ((byte)'o') << 8 | ((byte)'v'));
    public const UInt32 MOOF_STRING_AS_BE_INT = (UInt32)(((byte)'m') << 24 | ((byte)'o') << 16 | ((byte)'o') << 8 | ((byte)'f'));
    public const UInt32 MDAT_STRING_AS_BE_INT = (UInt32)(((byte)'m') << 24 | ((byte)'d') << 16 | ((byte)'a') << 8 | ((byte)'t'));
    public const UInt32 CNTK_STRING_AS_BE_INT = (UInt32)(((byte)'c') << 24 | ((byte)'n') << 16 | ((byte)'t') << 8 | ((byte)'k'));
    public static UInt32 CNTK_BOX_SIZE       = 40;

    public static byte BER_TYPE_SEQUENCE   = 0x30;
    public static byte BER_TYPE_INTEGER    = 0x02;
    public static byte BER_TYPE_BITSTRING  = 0x03;
    public static byte BER_TYPE_OCTETSTRING = 0x04;

    public static UInt32 SHA256_DIGEST_LENGTH = 32;
    public static UInt32 MD5_DIGEST_LENGTH = 16;
    public static UInt32 AES_256_KEY_SIZE = 32;
    public static UInt32 AES_BLOCK_SIZE = 16;
    /// <summary>
    /// 2048-bit RSA gives 256-byte cipher blocks, and license bodies are RSA-decrypted in units of
    /// this size.
    /// </summary>
    public static UInt32 PRIV_KEY_BIT_LENGTH = 2048;
    public static UInt32 RSA_BLOCK_SIZE = PRIV_KEY_BIT_LENGTH/8;
    public static UInt32 RSA_BLOCK_SIZE_ENCRYPT = RSA_BLOCK_SIZE - 11; ///< in .Net the pading is 11 bytes
    /// <summary>
    /// The 1.0 mbdc layout is an 8-byte box header, 2 version bytes, an 8-byte inventory ID, a
    /// 4-byte content expiry, a 2-byte algorithm, a 4-byte encrypt offset, a 4-byte encrypt size
    /// and a trailing SHA-256 digest.
    /// </summary>
    public static UInt32 MOBIDRM_1_0_HEADER_SIZE = 8 + 2 + 8 + 4 + 2 + 4 + 4 + SHA256_DIGEST_LENGTH; /* 64 */
    /// <summary>
    /// The 1.1 mbdc layout drops expiry, offset and size and puts a 4-byte broadcast ID at offset
    /// 18, giving 8+2+8+4+2+32.
    /// </summary>
    public static UInt32 MOBIDRM_1_1_HEADER_SIZE = 8 + 2 + 8 + 4 + 2 + SHA256_DIGEST_LENGTH; ///< 56
    public static UInt32 MOBIDRM_PREVBUF_SIZE = MOBIDRM_1_0_HEADER_SIZE;
    public static UInt32 MP4_BOX_HEADER_SIZE = 4 + 4;

    /// <summary>
    /// Together these accept only versions 1.0 and 1.1 and encryption algorithms 1 to 3 in
    /// ParseMbdc, and versions 1.0 and 1.1 in ParseMbdl.
    /// </summary>
    public static UInt32 DRM_SUPPORTED_MAJOR_VERSION_MAX = 1;
    public static UInt32 DRM_SUPPORTED_MAJOR_VERSION_MIN = 1;
    public static UInt32 DRM_SUPPORTED_MINOR_VERSION_MIN = 0;
    public static UInt32 DRM_SUPPORTED_MINOR_VERSION_MAX = 1;
    public static UInt32 DRM_SUPPORTED_ENCRYPTION_ALGORITHM_MIN = 1;

    public static UInt32 DRM_SUPPORTED_ENCRYPTION_ALGORITHM_MAX = 3;
    /// <summary>
    /// Samples are decrypted in a repeating pattern of 64 cipher bytes followed by 512 plain bytes,
    /// a stride of 576.
    /// </summary>
    public static UInt32 DRM_KEY_FRAME_CIPHER_SIZE = 64; ///< bytes
    public static UInt32 DRM_KEY_FRAME_SKIP_SIZE = 512;  ///< bytes

    /// <summary>
    /// License types: DRM carries the content key itself, package carries keys for later in-stream
    /// licenses, and content is such an in-stream license decrypted with a package key.
    /// </summary>
    public static byte DRM_LICENSE_TYPE_DRM     = 0;
    public static byte DRM_LICENSE_TYPE_PACKAGE = 1;
    public static byte DRM_LICENSE_TYPE_CONTENT = 2;

    #endregion
    #region DRM decryption

    /// <summary>
    /// Turns a raw key into an AES key and IV. When aKeys is given, the key with aKeyId is looked
    /// up in it and replaces aEncKey and aEncKeyLen through ref, so the passed values are ignored.
    /// The key bytes are then hashed with MD5, and the key and digest go to CryptoTools_SetAesKey.
    /// Callers use key ID 1 for DRM-type and in-stream licenses, and the license's mKeyID for
    /// decrypting a content license body. The first failing step's code is returned.
    /// </summary>
    static int ElranexDrmLocal_SetAesKey(LinkedList<MK_DrmKey> aKeys, UInt32 aKeyId, byte[] aEncKey, UInt16 aEncKeyLen, ref byte[] aAESKey, ref byte[] aAESIV)
    {
        int lRes = MKResult.MK_S_OK;
        byte[] lKeyHash = null;
        UInt32 lKeyHashLen = 0;
        string lResultDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmLocal_SetAesKey(0x{0:x}, {1}, 0x{2:x}, {3})", aKeys, aKeyId, aEncKey, aEncKeyLen);
        // Needs at least one key source: a list to search or raw key bytes.
        MKType.MK_ASSERT(null != aKeys || null != aEncKey);

        if (null != aKeys)
        {
            // find key if aKeys is not NULL
            if (MKResult.MK_FAIL(lRes = DRMExternalApi.MK_ElranexDrmKeysFind(aKeys, aKeyId, ref aEncKey, ref aEncKeyLen)))
            {
                Log.MK_LOGDBG("<DRM> ElranexDrmLocal_SetAesKey keyId {0} not found, lRes=0x{1:x}", aKeyId, lRes);
                goto end;
            }
        }

        // hash the key
        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_CalculateHash_MD5(aEncKey, 0, aEncKeyLen, ref lKeyHash, ref lKeyHashLen)))
        {
            Log.MK_LOGDBG("<DRM> ElranexDrmLocal_SetAesKey calculate MD5 hash failed, lRes=0x{0:x}", lRes);
            goto end;
        }

        // setup the key
        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_SetAesKey(aEncKey, aEncKeyLen, lKeyHash, lKeyHashLen, ref aAESKey, ref aAESIV)))
        {
            Log.MK_LOGDBG("<DRM> ElranexDrmLocal_SetAesKey set AES key failed, lRes=0x{0:x}", lRes);
            goto end;
        }

        lKeyHash = null;
        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmLocal_SetAesKey\t0x{0:x} \"{1}\"", MKResult.MK_S_OK, DRMResult.MK_DRM_GetResultDesc(MKResult.MK_S_OK, ref lResultDescr));
        return MKResult.MK_S_OK;

    // Failure path: lRes still holds the code of the step that failed.
    end:
        lKeyHash = null;
        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmLocal_SetAesKey\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResultDescr));
        return lRes;
    }

    /// <summary>
    /// Checks that the range [aOffset, aOffset+aLen) lies within aSize without computing
    /// aOffset+aLen, which could wrap around in UInt32. Example: offset 10, length 0xFFFFFFF8 and
    /// size 100 would wrap to a sum of 2 and pass; here aSize-aOffset is 90, so the range is
    /// rejected.
    /// </summary>
    static bool ElranexDrmLocal_InBounds(UInt32 aOffset, UInt32 aLen, UInt32 aSize)
    {
        return aOffset <= aSize && aLen <= aSize - aOffset;
    }

    #region public methods

    /// <summary>
    /// Reads an mbdc content header into aMbdc and checks it. The checks are the size for its minor
    /// version, the version and algorithm range, an exact box length, the type, the content expiry
    /// (1.0 only) and a SHA-256 digest of the header body. It returns MK_E_IARG for a short buffer,
    /// MK_E_DRM_CNTNSUP for an unsupported version or algorithm, MK_E_DRM_CNTCRPT for a bad length,
    /// type or digest, and MK_E_DRM_CNTEXP when expired. aCryptoHandle is only asserted, not used.
    /// </summary>
    public static int ElranexDrmUtil_ParseMbdc(Object aCryptoHandle, byte[] aBuf, UInt32 aSize, UInt32 aTime, ref MK_ElranexDrmMbdcHeader aMbdc)
    {
        byte[] lSha256 = null;
        UInt32 lSha256Len = 0;
        int lRes = MKResult.MK_S_OK;
        // The defaults describe the 1.1 layout: the box is 56 bytes and the digest sits at 24,
        // that is 56-32.
        UInt32 lBoxLen1 = DRM.MOBIDRM_1_1_HEADER_SIZE;
        UInt32 lSHAoffset = 24;
        string lResDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmUtil_ParseMbdc(0x{0:x}, 0x{1:x}, {2}, 0x{3:x}, 0x{4:x})", aCryptoHandle, aBuf, aSize, aTime, aMbdc);
        MKType.MK_ASSERT(null != aCryptoHandle);
        MKType.MK_ASSERT(null != aBuf);

        #region parse header
        // Fields common to both layouts: length at 0, type at 4, major version at 8, minor version
        // at 9 and the 8-byte inventory ID at 10.
        aMbdc.mBoxLen = Endian.MK_LdB_U32(aBuf, 0);
        aMbdc.mBoxType = Endian.MK_LdB_U32(aBuf, 4);
        aMbdc.mMajorVersion = Endian.MK_LdB_U8(aBuf, 8);
        aMbdc.mMinorVersion = Endian.MK_LdB_U8(aBuf, 9);
        aMbdc.mInventoryID = Endian.MK_LdB_U64(aBuf, 10);

        // Minor version 0 selects the 64-byte layout. Any other minor value is read with the 1.1
        // layout here and rejected later if above 1.
        if (0 == aMbdc.mMinorVersion)
        {
            // basic header size and box length verification
            if (aSize < DRM.MOBIDRM_1_0_HEADER_SIZE)
            {
                Log.MK_LOGWARN("<DRM> ElranexDrmUtil_ParseMbdc check arguments failed aSize={0} < {1}(MOBIDRM_1_0_HEADER_SIZE)", aSize, DRM.MOBIDRM_1_0_HEADER_SIZE);
                lRes = MKResult.MK_E_IARG;
                goto bail;
            }
            aMbdc.mContentExpiry = Endian.MK_LdB_U32(aBuf, 18);
            aMbdc.mEncryptAlgorithm = Endian.MK_LdB_U16(aBuf, 22);
            aMbdc.mEncryptOffset = Endian.MK_LdB_U32(aBuf, 24);
            aMbdc.mEncryptSize = Endian.MK_LdB_U32(aBuf, 28);
            lBoxLen1 = DRM.MOBIDRM_1_0_HEADER_SIZE;
            // For 1.0 the digest sits at 64-32 = 32, right after the encrypt size field.
            lSHAoffset = DRM.MOBIDRM_1_0_HEADER_SIZE - DRM.SHA256_DIGEST_LENGTH;
        }
        else
        {
            // basic header size and box length verification
            if (aSize < DRM.MOBIDRM_1_1_HEADER_SIZE)
            {
                Log.MK_LOGWARN("<DRM> ElranexDrmUtil_ParseMbdc check arguments failed aSize={0} < {1}(MOBIDRM_1_1_HEADER_SIZE)", aSize, DRM.MOBIDRM_1_1_HEADER_SIZE);
                lRes = MKResult.MK_E_IARG;
                goto bail;
            }

            aMbdc.mBroadcastID = Endian.MK_LdB_U32(aBuf, 18);
            aMbdc.mEncryptAlgorithm = Endian.MK_LdB_U16(aBuf, 22);
        }
        #endregion
        Log.MK_LOGTRAC("    <DRM> MBDC BoxLen = {0}", aMbdc.mBoxLen);
        Log.MK_LOGTRAC("    <DRM> MBDC BoxType = 0x{0:x}", aMbdc.mBoxType);
        Log.MK_LOGTRAC("    <DRM> MBDC MajorVer = {0}", aMbdc.mMajorVersion);
        Log.MK_LOGTRAC("    <DRM> MBDC MinorVer = {0}", aMbdc.mMinorVersion);
        Log.MK_LOGTRAC("    <DRM> MBDL InventoryID = {0}", aMbdc.mInventoryID);
        Log.MK_LOGTRAC("    <DRM> MBDC ContentExpiry = 0x{0:x}", aMbdc.mContentExpiry);
        Log.MK_LOGTRAC("    <DRM> MBDC BroadcastID = {0}", aMbdc.mBroadcastID);
        Log.MK_LOGTRAC("    <DRM> MBDC EncryptAlgorithm = {0}", aMbdc.mEncryptAlgorithm);
        Log.MK_LOGTRAC("    <DRM> MBDC EncryptOffset = {0}", aMbdc.mEncryptOffset);
        Log.MK_LOGTRAC("    <DRM> MBDC EncryptSize = {0}", aMbdc.mEncryptSize);

        // verify version, box length, type of the box and content expiry time
        if (DRM_SUPPORTED_MAJOR_VERSION_MIN > aMbdc.mMajorVersion ||
            DRM_SUPPORTED_MAJOR_VERSION_MAX < aMbdc.mMajorVersion ||
            DRM_SUPPORTED_MINOR_VERSION_MAX < aMbdc.mMinorVersion ||
            DRM_SUPPORTED_ENCRYPTION_ALGORITHM_MIN > aMbdc.mEncryptAlgorithm ||
            DRM_SUPPORTED_ENCRYPTION_ALGORITHM_MAX < aMbdc.mEncryptAlgorithm)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdc basic verification failed, unsupported version {0}.{1} or EncryptAlgorithm {2}", aMbdc.mMajorVersion, aMbdc.mMinorVersion, aMbdc.mEncryptAlgorithm);
            lRes = DRMResult.MK_E_DRM_CNTNSUP;
        }
        else if (lBoxLen1 != aMbdc.mBoxLen || DRM.MBDC_STRING_AS_BE_INT != aMbdc.mBoxType)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdc basic verification failed, BoxLen=0x{0:x}, BoxType=0x{1:x} \"{2}{3}{4}{5}\"", aMbdc.mBoxLen, aMbdc.mBoxType, (char)((aMbdc.mBoxType & 0xff000000) >> 24), (char)((aMbdc.mBoxType & 0x00ff0000) >> 16), (char)((aMbdc.mBoxType & 0x0000ff00) >> 8), (char)((aMbdc.mBoxType & 0x000000ff) >> 0));
            lRes = DRMResult.MK_E_DRM_CNTCRPT;
        }
        else if (0 == aMbdc.mMinorVersion && 0 != aTime && aTime > aMbdc.mContentExpiry)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdc basic verification failed, Current Time=0x{0:x} is greater than Content Expiry=0x{1:x}", aTime, aMbdc.mContentExpiry);
            lRes = DRMResult.MK_E_DRM_CNTEXP;
        }
        else
        {
            // verify the SHA-256 key frame hash, protect the main header content status
            if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_CalculateHash_SHA256(aBuf, DRM.MP4_BOX_HEADER_SIZE, lBoxLen1 - DRM.SHA256_DIGEST_LENGTH - DRM.MP4_BOX_HEADER_SIZE, ref lSha256, ref lSha256Len)))
            {
                string lResDes = null;
                Log.MK_LOGDBG("<DRM> ElranexDrmUtil_ParseMbdc calculate SHA-256 hash failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDes));
            }
            else if (Memory.MK_Mem_Cmp(aBuf, lSHAoffset, lSha256, 0, DRM.SHA256_DIGEST_LENGTH) != 0)
            {
                Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdc checksum not OK");
                lRes = DRMResult.MK_E_DRM_CNTCRPT;
            }
            else
            {
                Log.MK_LOGTRAC("<DRM> InventoryID={0}, Header parsed and verified", aMbdc.mInventoryID);
                lSha256 = null;
                Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmUtil_ParseMbdc\t0x{0:x} \"{1}\"", MKResult.MK_S_OK, DRMResult.MK_DRM_GetResultDesc(MKResult.MK_S_OK, ref lResDescr));
                return MKResult.MK_S_OK;
            }
        }

    // Reached for short input and for every failed check; aMbdc keeps whatever fields were already
    // read.
    bail:
        lSha256 = null;
        Log.MK_LOGTRAC("<DRM> InventoryID={0}, failure parsing this Header:", aMbdc.mInventoryID);
        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmUtil_ParseMbdc\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
        return lRes;
    }

    /// <summary>
    /// Parses an mbdl license box into a new aMbdl. It reads the fixed header and three
    /// length-prefixed IDs, then checks size, type, version and expiry. When aIDs is given, the
    /// license IDs must match it. When aCryptoHandle is given, the body is decrypted (AES with a
    /// package key for content licenses, RSA per block otherwise), its leading SHA-256 must equal
    /// the hash of the header, and the key entries after it are appended to aKeys. The start time
    /// is checked last.
    /// </summary>
    public static int ElranexDrmUtil_ParseMbdl(Object aCryptoHandle, byte[] aBuf, UInt32 aSize, UInt32 aTime, MK_ElranexDrmIDs aIDs, LinkedList<MK_DrmKey> aPkgKeys, ref MK_ElranexDrmLicense aMbdl, LinkedList<MK_DrmKey> aKeys)
    {
        LinkedListNode<MK_DrmKey> lKeyNode = null;
        // 42 is where the ID section starts in the 1.1 layout; the 1.0 branch below changes it to
        // 30.
        UInt32 lOffset = 42;
        byte[] lSha256 = null;
        UInt32 lSha256Len = 0;
        byte[] lMBDLplain = null;
        int lRes = MKResult.MK_S_OK;
        string lResDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmUtil_ParseMbdl(0x{0:x}, 0x{1:x}, {2}, 0x{3:x}, 0x{4:x}, 0x{5:x}, 0x{6:x}, 0x{7:x})", aCryptoHandle, aBuf, aSize, aTime, aIDs, aPkgKeys, aMbdl, aKeys);
        MKType.MK_ASSERT(null != aBuf);
        // free Package Keys on every new Package
        if (null != aKeys)
        {
            // The output key list is emptied first so keys from an earlier license don't mix in.
            // Keys appended before a later failure stay in the list.
            DRMExternalApi.MK_ElranexDrmKeysDelete(aKeys);
        }

        #region parse header
        aMbdl = new MK_ElranexDrmLicense();
        // At least 10 bytes are needed to read the fields up to the minor version, and aSize may
        // not claim more bytes than the array holds.
        if (aSize < 10 || aSize > (UInt32)aBuf.Length)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, Size=0x{0:x}", aSize);
            lRes = DRMResult.MK_E_DRM_LICCRPT;
            goto bail;
        }
        aMbdl.mBoxLen = Endian.MK_LdB_U32(aBuf, 0);
        aMbdl.mBoxType = Endian.MK_LdB_U32(aBuf, 4);
        aMbdl.mMajorVersion = Endian.MK_LdB_U8(aBuf, 8);
        aMbdl.mMinorVersion = Endian.MK_LdB_U8(aBuf, 9);
        // The fixed header plus the one-byte user ID length must fit: 31 bytes for 1.0 and 43 for
        // 1.1.
        if (aSize < (0 == aMbdl.mMinorVersion ? 30u : 42u) + 1)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, Size=0x{0:x}", aSize);
            lRes = DRMResult.MK_E_DRM_LICCRPT;
            goto bail;
        }
        // Layout from offset 10: license ID, then an 8-byte inventory ID at 14. For 1.0, expiry is
        // at 22 and start at 26. For 1.1, broadcast ID is at 22, package ID at 26, key ID at 30,
        // expiry at 34 and start at 38.
        aMbdl.mLicenseID = Endian.MK_LdB_U32(aBuf, 10);
        aMbdl.mInventoryID = Endian.MK_LdB_U64(aBuf, 14);
        if (0 == aMbdl.mMinorVersion)
        {
            aMbdl.mLicenseExpiry = Endian.MK_LdB_U32(aBuf, 22);
            aMbdl.mLicenseStart = Endian.MK_LdB_U32(aBuf, 26);
            lOffset = 30;
        }
        else
        {
            aMbdl.mBroadcastID = Endian.MK_LdB_U32(aBuf, 22);
            aMbdl.mPackageID = Endian.MK_LdB_U32(aBuf, 26);
            aMbdl.mKeyID = Endian.MK_LdB_U32(aBuf, 30);
            aMbdl.mLicenseExpiry = Endian.MK_LdB_U32(aBuf, 34);
            aMbdl.mLicenseStart = Endian.MK_LdB_U32(aBuf, 38);
        }
        aMbdl.mIDs = new MK_ElranexDrmIDs();
        // Each ID is a one-byte length followed by that many bytes. The bounds check adds 1 so the
        // next ID's length byte is also covered. Example: at offset 42 the length reads 5 and
        // lOffset becomes 43, which needs 43+6 ≤ aSize for bytes 43..47 and the device length at
        // 48.
        aMbdl.mIDs.mUserIDLen   = Endian.MK_LdB_U8(aBuf, lOffset++);
        if (!ElranexDrmLocal_InBounds(lOffset, (UInt32)aMbdl.mIDs.mUserIDLen + 1, aSize))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, UserIDLen={0}, Size=0x{1:x}", aMbdl.mIDs.mUserIDLen, aSize);
            lRes = DRMResult.MK_E_DRM_LICCRPT;
            goto bail;
        }
        aMbdl.mIDs.mUserID = new byte[aMbdl.mIDs.mUserIDLen];
        // MK_Mem_CloneN supplies the array that is kept, so the allocation on the line before it
        // is replaced.
        aMbdl.mIDs.mUserID = Memory.MK_Mem_CloneN(aBuf, lOffset, aMbdl.mIDs.mUserIDLen, aMbdl.mIDs.mUserIDLen);
        lOffset += aMbdl.mIDs.mUserIDLen;
        aMbdl.mIDs.mDeviceIDLen = Endian.MK_LdB_U8(aBuf, lOffset++);
        if (!ElranexDrmLocal_InBounds(lOffset, (UInt32)aMbdl.mIDs.mDeviceIDLen + 1, aSize))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, DeviceIDLen={0}, Size=0x{1:x}", aMbdl.mIDs.mDeviceIDLen, aSize);
            lRes = DRMResult.MK_E_DRM_LICCRPT;
            goto bail;
        }
        aMbdl.mIDs.mDeviceID = new byte[aMbdl.mIDs.mDeviceIDLen];
        aMbdl.mIDs.mDeviceID = Memory.MK_Mem_CloneN(aBuf, lOffset, aMbdl.mIDs.mDeviceIDLen, aMbdl.mIDs.mDeviceIDLen);
        lOffset += aMbdl.mIDs.mDeviceIDLen;
        aMbdl.mIDs.mXvalueIDLen = Endian.MK_LdB_U8(aBuf, lOffset++);
        // After the Xvalue ID, a 1.1 license has 15 more bytes: content expiry 4, max playback
        // count 4, auto-renew 1, delete-on-expiry 1, license type 1 and key count 4. A 1.0 license
        // has none.
        if (!ElranexDrmLocal_InBounds(lOffset, (UInt32)aMbdl.mIDs.mXvalueIDLen + (0 == aMbdl.mMinorVersion ? 0u : 15u), aSize))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, XvalueIDLen={0}, Size=0x{1:x}", aMbdl.mIDs.mXvalueIDLen, aSize);
            lRes = DRMResult.MK_E_DRM_LICCRPT;
            goto bail;
        }
        aMbdl.mIDs.mXvalueID = new byte[aMbdl.mIDs.mXvalueIDLen];
        aMbdl.mIDs.mXvalueID = Memory.MK_Mem_CloneN(aBuf, lOffset, aMbdl.mIDs.mXvalueIDLen, aMbdl.mIDs.mXvalueIDLen);
        lOffset += aMbdl.mIDs.mXvalueIDLen;
        // A 1.0 license is always of DRM type and carries exactly one key.
        if (0 == aMbdl.mMinorVersion)
        {
            aMbdl.mLicenseType = DRM_LICENSE_TYPE_DRM;
            aMbdl.mLicenseKeyCount = 1;
        }
        else
        {
            aMbdl.mContentExpiry = Endian.MK_LdB_U32(aBuf, lOffset);
            lOffset += 4;
            aMbdl.mMaxPlaybackCount = Endian.MK_LdB_U32(aBuf, lOffset);
            lOffset += 4;
            aMbdl.mAutoRenew = Endian.MK_LdB_U8(aBuf, lOffset++);
            aMbdl.mDeleteOnExpiry = Endian.MK_LdB_U8(aBuf, lOffset++);
            aMbdl.mLicenseType = Endian.MK_LdB_U8(aBuf, lOffset++);
            aMbdl.mLicenseKeyCount = Endian.MK_LdB_U32(aBuf, lOffset);
            lOffset += 4;
        }
        #endregion
        Log.MK_LOGTRAC("    <DRM> MBDL BoxLen = {0}", aMbdl.mBoxLen);
        Log.MK_LOGTRAC("    <DRM> MBDL BoxType = 0x{0:x}", aMbdl.mBoxType);
        Log.MK_LOGTRAC("    <DRM> MBDL MajorVersion = {0}", aMbdl.mMajorVersion);
        Log.MK_LOGTRAC("    <DRM> MBDL MinorVersion = {0}", aMbdl.mMinorVersion);
        Log.MK_LOGTRAC("    <DRM> MBDL LicenseID = {0}", aMbdl.mLicenseID);
        Log.MK_LOGTRAC("    <DRM> MBDL InventoryID = {0}", aMbdl.mInventoryID);
        Log.MK_LOGTRAC("    <DRM> MBDL BroadcastID = {0}", aMbdl.mBroadcastID);
        Log.MK_LOGTRAC("    <DRM> MBDL PackageID = {0}", aMbdl.mPackageID);
        Log.MK_LOGTRAC("    <DRM> MBDL KeyID = {0}", aMbdl.mKeyID);
        Log.MK_LOGTRAC("    <DRM> MBDL LicenseExpiry = 0x{0:x}", aMbdl.mLicenseExpiry);
        Log.MK_LOGTRAC("    <DRM> MBDL LicenseStart = 0x{0:x}", aMbdl.mLicenseStart);
        Log.MK_LOGTRAC("    <DRM> MBDL UserIDLen = {0}", aMbdl.mIDs.mUserIDLen);
        Log.MK_LOGTRAC("    <DRM> MBDL DeviceIDLen = {0}", aMbdl.mIDs.mDeviceIDLen);
        Log.MK_LOGTRAC("    <DRM> MBDL XvalueIDLen = {0}", aMbdl.mIDs.mXvalueIDLen);
        Log.MK_LOGTRAC("    <DRM> MBDL ContentExpiry = 0x{0:x}", aMbdl.mContentExpiry);
        Log.MK_LOGTRAC("    <DRM> MBDL MaxPlaybackCount = {0}", aMbdl.mMaxPlaybackCount);
        Log.MK_LOGTRAC("    <DRM> MBDL AutoRenew = {0}", aMbdl.mAutoRenew);
        Log.MK_LOGTRAC("    <DRM> MBDL DeleteOnExpiry = {0}", aMbdl.mDeleteOnExpiry);
        Log.MK_LOGTRAC("    <DRM> MBDL LicenseType = {0}", aMbdl.mLicenseType);
        Log.MK_LOGTRAC("    <DRM> MBDL LicenseKeyCount = {0}", aMbdl.mLicenseKeyCount);

        // the length of the part to be SHA-256-hashed, excluding the box header
        UInt32 lDrmLen = lOffset - DRM.MP4_BOX_HEADER_SIZE;
        // compute the offset of the license body, after one RSA block
        UInt32 lLicenseBodyOffset = lOffset + DRM.RSA_BLOCK_SIZE;

        // verify version, box length, type of the box and license expiry time
        if (aSize < aMbdl.mBoxLen || DRM.MBDL_STRING_AS_BE_INT != aMbdl.mBoxType ||
            ((0 == aMbdl.mMinorVersion || DRM_LICENSE_TYPE_DRM == aMbdl.mLicenseType) && (lOffset + 2 * DRM.RSA_BLOCK_SIZE > aSize)))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, BoxLen=0x{0:x}, BoxType=0x{1:x}, Offset+2*RSA=0x{2:x}, Size=0x{3:x}", aMbdl.mBoxLen, aMbdl.mBoxType, lOffset + 2 * DRM.RSA_BLOCK_SIZE, aSize);
            lRes = DRMResult.MK_E_DRM_LICCRPT;
        }
        else if (DRM_SUPPORTED_MAJOR_VERSION_MIN > aMbdl.mMajorVersion ||
                 DRM_SUPPORTED_MAJOR_VERSION_MAX < aMbdl.mMajorVersion ||
                 DRM_SUPPORTED_MINOR_VERSION_MAX < aMbdl.mMinorVersion)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, unsupported version {0}.{1}", aMbdl.mMajorVersion, aMbdl.mMinorVersion);
            lRes = DRMResult.MK_E_DRM_LICNSUP;
        }
        else if (DRM_LICENSE_TYPE_CONTENT != aMbdl.mLicenseType && aTime > aMbdl.mLicenseExpiry)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, Current Time=0x{0:x} is greater than License Expiry=0x{1:x}", aTime, aMbdl.mLicenseExpiry);
            lRes = DRMResult.MK_E_DRM_LICEXP;
        }
        else if (1 == aMbdl.mMinorVersion && DRM_LICENSE_TYPE_PACKAGE != aMbdl.mLicenseType && aTime > aMbdl.mContentExpiry)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, Current Time=0x{0:x} is greater than Content Expiry=0x{1:x}", aTime, aMbdl.mContentExpiry);
            lRes = DRMResult.MK_E_DRM_CNTEXP;
        }
        else
        {
            // With aIDs null the identity check is skipped, as ElranexDrmLocal_HandleMbdl does.
            // Otherwise every expected ID must be non-empty and a prefix of the license's ID.
            // Example: expected user "abc" matches a license user ID "abcd", since only 3 bytes
            // are compared.
            if (null != aIDs)
            {
                // check wrong license
                if (null == aIDs.mUserID || 0 == aIDs.mUserIDLen || null == aIDs.mDeviceID || 0 == aIDs.mDeviceIDLen || null == aIDs.mXvalueID || 0 == aIDs.mXvalueIDLen ||
                     aMbdl.mIDs.mUserIDLen < aIDs.mUserIDLen || aMbdl.mIDs.mDeviceIDLen < aIDs.mDeviceIDLen || aMbdl.mIDs.mXvalueIDLen < aIDs.mXvalueIDLen ||
                     Memory.MK_Mem_Cmp(aMbdl.mIDs.mUserID, 0, aIDs.mUserID, 0, aIDs.mUserIDLen) != 0 ||
                     Memory.MK_Mem_Cmp(aMbdl.mIDs.mDeviceID, 0, aIDs.mDeviceID, 0, aIDs.mDeviceIDLen) != 0 ||
                     Memory.MK_Mem_Cmp(aMbdl.mIDs.mXvalueID, 0, aIDs.mXvalueID, 0, aIDs.mXvalueIDLen) != 0)
                {
                    lRes = DRMResult.MK_E_DRM_LICWRONG;
                    goto bail;
                }
            }

            // With no crypto handle only the header is parsed: no decryption, no body digest check
            // and no keys extracted.
            if (null != aCryptoHandle)
            {
                #region decrypt AES key + IV and whole license
                CryptoParams lCryptoParams = (CryptoParams)aCryptoHandle;
                // The body must reach at least 32 bytes, for the digest, within the declared box
                // length. The decrypt length is everything from the body offset to mBoxLen, and
                // mBoxLen is already known to be ≤ aSize.
                if (!ElranexDrmLocal_InBounds(lLicenseBodyOffset, DRM.SHA256_DIGEST_LENGTH, aMbdl.mBoxLen))
                {
                    Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, BoxLen=0x{0:x}, LicenseBodyOffset=0x{1:x}", aMbdl.mBoxLen, lLicenseBodyOffset);
                    lRes = DRMResult.MK_E_DRM_LICCRPT;
                    goto bail;
                }
                UInt32 lLicenseDecryptLen = aMbdl.mBoxLen - lLicenseBodyOffset;

                // decrypt part after AES key + IV struct (license body)
                lMBDLplain = new byte[lLicenseDecryptLen];
                if (null == lMBDLplain)
                {
                    Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl memory allocation for decrypted part failed");
                    lRes = MKResult.MK_E_NOMEM;
                    goto bail;
                }
                // A content license body is AES-decrypted with the package key named by mKeyID.
                // The derived key and IV are written into the same CryptoParams the stream
                // decryption uses, replacing the active content key until the caller sets a new
                // one.
                if (DRM_LICENSE_TYPE_CONTENT == aMbdl.mLicenseType)
                {
                    // decrypt with the appropriate Package or License AES key
                    MKType.MK_ASSERT(null != aPkgKeys);

                    // find the appropriate AES key
                    if (MKResult.MK_FAIL(lRes = ElranexDrmLocal_SetAesKey(aPkgKeys, aMbdl.mKeyID, null, 0, ref lCryptoParams.mAesKey, ref lCryptoParams.mAesIvKey)))
                    {
                        Log.MK_LOGDBG("<DRM> ElranexDrmUtil_ParseMbdl set AES key ID {0} failed, lRes=0x{1:x} \"{2}\"", aMbdl.mKeyID, lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
                        goto bail;
                    }

                    // decrypt the license body
                    byte[] lMBDLenc = aBuf;	// just use same reference to avert copy
                    Memory.MK_Mem_Copy(lMBDLenc, lLicenseBodyOffset, lMBDLplain, 0, lLicenseDecryptLen);
                    // Decryption runs in place on the copy. lLicenseDecryptLen is passed by ref,
                    // so key parsing below is bounded by whatever length the call leaves in it.
                    lRes = CryptoTools.DecryptAES(lCryptoParams.mAesKey, lCryptoParams.mAesIvKey, lMBDLplain, 0, ref lLicenseDecryptLen);
                    if (MKResult.MK_FAIL(lRes))
                    {
                        Log.MK_LOGDBG("<DRM> ElranexDrmUtil_ParseMbdl decrypt (algorithm={AES}) failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
                        goto bail;
                    }
                }
                else
                {
                    // decrypt the license body block by block
                    UInt32 z;
                    // Integer division drops a trailing partial block. Example: a 600-byte body
                    // gives 2 blocks, and the last 88 bytes stay undecrypted and are never copied
                    // into the plaintext.
                    UInt32 lLicenseBlocksDecryptCount = lLicenseDecryptLen / RSA_BLOCK_SIZE;

                    // copy aRSAPrivKey/mRSAPrivKey to the stack to avert potentially disastrous modification
                    byte[] lRsaPrivKey = null;
                    UInt32 lRsaPrivKeyLen = 0;
                    byte[] lRsaPubKey = null;
                    UInt32 lRsaPubKeyLen = 0;
                    // The private key comes from the key file at mPath, read with this license's
                    // device ID, when the handle holds no key bytes. Otherwise a copy of the
                    // handle's key is used.
                    if (null == lCryptoParams.mRSAPrivKey && null != lCryptoParams.mPath)
                    {
                        if (MKResult.MK_FAIL(lRes = ElranexDrmUtil_LoadRsaKeys(lCryptoParams.mPath, aMbdl.mIDs.mDeviceID, (UInt32)aMbdl.mIDs.mDeviceID.Length, ref lRsaPrivKey, ref lRsaPrivKeyLen, ref lRsaPubKey, ref lRsaPubKeyLen)))
                        {
                            Log.MK_LOGDBG("<DRM> ElranexDrmUtil_ParseMbdl ElranexDrmUtil_LoadRsaKeys failed, lRes=0x{0:x}", lRes);
                            return lRes;
                        }
                    }
                    else
                    {
                        lRsaPrivKey = new byte[lCryptoParams.mRSAPrivKey.Length];
                        lRsaPrivKeyLen = (UInt32)lCryptoParams.mRSAPrivKey.Length;
                        Array.Copy(lCryptoParams.mRSAPrivKey, lRsaPrivKey, lCryptoParams.mRSAPrivKey.Length);
                    }

                    // decrypt with device specific RSA private key
                    lOffset = 0;
                    for (z = 0; z < lLicenseBlocksDecryptCount; z++)
                    {
                        Memory.MK_Mem_Copy(aBuf, (lLicenseBodyOffset) + z * DRM.RSA_BLOCK_SIZE, lMBDLplain, lOffset, DRM.RSA_BLOCK_SIZE);
                        UInt32 lLicenseCount = DRM.RSA_BLOCK_SIZE;
                        lRes = CryptoTools.DecryptRSA(lRsaPrivKey, lRsaPrivKeyLen, lMBDLplain, lOffset, ref lLicenseCount);
                        if (MKResult.MK_FAIL(lRes))
                        {
                            Log.MK_LOGDBG("<DRM> ElranexDrmUtil_ParseMbdl decrypt (algorithm=RSA) failed, lRes=0x{0:X} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
                            goto bail;
                        }
                        lOffset += lLicenseCount;
                    }
                }

                // verify the SHA-256 content hash, protect the IDs and keys
                if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_CalculateHash_SHA256(aBuf, DRM.MP4_BOX_HEADER_SIZE, lDrmLen, ref lSha256, ref lSha256Len)))
                {
                    Log.MK_LOGDBG("<DRM> ElranexDrmUtil_ParseMbdl calculate SHA-256 hash failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
                    goto bail;
                }
                if (Memory.MK_Mem_Cmp(lMBDLplain, 0, lSha256, 0, DRM.SHA256_DIGEST_LENGTH) != 0)
                {
                    Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl checksum not OK");
                    lRes = DRMResult.MK_E_DRM_LICCRPT;
                    goto bail;
                }

                #region retrieve encrypted keys
                if (null != aKeys)
                {
                    // Key entries start right after the 32-byte digest at the front of the
                    // plaintext.
                    lOffset = DRM.SHA256_DIGEST_LENGTH; // skip the previously verified SHA-256 hash part and reuse the lMBDLplain buffer
                    UInt32 i;
                    for (i = 1; i <= aMbdl.mLicenseKeyCount; i++)
                    {
                        // In 1.1 package licenses an entry is a 4-byte key ID, a 2-byte length and
                        // the key. Elsewhere it is a 2-byte length and the key, and the IDs are
                        // numbered 1, 2, … by position. Example: a package entry with ID 7 and
                        // length 16 takes 22 bytes.
                        UInt32 lKeyHeaderLen = (0 == aMbdl.mMinorVersion || DRM_LICENSE_TYPE_PACKAGE != aMbdl.mLicenseType) ? 2u : 6u;
                        if (!ElranexDrmLocal_InBounds(lOffset, lKeyHeaderLen, lLicenseDecryptLen))
                        {
                            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl retrive keys failed, Offset=0x{0:x}, LicenseDecryptLen=0x{1:x}", lOffset, lLicenseDecryptLen);
                            lRes = DRMResult.MK_E_DRM_LICCRPT;
                            goto bail;
                        }
                        lKeyNode = new LinkedListNode<MK_DrmKey>(new MK_DrmKey());
                        if (null == lKeyNode)
                        {
                            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl memory allocation of ListNode for encryption key nbr {0} failed", i);
                            lRes = MKResult.MK_E_NOMEM;
                            goto bail;
                        }
                        if (0 == aMbdl.mMinorVersion || DRM_LICENSE_TYPE_PACKAGE != aMbdl.mLicenseType)
                        {
                            // 1.0 License
                            lKeyNode.Value.KeyId = i;
                        }
                        else
                        {
                            // 1.1+ PkgInfo
                            lKeyNode.Value.KeyId = Endian.MK_LdB_U32(lMBDLplain, lOffset);
                            lOffset += 4;
                        }
                        lKeyNode.Value.KeyLen = Endian.MK_LdB_U16(lMBDLplain, lOffset);
                        lOffset += 2;
                        // The key bytes must also lie within the decrypted length, or the license
                        // counts as corrupt.
                        if (!ElranexDrmLocal_InBounds(lOffset, lKeyNode.Value.KeyLen, lLicenseDecryptLen))
                        {
                            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl retrive keys failed, Offset=0x{0:x}, KeyLen={1}, LicenseDecryptLen=0x{2:x}", lOffset, lKeyNode.Value.KeyLen, lLicenseDecryptLen);
                            lRes = DRMResult.MK_E_DRM_LICCRPT;
                            goto bail;
                        }
                        lKeyNode.Value.Key = Memory.MK_Mem_CloneN(lMBDLplain, lOffset, lKeyNode.Value.KeyLen, lKeyNode.Value.KeyLen);
                        lOffset += lKeyNode.Value.KeyLen;
                        if (null == lKeyNode.Value.Key)
                        {
                            Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl memory allocation for encryption key nbr {0} failed", i);
                            lRes = MKResult.MK_E_NOMEM;
                            goto bail;
                        }

                        Log.MK_LOGTRAC("    <DRM> MBDL adding key {0}, KeyId = {1}", i, lKeyNode.Value.KeyId);
                        aKeys.AddLast(lKeyNode);
                    }
                    if (lOffset > lLicenseDecryptLen)
                    {
                        Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl retrive keys failed, Offset=0x{0:x}, LicenseDecryptLen=0x{1:x}", lOffset, lLicenseDecryptLen);
                        lRes = DRMResult.MK_E_DRM_LICCRPT;
                        goto bail;
                    }
                }
                #endregion

                lSha256 = null;
                lMBDLplain = null;
                #endregion
            }

            // verify license start time
            if (DRM_LICENSE_TYPE_CONTENT != aMbdl.mLicenseType && 0 != aTime && aTime < aMbdl.mLicenseStart)
            {
                Log.MK_LOGERR("<DRM> ElranexDrmUtil_ParseMbdl basic verification failed, Current Time=0x{0:X} is less than License Start=0x{1:x}", aTime, aMbdl.mLicenseStart);
                lRes = DRMResult.MK_E_DRM_LICNSTART;
            }

            Log.MK_LOGTRAC("<DRM> InventoryID={0}, License parsed and verified", aMbdl.mInventoryID);
            Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmUtil_ParseMbdl\t0x{0} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
            return lRes;
        }
    bail:
        lSha256 = null;
        lMBDLplain = null;
        Log.MK_LOGTRAC("<DRM> InventoryID={0}, failure parsing this License:", aMbdl.mInventoryID);
        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmUtil_ParseMbdl\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
        return lRes;
    }

    /// <summary>
    /// Builds the decryption state from an already parsed license and its keys. It validates the
    /// options, creates MK_ElranexDrmParams with an empty RBuf for decrypted boxes and a new
    /// CryptoParams, and takes a private key from a key file or from the options. A DRM-type
    /// license then derives the content AES key from its key 1 at once. Other types keep the
    /// package ID and a copy of the keys for in-stream licenses. On failure aPtr is null and the
    /// partial state is destroyed.
    /// </summary>
    public static int MK_ElranexDrmCreateDecrypt(MK_ElranexDrmOptions aOptions, ref MK_ElranexDrmParams aPtr)
    {
        MK_ElranexDrmParams lDrmParams = null;
        // aOptions is dereferenced here, before the assert below.
        MK_ElranexDrmLicense lLicInfo = aOptions.mLicenseInfo;
        string lDescr = null;
        int lRes = MKResult.MK_S_OK;
        // local handling of optionally provided RSA Private Key
        byte[] aPriv = null;
        UInt32 aPrivLen = 0;

        MKType.MK_ASSERT(null != aOptions);
        Log.MK_LOGTRAC("<DRM> >>> enter MK_ElranexDrmCreateDecrypt(0x{0:x}, {1}, {2}, 0x{3:x}, 0x{4:x}, 0x{5:x})", aOptions.mDevicePrivateKey, aOptions.mPrivateKeyLength, aOptions.mKeyF, aOptions.mLicenseInfo, aOptions.mLicenseKeys, aPtr);

        // verify arguments
        if ((null == aOptions.mDevicePrivateKey && (null == aOptions.mKeyF || null == aOptions.mIDs.mDeviceID)) ||
            null == aOptions.mLicenseInfo || 0 == aOptions.mLicenseInfo.mBoxType || null == aOptions.mLicenseKeys || 0 == aOptions.mLicenseKeys.Count ||
            0 == aOptions.mCurrentTime ||
            (DRM_REQUIRE_ID_STRINGS_FOR_PLAY && (null == aOptions.mIDs.mUserID || null == aOptions.mIDs.mDeviceID || null == aOptions.mIDs.mXvalueID)))
        {
            Log.MK_LOGWARN("<DRM> MK_ElranexDrmCreateDecrypt check arguments failed PrivateKey=0x{0:x}, Path={1}, License=0x{2:x}, Keys=0x{3:x}, Time=0x{4:x}, IDs=0x{5:x} 0x{6:x} 0x{7:x}", aOptions.mDevicePrivateKey, aOptions.mKeyF, aOptions.mLicenseInfo, aOptions.mLicenseKeys, aOptions.mCurrentTime, aOptions.mIDs.mUserID, aOptions.mIDs.mDeviceID, aOptions.mIDs.mXvalueID);
            aPtr = null;
            lRes = MKResult.MK_E_IARG;
            goto bail;
        }
        aPtr = null;

        lDrmParams = new MK_ElranexDrmParams();
        if (null == lDrmParams)
        {
            Log.MK_LOGERR("<DRM> MK_ElranexDrmCreateDecrypt memory allocation failed");
            lRes = MKResult.MK_E_NOMEM;
            goto bail;
        }
        // ElranexDrmLocal_HandleMoovMoof fills this buffer, and MK_ElranexDrmDecryptBox hands it
        // back in place of the input stream.
        lDrmParams.mRBufDecrypted = new ElvaZo.RBuf();

        // local handling of optionally provided RSA Private Key
        if (null != aOptions.mKeyF)
        {
            byte[] lRsaPubKey = null;
            UInt32 lRsaPubKeyLen = 0;
            if (MKResult.MK_FAIL(lRes = ElranexDrmUtil_LoadRsaKeys(aOptions.mKeyF, aOptions.mIDs.mDeviceID, aOptions.mIDs.mDeviceIDLen, ref aPriv, ref aPrivLen, ref lRsaPubKey, ref lRsaPubKeyLen)))
            {
                Log.MK_LOGERR("<DRM> MK_ElranexDrmCreateDecrypt ElranexDrmUtil_LoadRsaKeys failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
                goto bail;
            }
        }
        else
        {
            aPriv = aOptions.mDevicePrivateKey;
            aPrivLen = aOptions.mPrivateKeyLength;
        }

        // copy necessary License info to internal ELRANEX DRM state
        lDrmParams.mCryptoHandle = new CryptoParams();
        // A DRM-type license always uses its key 1, the single key of a 1.0 license, as the
        // content key.
        if (DRM_LICENSE_TYPE_DRM == lLicInfo.mLicenseType)
        {
            CryptoParams lCryptoParams = (CryptoParams)lDrmParams.mCryptoHandle;
            lRes = ElranexDrmLocal_SetAesKey(aOptions.mLicenseKeys, 1, null, 0, ref lCryptoParams.mAesKey, ref lCryptoParams.mAesIvKey);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> MK_ElranexDrmCreateDecrypt set AES key failed, lRes=0x{0:x}", lRes);
                goto bail;
            }

            lDrmParams.mInventoryID = lLicInfo.mInventoryID;
            lDrmParams.mLicMajorVer = lLicInfo.mMajorVersion;
            lDrmParams.mLicMinorVer = lLicInfo.mMinorVersion;
            // 1.1
            if (1 == lLicInfo.mMinorVersion)
            {
                lDrmParams.mBroadcastID = lLicInfo.mBroadcastID;
            }
        }
        else
        {
            // The keys are copied so this state owns its list. ElranexDrmLocal_HandleMbdl needs
            // this list non-empty to decrypt an in-stream content license.
            lDrmParams.mPackageID = lLicInfo.mPackageID;
            lDrmParams.mKeys = DRMExternalApi.MK_ElranexDrmKeysCopy(aOptions.mLicenseKeys);
        }

        // ElranexDrmLocal_HandleMbdc checks the license type, and the time is passed on to the
        // license and header parsers.
        lDrmParams.mLicenseType = lLicInfo.mLicenseType;
        lDrmParams.mCurrentTime = aOptions.mCurrentTime;

        // indicate caller that we are done
        aPtr = lDrmParams;
        Log.MK_LOGDBG("<DRM> InventoryID={0}, CreateDecrypt OK", lLicInfo.mInventoryID);
        Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmCreateDecrypt\t0x{0:x} \"{1}\"", MKResult.MK_S_OK, DRMResult.MK_DRM_GetResultDesc(MKResult.MK_S_OK, ref lDescr));
        return MKResult.MK_S_OK;

    bail:
        MK_ElranexDrmDestroyDecrypt(lDrmParams);
        Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmCreateDecrypt\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
        return lRes;
    }

    /// <summary>
    /// Releases decryption state: the crypto handle and decrypted buffer are dropped, the key list
    /// is deleted, and the object is cleared. A null argument is ignored.
    /// </summary>
    public static void MK_ElranexDrmDestroyDecrypt(MK_ElranexDrmParams aDrmParams)
    {
        Log.MK_LOGTRAC("<DRM> >>> enter MK_ElranexDrmDestroyDecrypt(0x{0:x})", aDrmParams);
        if (null == aDrmParams) return;
        aDrmParams.mCryptoHandle = null;
        DRMExternalApi.MK_ElranexDrmKeysDelete(aDrmParams.mKeys);
        aDrmParams.mKeys = null;
        aDrmParams.mRBufDecrypted = null;

        Log.MK_LOGDBG("<DRM> InventoryID={0}, DestroyDecrypt OK", aDrmParams.mInventoryID);
        aDrmParams.Clear();
        Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmDestroyDecrypt");
    }

    // return codes:
    // ElranexDrmResult_RetDefault - input array size is lower than one AES block
    // ElranexDrmResult_RetDefault - crypto library fails to decrypt input array
    public static int MK_ElranexDrmDecryptSample(MK_ElranexDrmParams aDrmParams, byte[] aBuf, UInt32 aSize)
    {
        int lRes = MKResult.MK_S_OK;
        UInt32 lStart = 0;
        string lDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter MK_ElranexDrmDecryptSample(0x{0:x}, 0x{1:x}, {2})", aDrmParams, aBuf, aSize);
        if (null == aDrmParams || null == aBuf)
        {
            Log.MK_LOGWARN("<DRM> MK_ElranexDrmDecryptSample check arguments failed aDrmParams=0x{0:x}, aBuf=0x{1:x}", aDrmParams, aBuf);
            lRes = MKResult.MK_E_IARG;
            goto end;
        }
        // decrypt only encrypted samples
        if ((2 != aDrmParams.mEncryptAlgorithm && 3 != aDrmParams.mEncryptAlgorithm) || aSize < AES_BLOCK_SIZE)
        {
            Log.MK_LOGTRAC("<DRM> MK_ElranexDrmDecryptSample not encrypted sample, EncryptAlgorithm={0}, Size={1}", aDrmParams.mEncryptAlgorithm, aSize);
            goto end;
        }

        CryptoParams lCryptoParams = (CryptoParams)aDrmParams.mCryptoHandle;

        // decrypt a cipher block, then skip the following plain part
        while (lStart + DRM_KEY_FRAME_CIPHER_SIZE <= aSize)
        {
            UInt32 lLen = DRM_KEY_FRAME_CIPHER_SIZE;

            Log.MK_LOGTRAC("<DRM> MK_ElranexDrmDecryptSample decrypt bytes {0}-{1}", lStart, lStart + DRM_KEY_FRAME_CIPHER_SIZE);
            lRes = CryptoTools.DecryptAES(lCryptoParams.mAesKey, lCryptoParams.mAesIvKey, aBuf, lStart, ref lLen);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> MK_ElranexDrmDecryptSample decrypt AES failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
                break;
            }

            lStart += DRM_KEY_FRAME_CIPHER_SIZE + DRM_KEY_FRAME_SKIP_SIZE;
        }

    end:
        Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmDecryptSample\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
        return lRes;
    }

    // ElranexDrmLocal_DecryptBox - operation depends on whether the box is recognized or ignored

    // return codes:
    // ElranexDrmResult_RetCond - incomplete MP4 buffer
    // ElranexDrmResult_RetDefault - unexpected error such as memory allocation failure
    // ElranexDrmResult_RetDefault - crypto error
    public static int MK_ElranexDrmDecryptBox(MK_ElranexDrmParams aDrmParams, ref RBuf aRBuf)
    {
        int lRes = MKResult.MK_S_OK;
        byte[] lBBStackBuf = new byte[2 * MP4_BOX_HEADER_SIZE];
        ContainerParser.ContainerParser.BoxHeader lBoxHdr = new ContainerParser.ContainerParser.BoxHeader();
        string lDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter MK_ElranexDrmDecryptBox(0x{0:x}, 0x{1:x})", aDrmParams, aRBuf);
        if (null == aDrmParams || null == aRBuf || null == aRBuf)
        {
            Log.MK_LOGWARN("<DRM> MK_ElranexDrmDecryptBox check arguments failed aDrmParams=0x{0:x}, aRBuf=0x{1:x}", aDrmParams, aRBuf);
            return MKResult.MK_E_IARG;
        }

        bool lContinue;
        do
        {
            lContinue = false;
            UInt32 lReadable = (UInt32)aRBuf.Readable();
            // Peeks 16 bytes without consuming, so a header with a 64-bit size after the type
            // fits.
            UInt32 lPeekCount = (UInt32)aRBuf.Peek(lBBStackBuf, 0, 2 * (int)MP4_BOX_HEADER_SIZE);
            if (0 == ContainerParser.Box.ParseBoxHeader(lBoxHdr, lBBStackBuf, 0, lPeekCount))
            {
                lRes = MKResult.MK_S_COND;
                break;
            }

            // A size field of 1 means the real length is in the 64-bit large-size field.
            UInt64 lBoxLen = 1 == lBoxHdr.mSize ? lBoxHdr.mLargeSize : lBoxHdr.mSize;
            // mdat is handled before the completeness check, so a large mdat need not be fully
            // buffered.
            if (DRM.MDAT_STRING_AS_BE_INT == lBoxHdr.mType)
            {
                Log.MK_LOGTRAC("<DRM> MK_ElranexDrmDecryptBox BoxType=0x{0:x} \"{1}{2}{3}{4}\" BoxLength={5} available data={6}", lBoxHdr.mType, (byte)((lBoxHdr.mType & 0xff000000) >> 24), (byte)((lBoxHdr.mType & 0x00ff0000) >> 16), (byte)((lBoxHdr.mType & 0x0000ff00) >> 8), (byte)((lBoxHdr.mType & 0x000000ff) >> 0), lBoxLen, lReadable);
                break;
            }
            // The handlers read the whole box at once, so the full box must be buffered first.
            if (lBoxLen > lReadable)
            {
                lRes = MKResult.MK_S_COND;
                break;
            }
            Log.MK_LOGTRAC("<DRM> MK_ElranexDrmDecryptBox BoxType=0x{0:x} \"{1}{2}{3}{4}\" BoxLength={5}", lBoxHdr.mType, (byte)((lBoxHdr.mType & 0xff000000) >> 24), (byte)((lBoxHdr.mType & 0x00ff0000) >> 16), (byte)((lBoxHdr.mType & 0x0000ff00) >> 8), (byte)((lBoxHdr.mType & 0x000000ff) >> 0), lBoxLen);

            #region one of the DRM boxes or an encrypted moov/moof is potentially detected
            switch (lBoxHdr.mType)
            {
                #region CNTK, MBDL, MBDC accepted
                case DRM.CNTK_STRING_AS_BE_INT:
                    lRes = ElranexDrmLocal_HandleCntk(aDrmParams, ref aRBuf, (uint)lBoxLen);
                    lContinue = true;
                    break;
                case DRM.MBDL_STRING_AS_BE_INT:
                    lRes = ElranexDrmLocal_HandleMbdl(aDrmParams, ref aRBuf, (uint)lBoxLen);
                    lContinue = true;
                    break;
                case DRM.MBDC_STRING_AS_BE_INT:
                    lRes = ElranexDrmLocal_HandleMbdc(aDrmParams, ref aRBuf, (uint)lBoxLen);
                    lContinue = true;
                    break;
                #endregion

                case DRM.MOOV_STRING_AS_BE_INT:
                    // in 1.1 encrypted metadata at end of the file is in the same box type as unencrypted at front => search for AES
                    if (1 == aDrmParams.mEncryptAlgorithm || 2 == aDrmParams.mEncryptAlgorithm)
                    {
                        lRes = ElranexDrmLocal_HandleMoovMoof(aDrmParams, aRBuf, (uint)lBoxLen, lBoxHdr.mType);
                        aRBuf = aDrmParams.mRBufDecrypted; // use decrypted buffer from now on
                    }
                    break;
                case DRM.MOOF_STRING_AS_BE_INT:
                    if (3 == aDrmParams.mEncryptAlgorithm)
                    {
                        lRes = ElranexDrmLocal_HandleMoovMoof(aDrmParams, aRBuf, (uint)lBoxLen, lBoxHdr.mType);
                        aRBuf = aDrmParams.mRBufDecrypted; // use decrypted buffer from now on
                    }
                    break;
            }
            #endregion
        } while (lContinue && MKResult.MK_S_OK == lRes);

        Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmDecryptBox\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
        return lRes;
    }
    #endregion
    #region private helpers

    /// <summary>
    /// Encrypts or decrypts aFileSize bytes of aBuf from aIdx in place with a key bound to the
    /// device ID. The ID is appended as UTF-8 text to a fixed prefix and hashed with SHA-256, that
    /// digest is hashed with MD5, and both go to CryptoTools_SetAesKey. A key file can therefore
    /// only be read with the same device ID it was written with.
    /// </summary>
    static int ElranexDrmUtil_EncryptRsaKeyFile(byte[] aDeviceID, UInt32 aDeviceIDLen, byte[] aBuf, UInt32 aIdx, UInt32 aFileSize, bool aEncrypt)
    {
        int lRes = MKResult.MK_S_OK;
        const string lMagic = "ElranexDRM-";
        string lUnencHash = null;
        byte[] lHash1 = null;
        UInt32 lHashLen1 = 0;
        byte[] lHash = null;
        UInt32 lHashLen = 0;
        byte[] lAESkey = null;
        byte[] lAESiv = null;
        string lDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmUtil_EncryptRsaKeyFile(0x{0:x}, {1}, 0x{2:x}, {3}, {4})", aDeviceID, aDeviceIDLen, aBuf, aFileSize, (aEncrypt) ? "TRUE" : "FALSE");

        MKType.MK_ASSERT(null != aDeviceID);
        MKType.MK_ASSERT(null != aBuf);

        // derive the file key from the device ID
        lUnencHash += lMagic;
        lUnencHash += System.Text.Encoding.UTF8.GetString(aDeviceID, 0, (int)aDeviceIDLen);

        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_CalculateHash_SHA256(System.Text.Encoding.UTF8.GetBytes(lUnencHash), 0, (uint)lUnencHash.Length, ref lHash1, ref lHashLen1)))
        {
            return lRes;
        }
        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_CalculateHash_MD5(lHash1, 0, lHashLen1, ref lHash, ref lHashLen)))
        {
            return lRes;
        }

        // Set the AES key and iv
        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_SetAesKey(lHash1, lHashLen1, lHash, lHashLen, ref lAESkey, ref lAESiv)))
        {
            Log.MK_LOGDBG("<DRM> ElranexDrmUtil_EncryptRsaKeyFile CryptoTools_SetAesKey failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
            goto bail;
        }

        // if aEncrypt use CryptoTools to encrypt with AES otherwise decrypt
        if (aEncrypt)
        {
            if (MKResult.MK_FAIL(lRes = CryptoTools.EncryptAES(lAESkey, lAESiv, aBuf, aIdx, ref aFileSize)))
            {
                Log.MK_LOGERR("EncryptAES failed {0:x}", lRes);
                return lRes;
            }
        }
        else
        {
            if (MKResult.MK_FAIL(lRes = CryptoTools.DecryptAES(lAESkey, lAESiv, aBuf, aIdx, ref aFileSize)))
            {
                Log.MK_LOGERR("DecryptAES failed {0:x}", lRes);
                return lRes;
            }
        }

    bail:
        lUnencHash = null;
        lHash1 = null;
        lHash = null;
        lAESkey = null;

        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmUtil_EncryptRsaKeyFile\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
        return lRes;
    }

    /// <summary>
    /// Writes the RSA key pair to aPath as an mbdk file. It holds an 8-byte header (length, type),
    /// a 2-byte private key length, the private key, a 2-byte public key length, the public key and
    /// a SHA-256 of those fields, padded to an AES block multiple, with everything after the header
    /// encrypted. Example: keys of 1190 and 294 bytes give content 1520, no padding and a box of
    /// 1528. A 300-byte public key gives 1526, then 10 padding bytes and a box of 1544.
    /// </summary>
    static int ElranexDrmUtil_StoreKeys(string aPath, byte[] aDeviceID, UInt32 aDeviceIDLen, byte[] aPrivKey, UInt32 aPrivKeyLen, byte[] aPubKey, UInt32 aPubKeyLen)
    {
        int lRes = MKResult.MK_S_OK;
        MK_File lFd = new MK_File();
        byte[] lFileBuffer = null;
        UInt32 lIntegrityPadding = 0;
        UInt32 lOffset = 0;
        UInt32 lBoxLen = 0;
        byte[] lHash = null;
        UInt32 lHashLen = 0;
        int lCount = 0;
        string lDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmUtil_StoreRsaKeys({0}, 0x{1:x}, {2}, 0x{3}, 0x{4:x}, 0x{5:x}, 0x{6:x})", aPath, aDeviceID, aDeviceIDLen, aPrivKey, aPrivKeyLen, aPubKey, aPubKeyLen);

        MKType.MK_ASSERT(null != aPath);
        MKType.MK_ASSERT(null != aDeviceID);
        MKType.MK_ASSERT(null != aPrivKey);
        MKType.MK_ASSERT(null != aPubKey);

        UInt32 lContentLen = 2 + aPrivKeyLen + 2 + aPubKeyLen + DRM.SHA256_DIGEST_LENGTH;
        if ((lIntegrityPadding = (lContentLen % AES_BLOCK_SIZE)) != 0)
        {
            lIntegrityPadding = AES_BLOCK_SIZE - lIntegrityPadding;
        }
        lBoxLen = 8 + lContentLen + lIntegrityPadding;

        if (null == (lFileBuffer = new byte[lBoxLen]))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_StoreRsaKeys file buffer memory allocation failed");
            lRes = MKResult.MK_E_NOMEM;
            goto bail;
        }

        Endian.MK_StB_U32(lFileBuffer, 0, lBoxLen);
        lOffset += 4;
        Endian.MK_StB_U32(lFileBuffer, lOffset, MBDK_STRING_AS_BE_INT);
        lOffset += 4;
        // Lengths are stored in 16 bits, so a key of 65536 bytes or more would be cut short by the
        // cast.
        Endian.MK_StB_U16(lFileBuffer, lOffset, (UInt16)aPrivKeyLen);
        lOffset += 2;
        Memory.MK_Mem_Copy(aPrivKey, 0, lFileBuffer, lOffset, aPrivKeyLen);
        lOffset += aPrivKeyLen;
        Endian.MK_StB_U16(lFileBuffer, lOffset, (UInt16)aPubKeyLen);
        lOffset += 2;
        Memory.MK_Mem_Copy(aPubKey, 0, lFileBuffer, lOffset, aPubKeyLen);
        lOffset += aPubKeyLen;

        // The digest covers only the length and key fields from offset 8, not the padding, and is
        // stored right after the public key.
        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_CalculateHash_SHA256(lFileBuffer, 8, lOffset - 8, ref lHash, ref lHashLen)))
        {
            return lRes;
        }
        Array.Copy(lHash, 0, lFileBuffer, (int)lOffset, (int)DRM.SHA256_DIGEST_LENGTH);

        // Only the part after the 8-byte header is encrypted, so ElranexDrmUtil_LoadRsaKeys can
        // check length and type before decrypting.
        if (MKResult.MK_FAIL(lRes = ElranexDrmUtil_EncryptRsaKeyFile(aDeviceID, aDeviceIDLen, lFileBuffer, 8, lBoxLen - 8, true)))
        {
            Log.MK_LOGDBG("<DRM> ElranexDrmUtil_StoreRsaKeys ElranexDrmUtil_EncryptRsaKeyFile failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
            goto bail;
        }

        if (MKResult.MK_FAIL(lRes = lFd.MK_File_Open(aPath, FileMode.Open, FileAccess.Write)))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_StoreRsaKeys MK_File_Open failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
            goto bail;
        }
        lCount = (int)lFd.MK_File_Write(lFileBuffer, lBoxLen);
        // A short or failed write is reported as a corrupt key file.
        if (0 > lCount || lCount != lBoxLen)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_StoreRsaKeys MK_File_Write failed, lWrittenSize={0}", lCount);
            lRes = DRMResult.MK_E_DRM_KEYFCRPT;
            goto bail;
        }

    bail:
        lFileBuffer = null;
        lFd.MK_File_Close();
        lHash = null;

        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmUtil_StoreRsaKeys\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
        return lRes;
    }

    /// <summary>
    /// Opens the RSA key container named aKeyStorage. It then turns off persistence and clears it,
    /// which in .NET removes a persisted key from that container. Always returns MK_S_OK.
    /// </summary>
    public static int ElranexDrmUtil_DeleteKeys(string aKeyStorage)
    {
        System.Security.Cryptography.CspParameters cspParams = new System.Security.Cryptography.CspParameters();
        cspParams.KeyContainerName = aKeyStorage;
        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider((int)PRIV_KEY_BIT_LENGTH, cspParams);
        rsa.PersistKeyInCsp = false;
        rsa.Clear();
        return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Reads the mbdk key file written by ElranexDrmUtil_StoreKeys. The box length must equal the
    /// file size and the type must be mbdk. The rest is decrypted with the device-bound key, both
    /// length-prefixed keys are extracted with bounds checks, and the SHA-256 over them is
    /// verified. A wrong device ID decrypts to unrelated bytes, which these checks report as
    /// MK_E_DRM_KEYFCRPT. On failure both key outputs are null.
    /// </summary>
    public static int ElranexDrmUtil_LoadRsaKeys(string aPath, byte[] aDeviceID, UInt32 aDeviceIDLen, ref byte[] aPrivKey, ref UInt32 aPrivKeyLen, ref byte[] aPubKey, ref UInt32 aPubKeyLen)
    {
        int lRes = MKResult.MK_S_OK;
        MK_File lFd = new MK_File();
        UInt32 lFileSize;
        byte[] lFileBuffer = null;
        UInt32 lOffset = 0;
        UInt32 lBoxLen, lBoxType;
        byte[] lHash = null;
        UInt32 lHashLen = 0;
        int lCount = 0;
        string lDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmUtil_LoadRsaKeys({0}, 0x{1:x}, {2}, 0x{3:x}, 0x{4:x}, 0x{5:x}, 0x{6:x})", aPath, aDeviceID, aDeviceIDLen, aPrivKey, aPrivKeyLen, aPubKey, aPubKeyLen);

        MKType.MK_ASSERT(null != aPath);
        MKType.MK_ASSERT(null != aDeviceID);

        if (MKResult.MK_FAIL(lRes = lFd.MK_File_Open(aPath, FileMode.Open, FileAccess.Read)))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys MK_File_Open failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
            // Any open failure is reported as a missing key file, whatever the underlying code
            // was.
            lRes = DRMResult.MK_E_DRM_KEYFNFOUND;
            goto bail;
        }
        lFileSize = (UInt32)lFd.MK_File_Size();

        if (null == (lFileBuffer = new byte[lFileSize]))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys file buffer memory allocation failed");
            lRes = MKResult.MK_E_NOMEM;
            goto bail;
        }
        lCount = (int)lFd.MK_File_Read(lFileBuffer, lFileSize);
        if (0 > lCount || lCount != lFileSize)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys MK_File_Read failed, lReadSize={0}", lCount);
            lRes = DRMResult.MK_E_DRM_KEYFCRPT;
            goto bail;
        }

        // basic header and box length verification
        lBoxLen = Endian.MK_LdB_U32(lFileBuffer, 0);
        lBoxType = Endian.MK_LdB_U32(lFileBuffer, 4);

        if (lFileSize != lBoxLen || DRM.MBDK_STRING_AS_BE_INT != lBoxType)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys basic verification failed, BoxLen=0x{0:x}, BoxType=0x{1:x} \"{2}{3}{4}{5}\"", lBoxLen, lBoxType, (char)((lBoxType & 0xff000000) >> 24), (char)((lBoxType & 0x00ff0000) >> 16), (char)((lBoxType & 0x0000ff00) >> 8), (char)((lBoxType & 0x000000ff) >> 0));
            lRes = DRMResult.MK_E_DRM_KEYFCRPT;
            goto bail;
        }

        if (MKResult.MK_FAIL(lRes = ElranexDrmUtil_EncryptRsaKeyFile(aDeviceID, aDeviceIDLen, lFileBuffer, 8, lFileSize - 8, false)))
        {
            Log.MK_LOGDBG("<DRM> ElranexDrmUtil_LoadRsaKeys ElranexDrmUtil_EncryptRsaKeyFile failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
            goto bail;
        }

        lOffset = 8;
        #region parse Priv key
        aPrivKeyLen = Endian.MK_LdB_U16(lFileBuffer, lOffset);
        lOffset += 2;
        // The private key must leave room for the public key length field and the 32-byte digest:
        // offset + length + 2 + 32 ≤ box length.
        if ((lOffset + aPrivKeyLen + 2 + DRM.SHA256_DIGEST_LENGTH) > lBoxLen)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys corrupt aPrivKeyLen {0}, lBoxLen {1}. Possibly wrong aDeviceID {2}", aPrivKeyLen, lBoxLen, aDeviceID);
            lRes = DRMResult.MK_E_DRM_KEYFCRPT;
            goto bail;
        }

        if (null == (aPrivKey = new byte[aPrivKeyLen]))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys PrivKey MK_Mem_Clone failed");
            lRes = MKResult.MK_E_NOMEM;
            goto bail;
        }
        Array.Copy(lFileBuffer, (int)lOffset, aPrivKey, 0, (int)aPrivKeyLen);
        lOffset += aPrivKeyLen;
        #endregion
        #region parse pub key
        aPubKeyLen = Endian.MK_LdB_U16(lFileBuffer, lOffset);
        lOffset += 2;
        if ((lOffset + aPubKeyLen + DRM.SHA256_DIGEST_LENGTH) > lBoxLen)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys corrupt aPubKeyLen {0}, lBoxLen {1}. Possibly wrong aDeviceID \"{2}\"", aPubKeyLen, lBoxLen, System.Text.Encoding.UTF8.GetString(aDeviceID, 0, aDeviceID.Length));
            lRes = DRMResult.MK_E_DRM_KEYFCRPT;
            goto bail;
        }

        if (null == (aPubKey = new byte[aPubKeyLen]))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys PubKey MK_Mem_Clone failed");
            lRes = MKResult.MK_E_NOMEM;
            goto bail;
        }
        Array.Copy(lFileBuffer, (int)lOffset, aPubKey, 0, (int)aPubKeyLen);
        lOffset += aPubKeyLen;

        // Recomputes the digest over bytes 8..end of the public key and compares it with the
        // stored copy. Padding after the digest is not checked.
        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoTools_CalculateHash_SHA256(lFileBuffer, 8, lOffset - 8, ref lHash, ref lHashLen)))
        {
            Log.MK_LOGERR("<DRM> CryptoTools_CalculateHash_SHA256 failed, lRes=0x{0:x}", lRes);
            return lRes;
        }
        if (Memory.MK_Mem_Cmp(lFileBuffer, lOffset, lHash, 0, DRM.SHA256_DIGEST_LENGTH) != 0)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys checksum not OK");
            lRes = DRMResult.MK_E_DRM_KEYFCRPT;
            goto bail;
        }
        lOffset += DRM.SHA256_DIGEST_LENGTH;
        if (lOffset > lFileSize)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmUtil_LoadRsaKeys basic verification failed, lOffset={0}, lFileSize={1}", lOffset, lFileSize);
            lRes = DRMResult.MK_E_DRM_KEYFCRPT;
            goto bail;
        }

        #endregion

        Log.MK_LOGDBG("<DRM> ElranexDrmUtil_LoadRsaKeys \"{0}\" OK", aPath);
    bail:
        lFileBuffer = null;
        lFd.MK_File_Close();
        lHash = null;
        // Outputs are cleared on failure so partial keys aren't returned; the length outputs keep
        // whatever was parsed.
        if (MKResult.MK_FAIL(lRes))
        {
            aPrivKey = null;
            aPubKey = null;
        }

        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmUtil_LoadRsaKeys\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
        return lRes;
    }

    /// <summary>
    /// Packs the modulus and exponent as a PKCS#1 public key, copies it after one zero byte, and
    /// passes that buffer, one byte longer than the PKCS#1 data, to
    /// CryptoToolsUtil_Pkcs8_PackPkcs1Pub, whose output fills aPub and aPubSz.
    /// </summary>
    static int _ExportPublicKey(System.Security.Cryptography.RSAParameters aParams, ref byte[] aPub, ref UInt32 aPubSz)
    {
        int lRes = MKResult.MK_S_OK;
        // 2*2048/8/2+128 = 384 bytes; PKCS#1 output longer than 383 bytes throws in Array.Copy and
        // ends in MK_E_FAIL.
        UInt32 lBufLen = 2 * PRIV_KEY_BIT_LENGTH / 8 / 2 + 128;
        byte[] lBuf = new byte[lBufLen];
        byte[] lPkcs1 = null;
        UInt32 lPkcs1Len = 0;

        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoToolsUtil_Pkcs1_PackPub(aParams.Modulus, (UInt32)aParams.Modulus.Length, aParams.Exponent, (UInt32)aParams.Exponent.Length, ref lPkcs1, ref lPkcs1Len)))
        {
            Log.MK_LOGERR("CryptoToolsUtil_Pkcs1_PackPub failed {0:x}", lRes);
            return lRes;
        }

        try
        {
            // prepend a zero byte to the PKCS#1 public key
            Array.Copy(lPkcs1, 0, lBuf, 1, (int)lPkcs1Len);
            lBufLen = lPkcs1Len;
            lBuf[0] = 0;
            lBufLen++;
        }
        catch (Exception ex)
        {
            Log.MK_LOGERR("_ExportPublicKey failed due to memory issues in public key. ({0})", ex.Message);
            return MKResult.MK_E_FAIL;
        }

        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoToolsUtil_Pkcs8_PackPkcs1Pub(lBuf, 0, lBufLen, ref aPub, ref aPubSz)))
        {
            string lDescr = null;
            Log.MK_LOGDBG("<DRM> CryptoTools_GetRsaKeys CryptoToolsUtil_Pkcs8_PackPkcs1Pub failed 0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
            return lRes;
        }
        return lRes;
    }

    /// <summary>
    /// Packs the full RSA parameters as a PKCS#1 private key and wraps it with
    /// CryptoToolsUtil_Pkcs8_PackPkcs1Priv into aPriv and aPrivSz.
    /// </summary>
    static int _ExportPrivateKey(System.Security.Cryptography.RSAParameters aParams, ref byte[] aPriv, ref UInt32 aPrivSz)
    {
        int lRes = MKResult.MK_S_OK;
        // 9*2048/8/2+128 = 1280 bytes of staging space for the PKCS#1 private key.
        UInt32 lBufLen = 9 * PRIV_KEY_BIT_LENGTH / 8 / 2 + 128;
        byte[] lBuf = new byte[lBufLen];
        byte[] lPkcs1 = null;
        UInt32 lPkcs1Len = 0;

        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoToolsUtil_Pkcs1_PackPriv(aParams, ref lPkcs1, ref lPkcs1Len)))
        {
            Log.MK_LOGERR("CryptoToolsUtil_Pkcs1_PackPriv failed {0:x}", lRes);
            return lRes;
        }
        Array.Copy(lPkcs1, 0, lBuf, 0, (int)lPkcs1Len);
        lBufLen = lPkcs1Len;

        if (MKResult.MK_FAIL(lRes = CryptoTools.CryptoToolsUtil_Pkcs8_PackPkcs1Priv(lBuf, lBufLen, ref aPriv, ref aPrivSz)))
        {
            string lDescr = null;
            Log.MK_LOGERR("<DRM> CryptoTools_GetRsaKeys CryptoToolsUtil_Pkcs8_PackPkcs1Priv failed 0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lDescr));
            return lRes;
        }
        return lRes;
    }

    /// <summary>
    /// Generates a new 2048-bit RSA key pair and exports the public and then the private key into
    /// the outputs. The pair is then written as a device-bound key file at aKeyStorage. The return
    /// value reflects only the two exports.
    /// </summary>
    public static int ElranexDrmUtil_CreateRSAKeys(string aKeyStorage, byte[] aDeviceID, UInt32 aDeviceIDLen, ref byte[] aPriv, ref UInt32 aPrivSz, ref byte[] aPub, ref UInt32 aPubSz)
    {
        int lRes = MKResult.MK_S_OK;
        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider((int)PRIV_KEY_BIT_LENGTH);
        System.Security.Cryptography.RSAParameters lParams = rsa.ExportParameters(true);

        if (MKResult.MK_FAIL(lRes = _ExportPublicKey(lParams, ref aPub, ref aPubSz)))
        {
            Log.MK_LOGERR("_ExportPublicKey failed {0:x}", lRes);
            return lRes;
        }
        if (MKResult.MK_FAIL(lRes = _ExportPrivateKey(lParams, ref aPriv, ref aPrivSz)))
        {
            Log.MK_LOGERR("_ExportPrivateKey failed {0:x}", lRes);
            return lRes;
        }

        ElranexDrmUtil_StoreKeys(aKeyStorage, aDeviceID, aDeviceIDLen, aPriv, aPrivSz, aPub, aPubSz);
        return lRes;
    }

    #endregion
    #endregion
    #region DRM local helpers

    /// <summary>
    /// Handles a cntk box: when not supported it skips the box's full length in the buffer. It
    /// always returns MK_S_OK.
    /// </summary>
    static int ElranexDrmLocal_HandleCntk(MK_ElranexDrmParams aDrmParams, ref RBuf aRBuf, UInt32 aBoxLength)
    {
        int lRes = MKResult.MK_S_OK;
        string lResDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmLocal_HandleCntk(0x{0:x}, 0x{1:x}, {2})", aDrmParams, aRBuf, aBoxLength);
        MKType.MK_ASSERT(null != aDrmParams);
        MKType.MK_ASSERT(null != aRBuf);
        Log.MK_LOGTRAC("<DRM> available data = {0}", aRBuf.Readable());

        if (!DRM_SUPPORT_CNTK_BOX)
        {
            // skip past CNTK box
            aRBuf.Skip((int)aBoxLength);
        }

        Log.MK_LOGDBG("<DRM> InventoryID={0}, CNTK OK", aDrmParams.mInventoryID);
        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmLocal_HandleCntk\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
        return lRes;
    }

    /// <summary>
    /// Handles an in-stream mbdl content license. It needs the package keys kept by
    /// MK_ElranexDrmCreateDecrypt and reads the whole box. The box is parsed with the shared crypto
    /// handle and those keys, with no ID check. It must be a content license for the same package,
    /// and its key 1 becomes the active content AES key. The license fields are then copied into
    /// the state and the box length is added to mFileSizeDiff.
    /// </summary>
    static int ElranexDrmLocal_HandleMbdl(MK_ElranexDrmParams aDrmParams, ref RBuf aRBuf, UInt32 aBoxLength)
    {
        int lRes = MKResult.MK_S_OK;
        MK_ElranexDrmLicense lLicInfo = new MK_ElranexDrmLicense();
        byte[] lBoxBuf = null;
        LinkedList<MK_DrmKey> lKeys = new LinkedList<MK_DrmKey>();
        string lResDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmLocal_HandleMbdl(0x{0:x}, 0x{1:x}, {2})", aDrmParams, aRBuf, aBoxLength);
        MKType.MK_ASSERT(null != aDrmParams);
        MKType.MK_ASSERT(null != aRBuf);
        Log.MK_LOGTRAC("<DRM> available data = {0}", aRBuf.Readable());

        // Only licenses of package or content type leave keys in mKeys from
        // MK_ElranexDrmCreateDecrypt, so an in-stream license can't be opened without them.
        if (aDrmParams.mKeys.Count == 0)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdl list of Package Keys is empty, active license is mLicenseType={0}", aDrmParams.mLicenseType);
            lRes = MKResult.MK_E_PCOND;
            goto bail;
        }

        lBoxBuf = new byte[aBoxLength];
        if (null == lBoxBuf)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdl memory allocation failed");
            lRes = MKResult.MK_E_NOMEM;
            goto bail;
        }

        UInt32 lReaded = (UInt32)aRBuf.Read(lBoxBuf, 0, (int)aBoxLength);
        MKType.MK_ASSERT(lReaded == aBoxLength);

        // extract license info and add keys
        if (MKResult.MK_FAIL(lRes = ElranexDrmUtil_ParseMbdl(aDrmParams.mCryptoHandle, lBoxBuf, aBoxLength, aDrmParams.mCurrentTime, null, aDrmParams.mKeys, ref lLicInfo, lKeys)))
        {
            Log.MK_LOGDBG("<DRM> ElranexDrmLocal_HandleMbdl ElranexDrmUtil_ParseMbdl failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
            goto bail;
        }

        // verify whether PPV license is only deployed to PPV content and vice versa not
        if (DRM_LICENSE_TYPE_CONTENT != lLicInfo.mLicenseType || (lLicInfo.mPackageID != aDrmParams.mPackageID && 0 != lLicInfo.mPackageID && 0 != aDrmParams.mPackageID))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdl LicenseType={0} != {1} or PackageID={2} != {3}", lLicInfo.mLicenseType, DRM_LICENSE_TYPE_CONTENT, lLicInfo.mPackageID, aDrmParams.mPackageID);
            lRes = DRMResult.MK_E_DRM_LICWRONG;
            goto bail;
        }

        // set content decryption AES key
        CryptoParams lCryptoParams = (CryptoParams)aDrmParams.mCryptoHandle;
        // This replaces the package key that ParseMbdl left in the same CryptoParams while
        // decrypting the license body.
        if (MKResult.MK_FAIL(lRes = ElranexDrmLocal_SetAesKey(lKeys, 1, null, 0, ref lCryptoParams.mAesKey, ref lCryptoParams.mAesIvKey)))
        {
            Log.MK_LOGDBG("<DRM> ElranexDrmLocal_HandleMbdl set AES key failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
            goto bail;
        }

        // update license type
        aDrmParams.mLicenseType = lLicInfo.mLicenseType;
        aDrmParams.mBroadcastID = lLicInfo.mBroadcastID;
        aDrmParams.mInventoryID = lLicInfo.mInventoryID;

        // Increment the terminal DRM fileSize with the MBDL box, unchanged
        // as part of the header when decrypting MP4 moof
        aDrmParams.mFileSizeDiff += aBoxLength;

        Log.MK_LOGDBG("<DRM> InventoryID={0}, MBDL OK", aDrmParams.mInventoryID);

    bail:
        lBoxBuf = null;
        lKeys = null;
        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmLocal_HandleMbdl\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
        return lRes;
    }

    /// <summary>
    /// Handles an mbdc content header. It needs an active DRM or content license, so a package
    /// license alone gives MK_E_DRM_LICMISSING. It parses the header, then checks the content
    /// version against a DRM license, the inventory ID and, for 1.1, the broadcast ID. It then
    /// records the encryption algorithm and the moov size bookkeeping for later decryption.
    /// </summary>
    static int ElranexDrmLocal_HandleMbdc(MK_ElranexDrmParams aDrmParams, ref RBuf aRBuf, UInt32 aBoxLength)
    {
        MK_ElranexDrmMbdcHeader lHeader = new MK_ElranexDrmMbdcHeader();
        int lRes = MKResult.MK_S_OK;
        byte[] lBoxBuf = null;
        UInt32 lCurrentTime = 0;
        string lResDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmLocal_HandleMbdc(0x{0:x}, 0x{1:x}, {2})", aDrmParams, aRBuf, aBoxLength);
        MKType.MK_ASSERT(null != aDrmParams);
        MKType.MK_ASSERT(null != aRBuf);
        Log.MK_LOGTRAC("<DRM> available data = {0}", aRBuf.Readable());

        if (DRM_LICENSE_TYPE_DRM != aDrmParams.mLicenseType && DRM_LICENSE_TYPE_CONTENT != aDrmParams.mLicenseType)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdc active license is wrong type, mLicenseType={0}", aDrmParams.mLicenseType);
            lRes = DRMResult.MK_E_DRM_LICMISSING;
            goto bail;
        }

        lBoxBuf = new byte[aBoxLength];
        if (null == lBoxBuf)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdc memory allocation failed");
            lRes = MKResult.MK_E_NOMEM;
            goto bail;
        }

        UInt32 lReaded = (UInt32)aRBuf.Read(lBoxBuf, 0, (int)aBoxLength);
        MKType.MK_ASSERT(lReaded == aBoxLength);
        // The current time goes to the header parser only under a 1.0 license; leaving it 0 turns
        // off the content expiry check there.
        if (0 == aDrmParams.mLicMinorVer)
        {
            lCurrentTime = aDrmParams.mCurrentTime;
        }

        // extract header info and verify
        if (MKResult.MK_FAIL(lRes = ElranexDrmUtil_ParseMbdc(aDrmParams.mCryptoHandle, lBoxBuf, aBoxLength, lCurrentTime, ref lHeader)))
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdc ElranexDrmUtil_ParseMbdc failed");
            goto bail;
        }

        // the Content's version number must be <= the version of the License
        if (DRM_LICENSE_TYPE_DRM == aDrmParams.mLicenseType)
        {
            // A DRM-type license must be at least the content's version. Example: license 1.0 with
            // content 1.1 is rejected, license 1.1 with content 1.0 passes.
            if (lHeader.mMajorVersion > aDrmParams.mLicMajorVer || (lHeader.mMajorVersion == aDrmParams.mLicMajorVer && lHeader.mMinorVersion > aDrmParams.mLicMinorVer))
            {
                Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdc version mismatch, license v{0}.{1} < content v{2}.{3}", aDrmParams.mLicMajorVer, aDrmParams.mLicMinorVer, lHeader.mMajorVersion, lHeader.mMinorVersion);
                lRes = DRMResult.MK_E_DRM_LICWRONG;
                goto bail;
            }
        }

        // InventoryID in MBDC is here used to detect cross content usage
        if (lHeader.mInventoryID != aDrmParams.mInventoryID)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdc InventoryID={0} != {1}", lHeader.mInventoryID, aDrmParams.mInventoryID);
            lRes = DRMResult.MK_E_DRM_LICWRONG;
            goto bail;
        }
        if (1 == lHeader.mMinorVersion && lHeader.mBroadcastID != aDrmParams.mBroadcastID)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMbdc BroadcastID={0} != {1}", lHeader.mBroadcastID, aDrmParams.mBroadcastID);
            lRes = DRMResult.MK_E_DRM_LICWRONG;
            goto bail;
        }

        // MK_ElranexDrmDecryptBox and MK_ElranexDrmDecryptSample both choose their work from this
        // value.
        aDrmParams.mEncryptAlgorithm = lHeader.mEncryptAlgorithm;
        // the metadata in the MBDC must match the encrypted parts in the content MP4 file if applicable
        if (1 == aDrmParams.mEncryptAlgorithm)
        {
            // For algorithm 1 the header's encrypt size is the plain moov size, which
            // ElranexDrmLocal_HandleMoovMoof later writes back into the box header.
            aDrmParams.mMoovDecryptedSize = lHeader.mEncryptSize;

            // Increment the terminal DRM fileSize with the MBDC 1.0 box, unchanged
            // as part of the header when decrypting MP4 moov, with legacy plain moov fields
            // at the front an encrypted, larger duplicate moov at the end
            aDrmParams.mFileSizeDiff += MOBIDRM_1_0_HEADER_SIZE;
        }
        else if (2 == aDrmParams.mEncryptAlgorithm)
        {
            // Increment the terminal DRM fileSize with the MBDC 1.1 box, unchanged
            // as part of the header when decrypting MP4 moof
            aDrmParams.mFileSizeDiff += MOBIDRM_1_1_HEADER_SIZE;
        }

        Log.MK_LOGDBG("<DRM> InventoryID={0}, MBDC OK", aDrmParams.mInventoryID);

    bail:
        lBoxBuf = null;
        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmLocal_HandleMbdc\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
        return lRes;
    }

    /// <summary>
    /// Reads a whole moov or moof box, decrypts its payload after the 8-byte header in place, and
    /// replaces the contents of mRBufDecrypted with the result. For an algorithm 1 moov, the header
    /// length is set to the plain size, the whole payload is decrypted and only the plain size is
    /// written out. Otherwise the payload is rounded down to whole AES blocks. Example: 1001 bytes
    /// gives 993 payload bytes, 992 decrypted and one left as is.
    /// </summary>
    static int ElranexDrmLocal_HandleMoovMoof(MK_ElranexDrmParams aDrmParams, RBuf aRBuf, UInt32 aBoxLength, UInt32 aBoxType)
    {
        byte[] lBoxBuf = null;
        int lRes = MKResult.MK_S_OK;
        string lResDescr = null;

        Log.MK_LOGTRAC("<DRM> >>> enter ElranexDrmLocal_HandleMoovMoof(0x{0:x}, 0x{1:x}, {2}, {3}{4}{5}{6})", aDrmParams, aRBuf, aBoxLength, (char)(((aBoxType & 0xff000000) >> 24) - 0x20), (char)((aBoxType & 0x00ff0000) >> 16), (char)((aBoxType & 0x0000ff00) >> 8), (char)((aBoxType & 0x000000ff) >> 0));
        MKType.MK_ASSERT(null != aDrmParams);
        MKType.MK_ASSERT(null != aRBuf);
        Log.MK_LOGTRAC("<DRM> available data = {0}", aRBuf.Readable());

        #region common operation for both moov and moof
        lBoxBuf = new byte[aBoxLength];
        if (null == lBoxBuf)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMoovMoof memory allocation failed");
            lRes = MKResult.MK_E_NOMEM;
            goto bail;
        }

        UInt32 lReaded = (UInt32)aRBuf.Read(lBoxBuf, 0, (int)aBoxLength);
        MKType.MK_ASSERT(lReaded == aBoxLength);

        // Handle decryption with AES and updates in the box header
        UInt32 lDecryptCount;
        if (DRM.MOOV_STRING_AS_BE_INT == aBoxType && 1 == aDrmParams.mEncryptAlgorithm)
        {
            // get encrypted size from the moov box in the file
            aDrmParams.mMoovEncryptedSize = aBoxLength;
            // The size difference goes into mFileSizeDiff. Example: encrypted 5008 and plain 4990
            // adds 18.
            aDrmParams.mFileSizeDiff += (aDrmParams.mMoovEncryptedSize - aDrmParams.mMoovDecryptedSize);

            // forge the box header back to unencrypted size and type
            Endian.MK_StB_U32(lBoxBuf, 0, aDrmParams.mMoovDecryptedSize);

            lDecryptCount = aDrmParams.mMoovEncryptedSize - MP4_BOX_HEADER_SIZE;
        }
        else
        {
            lDecryptCount = (aBoxLength - MP4_BOX_HEADER_SIZE) / AES_BLOCK_SIZE * AES_BLOCK_SIZE;
        }

        CryptoParams lCryptoParams = (CryptoParams)aDrmParams.mCryptoHandle;
        if (MKResult.MK_FAIL(lRes = CryptoTools.DecryptAES(lCryptoParams.mAesKey, lCryptoParams.mAesIvKey, lBoxBuf, MP4_BOX_HEADER_SIZE, ref lDecryptCount)))
        {
            string lResDescr2 = null;
            Log.MK_LOGDBG("<DRM> ElranexDrmLocal_HandleMoovMoof decrypt AES failed, lRes=0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr2));
            goto bail;
        }

        // The decrypted moov is cut to its plain size when written out, dropping the rest of the
        // encrypted length.
        if (DRM.MOOV_STRING_AS_BE_INT == aBoxType && 1 == aDrmParams.mEncryptAlgorithm)
        {
            // in v1.0 legacy MP4 only the decrypted moov, with its unencrypted size, is streamed out
            aBoxLength = aDrmParams.mMoovDecryptedSize;
        }
        aDrmParams.mRBufDecrypted.Clear();
        int lWriteRes = aDrmParams.mRBufDecrypted.WriteAll(lBoxBuf, (int)aBoxLength);
        if (0 > lWriteRes)
        {
            Log.MK_LOGERR("<DRM> ElranexDrmLocal_HandleMoovMoof write decrypted Box failed, lRes=0x{0:x} \"{1}\"", lWriteRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
            lRes = lWriteRes;
            goto bail;
        }
        #endregion

        Log.MK_LOGDBG("<DRM> InventoryID={0}, {1}{2}{3}{4} OK", aDrmParams.mInventoryID, (char)(((aBoxType & 0xff000000) >> 24) - 0x20), (char)(((aBoxType & 0x00ff0000) >> 16) - 0x20), (char)(((aBoxType & 0x0000ff00) >> 8) - 0x20), (char)(((aBoxType & 0x000000ff) >> 0) - 0x20));

    bail:
        lBoxBuf = null;

        Log.MK_LOGTRAC("<DRM> <<< leave ElranexDrmLocal_HandleMoovMoof\t0x{0:x} \"{1}\"", lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDescr));
        return lRes;
    }

    int MK_ElranexDrmGetCntLicenseInfo(byte[] aBuf, UInt32 aSize, MK_ElranexDrmLicense aPkgLicense, LinkedList<MK_DrmKey> aPkgKeys, MK_ElranexDrmLicense aLicense, LinkedList<MK_DrmKey> aKeys)
    {
        return MKResult.MK_S_OK;
    }

    #endregion
}
}
