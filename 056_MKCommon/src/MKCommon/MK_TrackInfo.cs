/*
 * Describes a media track: base fields for media type, format, time resolution and begin and end
 * times, with video and audio subclasses adding picture and sound parameters and H264 and MP4A
 * classes holding codec configuration. Accessors on the base class downcast this to the subclass
 * implied by mType or mFormat, so the object's runtime class must match those fields or the cast
 * throws InvalidCastException. Copy and Destroy dispatch the same way, by mFormat.
 */
namespace MKCommon
{
    using ElvaZo;
    using MKCommon;

    public class MK_TrackInfo
    {
        public MK_MediaInfo.MK_MediaType   mType;
        public MK_MediaInfo.MK_MediaFormat mFormat;
        public uint  mTimeRes;
        public long  mBeginTime;
        public long  mEndTime;

        public void MK_TrackInfo_Destroy()
        {
            // Only H264 and MP4A have anything to release; other formats do nothing.
            if (MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264 == this.mFormat)
            {
                MK_TrackInfo_H264 aInfo = (MK_TrackInfo_H264)this;
                aInfo.MK_TrackInfoH264_Destroy();
            }
            else if (MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A == this.mFormat)
            {
                MK_TrackInfo_MP4A aInfo = (MK_TrackInfo_MP4A)this;
                aInfo.MK_TrackInfoMP4A_Destroy();
            }
        }

        /// <summary>
        /// Copies only the five base fields into aTo, leaving any subclass fields of aTo unchanged.
        /// </summary>
        public void MK_TrackInfo_Copy(MK_TrackInfo aTo)
        {
            aTo.mBeginTime = this.mBeginTime;
            aTo.mEndTime = this.mEndTime;
            aTo.mFormat = this.mFormat;
            aTo.mTimeRes = this.mTimeRes;
            aTo.mType = this.mType;
        }

        public MK_TrackInfo MK_TrackInfo_Copy()
        {
            MK_TrackInfo aTo = null;

            // H264 and MP4A copies are built by their own classes; any other format, even on a
            // video or audio object, comes back as a plain MK_TrackInfo without the subclass
            // fields.
            if (MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264 == this.mFormat)
            {
                MK_TrackInfo_H264 aInfo = (MK_TrackInfo_H264)this;
                return aInfo.MK_TrackInfoH264_Copy(aInfo); 
            }
            else if (MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A == this.mFormat)
            {
                MK_TrackInfo_MP4A aInfo = (MK_TrackInfo_MP4A)this;
                return aInfo.MK_TrackInfoMP4A_Copy(aInfo);
            }

            aTo = new MK_TrackInfo();
            this.MK_TrackInfo_Copy(aTo);
            return aTo;
        }

        /// <summary>
        /// Base fields come from this instance and the video fields from aFrom, so to copy one
        /// object call this on aFrom.
        /// </summary>
        public void MK_TrackInfo_Video_Copy
        (
            MK_TrackInfo_Video aFrom,
            MK_TrackInfo_Video aTo
        )
        {
            this.MK_TrackInfo_Copy(aTo);
            aTo.mDepthBits = aFrom.mDepthBits;
            aTo.mFrameRate = aFrom.mFrameRate;
            aTo.mHeight = aFrom.mHeight;
            aTo.mWidth = aFrom.mWidth;
        }

        public int MK_TrackInfo_GetVideoDepthBits()
        {
            // The assertion checks mType, but the cast below depends on the runtime class, which
            // must be MK_TrackInfo_Video or derived from it.
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Video == this.mType);

            MK_TrackInfo_Video aInfo = (MK_TrackInfo_Video)this;

            return aInfo.mDepthBits;
        }

        public int MK_TrackInfo_GetVideoFrameRate()
        {
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Video == this.mType);

            MK_TrackInfo_Video aInfo = (MK_TrackInfo_Video)this;

