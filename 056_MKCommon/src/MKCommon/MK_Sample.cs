/*
 * Samples travel through one stream type: an MK_Sample either carries a media frame's bytes with
 * its decode time, time offset, duration and sync flag, or, in a subclass, marks an event such as
 * a fragment, item or playlist boundary or a new track description. The mType field set by each
 * constructor tells them apart, so a consumer checks MK_Sample_IsMedia or MK_Sample_GetType before
 * casting to an event class. The fragment and item events keep a stat object whose getters forward
 * to its inner mStat; each Destroy method clears the base fields through MK_Sample_Clear and then
 * releases its own state.
 */
namespace MKCommon
{
    using System;

    using ElvaZo;

    public class MK_Sample
    {
        /// <summary>
        /// Frame bytes, null for event samples; mDataLen holds how many are in use.
        /// </summary>
        public byte[]       mData       = null;
        public uint         mDataLen    = 0;

        /// <summary>
        /// Decode time; MK_Sample_GetTime adds mOffset to it, and the second constructor fills
        /// mOffset from aTimeOffset.
        /// </summary>
        public long         mTime       = 0;
        public long         mOffset     = 0;   // byte offset
        public bool         mSyncSample = false;

        public ulong        mDataOffset = 0;  // file offset for progressive download.

        public long         mDur        = 0;

        public ulong        mRefTime    = 0;  // synchronized time(HTTP-header)

        public string       mFileName   = null;

        public MK_SampleType    mType   = MK_SampleType.MK_kSampleType_Frame;

        /// <summary>
        /// Used by the event subclasses; every field starts at its empty value and mType at Frame
        /// until the subclass constructor overwrites it.
        /// </summary>
        public MK_Sample()
        {
            this.mData = null;
            this.mDataLen = 0;
            this.mTime = 0;
            this.mOffset = 0;
            this.mSyncSample = false;
            this.mDataOffset = 0;
            this.mDur = 0;
            this.mRefTime = 0;
            this.mFileName = null;
            this.mType = MK_SampleType.MK_kSampleType_Frame;
        }
        
        public MK_Sample
        (
            byte[] aData,
            uint aSz,
            long aTime,
            ulong aRefTime,
            bool aSync,
            uint aDur,
            long aTimeOffset            
        )
        {

            // The bytes are copied into a new array of exactly aSz, so later changes to the
            // caller's buffer do not reach this sample; aSz must not exceed aData.Length or
            // Array.Copy throws. With null aData the sample has no data and mDataLen stays 0.
            if (aData != null)
            {
                this.mData = new byte[aSz];
                Array.Copy(aData, this.mData, aSz);
                this.mDataLen = aSz;
            }

            this.mTime = aTime;
            this.mRefTime = aRefTime;

            this.mSyncSample = aSync;
            this.mDataOffset = 0;
            this.mType = MK_SampleType.MK_kSampleType_Frame;
            this.mDur = aDur;
            this.mOffset = aTimeOffset;
        }

        public void MK_Sample_Destroy()
        {
            this.MK_Sample_Clear();
        }

        /// <summary>
        /// Resets every base field to the values the parameterless constructor sets, dropping the
        /// data reference.
        /// </summary>
        public void MK_Sample_Clear()
        {
            this.mData = null;
            this.mDataLen = 0;
            this.mTime = 0;
            this.mOffset = 0;
            this.mSyncSample = false;
            this.mDataOffset = 0;
            this.mDur = 0;
            this.mRefTime = 0;            
            this.mFileName = null;
            this.mType = MK_SampleType.MK_kSampleType_Frame;
        }

        public bool MK_Sample_IsSyncSample()
        {
            return this.mSyncSample;
        }

        public MK_SampleType MK_Sample_GetType()
        {
            return this.mType;
        }

        /// <summary>
        /// Presentation time: decode time plus offset, e.g. mTime 9000 and mOffset 3000 give 12000
        /// while MK_Sample_GetDecodeTime gives 9000.
        /// </summary>
        public long MK_Sample_GetTime()
        {
            return (this.mTime + this.mOffset);
        }

        public long MK_Sample_GetDecodeTime()
        {
            return (this.mTime);
        }

        public long MK_Sample_GetRefTime()
        {
            return (long)this.mRefTime;
        }

        public string MK_Sample_GetFileName()
        {
            return this.mFileName;
        }

