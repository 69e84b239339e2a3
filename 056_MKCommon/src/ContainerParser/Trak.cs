/*
 * Parses the children of an MP4 track box and derives track-level facts from the parsed tree.
 * ParseTrakBox fills a TrakBox, keeping tkhd in its own field and the other known children in
 * mList. The lookups walk mList for the mdia box, read its handler to classify the track, and
 * reach the stsd sample descriptions through the Stbl helpers. MK_Trak_GetInfo ties these
 * together: it picks a codec-specific builder that copies decoder configuration out of the sample
 * entry, then fills timing from mdhd. Parsing must run first, since the lookups read only what it
 * stored.
 */
using System;
using System.Collections.Generic;
using ElvaZo;
using MKCommon;
using MediaHeaderParser;

namespace ContainerParser
{
    public class Trak
    {
        /// <summary>
        /// aDataLen is the length of the trak payload after its own header, offset is where that
        /// payload starts in aData, and the return value is the number of bytes consumed. Any
        /// earlier mList is replaced by a new empty list.
        /// </summary>
        public static uint ParseTrakBox(TrakBox aTrakBox, byte[] aData, uint offset, uint aDataLen)
        {
            BoxHeader header = new BoxHeader();
            TrakBoxListEntry entry = null;
            uint size = 0;
            uint start = offset;

            aTrakBox.mList = new LinkedList<TrakBoxListEntry>();
            while ((offset - start) < aDataLen)
            {
                header = new BoxHeader();
                // Each header is parsed against only the bytes left in the payload. Parsing stops
                // when the header reads nothing, declares a size smaller than the header itself,
                // or claims more than remains, so a malformed child ends the loop instead of
                // reading past the payload.
                uint remaining = aDataLen - (offset - start);
                size = Box.ParseBoxHeader(header, aData, offset, remaining);
                if (size == 0 || header.mSize < size || header.mSize > remaining)
                    break;
                offset += size;

                if (header.mType == Constants.TKHDBOX)
                {
                    aTrakBox.mTkhdBox = new TkhdBox();
                    aTrakBox.mTkhdBox.mFullBox = new FullBox();
                    aTrakBox.mTkhdBox.mFullBox.mBoxHeader = header;
                    // header.mSize - size is the child's body length. The position moves by what
                    // the child parser reports it consumed, so the next header is read where that
                    // parser stopped. tkhd is kept only in mTkhdBox and is never added to mList.
                    offset += Box.ParseTkhdBox(aTrakBox.mTkhdBox, aData, offset, header.mSize - size);
                    continue;
                }

                entry = new TrakBoxListEntry();

                if (header.mType == Constants.EDTSBOX)
                {
                    entry.mType = eBoxType.kEdts;
                    entry.mEdtsBox = new EdtsBox();
                    entry.mEdtsBox.mBoxHeader = header;
                    offset += Box.ParseEdtsBox(entry.mEdtsBox, aData, offset, header.mSize - size);
                }
                else if (header.mType == Constants.TREFBOX)
                {
                    entry.mType = eBoxType.kTref;
                    entry.mTrefBox = new TrefBox();
                    entry.mTrefBox.mBoxHeader = header;
                    offset += Box.ParseTrefBox(entry.mTrefBox, aData, offset, header.mSize - size);
                }
                else if (header.mType == Constants.UDTABOX)
                {
                    entry.mType = eBoxType.kUdta;
                    entry.mUdtaBox = new UdtaBox();
                    entry.mUdtaBox.mBoxHeader = header;
                    offset += Box.ParseUdtaBox(entry.mUdtaBox, aData, offset, header.mSize - size);
                }
                else if (header.mType == Constants.MDIABOX)
                {
                    entry.mType = eBoxType.kMdia;
                    entry.mMdiaBox = new MdiaBox();
                    entry.mMdiaBox.mBoxHeader = header;
                    offset += Box.ParseMdiaBox(entry.mMdiaBox, aData, offset, header.mSize - size);
                }
                else
                {
                    // An unrecognised child is skipped by its declared size and adds no entry to
                    // mList.
                    entry = null;
                    offset += header.mSize - size;
                    MKType.MK_ASSERT(false);
                }

                if (entry != null)
                    aTrakBox.mList.AddLast(entry);
            }

            return offset - start;
        }

        void FreeTrakBox(TrakBox aTrakBox)
        {

        }

