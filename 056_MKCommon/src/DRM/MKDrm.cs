/*
 * Public entry points for the content-protection layer: they check arguments, resolve key material
 * and hand the work to DRM utility calls, returning integer result codes rather than throwing.
 * Content detection reads a box type from a header, and content info parses an mbdc header.
 * License info takes a private key from the caller or loads one from a key file by device ID, then
 * parses an mbdl license into a license object and a key list. The key-list helpers delete,
 * deep-copy or search MK_DrmKey lists by key ID, and the RSA helpers create or reload keys stored
 * at a path.
 */
using System;
using System.Collections.Generic;
using ElvaZo;

namespace DRM
{
#region HELPER structures
    /// <summary>
    /// Each ID array is paired with a byte length. After a successful license read, each array is
    /// one byte longer than its length and ends in a zero.
    /// </summary>
    public class MK_ElranexDrmIDs
    {
        public byte mUserIDLen;
        public byte[] mUserID;
        public byte mDeviceIDLen;
        public byte[] mDeviceID;
        public byte mXvalueIDLen;
        public byte[] mXvalueID;

        public void Clear()
        {
            mUserIDLen = 0;
            mUserID = null;
            mDeviceIDLen = 0;
            mDeviceID = null;
            mXvalueIDLen = 0;
            mXvalueID = null;
        }

    }

    public class MK_ElranexDrmLicense
    {
        public uint mBoxLen;               /* 32    size of this MKBox                                     */
        public uint mBoxType;              /* 32    (MKBox-specific 4CC) box type:                         */
        public byte mMajorVersion;         /*  8    major version 1.1                                      */    // this is read as a u8
        public byte mMinorVersion;         /*  8    minor version                                          */    // this is read as a u8
        public uint mLicenseID;            /* 32    unique id for each license, can be zero                */
        public ulong mInventoryID;          /* 64    globally unique (across all packages)                  */
        public uint mBroadcastID;          /* 32    globally non-unique, i.e. events or progams            */
        public uint mPackageID;            /* 32    globally unique per customer, can be zero              */
        public uint mKeyID;                /* 32    the sequence number of the decryption key (ordering)   */
        public uint mLicenseExpiry;        /* 32    expiration date of the license key (license)           */
        public uint mLicenseStart;         /* 32    start of date of the license key (license)             */
        public MK_ElranexDrmIDs mIDs;  /* (var) list of IDs                          	                    */
        public uint mContentExpiry;        /* 32    expiration date of the content key (session)           */
        public uint mMaxPlaybackCount;     /* 32    objects, playlists: max 64K                            */
        public byte mAutoRenew;            /*  8    true means: license may renew                          */
        public byte mDeleteOnExpiry;       /*  8    true: license is deleted (by agent) upon expiration    */
        public byte mLicenseType;          /*  8    preview, subscr, ppv, ...                              */
        public uint mLicenseKeyCount;      /* 32    has to be at least {KeyId = 0}                          */

        public void Clear()
        {
            mBoxLen = 0;
            mBoxType = 0;
            mMajorVersion = 0;
            mMinorVersion = 0;
            mLicenseID = 0;
            mInventoryID = 0;
            mBroadcastID = 0;
            mPackageID = 0;
            mKeyID = 0;
            mLicenseExpiry = 0;
            mLicenseStart = 0;
            // mIDs is emptied rather than dropped, so the same object stays attached. A null mIDs
            // is left null.
            if (mIDs != null)
            {
                mIDs.Clear();
            }
            mContentExpiry = 0;
            mMaxPlaybackCount = 0;
            mAutoRenew = 0;
            mDeleteOnExpiry = 0;
            mLicenseType = 0;
            mLicenseKeyCount = 0;
        }
    }

    /// <summary>
    /// KeyLen counts the valid bytes in Key, and MK_ElranexDrmKeysCopy copies exactly that many.
    /// </summary>
    public class MK_DrmKey
    {
        public uint KeyId;
        public ushort KeyLen;
        public byte[] Key;
    }
#endregion