        public byte[] MK_Sample_GetData()
        {
            return this.mData;
        }

        public uint MK_Sample_GetDataLen()
        {
            return this.mDataLen;
        }

        public long MK_Sample_GetDur()
        {
            return this.mDur;
        }

        /// <summary>
        /// Only plain frames count as media; every event subclass sets another type.
        /// </summary>
        public bool MK_Sample_IsMedia()
        {
            return (MK_SampleType.MK_kSampleType_Frame == this.mType);
        }

        /// <summary>
        /// Rewrites length-prefixed NAL units in place into start-code form: each 4-byte length
        /// field is read, replaced with 00 00 00 01 and then skipped along with the unit it
        /// measured. The start code is the same size as the length field, so no bytes need to
        /// shift.
        /// </summary>
        public void MK_Sample_ReplaceStartCode()
        {
            uint aIdx = 0;
            uint aNalLen = 0;

            // The body runs at least once, so mData must hold at least four bytes.
            do
            {
                aNalLen = Endian.MK_LdB_U32(this.mData, aIdx);

                this.mData[aIdx++] = 0x00;
                this.mData[aIdx++] = 0x00;
                this.mData[aIdx++] = 0x00;
                this.mData[aIdx++] = 0x01;

                // Example: lengths 5 and 3 in a 16-byte buffer move aIdx from 0 to 9 and then to
                // 16, ending the loop exactly at mDataLen.
                aIdx += aNalLen;
            } while (aIdx < this.mDataLen);

            // A length field that does not end exactly on the buffer end leaves aIdx past mDataLen
            // and is only logged; the bytes already rewritten stay rewritten.
            if (aIdx != this.mDataLen) Log.MK_LOGERR("Index {0} != mDataLen {1}", aIdx, this.mDataLen);
        }
    }

    /// <summary>
    /// Event marking the start of a fragment; it carries a fragment stat whose name, URL, number
    /// and Buf, Var and Rate figures are read through the forwarding getters below.
    /// </summary>
    public class MK_SampleEvt_FragStart : MK_Sample
    {
        /// <summary>
        /// Starts as a fresh MK_FragStat so the getters have an object to read even when no stat is
        /// passed.
        /// </summary>
        public MK_FragStat  mStat  = new MK_FragStat();

        public MK_SampleEvt_FragStart(ref MK_FragStat aStat)
        {
            this.mType = MK_SampleType.MK_kSampleType_FragStart;
            // A null aStat skips the copy and leaves the fresh stat in place; otherwise
            // MK_FragStat_Copy is handed this.mStat as its target.
            if (null != aStat)
            {
                aStat.MK_FragStat_Copy(ref this.mStat);
            }
        }

        /// <summary>
        /// Clears the base sample first, then has the stat release its own state.
        /// </summary>
        public void MK_SampleEvt_FragStart_Destroy()
        {
            this.MK_Sample_Clear();
            this.mStat.MK_FragStat_Destroy();
        }

        public string MK_SampleEvt_FragStart_Name()
        {
            return this.mStat.MK_FragStat_Name();
        }

        public string MK_SampleEvt_FragStart_Url()
        {
            return this.mStat.MK_FragStat_Url();
        }

        public uint MK_SampleEvt_FragStart_Num()
        {
            return this.mStat.MK_FragStat_Num();
        }
        /// <summary>
        /// The Buf, Var, Rate and Bytes getters go one level deeper, to the MK_FragStat's own
        /// mStat.
        /// </summary>
        public uint MK_SampleEvt_FragStart_BufCnt()
        {
            return this.mStat.mStat.MK_Stat_BufCnt();
        }
        public uint MK_SampleEvt_FragStart_BufSz(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_BufSz(aIdx);
        }
        public uint MK_SampleEvt_FragStart_BufMin()
        {
            return this.mStat.mStat.MK_Stat_BufMin();
        }
        public uint MK_SampleEvt_FragStart_BufSafe()
        {
            return this.mStat.mStat.MK_Stat_BufSafe();
        }
        public uint MK_SampleEvt_FragStart_BufThs()
        {
            return this.mStat.mStat.MK_Stat_BufThs();
        }
        public uint MK_SampleEvt_FragStart_VarCnt()
        {
            return this.mStat.mStat.MK_Stat_VarCnt();
        }
        public string MK_SampleEvt_FragStart_VarName(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_VarName(aIdx);
        }
        public uint MK_SampleEvt_FragStart_VarRate(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_VarRate(aIdx);
        }
        public string MK_SampleEvt_FragStart_VarCur()
        {
            return this.mStat.mStat.MK_Stat_VarCur();
        }
        public uint MK_SampleEvt_FragStart_Rate()
        {
            return this.mStat.mStat.MK_Stat_Rate();
        }
        public uint MK_SampleEvt_FragStart_RateMean()
        {
            return this.mStat.mStat.MK_Stat_RateMean();
        }
        public uint MK_SampleEvt_FragStart_RateMax()
        {
            return this.mStat.mStat.MK_Stat_RateMax();
        }
        public uint MK_SampleEvt_FragStart_Bytes()
        {
            return this.mStat.mStat.MK_Stat_Bytes();
        }
    }