            return aInfo.mFrameRate;
        }

        public int MK_TrackInfo_GetVideoWidth()
        {
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Video == this.mType);

            MK_TrackInfo_Video aInfo = (MK_TrackInfo_Video)this;

            return aInfo.mWidth;
        }

        public int MK_TrackInfo_GetVideoHeight()
        {
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Video == this.mType);

            MK_TrackInfo_Video aInfo = (MK_TrackInfo_Video)this;

            return aInfo.mHeight;
        }

        /// <summary>
        /// Copies at most aSz bytes of SPS number aIdx into aBuf and returns the full stored size:
        /// with an SPS of 25 bytes and aSz 16, 16 bytes are copied and 25 is returned, so a result
        /// above aSz means aBuf was too small. An index at or beyond SPSCnt returns 0 and copies
        /// nothing.
        /// </summary>
        public uint MK_TrackInfo_GetH264ConfSPS(uint aIdx, byte[] aBuf, uint aSz)
        {
            // No assertion here; the cast alone requires an H264 track info.
            MK_TrackInfo_H264 aInfo = (MK_TrackInfo_H264)this;

            if (aIdx < aInfo.SPSCnt)
            {
                Memory.MK_Mem_Copy(aInfo.SPS[aIdx].Buf, 0, aBuf, 0, (aSz < aInfo.SPS[aIdx].Sz) ? aSz : aInfo.SPS[aIdx].Sz);
                return aInfo.SPS[aIdx].Sz;
            }
            return 0;
        }

        /// <summary>
        /// Same contract as the SPS getter, over the PPS list and PPSCnt.
        /// </summary>
        public uint MK_TrackInfo_GetH264ConfPPS(uint aIdx, byte[] aBuf, uint aSz)
        {
            MK_TrackInfo_H264 aInfo = (MK_TrackInfo_H264)this;

            if (aIdx < aInfo.PPSCnt)
            {
                Memory.MK_Mem_Copy(aInfo.PPS[aIdx].Buf, 0, aBuf, 0, (aSz < aInfo.PPS[aIdx].Sz) ? aSz : aInfo.PPS[aIdx].Sz);
                return aInfo.PPS[aIdx].Sz;
            }
            return 0;
        }

        public uint MK_TrackInfo_GetH264ConfSPSCount()
        {
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Video == this.mType && MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264 == this.mFormat);

            MK_TrackInfo_H264 aInfo = (MK_TrackInfo_H264)this;

            return aInfo.SPSCnt;
        }

        public uint MK_TrackInfo_GetH264ConfPPSCount()
        {
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Video == this.mType && MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264 == this.mFormat);

            MK_TrackInfo_H264 aInfo = (MK_TrackInfo_H264)this;

            return aInfo.PPSCnt;
        }

        public int MK_TrackInfo_GetAudioSampleBits()
        {
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Audio == this.mType);

            MK_TrackInfo_Audio aInfo = (MK_TrackInfo_Audio)this;

            return aInfo.mSampleBits;
        }

        public int MK_TrackInfo_GetAudioSampleRate()
        {
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Audio == this.mType);

            MK_TrackInfo_Audio aInfo = (MK_TrackInfo_Audio)this;

            return aInfo.mSampleRate;
        }

        public int MK_TrackInfo_GetAudioChannels()
        {
            MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Audio == this.mType);

            MK_TrackInfo_Audio aInfo = (MK_TrackInfo_Audio)this;

            return aInfo.mChannels;
        }

        /// <summary>
        /// Like the video copy: base fields from this instance, audio fields from aFrom.
        /// </summary>
        public void MK_TrackInfo_Audio_Copy
        (
            MK_TrackInfo_Audio aFrom,
            MK_TrackInfo_Audio aTo
        )
        {
            this.MK_TrackInfo_Copy(aTo);
            aTo.mChannels = aFrom.mChannels;
            aTo.mSampleBits = aFrom.mSampleBits;
            aTo.mSampleRate = aFrom.mSampleRate;
        }

        /// <summary>
        /// Copies at most aSz bytes of the stored ASC into aBuf and returns its full size, so a
        /// result above aSz signals truncation; there is no index, and the object must be an MP4A
        /// track info.
        /// </summary>
        public uint MK_TrackInfo_GetMP4AConfASC(byte[] aBuf, uint aSz)
        {
            MK_TrackInfo_MP4A aInfo = (MK_TrackInfo_MP4A)this;

            Memory.MK_Mem_Copy(aInfo.ASC.Buf, 0, aBuf, 0, (aSz < aInfo.ASC.Sz) ? aSz : aInfo.ASC.Sz);
            return aInfo.ASC.Sz;
        }

        /// <summary>
        /// Same contract as the ASC getter, for the SMC buffer.
        /// </summary>
        public uint MK_TrackInfo_GetMP4AConfSMC(byte[] aBuf, uint aSz)
        {
            MK_TrackInfo_MP4A aInfo = (MK_TrackInfo_MP4A)this;

            Memory.MK_Mem_Copy(aInfo.SMC.Buf, 0, aBuf, 0, (aSz < aInfo.SMC.Sz) ? aSz : aInfo.SMC.Sz);
            return aInfo.SMC.Sz;
        }
    }

    public class MK_TrackInfo_Video : MK_TrackInfo
    {
        public int mDepthBits;
        public int mFrameRate;
        public int mWidth;
        public int mHeight;
    }

    public class MK_TrackInfo_Audio : MK_TrackInfo
    {
        public int mSampleBits;
        public int mSampleRate;
        public int mChannels;
    }
}
