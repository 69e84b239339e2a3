/*
 * Exposes read-only accessors over parsed container boxes, so callers can query entry counts and
 * per-entry fields by index without touching the box structures directly. Each accessor asserts a
 * non-null box and then reads one field. The count accessors give the upper bound for the matching
 * index accessors. The MfexBox accessors range-check the index, while the BndwBox and SuvaBox
 * accessors index directly, so their callers must keep aIdx below the matching count.
 * MK_VinfBox_Version turns a raw version byte buffer into a string.
 */
using System;
using System.Collections.Generic;

using ElvaZo;

namespace ContainerParser
{
    public class Elranex
    {
        public static uint MK_BndwBox_Cnt(BndwBox aBox)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.mBndwEntryCount;
        }

        /// <summary>
        /// The count comes from mBndwEntryCount, not from the entries collection, and aIdx must
        /// stay below it.
        /// </summary>
        public static string MK_BndwBox_Name(BndwBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.mEntries[aIdx].mVariantIdentifier;
        }

        public static uint MK_BndwBox_Rate(BndwBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.mEntries[aIdx].mBitrateKbps;
        }

        public static uint MK_SuvaBox_Cnt(SuvaBox aBox)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.EntryCount;
        }

        /// <summary>
        /// Every SuvaBox index accessor reads Entries[aIdx] with no range check, so aIdx must be
        /// below MK_SuvaBox_Cnt.
        /// </summary>
        public static string MK_SuvaBox_Name(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].VariantIdentifier;
        }

        public static uint MK_SuvaBox_Rate(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].BitrateKbps;
        }

        public static string MK_SuvaBox_VideoCodec(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].VideoCodec;
        }

        public static uint MK_SuvaBox_VideoWidth(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].VideoWidth;
        }

        public static uint MK_SuvaBox_VideoHeight(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].VideoHeight;
        }

        public static string MK_SuvaBox_AudioCodec(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].AudioCodec;
        }

        public static uint MK_SuvaBox_AudioSampleRate(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].AudioSampleRate;
        }

        public static byte MK_SuvaBox_AudioChannels(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].AudioChannels;
        }

        public static byte MK_SuvaBox_EncodingFlags(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.Entries[aIdx].EncodingFlags;
        }

        public static byte MK_SuvaBox_ParameterCount(SuvaBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null!= aBox);
            return aBox.Entries[aIdx].ParameterCount;
        }

        /// <summary>
        /// Both halves of a key/value pair come back through the ref parameters in one call;
        /// aParamIdx must be below MK_SuvaBox_ParameterCount for the same entry.
        /// </summary>
        public static void MK_SuvaBox_Parameter(SuvaBox aBox, uint aIdx, uint aParamIdx, ref string aKey, ref string aVal)
        {
            MKType.MK_ASSERT(null != aBox);
            aKey = aBox.Entries[aIdx].Parameters[aParamIdx].Key;
            aVal = aBox.Entries[aIdx].Parameters[aParamIdx].Val;
        }

        public static uint MK_MfexBox_Cnt(MfexBox aBox)
        {
            MKType.MK_ASSERT(null != aBox);
            return aBox.mNumberOfEntries;
        }

        public static uint MK_MfexBox_Adjustment(MfexBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);

            // An out-of-range index yields 0, which cannot be told apart from a stored adjustment
            // of 0; with three entries, for example, aIdx 3 returns 0.
            if (aIdx < MK_MfexBox_Cnt(aBox))
                return aBox.mEntries[aIdx].mSyncTimeAdjustment;

            return 0;
        }

        public static uint MK_MfexBox_TrackId(MfexBox aBox, uint aIdx)
        {
            MKType.MK_ASSERT(null != aBox);

            // Uses the same bound as MK_MfexBox_Adjustment, so 0 also stands for an out-of-range
            // index here.
            if (aIdx < MK_MfexBox_Cnt(aBox))
                return aBox.mEntries[aIdx].mTrackId;

            return 0;
        }

        public static string MK_VinfBox_Version(MK_VinfBox aBox)
        {
            char[] tmp;
            byte[] tmpB;

            MKType.MK_ASSERT(null != aBox);

            // A null box falls through to return null instead of being dereferenced.
            if (null != aBox)
            {
                // Exactly Sz bytes are copied from the start of Ver, so the string always has Sz
                // characters, one per byte, including any trailing zero bytes rather than stopping
                // at the first.
                tmpB = new byte[aBox.Sz];
                Memory.MK_Mem_Copy(aBox.Ver, 0, tmpB, 0, aBox.Sz);

                tmp = new char[aBox.Sz];
                tmpB.CopyTo(tmp, 0);
                return new string(tmp);
            }
            return null;
        }
    }
}