    /// <summary>
    /// Same layout and getters as MK_SampleEvt_FragStart, differing only in the sample type set by
    /// the constructor, so code can tell a fragment's end from its start.
    /// </summary>
    public class MK_SampleEvt_FragEnd : MK_Sample
	{
        public MK_FragStat  mStat  = new MK_FragStat();

        public MK_SampleEvt_FragEnd(ref MK_FragStat aStat)
        {
            this.mType = MK_SampleType.MK_kSampleType_FragEnd;
            // As in FragStart, a null aStat leaves the fresh stat in place.
            if (null != aStat)
            {
                aStat.MK_FragStat_Copy(ref this.mStat);
            }
        }

        public void MK_SampleEvt_FragEnd_Destroy()
        {
            this.MK_Sample_Clear();
            this.mStat.MK_FragStat_Destroy();
        }

        public string MK_SampleEvt_FragEnd_Name()
        {
            return this.mStat.MK_FragStat_Name();
        }

        public string MK_SampleEvt_FragEnd_Url()
        {
            return this.mStat.MK_FragStat_Url();
        }

        public uint MK_SampleEvt_FragEnd_Num()
        {
            return this.mStat.MK_FragStat_Num();
        }
        public uint MK_SampleEvt_FragEnd_BufCnt()
        {
            return this.mStat.mStat.MK_Stat_BufCnt();
        }
        public uint MK_SampleEvt_FragEnd_BufSz(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_BufSz(aIdx);
        }
        public uint MK_SampleEvt_FragEnd_BufMin()
        {
            return this.mStat.mStat.MK_Stat_BufMin();
        }
        public uint MK_SampleEvt_FragEnd_BufSafe()
        {
            return this.mStat.mStat.MK_Stat_BufSafe();
        }
        public uint MK_SampleEvt_FragEnd_BufThs()
        {
            return this.mStat.mStat.MK_Stat_BufThs();
        }
        public uint MK_SampleEvt_FragEnd_VarCnt()
        {
            return this.mStat.mStat.MK_Stat_VarCnt();
        }
        public string MK_SampleEvt_FragEnd_VarName(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_VarName(aIdx);
        }
        public uint MK_SampleEvt_FragEnd_VarRate(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_VarRate(aIdx);
        }
        public string MK_SampleEvt_FragEnd_VarCur()
        {
            return this.mStat.mStat.MK_Stat_VarCur();
        }
        public uint MK_SampleEvt_FragEnd_Rate()
        {
            return this.mStat.mStat.MK_Stat_Rate();
        }
        public uint MK_SampleEvt_FragEnd_RateMean()
        {
            return this.mStat.mStat.MK_Stat_RateMean();
        }
        public uint MK_SampleEvt_FragEnd_RateMax()
        {
            return this.mStat.mStat.MK_Stat_RateMax();
        }
        public uint MK_SampleEvt_FragEnd_Bytes()
        {
            return this.mStat.mStat.MK_Stat_Bytes();
        }
	}

    /// <summary>
    /// Event marking the start of an item, keeping the item's name and URL alongside an item stat.
    /// </summary>
    public class MK_SampleEvt_ItemStart : MK_Sample
    {
        /// <summary>
        /// The constructor never fills this stat; it holds whatever a fresh MK_ItemStat holds
        /// unless other code writes to the public field before the getters run.
        /// </summary>
        public MK_ItemStat  mStat  = new MK_ItemStat();
        private string      mName  = null;
        private string      mUrl   = null;

