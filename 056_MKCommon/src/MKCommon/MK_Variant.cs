/*
 * Holds one selectable stream variant: its rate, name, video and audio properties, encoding flag
 * bits, free-form key/value params, track infos, and a status that marks it enabled or disabled
 * for a reason. Callers create it with one of the constructors, fill the public fields and add
 * track infos. They then pass parallel arrays of constraint keys, operators and values to
 * MK_Variant_ApplyConstraints. That method checks each constraint in order against fixed keys and
 * then against mParams, hands the actual comparison to the ElvaZo.BoolOp instance, and moves the
 * status between enabled and constrained.
 */
namespace MKCommon
{
    using System;

    public class MK_Variant
    {
        /// <summary>
        /// Fixed capacity of mInfo; MK_Variant_AddInfo refuses entries beyond it and
        /// MK_Variant_GetInfo checks indexes against it.
        /// </summary>
        public static uint MK_TRACKINFO_MAX = 256;
        /// <summary>
        /// Length of mParams; only the first mParamCnt slots are read, and because mParamCnt is a
        /// byte, at most 255 of them can be counted.
        /// </summary>
        public static uint MK_VAR_PARAM_MAX = 256;

        public uint mRate;
        public string mName;
        public MK_Variant.Video mVideo;
        public MK_Variant.Audio mAudio;

        /// <summary>
        /// Bit 0 is read as video B-frames, bit 1 as audio SBR and bit 2 as audio PS; for example
        /// 0x05 gives B-frames and PS true and SBR false.
        /// </summary>
        public byte mEncodingFlags;

        public byte mParamCnt;
        public MK_VariantParam[] mParams = new MK_VariantParam[MK_VAR_PARAM_MAX];

        private MK_Variant.MK_VariantStatus mStatus;
        private MK_TrackInfo[] mInfo;

        private ElvaZo.BoolOp mBoolOp;

        /// <summary>
        /// MK_Variant_SetDecStat writes into this instance rather than replacing the reference, so
        /// anything holding it sees the new values.
        /// </summary>
        public MK_BAStat mDecStat = new MK_BAStat();

        /// <summary>
        /// Number of filled mInfo slots, which is also the next write index used by
        /// MK_Variant_AddInfo.
        /// </summary>
        public uint mInfoCnt;
        private uint mDisableCnt;
        private uint mToggleCnt;
        /// <summary>
        /// When false, every constraint key other than Variant and BitRate is treated as fulfilled.
        /// </summary>
        private bool mExtInfo;

        public MK_Variant()
        {
            this._MK_Variant_Create(0, null, false);
        }

        public MK_Variant(uint aRate, string aName)
        {
            this._MK_Variant_Create(aRate, aName, false);  
        }

        public MK_Variant(uint aRate, string aName, bool aExtInfo)
        {
            this._MK_Variant_Create(aRate, aName, aExtInfo);
        }

        /// <summary>
        /// A zero rate leaves mRate at its default of zero, so the default constructor and a zero
        /// rate end in the same state; every variant starts enabled.
        /// </summary>
        private void _MK_Variant_Create(uint aRate, string aName, bool aExtInfo)
        {
            if (aRate > 0)
            {
                this.mRate = aRate;
            }

            this.mName = aName;
            this.mStatus = MK_Variant.MK_VariantStatus.MK_kVariantStatus_Enabled;
            this.mInfo = new MK_TrackInfo[MK_TRACKINFO_MAX];
            this.mExtInfo = aExtInfo;
            this.mBoolOp = new ElvaZo.BoolOp();
            this.mExtInfo = aExtInfo;
        }

        /// <summary>
        /// Drops the name, rate, track infos and comparison helper and re-enables the variant,
        /// while params and counters are left as they are.
        /// </summary>
        private void MK_Variant_Clear()
        {
            this.mName = null;
            this.mRate = 0;
            this.mStatus = MK_Variant.MK_VariantStatus.MK_kVariantStatus_Enabled;
            this.mInfo = null;
            this.mBoolOp = null;
        }

        /// <summary>
        /// Releases only the name and the keys and values of the first mParamCnt params; mParamCnt,
        /// status and track infos stay unchanged.
        /// </summary>
        public void MK_Variant_Destroy()
        {
            this.mName = null;

            uint i = 0;
            for (i = 0; i < this.mParamCnt; i++)
            {
                this.mParams[i].mKey = null;
                this.mParams[i].mVal = null;
            }
        }

        public bool MK_Variant_IsEnabled()
        {
            return this.mStatus == MK_Variant.MK_VariantStatus.MK_kVariantStatus_Enabled;
        }

