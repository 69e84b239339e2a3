/*
 * Holds per-content DRM state: a decrypted buffer, two crypto handles, license type and version
 * bytes, content identifiers, an algorithm code, size values and a key list, with Clear returning
 * all of it to defaults.
 */
using System;
using System.Collections.Generic;
using ElvaZo;

namespace DRM
{
    public class MK_ElranexDrmParams
    {
        public RBuf                     mRBufDecrypted;
        /// <summary>
        /// Both handle fields are plain object references, so whatever is stored here must be cast
        /// back by its user.
        /// </summary>
        public Object                   mCryptoHandle;
        public object                   mCryptoHandleNative;
        public uint                     mCurrentTime;
        public Byte                     mLicenseType;
        public Byte                     mLicMajorVer;
        public Byte                     mLicMinorVer;
        public UInt64                   mInventoryID;
        public UInt64                   mBroadcastID;
        public uint                     mPackageID;
        public UInt16                   mEncryptAlgorithm;
        public uint                     mMoovDecryptedSize;
        public uint                     mMoovEncryptedSize;
        public uint                     mFileSizeDiff;
        public LinkedList<MK_DrmKey>    mKeys;

        /// <summary>
        /// Clear sets each of the fifteen fields to null or zero, the same state a new instance
        /// has. This lets one instance be reused without earlier keys, sizes or handles leaking
        /// into the next use. It only drops references, so any handle that needs closing must be
        /// closed by its owner first.
        /// </summary>
        public void Clear()
        {
            mRBufDecrypted      = null;
            mCryptoHandle       = null;
            mCryptoHandleNative = null;
            mCurrentTime        = 0;
            mLicenseType        = 0;
            mLicMajorVer        = 0;
            mLicMinorVer        = 0;
            mInventoryID        = 0;
            mBroadcastID        = 0;
            mPackageID          = 0;
            mEncryptAlgorithm   = 0;
            mMoovDecryptedSize  = 0;
            mMoovEncryptedSize  = 0;
            mFileSizeDiff       = 0;
            mKeys               = null;
        }
    }
}