        public MK_SampleEvt_ItemStart(string aName, string aUrl)
        {
            this.mName = aName;
            this.mUrl = aUrl;
            this.mType = MK_SampleType.MK_kSampleType_ItemStart;
        }

        public void MK_SampleEvt_ItemStart_Destroy()
        {
            this.MK_Sample_Clear();
            this.mStat.MK_ItemStat_Destroy();
            this.mName = null;
            this.mUrl = null;
        }

        public string MK_SampleEvt_ItemStart_Name()
        {
            return this.mName;
        }

        public string MK_SampleEvt_ItemStart_Url()
        {
            return this.mUrl;
        }

        /// <summary>
        /// Read straight from the item stat, unlike the getters below that go through its inner
        /// mStat.
        /// </summary>
        public uint MK_SampleEvt_ItemStart_NumFrags()
        {
            return this.mStat.mNumFrags;
        }

        public uint MK_SampleEvt_ItemStart_BufCnt()
        {
            return this.mStat.mStat.MK_Stat_BufCnt();
        }
        public uint MK_SampleEvt_ItemStart_BufSz(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_BufSz(aIdx);
        }
        public uint MK_SampleEvt_ItemStart_BufMin()
        {
            return this.mStat.mStat.MK_Stat_BufMin();
        }
        public uint MK_SampleEvt_ItemStart_BufSafe()
        {
            return this.mStat.mStat.MK_Stat_BufSafe();
        }
        public uint MK_SampleEvt_ItemStart_BufThs()
        {
            return this.mStat.mStat.MK_Stat_BufThs();
        }
        public uint MK_SampleEvt_ItemStart_VarCnt()
        {
            return this.mStat.mStat.MK_Stat_VarCnt();
        }
        public string MK_SampleEvt_ItemStart_VarName(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_VarName(aIdx);
        }
        public uint MK_SampleEvt_ItemStart_VarRate(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_VarRate(aIdx);
        }
        public string MK_SampleEvt_ItemStart_VarCur()
        {
            return this.mStat.mStat.MK_Stat_VarCur();
        }
        public uint MK_SampleEvt_ItemStart_Rate()
        {
            return this.mStat.mStat.MK_Stat_Rate();
        }
        public uint MK_SampleEvt_ItemStart_RateMean()
        {
            return this.mStat.mStat.MK_Stat_RateMean();
        }
        public uint MK_SampleEvt_ItemStart_RateMax()
        {
            return this.mStat.mStat.MK_Stat_RateMax();
        }
        public uint MK_SampleEvt_ItemStart_Bytes()
        {
            return this.mStat.mStat.MK_Stat_Bytes();
        }
    }

    /// <summary>
    /// Event marking the end of an item; unlike ItemStart it receives the item stat at
    /// construction.
    /// </summary>
    public class MK_SampleEvt_ItemEnd : MK_Sample
    {
        public MK_ItemStat  mStat  = new MK_ItemStat();
        private string      mName  = null;
        private string      mUrl   = null;

        public MK_SampleEvt_ItemEnd(string aName, string aUrl, MK_ItemStat aStat)
        {
            this.mName = aName;
            this.mUrl = aUrl;
            this.mType = MK_SampleType.MK_kSampleType_ItemEnd;
            // A null aStat leaves the fresh stat; otherwise MK_ItemStat_Copy receives this.mStat
            // as its target.
            if (null != aStat)
            {
                aStat.MK_ItemStat_Copy(this.mStat);
            }
        }

        /// <summary>
        /// Releases the same state as ItemStart's Destroy, with the name and URL cleared before the
        /// stat rather than after.
        /// </summary>
        public void MK_SampleEvt_ItemEnd_Destroy()
        {
            this.MK_Sample_Clear();
            this.mName = null;
            this.mUrl = null;
            this.mStat.MK_ItemStat_Destroy();
        }

        public string MK_SampleEvt_ItemEnd_Name()
        {
            return this.mName;
        }

        public string MK_SampleEvt_ItemEnd_Url()
        {
            return this.mUrl;
        }

        public uint MK_SampleEvt_ItemEnd_NumFrags()
        {
            return this.mStat.mNumFrags;
        }