        /// <summary>
        /// A zero rate always passes; otherwise the offered rate must be at least mRate. With mRate
        /// 500000, 400000 is refused, while 600000 or 0 is allowed.
        /// </summary>
        public bool MK_Variant_RateAllowed(uint aRate)
        {
            return (aRate <= 0 || aRate >= this.mRate);
        }

        public bool MK_Variant_IsDeleted()
        {
            return this.mStatus == MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_Deleted;
        }

        public MK_Variant.MK_VariantStatus MK_Variant_GetStatus()
        {
            return this.mStatus;
        }

        public void MK_Variant_SetStatus(MK_Variant.MK_VariantStatus aStatus)
        {
            this.mStatus = aStatus;
        }

        public string MK_Variant_GetName()
        {
            return this.mName;
        }

        public uint MK_Variant_GetRate()
        {
            return this.mRate;
        }

        public int MK_Variant_AddInfo(MK_TrackInfo aInfo)
        {
            // The post-increment stores into slot mInfoCnt and then advances it; with capacity
            // 256, the 257th call returns MK_E_FAIL and leaves the array untouched.
            if (this.mInfoCnt < MK_TRACKINFO_MAX)
            {
                this.mInfo[this.mInfoCnt++] = aInfo;
                return ElvaZo.MKResult.MK_S_OK;
            }

            return ElvaZo.MKResult.MK_E_FAIL;
        }

        public MK_TrackInfo MK_Variant_GetInfo(uint aIdx)
        {
            // The index is checked against capacity, not mInfoCnt, so an index from mInfoCnt up to
            // 255 returns a slot that AddInfo has not filled.
            if (MK_TRACKINFO_MAX <= aIdx)
            {
                return null;
            }

            return this.mInfo[aIdx];
        }

        /// <summary>
        /// Copies the three values one by one, so later changes to aStat do not reach mDecStat.
        /// </summary>
        public void MK_Variant_SetDecStat(MK_BAStat aStat)
        {
            this.mDecStat.MK_BAStat_SetTotalFrames(aStat.MK_BAStat_GetTotalFrames());
            this.mDecStat.MK_BAStat_SetDroppedFrames(aStat.MK_BAStat_GetDroppedFrames());
            this.mDecStat.MK_BAStat_SetTime(aStat.MK_BAStat_GetTime());
        }

        public uint MK_Variant_GetVideoWidth()
        {
            return this.mVideo.mWidth;
        }

        public uint MK_Variant_GetVideoHeight()
        {
            return this.mVideo.mHeight;
        }

        public uint MK_Variant_GetDisableCnt()
        {
            return this.mDisableCnt;
        }

        public void MK_Variant_SetDisableCnt(uint aCnt)
        {
            this.mDisableCnt = aCnt;
        }

        public uint MK_Variant_GetToggleCnt()
        {
            return this.mToggleCnt;
        }

        public void MK_Variant_SetToggleCnt(uint aCnt)
        {
            this.mToggleCnt = aCnt;
        }

        public bool MK_Variant_GetVideoBFrames()
        {
            return Convert.ToBoolean(this.mEncodingFlags & 0x01);
        }

        public uint MK_Variant_GetAudioSampleRate()
        {
            return this.mAudio.mSampleRate;
        }

        public uint MK_Variant_GetAudioChannels()
        {
            return this.mAudio.mChannels;
        }

        public bool MK_Variant_GetAudioSBR()
        {
            return Convert.ToBoolean(((this.mEncodingFlags >> 1) & 0x01));
        }

        public bool MK_Variant_GetAudioPS()
        {
            return Convert.ToBoolean(((this.mEncodingFlags >> 2) & 0x01));
        }

        private bool _MK_Variant_SEval(string aVal1, int aOp, string aVal2)
        {
            int comparison;
            // The comparison output from BoolOp is discarded and only its boolean outcome is
            // returned.
            return this.mBoolOp.MK_BoolOp_SExec(aOp, aVal1, aVal2, out comparison);
        }

        private bool _MK_Variant_IEval(long aVal1, int aOp, string aVal2)
        {
            int comparison;
            return this.mBoolOp.MK_BoolOp_IExec(aOp, aVal1, aVal2, out comparison);
        }

        private bool _MK_Variant_EvalParams(string aKey, int aOp, string aVal)
        {
            // With no params, any key that reaches this point passes without a warning.
            if (this.mParamCnt == 0)
            {
                return ElvaZo.MKResult.MK_TRUE;
            }

            for (uint i = 0; i < this.mParamCnt; i++)
            {
                // Keys match case-insensitively, and the first matching param decides, so later
                // duplicates are ignored; the param value is the left operand and the constraint
                // value the right.
                if (aKey.Equals(this.mParams[i].mKey, StringComparison.OrdinalIgnoreCase))
                {
                    return this._MK_Variant_SEval(this.mParams[i].mVal, aOp, aVal);
                }
            }

            // An unmatched key is logged but still counts as fulfilled, so an unknown constraint
            // never disables the variant.
            ElvaZo.Log.MK_LOGWARN("<Variant> SwitchConstraint key, '%s', not matched to a value", new object[] { aKey });

            return ElvaZo.MKResult.MK_TRUE;
        }