        /// <summary>
        /// Prints the header of each child in mList, and for mdia also its contents through
        /// Box.PrintMdiaBox; it returns at once on an empty list.
        /// </summary>
        public static void PrintTrakBox(TrakBox aTrakBox)
        {
            LinkedListNode<TrakBoxListEntry> node = null;
            TrakBoxListEntry entry = null;

            if (aTrakBox.mList.Count == 0) return;

            node = aTrakBox.mList.First;
            for (; node != null; node = node.Next)
            {
                entry = node.Value;
                if (entry.mType == eBoxType.kMdia)
                {
                    Box.PrintBoxHeader(entry.mMdiaBox.mBoxHeader);
                    Box.PrintMdiaBox(entry.mMdiaBox);
                }
                else if (entry.mType == eBoxType.kUdta)
                {
                    Box.PrintBoxHeader(entry.mUdtaBox.mBoxHeader);
                }
                else if (entry.mType == eBoxType.kTref)
                {
                    Box.PrintBoxHeader(entry.mTrefBox.mBoxHeader);
                }
                else if (entry.mType == eBoxType.kEdts)
                {
                    Box.PrintBoxHeader(entry.mEdtsBox.mBoxHeader);
                }
                else if (entry.mType == eBoxType.kTkhd)
                {
                    Box.PrintBoxHeader(entry.mTkhdBox.mFullBox.mBoxHeader);
                }
            }
        }

        /// <summary>
        /// Returns 0 for a null track; otherwise it reads mTrackId from the tkhd box that
        /// ParseTrakBox stored.
        /// </summary>
        uint Trak_GetTrackId(TrakBox aTrakBox)
        {
            if (aTrakBox == null) return 0;
            return aTrakBox.mTkhdBox.mTrackId;
        }

        /// <summary>
        /// Builds H.264 track info from the avcC record of a visual sample entry. Every SPS and PPS
        /// buffer is copied into its own MK_FBuf. Width, height, profile, compatibility and level
        /// come from parsing only the first SPS, and if that parse fails these fields keep the
        /// defaults of MK_TrackInfo_H264.
        /// </summary>
        public static MK_TrackInfo MK_Trak_CreateTrackInfoH264(VisualSampleEntry aVSE)
        {
            LinkedListNode<MKCommon.Buffer> node = null;
            MK_TrackInfo_H264 info = null;
            MKCommon.Buffer curBuf = null;

            H264.SPSInfo spsInfo = new H264.SPSInfo();

            info = new MK_TrackInfo_H264();
            info.mFormat = MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264;
            info.mType = MK_MediaInfo.MK_MediaType.kMediaType_Video;
            info.mDepthBits = aVSE.mDepth;

            // The arrays are sized from the list counts. A null buffer in the list stops the
            // copying and leaves the remaining slots null.
            info.SPSCnt = (uint)aVSE.mAVCC.mSPS.Count;
            info.SPS = new MK_FBuf[info.SPSCnt];
            node = aVSE.mAVCC.mSPS.First;
            int i = 0;
            for (i = 0; node != null; i++)
            {
                curBuf = node.Value;
                if (curBuf == null) break;
                info.SPS[i] = new MK_FBuf((uint)curBuf.Buf.Length);
                info.SPS[i].Sz = (uint)curBuf.Buf.Length;
                System.Buffer.BlockCopy(curBuf.Buf, 0, info.SPS[i].Buf, 0, curBuf.Buf.Length);

                if (i == 0)
                {
                    if (MKResult.MK_OK(H264.MK_ParseSPS(curBuf.Buf, (uint)curBuf.Buf.Length, spsInfo)))
                    {
                        info.mWidth = (int)spsInfo.mWidth;
                        info.mHeight = (int)spsInfo.mHeight;
                        info.mProfileIndication = spsInfo.mProfileIndication;
                        info.mProfileCompability = spsInfo.mProfileCompability;
                        info.mLevelIndication = spsInfo.mLevelIndication;
                    }
                }

                node = node.Next;
            }

            info.PPSCnt = (uint)aVSE.mAVCC.mPPS.Count;
            info.PPS = new MK_FBuf[info.PPSCnt];
            node = aVSE.mAVCC.mPPS.First;
            for (i = 0; node != null; i++)
            {
                curBuf = node.Value;
                if (curBuf == null) break;
                info.PPS[i] = new MK_FBuf((uint)curBuf.Buf.Length);
                info.PPS[i].Sz = (uint)curBuf.Buf.Length;
                System.Buffer.BlockCopy(curBuf.Buf, 0, info.PPS[i].Buf, 0, curBuf.Buf.Length);

                node = node.Next;
            }

            return info;
        }

