/*
 * Groups DRM inputs: identifiers, license data, a key list, the device private key with a separate
 * length, and a time value; only mIDs starts non-null.
 */
using System;
using System.Collections.Generic;
using ElvaZo;

namespace DRM
{
    public class MK_ElranexDrmOptions
    {
        public MK_ElranexDrmIDs            mIDs = new MK_ElranexDrmIDs();
        public MK_ElranexDrmLicense        mLicenseInfo;
        public LinkedList<MK_DrmKey>    mLicenseKeys;
        public Byte[]                   mDevicePrivateKey;
        public uint                     mPrivateKeyLength;
        public string                   mKeyF;
        public uint                     mCurrentTime;
    }
}