    public class DRMExternalApi
    {
        /// <summary>
        /// Reads the big-endian 32-bit box type that follows the 32-bit size field at offset 0. The
        /// result is true only for the two listed types, and every other type gives false.
        /// </summary>
        public static bool MK_ElranexDrmContentIsEncrypted(byte[] aBuf, uint aSize)
        {
            MKType.MK_ASSERT(aBuf != null);
            MKType.MK_ASSERT(aSize >= DRM.MP4_BOX_HEADER_SIZE);
            bool lEncrypted = false;
            // read box type, should be either 'mbdc' or 'mbdl'
            uint lType = Endian.MK_LdB_U32(aBuf, 4);
            if (lType == 0x6D626463u || lType == 0x6D62646Cu)
                lEncrypted = true;

            return lEncrypted;
        }

        /// <summary>
        /// Fills aHeader from an mbdc box; returns MK_E_IARG if the buffer is null or shorter than
        /// a ElranexDrm 1.1 header.
        /// </summary>
        public static int MK_ElranexDrmGetContentInfo(byte[] aBuf, uint aSize, ref MK_ElranexDrmMbdcHeader aHeader)
        {
            CryptoParams lCryptoParam = null;
            int lRes = MKResult.MK_S_OK;
            if (aBuf == null || aSize < DRM.MOBIDRM_1_1_HEADER_SIZE)
            {
                Log.MK_LOGWARN("<DRM> MK_ElranexDrmGetContentInfo check arguments failed aBuf=0x{0:x}, aSize={1}, aHeader=0x{2:x}", aBuf, aSize, aHeader);
                return MKResult.MK_E_IARG;
            }
            lCryptoParam = new CryptoParams(); // no need for aesKeys
            // Parsing starts at offset 0 and fills aHeader through the ref. A failing code is
            // passed up unchanged.
            lRes = DRM.ElranexDrmUtil_ParseMbdc(lCryptoParam, aBuf, aSize, 0, ref aHeader);
            if (MKResult.MK_FAIL(lRes))
            {
                Log.MK_LOGDBG("<DRM> MK_ElranexDrmGetContentInfo ElranexDrmUtil_ParseMbdc failed");
                return lRes;
            }
            Log.MK_LOGTRAC("<DRM> InventoryID={0}, GetContentInfo OK", aHeader.mInventoryID);
            return MKResult.MK_S_OK;
        }