        /// <summary>
        /// Copies channel count, sample size and sample rate from the audio sample entry. When an
        /// esds box is present, its decoder-specific info is copied into ASC and also turned into a
        /// StreamMuxConfig bitstream in SMC. Without esds, SMC stays the empty MK_FBuf created here
        /// and ASC is not set.
        /// </summary>
        public static MK_TrackInfo MK_Trak_CreateTrackInfoMP4A(AudioSampleEntry aASE)
        {
            MK_TrackInfo_MP4A info = null;
            MKCommon.Buffer curBuf = null;
            if (aASE == null) MKType.MK_ASSERT(false);

            info = new MK_TrackInfo_MP4A();
            info.SMC = new MK_FBuf();
            info.mFormat = MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A;
            info.mType = MK_MediaInfo.MK_MediaType.kMediaType_Audio;
            info.mChannels = aASE.mChannelCount;
            info.mSampleBits = aASE.mSampleSize;
            info.mSampleRate = (int)aASE.mSampleRate;

            if (aASE.mESDSBox != null)
            {
                curBuf = aASE.mESDSBox.mESDesc.mDecoderConfigDesc.mDecoderSpecInfoDesc;
                info.ASC = new MK_FBuf((uint)curBuf.Buf.Length);
                info.ASC.Sz = (uint)curBuf.Buf.Length;
                System.Buffer.BlockCopy(curBuf.Buf, 0, info.ASC.Buf, 0, curBuf.Buf.Length);

                // The refs let the AAC helper write straight into SMC.Buf and SMC.Sz; a failure
                // goes to MK_ASSERT, and the info is still returned.
                if (MKResult.MK_FAIL(AAC.MK_CreateStreamMuxConfigBitstream(curBuf.Buf, (uint)curBuf.Buf.Length, ref info.SMC.Buf, ref info.SMC.Sz)))
                {
                    MKType.MK_ASSERT(false);
                }
            }
            return info;
        }

        public static MK_TrackInfo MK_Trak_CreateTrackInfoMP4V(VisualSampleEntry aVSE)
        {
            return null;
        }

        /// <summary>
        /// Only video and audio tracks are examined further; any other handler gives an info object
        /// with unknown type and format. For audio and video, the first stsd sample description
        /// picks the builder, and an unrecognised codec returns unknown info without timing. A
        /// missing mdia, stsd or first description calls MK_ASSERT and returns null.
        /// </summary>
        public static MK_TrackInfo MK_Trak_GetInfo(TrakBox aTrakBox)
        {
            MK_TrackInfo trackInfo = null;
            MdiaBox mdiaBox = null;
            StsdBox stsdBox = null;
            MdhdBox mdhdBox = null;
            StsdListEntry listEntry = null;
            LinkedListNode<StsdListEntry> node = null;

            if (aTrakBox == null)
                MKType.MK_ASSERT(false);

            if (eHandlerType.kVideo == Trak_GetHandlerType(aTrakBox) || eHandlerType.kAudio == Trak_GetHandlerType(aTrakBox))
            {
                if ((mdiaBox = Trak.GetMdiaBox(aTrakBox)) != null)
                {
                    if ((stsdBox = Stbl.MK_STBL_GetSTSDBox(mdiaBox.mMinfBox.mStblBox)) != null)
                    {
                        node = stsdBox.mList.First;
                        if (node != null)
                        {
                            listEntry = node.Value;
                            if (listEntry != null)
                            {
                                if (Stbl.MK_STBL_IsH264(listEntry))
                                {
                                    trackInfo = MK_Trak_CreateTrackInfoH264(listEntry.mVisualSampleEntry);
                                }
                                else if (Stbl.MK_STBL_IsMP4V(listEntry))
                                {
                                    trackInfo = MK_Trak_CreateTrackInfoMP4V(listEntry.mVisualSampleEntry);
                                }
                                else if (Stbl.MK_STBL_IsMP4A(listEntry))
                                {
                                    trackInfo = MK_Trak_CreateTrackInfoMP4A(listEntry.mAudioSampleEntry);
                                }
                                else
                                {
                                    trackInfo = new MK_TrackInfo();
                                    trackInfo.mType = MK_MediaInfo.MK_MediaType.kMediaType_Unknown;
                                    trackInfo.mFormat = MK_MediaInfo.MK_MediaFormat.kMediaFormat_Unknown;
                                    return trackInfo;
                                }

                                // A builder may return null, and then no timing is filled and null
                                // is returned. Timing comes from mdhd: mTimeRes is the media time
                                // scale, the track begins at 0, and mEndTime is mDuration in that
                                // scale converted through Time.MK_Time_Init.
                                if (trackInfo != null)
                                {
                                    if ((mdhdBox = Box.MK_MDIA_GetMdhdBox(mdiaBox)) != null)
                                    {
                                        trackInfo.mTimeRes = mdhdBox.mTimeScale;
                                        trackInfo.mBeginTime = 0;
                                        trackInfo.mEndTime = Time.MK_Time_Init((long)mdhdBox.mDuration, mdhdBox.mTimeScale, MKResult.MK_FALSE);
                                    }
                                }
                            }
                            else
                            {
                                MKType.MK_ASSERT(false);
                                return null;
                            }
                        }
                        else
                        {
                            MKType.MK_ASSERT(false);
                            return null;
                        }
                    }
                    else
                    {
                        MKType.MK_ASSERT(false);
                        return null;
                    }
                }
                else
                {
                    MKType.MK_ASSERT(false);
                    return null;
                }
            }
            else
            {
                trackInfo = new MK_TrackInfo();
                trackInfo.mType = MK_MediaInfo.MK_MediaType.kMediaType_Unknown;
                trackInfo.mFormat = MK_MediaInfo.MK_MediaFormat.kMediaFormat_Unknown;
            }

            return trackInfo;
        }