        private bool _MK_Variant_FulfillsConstraint(string aKey, int aOp, string aVal)
        {
            // Variant and BitRate are checked whatever mExtInfo holds.
            if (aKey.Equals("Variant", StringComparison.OrdinalIgnoreCase))
            {
                return this._MK_Variant_SEval(this.mName, aOp, aVal);
            }
            else if (aKey.Equals("BitRate", StringComparison.OrdinalIgnoreCase))
            {
                return this._MK_Variant_IEval(this.mRate, aOp, aVal);
            }

            if (!this.mExtInfo)
            {
                return ElvaZo.MKResult.MK_TRUE;
            }

            if (aKey.Equals("Video/Codec", StringComparison.OrdinalIgnoreCase))
            {
                return this._MK_Variant_SEval(this.mVideo.mCodec, aOp, aVal);
            }
            else if (aKey.Equals("Video/Width", StringComparison.OrdinalIgnoreCase))
            {
                return this._MK_Variant_IEval(this.mVideo.mWidth, aOp, aVal);
            }
            else if (aKey.Equals("Video/Height", StringComparison.OrdinalIgnoreCase))
            {
                return this._MK_Variant_IEval(this.mVideo.mHeight, aOp, aVal);
            }
            else if (aKey.Equals("Video/B-Frames", StringComparison.OrdinalIgnoreCase))
            {
                // Only bit 0 is passed, so B-frames compares as 0 or 1.
                return this._MK_Variant_IEval((this.mEncodingFlags & 0x01), aOp, aVal);
            }
            else if (aKey.Equals("Audio/Codec", StringComparison.OrdinalIgnoreCase))
            {
                return this._MK_Variant_SEval(this.mAudio.mCodec, aOp, aVal);
            }
            else if (aKey.Equals("Audio/SampleRate", StringComparison.OrdinalIgnoreCase))
            {
                return this._MK_Variant_IEval(this.mAudio.mSampleRate, aOp, aVal);
            }
            else if (aKey.Equals("Audio/Channels", StringComparison.OrdinalIgnoreCase))
            {
                return this._MK_Variant_IEval(this.mAudio.mChannels, aOp, aVal);
            }

            // Keys not listed above fall through to the free-form params.
            return this._MK_Variant_EvalParams(aKey, aOp, aVal);
        }

        private bool _MK_Variant_FulfillsConstraints(string[] aKeys, int[] aOps, string[] aVals, uint aN)
        {
            // Stops at the first failing constraint; the three arrays are read at the same index,
            // so each must hold at least aN entries, and with aN 0 the result is MK_TRUE.
            for (uint i = 0; i < aN; i++)
            {
                if (!this._MK_Variant_FulfillsConstraint(aKeys[i], aOps[i], aVals[i]))
                {
                    return ElvaZo.MKResult.MK_FALSE;
                }
            }

            return ElvaZo.MKResult.MK_TRUE;
        }

        public void MK_Variant_ApplyConstraints(string[] aKeys, int[] aOps, string[] aVals, uint aN)
        {
            // Passing re-enables only a variant that constraints disabled, so a Deleted, BAStat or
            // Temp status stays. Failing sets Constrained over any current status, Deleted
            // included.
            if (this._MK_Variant_FulfillsConstraints(aKeys, aOps, aVals, aN))
            {
                if (MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_Constrained == this.mStatus)
                {
                    this.mStatus = MK_Variant.MK_VariantStatus.MK_kVariantStatus_Enabled;
                }
            }
            else
            {
                this.mStatus = MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_Constrained;
            }
        }

        /// <summary>
        /// Enabled is zero and every other value means disabled for the named reason;
        /// MK_Variant_IsEnabled tests for Enabled alone.
        /// </summary>
        public enum MK_VariantStatus
        {
            MK_kVariantStatus_Enabled = 0,
            MK_kVariantStatus_Disabled_Deleted = 1 << 0,
            MK_kVariantStatus_Disabled_Constrained = 1 << 1,
            MK_kVariantStatus_Disabled_BAStat = 3,
            MK_kVariantStatus_Disabled_Temp = 4
        }

        public struct Audio
        {
            public string mCodec;
            public uint mSampleRate;
            public byte mChannels;
        }

        public struct Video
        {
            public string mCodec;
            public uint mWidth;
            public uint mHeight;
        }
    }
}