        public uint MK_SampleEvt_ItemEnd_BufCnt()
        {
            return this.mStat.mStat.MK_Stat_BufCnt();
        }
        public uint MK_SampleEvt_ItemEnd_BufSz(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_BufSz(aIdx);
        }
        public uint MK_SampleEvt_ItemEnd_BufMin()
        {
            return this.mStat.mStat.MK_Stat_BufMin();
        }
        public uint MK_SampleEvt_ItemEnd_BufSafe()
        {
            return this.mStat.mStat.MK_Stat_BufSafe();
        }
        public uint MK_SampleEvt_ItemEnd_BufThs()
        {
            return this.mStat.mStat.MK_Stat_BufThs();
        }
        public uint MK_SampleEvt_ItemEnd_VarCnt()
        {
            return this.mStat.mStat.MK_Stat_VarCnt();
        }
        public string MK_SampleEvt_ItemEnd_VarName(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_VarName(aIdx);
        }
        public uint MK_SampleEvt_ItemEnd_VarRate(uint aIdx)
        {
            return this.mStat.mStat.MK_Stat_VarRate(aIdx);
        }
        public string MK_SampleEvt_ItemEnd_VarCur()
        {
            return this.mStat.mStat.MK_Stat_VarCur();
        }
        public uint MK_SampleEvt_ItemEnd_Rate()
        {
            return this.mStat.mStat.MK_Stat_Rate();
        }
        public uint MK_SampleEvt_ItemEnd_RateMean()
        {
            return this.mStat.mStat.MK_Stat_RateMean();
        }
        public uint MK_SampleEvt_ItemEnd_RateMax()
        {
            return this.mStat.mStat.MK_Stat_RateMax();
        }
        public uint MK_SampleEvt_ItemEnd_Bytes()
        {
            return this.mStat.mStat.MK_Stat_Bytes();
        }
    }

    /// <summary>
    /// Event marking the start of a playlist; it carries no data or stat, only its sample type.
    /// </summary>
    public class MK_SampleEvt_PlaylistStart : MK_Sample
    {
        public MK_SampleEvt_PlaylistStart()
        {
            this.mType = MK_SampleType.MK_kSampleType_PlaylistStart;
        }

        public void MK_SampleEvt_PlaylistStart_Destroy()
        {
            this.MK_Sample_Clear();
        }
    }

    /// <summary>
    /// Event marking the end of a playlist, keeping only the byte count from the playlist stat.
    /// </summary>
    public class MK_SampleEvt_PlaylistEnd : MK_Sample
    {
        private MK_PlaylistStat mStat = new MK_PlaylistStat();
        
        public MK_SampleEvt_PlaylistEnd(ref MK_PlaylistStat aStat)
        {
            this.mType = MK_SampleType.MK_kSampleType_PlaylistEnd;

            // Only the byte count is taken from aStat, and it is read without a null check, so
            // aStat must be non-null.
            this.mStat.mStat.mRate.mBytes = aStat.mStat.mRate.mBytes;
        }

        public void MK_Sample_PlaylistEnd_Destroy()
        {
            this.MK_Sample_Clear();
            this.mStat.MK_PlaylistStat_Destroy();
        }

        public uint MK_SampleEvt_PlaylistEnd_Bytes()
        {
            return this.mStat.mStat.mRate.mBytes;
        }
    }

	/// <summary>
	/// Event announcing a new track description, holding what MK_TrackInfo_Copy returns for the
	/// given info.
	/// </summary>
	public class MK_SampleEvt_NewInfo : MK_Sample
	{
		private MK_TrackInfo mInfo = null;

        public MK_SampleEvt_NewInfo(MK_TrackInfo aInfo)
        {
			// A null aInfo fails this assertion; the Copy call below would dereference it
			// otherwise.
			MKType.MK_ASSERT(null != aInfo);

            this.mType = MK_SampleType.MK_kSampleType_NewInfo;

            // For formats other than H264 and MP4A this is a new MK_TrackInfo with the base fields
            // only; the two listed formats go to their own copy methods.
            this.mInfo = aInfo.MK_TrackInfo_Copy();
        }

        public void MK_SampleEvt_NewInfo_Destroy()
        {
            this.MK_Sample_Clear();
            // MK_TrackInfo_Destroy dispatches on the stored info's format.
            this.mInfo.MK_TrackInfo_Destroy();
        }

        /// <summary>
        /// Returns the stored object itself, so changes a caller makes to it are seen by this
        /// event.
        /// </summary>
        public MK_TrackInfo MK_SampleEvt_NewInfo_Info()
        {
            return this.mInfo;
        }
	}
}