        /// <summary>
        /// Resolves a private key and then parses the license. A success or MK_E_DRM_LICNSTART
        /// returns with zero-terminated ID arrays in aLicense. Every other outcome clears aLicense,
        /// if present, and returns the error code.
        /// </summary>
        public static int MK_ElranexDrmGetLicenseInfo(byte[] aBuf, uint aSize,
                                            byte[] aPrivKey, uint aPrivKeyLen,
                                            string aKeyF,
                                            uint aTime,
                                            MK_ElranexDrmIDs aIDs,
                                            ref MK_ElranexDrmLicense aLicense,
                                            LinkedList<MK_DrmKey> aKeys)
        {
            CryptoParams lCryptoParam = null;
            int lRes = MKResult.MK_S_OK;
            byte[] lPrivKey = aPrivKey;
            uint lPrivKeyLen = aPrivKeyLen;
            MK_ElranexDrmIDs lIDs = aIDs;
            bool lArgsValid = true;
            // With the flag set, a private key must come either directly or through a key file
            // plus device ID. With the flag clear, only aBuf is checked.
            if (DRM.DRM_REQUIRE_PRIV_KEY_FOR_LIC_INFO)
            {
                if (aBuf == null || (aPrivKey == null && (aKeyF == null || aIDs == null || aIDs.mDeviceID == null)))
                {
                    Log.MK_LOGWARN("<DRM> MK_ElranexDrmGetLicenseInfo check arguments failed aBuf=0x{0:x}, aPrivKey=0x{1:x}, aKeyF=0x{2:x}, aIDs=0x{3:x}, mDeviceID=0x{4:x}",
                                aBuf, aPrivKey, aKeyF, aIDs, (aIDs != null ? aIDs.mDeviceID : null));
                    lRes = MKResult.MK_E_IARG;
                    lArgsValid = false;
                }
            }
            else
            {
                if (aBuf == null)
                {
                    Log.MK_LOGWARN("<DRM> MK_ElranexDrmGetLicenseInfo check arguments failed aBuf=0x{0:x}, aLicense=0x{1:x}",
                                aBuf, aLicense);
                    lRes = MKResult.MK_E_IARG;
                    lArgsValid = false;
                }
            }

            if (lArgsValid)
            {
                bool lKeysLoaded = true;
                // Keys are loaded from the file only when no private key was given, so a supplied
                // aPrivKey takes precedence over aKeyF.
                if (aPrivKey == null && aKeyF != null && aIDs != null && aIDs.mDeviceID != null)
                {
                    byte[] lPubKey = null;
                    uint lPubKeyLen = 0;
                    if (MKResult.MK_FAIL(lRes = DRM.ElranexDrmUtil_LoadRsaKeys(aKeyF, aIDs.mDeviceID, aIDs.mDeviceIDLen,
                                                                     ref lPrivKey, ref lPrivKeyLen, ref lPubKey, ref lPubKeyLen)))
                    {
                        String lResDesc = null;
                        Log.MK_LOGDBG("<DRM> MK_ElranexDrmGetLicenseInfo ElranexDrmUtil_LoadRsaKeys failed, lRes=0x{0:x} \"{1}\"",
                                 lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDesc));
                        lKeysLoaded = false;
                    }
                    else if (aIDs.mUserID == null && aIDs.mXvalueID == null)
                    {
                        Log.MK_LOGINFO("<DRM> MK_ElranexDrmGetLicenseInfo only DeviceID is set, don't validate ID-strings in ElranexDrmUtil_ParseMbdl");
                        // When only the device ID was supplied, lIDs becomes null, so ParseMbdl
                        // receives no IDs to compare against.
                        lIDs = null;
                    }
                }
                if (lKeysLoaded)
                {
                    // With neither a key file nor a private key, lCryptoParam stays null and
                    // ParseMbdl is called without crypto params.
                    if (aKeyF != null || lPrivKey != null)
                    {
                        lCryptoParam = new CryptoParams();
                        lCryptoParam.mPath = aKeyF;
                        if (lPrivKey != null)
                        {
                            // Exactly lPrivKeyLen bytes are copied, so the params hold their own
                            // key copy, apart from aPrivKey or the loaded buffer.
                            lCryptoParam.mRSAPrivKey = new byte[lPrivKeyLen];
                            Array.Copy(lPrivKey, lCryptoParam.mRSAPrivKey, (int)lPrivKeyLen);
                        }
                    }
                    lRes = DRM.ElranexDrmUtil_ParseMbdl(lCryptoParam, aBuf, aSize, aTime, lIDs, null, ref aLicense, aKeys);
                    // MK_E_DRM_LICNSTART is handled like success: the license is kept, and that
                    // code is returned so the caller can tell the two apart.
                    if (MKResult.MK_FAIL(lRes) && DRMResult.MK_E_DRM_LICNSTART != lRes)
                    {
                        Log.MK_LOGDBG("<DRM> MK_ElranexDrmGetLicenseInfo ElranexDrmUtil_ParseMbdl failed");
                    }
                    else
                    {
                        // Each ID array grows by one byte and gets a trailing zero. For example, a
                        // 5-byte user ID becomes 6 bytes with index 5 set to 0. aLicense.mIDs must
                        // be non-null at this point, while a null ID array becomes a new array of
                        // length + 1.
                        Array.Resize(ref aLicense.mIDs.mUserID, aLicense.mIDs.mUserIDLen + 1);
                        aLicense.mIDs.mUserID[aLicense.mIDs.mUserIDLen] = 0;
                        Array.Resize(ref aLicense.mIDs.mDeviceID, aLicense.mIDs.mDeviceIDLen + 1);
                        aLicense.mIDs.mDeviceID[aLicense.mIDs.mDeviceIDLen] = 0;
                        Array.Resize(ref aLicense.mIDs.mXvalueID, aLicense.mIDs.mXvalueIDLen + 1);
                        aLicense.mIDs.mXvalueID[aLicense.mIDs.mXvalueIDLen] = 0;

                        lCryptoParam = null;
                        Log.MK_LOGTRAC("<DRM> InventoryID={0}, GetLicenseInfo OK", aLicense.mInventoryID);
                        return lRes;
                    }
                }
            }

            // Bad arguments, key-loading errors and parse failures all end here, and the caller's
            // license is cleared. A null aLicense is tolerated.
            if (aLicense != null)
            {
                aLicense.Clear();
            }
            lCryptoParam = null;
            return lRes;
        }