        /// <summary>
        /// Classifies the track by the first mdia entry whose hdlr type equals Constants.SOUN, VIDE
        /// or HINT. An mdia with any other handler is passed over and the scan goes on, and a null
        /// or empty track gives kHandlerTypeUnknown.
        /// </summary>
        public static eHandlerType Trak_GetHandlerType(TrakBox aTrakBox)
        {
            LinkedListNode<TrakBoxListEntry> node = null;
            TrakBoxListEntry entry = null;

            if (aTrakBox == null) return eHandlerType.kHandlerTypeUnknown;

            if (aTrakBox.mList.Count == 0) return eHandlerType.kHandlerTypeUnknown;

            node = aTrakBox.mList.First;
            for (; node != null; node = node.Next)
            {
                entry = node.Value;
                if (eBoxType.kMdia == entry.mType)
                {
                    if (Constants.SOUN == entry.mMdiaBox.mHdlrBox.mHandlerType)
                    {
                        return eHandlerType.kAudio;
                    }
                    else if (Constants.VIDE == entry.mMdiaBox.mHdlrBox.mHandlerType)
                    {
                        return eHandlerType.kVideo;
                    }
                    else if (Constants.HINT == entry.mMdiaBox.mHdlrBox.mHandlerType)
                    {
                        return eHandlerType.kHint;
                    }
                }
            }
            return eHandlerType.kHandlerTypeUnknown;
        }

        /// <summary>
        /// Returns the first mdia child in mList, or null when the list is empty or holds no mdia.
        /// </summary>
        public static MdiaBox GetMdiaBox(TrakBox aTrakbox)
        {
            MdiaBox aMdiaBox = null;
            LinkedListNode<TrakBoxListEntry> node = null;
            TrakBoxListEntry entry = null;

            if (aTrakbox.mList.Count == 0) return null;

            node = aTrakbox.mList.First;
            for (; node != null; node = node.Next)
            {
                entry = node.Value;
                if (eBoxType.kMdia == entry.mType)
                {
                    aMdiaBox = entry.mMdiaBox;
                    break;
                }
            }

            return aMdiaBox;
        }

        /// <summary>
        /// Reports through aHandlerType the type of the stsd sample descriptions; aHandlerType
        /// stays unchanged when there is no mdia, no stsd or an empty stsd.
        /// </summary>
        SampleEntry Trak_GetSampleEntry(TrakBox aTrakBox, ref eHandlerType aHandlerType)
        {
            MdiaBox mdiaBox = null;
            StsdBox stsdBox = null;
            LinkedListNode<StsdListEntry> node = null;
            StsdListEntry listEntry = null;
            SampleEntry entry = null;

            mdiaBox = GetMdiaBox(aTrakBox);
            if (mdiaBox != null)
            {
                stsdBox = Stbl.MK_STBL_GetSTSDBox(mdiaBox.mMinfBox.mStblBox);
                if (stsdBox != null)
                {
                    if (stsdBox.mList.Count == 0) return null;

                    node = stsdBox.mList.First;
                    for (; node != null; node = node.Next)
                    {
                        listEntry = node.Value;
                        // aHandlerType is overwritten on every pass, so it ends as the type of the
                        // first audio or video description, or else as the type of the last
                        // description.
                        aHandlerType = listEntry.mType;
                        if (listEntry.mType == eHandlerType.kAudio || listEntry.mType == eHandlerType.kVideo)
                        {
                            break;
                        }
                    }
                }
            }
            return entry;
        }
    }
}