        /// <summary>
        /// Removes any keys stored at aPath before generating new ones. Only the public key reaches
        /// the caller, while the private key stays in a local.
        /// </summary>
        public static int MK_ElranexDrmCreateRsaKeys(String aPath, byte[] aDeviceID, uint aDeviceIDLen,
                                           ref byte[] aPubKey, ref uint aPubKeyLen)
        {
            int lRes = MKResult.MK_S_OK;

            byte[] lPrivKey = null;
            uint lPrivKeyLen = 0;
            long lTotal = 0;
            int lNumIter = 1;
            // The loop exists to time key generation. With lNumIter = 1 it runs once, and the
            // average equals that single run.
            for (int i = 0; i < lNumIter; i++)
            {
                // A delete failure aborts before any key is generated, and its code is returned.
                if (MKResult.MK_FAIL(lRes = DRM.ElranexDrmUtil_DeleteKeys(aPath)))
                {
                    Log.MK_LOGERR("DeleteKeys failed {0:x}", lRes);
                    return lRes;
                }

                Log.MK_LOGDBG("CryptoTools.CreateRSAKeys - Start");
                Int64 lStart = Time.MK_Time_Now();
                if (MKResult.MK_FAIL(lRes = DRM.ElranexDrmUtil_CreateRSAKeys(aPath, aDeviceID, aDeviceIDLen,
                                                                   ref lPrivKey, ref lPrivKeyLen, ref aPubKey, ref aPubKeyLen)))
                {
                    Log.MK_LOGERR("CreateRSAKeys failed {0:x}", lRes);
                    return lRes;
                }
                Int64 lDelta = Time.MK_Time_Now() - lStart;
                Log.MK_LOGDBG("CryptoTools.CreateRSAKeys - End");
                lTotal += lDelta;
            }

            // The summed elapsed time is rescaled before dividing by lNumIter, and it is used only
            // in the debug log.
            lTotal = Time.MK_Time_Scale(lTotal, 1000, 1, false);
            Log.MK_LOGDBG("Average RSA Key gen {0}", lTotal / lNumIter);

            return lRes;
        }

        /// <summary>
        /// Both aPath and aDeviceID are required. The stored keys are loaded, and only the public
        /// key is returned through the refs. The result and its description are logged on every
        /// exit.
        /// </summary>
        public static int MK_ElranexDrmGetRsaPubKey(String aPath, byte[] aDeviceID, uint aDeviceIDLen,
                                          ref byte[] aPubKey, ref uint aPubKeyLen)
        {
            byte[] lPrivKey = null;
            uint lPrivKeyLen = 0;
            int lRes = MKResult.MK_S_OK;
            String lResDesc = null;
            Log.MK_LOGTRAC("<DRM> >>> enter MK_ElranexDrmGetRsaPubKey({0}, 0x{1:x}, {2}, 0x{3:x}, 0x{4:x})",
                     aPath, aDeviceID, aDeviceIDLen, aPubKey, aPubKeyLen);
            if (aPath == null || aDeviceID == null)
            {
                Log.MK_LOGWARN("<DRM> MK_ElranexDrmGetRsaPubKey check arguments failed aKeyF=0x{0:x} aDeviceID=0x{1:x} aPubKey=0x{2:x} aPubKeyLen=0x{3:x}",
                         aPath, aDeviceID, aPubKey, aPubKeyLen);
                lRes = MKResult.MK_E_IARG;
            }
            else
            {
                lRes = DRM.ElranexDrmUtil_LoadRsaKeys(aPath, aDeviceID, aDeviceIDLen, ref lPrivKey, ref lPrivKeyLen, ref aPubKey, ref aPubKeyLen);
                if (MKResult.MK_FAIL(lRes))
                {
                    Log.MK_LOGDBG("<DRM> MK_ElranexDrmGetRsaPubKey ElranexDrmUtil_LoadRsaKeys failed, lRes={0:x} \"{1}\"",
                             lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDesc));
                }
            }
            Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmGetRsaPubKey\t0x{0:x} \"{1}\"",
                     lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDesc));
            return lRes;
        }

        /// <summary>
        /// Each key's array is set to null before its node is removed. Any MK_DrmKey still
        /// referenced elsewhere therefore loses its Key, although arrays already handed out by
        /// MK_ElranexDrmKeysFind stay intact. A null list is a no-op.
        /// </summary>
        public static void MK_ElranexDrmKeysDelete(LinkedList<MK_DrmKey> aList)
        {
            LinkedListNode<MK_DrmKey> lNode = null;
            Log.MK_LOGTRAC("<DRM> >>> enter MK_ElranexDrmKeysDelete(0x{0:x})", aList);
            while ((lNode = (aList == null) ? null : aList.First) != null)
            {
                lNode.Value.Key = null;
                aList.RemoveFirst();
            }
            Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmKeysDelete");
        }

        /// <summary>
        /// Makes a deep copy: new MK_DrmKey objects and new arrays, in the same order. A null list
        /// gives null, and an empty list gives an empty list. Array.Copy throws if a Key is shorter
        /// than its KeyLen.
        /// </summary>
        public static LinkedList<MK_DrmKey> MK_ElranexDrmKeysCopy(LinkedList<MK_DrmKey> aList)
        {
            LinkedList<MK_DrmKey> lNewList = null;
            Log.MK_LOGTRAC("<DRM> >>> enter MK_ElranexDrmKeysCopy(0x{0:x})", aList);
            if (aList != null)
            {
                lNewList = new LinkedList<MK_DrmKey>();
                for (LinkedListNode<MK_DrmKey> lNode = aList.First; lNode != null; lNode = lNode.Next)
                {
                    MK_DrmKey lKeyNew = new MK_DrmKey();
                    lKeyNew.KeyId = lNode.Value.KeyId;
                    lKeyNew.KeyLen = lNode.Value.KeyLen;
                    lKeyNew.Key = new byte[lKeyNew.KeyLen];
                    Array.Copy(lNode.Value.Key, lKeyNew.Key, lNode.Value.KeyLen);
                    LinkedListNode<MK_DrmKey> lNnode = new LinkedListNode<MK_DrmKey>(lKeyNew);
                    lNewList.AddLast(lNnode);
                }
            }
            Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmKeysCopy");
            return lNewList;
        }

        /// <summary>
        /// Searches linearly, so with duplicate key IDs the first match wins. aKey receives the
        /// stored array itself, not a copy. A null list gives MK_E_IARG and leaves aKey and aKeyLen
        /// untouched.
        /// </summary>
        public static int MK_ElranexDrmKeysFind(LinkedList<MK_DrmKey> aList, uint aKeyId, ref byte[] aKey, ref ushort aKeyLen)
        {
            LinkedListNode<MK_DrmKey> lNode = null;
            int lRes = MKResult.MK_S_OK;
            String lResDesc = null;
            Log.MK_LOGTRAC("<DRM> >>> enter MK_ElranexDrmKeysFind(0x{0:x}, {1}, 0x{2:x}, 0x{3:x})", aList, aKeyId, aKey, aKeyLen);
            if (aList == null)
            {
                Log.MK_LOGWARN("<DRM> MK_ElranexDrmKeysFind check arguments failed aList=0x{0:x}, aKey={1}, aKeyLen=0x{2:x}",
                         aList, aKey, aKeyLen);
                lRes = MKResult.MK_E_IARG;
            }
            else
            {
                // The loop has an empty body. It stops at the matching node, or at null when no
                // KeyId matches.
                for (lNode = aList.First; lNode != null && lNode.Value.KeyId != aKeyId; lNode = lNode.Next)
                    ;
                if (lNode == null)
                {
                    Log.MK_LOGERR("<DRM> MK_ElranexDrmKeysFind keyId {0} not found", aKeyId);
                    // When the key is not found, both outputs are reset, so callers never see
                    // stale values alongside MK_E_DRM_KEYNFOUND.
                    aKey = null;
                    aKeyLen = 0;
                    lRes = DRMResult.MK_E_DRM_KEYNFOUND;
                }
                else
                {
                    aKey = lNode.Value.Key;
                    aKeyLen = lNode.Value.KeyLen;
                }
            }
            Log.MK_LOGTRAC("<DRM> <<< leave MK_ElranexDrmKeysFind\t\t0x{0:x} \"{1}\"",
                     lRes, DRMResult.MK_DRM_GetResultDesc(lRes, ref lResDesc));
            return lRes;
        }
    }
}
