/*
 * Models parsed MP4 (ISO base media file format) boxes as public classes nested in the partial
 * ContainerParser class, plus enums that tag box kinds, data entry kinds and handler types. The
 * classes hold data only. Most constructors just allocate fixed-size arrays, so lists and
 * child-box references stay null unless a constructor or field initializer creates them. A parent
 * reaches its children either through a dedicated field or through a list-entry class that pairs
 * an eBoxType or eHandlerType tag with one field per possible child kind. FileContainer is the
 * root and keeps top-level boxes alongside separate moof and mdat lists. FragmentPlaybackCursor
 * walks that tree by holding LinkedListNode positions in the moof, traf and trun lists.
 */
using System;
using System.Collections.Generic;
using MKCommon;

namespace ContainerParser
{
    public partial class ContainerParser
    {
        /* Declaration of all the atoms, classes and sub-structures involved in the container parser. 
         * Its nesting heavily relies on MP4 file structure as described in the especification */

        /* Atoms or boxes */

        /* Declaracion of enumerations */
        public enum eBoxType
        {
            /// <summary>
            /// Members after kUnknownBox take implicit values in declaration order, so kFtyp is 1,
            /// kPdin is 2 and so on. Inserting a member in the middle renumbers every later one.
            /// Because kUnknownBox is 0, any eBoxType field left unassigned reads as kUnknownBox.
            /// </summary>
            kUnknownBox = 0,
            kFtyp,
            kPdin,
            kMoov,
            kMoof, 
            kMfra,
            kMdat,
            kFree,
            kSkip,
            kMeta,
            kMvhd,
            kTrak,
            kMvex,
            kIpmc,
            kMfhd,
            kTraf,
            kTfra,
            kMfro,
            kUdta,
            kHdlr,
            kDinf,
            kIloc,
            kIpro,
            kIinf,
            kXml,
            kBxml,
            kPitm,
            kTkhd,
            kTref,
            kEdts,
            kMdia,
            kMehd,
            kTrex,
            kTfhd,
            kTrun,
            kSdtp,
            kSbgp,
            kSubs,
            kCprt,
            kDref,
            kSinf,
            kElst,
            kMdhd,
            kMinf,
            kFrma,
            kImif,
            kSchm,
            kSchi,
            kVmhd,
            kSmhd,
            kHmhd,
            kNmhd,
            kStbl,
            kStsd,
            kStts,
            kCtts,
            kStsc,
            kStsz,
            kStz2,
            kStco,
            kCo64,
            kStss,
            kStsh,
            kPadb,
            kStdp,
            kSgpd,
            kHnti,
            kHinf,
            kRtp
        }

        public enum eDataEntryType
        {
            /// <summary>
            /// kUrlBox is 0, which is the default of an enum field, so a DataEntry whose mType was
            /// never set reads as a URL entry.
            /// </summary>
            kUrlBox = 0,
            kUrnBox
        }

        public enum eHandlerType
        {
            /// <summary>
            /// An unassigned eHandlerType field reads as kHandlerTypeUnknown because that member is
            /// 0. The explicit values keep kAudio, kVideo and kHint at 1, 2 and 3 even if the
            /// members are reordered.
            /// </summary>
            kHandlerTypeUnknown = 0,
            kAudio = 1,
            kVideo = 2,
            kHint = 3
        }

        public class BoxHeader
        {
            /// <summary>
            /// Under the box rules, an mSize of 1 means the real size follows in the 64-bit
            /// mLargeSize, and 0 means the box runs to the end of the file. mType holds the
            /// four-character code packed into 32 bits.
            /// </summary>
            public uint mSize;
            public uint mType;
            public UInt64 mLargeSize;
            public byte[] mUserType;

            public BoxHeader()
            {
                // Always 16 bytes, the length of the extended type that follows a 'uuid' box type.
                // The array exists whatever mType holds.
                mUserType = new byte[16];
            }
        }

        /*! \return FullBox structure 
         * 
         *  \brief This structure holds informatioin about the FullBox
         */
        public class FullBox
        {
            /// <summary>
            /// FullBox composes a BoxHeader rather than deriving from it, and every box with
            /// version and flags holds a FullBox instead of a bare header. mFlags is a uint, but
            /// the format defines flags as 24 bits, which fit in its low three bytes.
            /// </summary>
            public BoxHeader mBoxHeader;
            public byte mVersion;
            public uint mFlags;
        }

        /*! \return FtypBox structure 
        * 
        *  \brief This structure holds informatioin about the FtypBox
        */
        public class FtypBox
        {
            /// <summary>
            /// major_brand and each element of mCompatibleBrands are four-character codes packed
            /// into uints. There is no constructor, so mCompatibleBrands stays null until assigned.
            /// </summary>
            public BoxHeader mBoxHeader;
            public uint major_brand;
            public uint minor_version;
            public LinkedList<uint> mCompatibleBrands;
        }

        public class PdinListEntry
        {
            /// <summary>
            /// One progressive-download pair: a download rate and the initial playback delay
            /// suggested for that rate.
            /// </summary>
            public uint mRate;
            public uint mInitialDelay;
        }

        public class PdinBox
        {
            public FullBox mFullBox;
            public LinkedList<PdinListEntry> mList;
        }

        public class MdhdBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// Times and duration are 64-bit so they can hold version 1 values; version 0 values
            /// fit in the low 32 bits. mDuration counts mTimeScale ticks, so a duration of 90000 at
            /// a time scale of 90000 is one second.
            /// </summary>
            public UInt64 mCreationTime;
            public UInt64 mModificationTime;
            public uint mTimeScale;
            public UInt64 mDuration;
            /// <summary>
            /// Three bytes, one per letter of the language code, which the format packs into three
            /// 5-bit fields.
            /// </summary>
            public byte[] mLanguage;
            public UInt16 mPreDefined;

            public MdhdBox()
            {
                mLanguage = new byte[3];
            }
        }

        public class MvhdBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// Uses the same 32/64-bit time layout as MdhdBox. mRate is 16.16 fixed point and
            /// mVolume is 8.8, so normal speed is 0x00010000 and full volume is 0x0100.
            /// </summary>
            public UInt64 mCreationTime;
            public UInt64 mModificationTime;
            public uint mTimeScale;
            public UInt64 mDuration;
            public uint mRate;
            public ushort mVolume;
            public ushort mReserved1;
            public uint[] mReserved2;
            /// <summary>
            /// The constructor sizes mReserved2, mMatrix and mPreDefined at 2, 9 and 6 elements,
            /// matching the box's reserved words, 3x3 transformation matrix and pre-defined words.
            /// </summary>
            public uint[] mMatrix;
            public uint[] mPreDefined;
            public uint mNextTrackId;

            public MvhdBox()
            {
                mReserved2 = new uint[2];
                mMatrix = new uint[9];
                mPreDefined = new uint[6];
            }
        }
    
        public class TkhdBox
        {
            public FullBox mFullBox;
            public UInt64 mCreationTime;
            public UInt64 mModificationTime;
            /// <summary>
            /// The format forbids a track ID of 0. The value links this track to the TfhdBox,
            /// TrexBox and TfraBox entries that carry the same ID.
            /// </summary>
            public uint mTrackId;
            public uint mReserved1;
            public UInt64 mDuration;
            public uint[] mReserved2;
            public UInt16 mLayer;
            public UInt16 mAlternateGroup;
            public UInt16 mVolume;
            public UInt16 mReserved3;
            public uint[] mMatrix;
            /// <summary>
            /// Width and height are 16.16 fixed point, so a width of 1280 pixels is stored as 1280
            /// &lt;&lt; 16 = 83886080.
            /// </summary>
            public uint mWidth;
            public uint mHeight;

            public TkhdBox()
            {
                mReserved2 = new uint[2];
                mMatrix = new uint[9];
            }
        }

        public class ElstListEntry
        {
            /// <summary>
            /// mSegmentDuration is counted in movie time scale units and mMediaTime in media time
            /// scale units. The signed type lets mMediaTime hold -1, which marks an empty edit.
            /// </summary>
            public UInt64 mSegmentDuration;
            public Int64 mMediaTime;
            public UInt16 mMediaRateInteger;
            public UInt16 mMediaRateFraction;
        }

        public class ElstBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// mEntryCount is stored separately from mList rather than taken from the list's Count.
            /// </summary>
            public uint mEntryCount;
            public LinkedList<ElstListEntry> mList;
        }

        public class TrefTypeBox
        {
            /// <summary>
            /// The kind of reference is the four-character code in mBoxHeader.mType, and mTrackIds
            /// lists the IDs of the referenced tracks.
            /// </summary>
            public BoxHeader mBoxHeader;
            public LinkedList<uint> mTrackIds;
        }

        public class TrefBox
        {
            public BoxHeader mBoxHeader;
            /// <summary>
            /// Holds a single TrefTypeBox field, so only one reference kind per tref box can be
            /// represented here.
            /// </summary>
            public TrefTypeBox mTrefTypeBox;   
        }

        public class HdlrBox
        {
            public FullBox mFullBox;
            public uint mPreDefined;
            /// <summary>
            /// Holds the raw four-character handler code. The eHandlerType enum is a separate,
            /// smaller set that StsdListEntry uses as its tag.
            /// </summary>
            public uint mHandlerType;
            public string mName;
        }

        /// <summary>
        /// Fields shared by visual, audio and hint sample entries, each of which holds one by
        /// composition. mDataReferenceIndex is a 1-based index into the data entries of the dref
        /// box.
        /// </summary>
        public class SampleEntry
        {
            public BoxHeader mBoxHeader;
            public byte[] mReserved;
            public UInt16 mDataReferenceIndex;

            public SampleEntry()
            {
                mReserved = new byte[6];
            }
        }

        public class HintSampleEntry
        {
            public SampleEntry mSampleEntry;
            /// <summary>
            /// The hint payload is kept as raw bytes, with its length in mDataLen.
            /// </summary>
            public byte[] mData;
            public uint mDataLen;
        }

        /// <summary>
        /// Parameter sets from the avcC configuration. Each Buffer holds one sequence (mSPS) or
        /// picture (mPPS) parameter set, and a stream may carry several of each.
        /// </summary>
        public class AVCC
        {
            public LinkedList<MKCommon.Buffer> mSPS;
            public LinkedList<MKCommon.Buffer> mPPS;
        }

        public class DecoderConfigDesc
        {
            public byte mObjectType;
            public byte mStreamType;
            /// <summary>
            /// Three bytes because the MPEG-4 DecoderConfigDescriptor stores the buffer size as a
            /// 24-bit value.
            /// </summary>
            public byte[] mBufferSizeDB;
            public uint mMaxBitrate;
            public uint mVBR_AVG_Bitrate;
            /// <summary>
            /// Holds the codec's decoder-specific information bytes, for example an AAC
            /// AudioSpecificConfig.
            /// </summary>
            public MKCommon.Buffer mDecoderSpecInfoDesc;

            public DecoderConfigDesc()
            {
                mBufferSizeDB = new byte[3];
            }
        }

        public class ESDesc
        {
            public UInt16 mTrackID;
            public byte mFlags;
            /// <summary>
            /// There is no initializer, so mDecoderConfigDesc stays null until assigned.
            /// </summary>
            public DecoderConfigDesc mDecoderConfigDesc;
            public byte mSLDesriptor;
        }

        public class ESDSBox
        {
            public FullBox mFullBox;
            public ESDesc mESDesc;
        }

        public class VisualSampleEntry
        {
            public SampleEntry mSampleEntry;
            public UInt16 mReserved1;
            public uint[] mPreDefined1;
            public UInt16 mWidth;
            public UInt16 mHeight;
            /// <summary>
            /// Resolutions are 16.16 fixed point; the usual 72 dpi is stored as 72 &lt;&lt; 16 =
            /// 4718592 (0x00480000).
            /// </summary>
            public uint mHorizResolution;
            public uint mVertResolution;
            public uint mReserved2;
            public UInt16 mFrameCount;
            /// <summary>
            /// In the format, the first byte gives the length of the displayed name, followed by
            /// the characters and padding.
            /// </summary>
            public byte[] mCompressorName; //should be 32
            public UInt16 mDepth;
            public UInt16 mPreDefined2;
            /// <summary>
            /// Both an AVCC and an ESDSBox are declared, so a visual entry can carry either
            /// configuration. Whichever one is not assigned stays null.
            /// </summary>
            public AVCC mAVCC;
            public ESDSBox mESDSBox;

            public VisualSampleEntry()
            {
                mPreDefined1 = new uint[3];
                mCompressorName = new byte[32];
            }
        }

        public class AudioSampleEntry
        {
            public SampleEntry mSampleEntry;
            public uint[] mReserved1;
            public UInt16 mChannelCount;
            public UInt16 mSampleSize;
            public UInt16 mPreDefined;
            public UInt16 mReserved2;
            /// <summary>
            /// mSampleRate is 16.16 fixed point, so 44100 Hz is stored as 44100 &lt;&lt; 16 =
            /// 2890137600, which still fits in a uint.
            /// </summary>
            public uint mSampleRate;
            public ESDSBox mESDSBox;

            public AudioSampleEntry()
            {
                mReserved1 = new uint[2];
            }
        }

        public class StsdListEntry
        {
            /// <summary>
            /// mType is an eHandlerType. The three sample-entry fields below correspond to kVideo,
            /// kAudio and kHint.
            /// </summary>
            public eHandlerType mType;
            public VisualSampleEntry mVisualSampleEntry;
            public AudioSampleEntry mAudioSampleEntry;
            public HintSampleEntry mHintSampleEntry;
        }       

        public class StsdBox
        {
            public FullBox mFullBox;
            public uint mEntryCount;
            public LinkedList<StsdListEntry> mList;
        }

        public class StssBox
        {
            public FullBox mFullBox;
            public uint mEntryCount;
            /// <summary>
            /// Holds the 1-based numbers of sync samples. In the format, a track with no stss box
            /// treats every sample as a sync sample.
            /// </summary>
            public LinkedList<uint> mSampleNumber;
        }

        public class SttsEntry
        {
            /// <summary>
            /// Each entry covers mSampleCount consecutive samples that each last mSampleDelta
            /// ticks. For example, entries (3,1000) and (2,500) give decode times 0, 1000, 2000,
            /// 3000 and 3500, for a total duration of 4000.
            /// </summary>
            public uint mSampleCount;
            public uint mSampleDelta;
        }


        public class SttsBox
        {
            public FullBox mFullBox;
            public uint mEntryCount;
            public LinkedList<SttsEntry> mList;
        }

        public class CttsEntry
        {
            /// <summary>
            /// For each of mSampleCount consecutive samples, composition time is decode time plus
            /// mSampleOffset. A sample decoded at 2000 with an offset of 1000 is composed at 3000.
            /// </summary>
            public uint mSampleCount;
            public uint mSampleOffset;
        }

        public class CttsBox
        {
            public FullBox mFullBox;
            public uint mEntryCount;
            public LinkedList<CttsEntry> mSampleArray;
        }

        public class StscEntry
        {
            /// <summary>
            /// Each entry starts at 1-based chunk mFirstChunk and runs until the next entry's first
            /// chunk. With entries (1,4,1) and (3,2,1) and five chunks, chunks 1-2 hold 4 samples
            /// each and chunks 3-5 hold 2 each, for 14 samples in all.
            /// </summary>
            public uint mFirstChunk;
            public uint mSamplesPerChunk;
            public uint mSampleDescriptionIndex;
        }

        public class StscBox
        {
            public FullBox mFullBox;
            public uint mEntryCount;
            public LinkedList<StscEntry> mList;
        }

        public class StszBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// A non-zero mSampleSize means every sample has that size and the format writes no
            /// per-sample table. When it is 0, mSamplesSizes gives one size for each of
            /// mSampleCount samples, stored as an array for indexed lookup.
            /// </summary>
            public uint mSampleSize;
            public uint mSampleCount;
            public uint[] mSamplesSizes;
        }
       
        public class Stz2Box
        {
            public FullBox mFullBox;
            public byte[] mReserved;
            /// <summary>
            /// mFieldSize is 4, 8 or 16 bits per entry. The UInt16 elements of mList are wide
            /// enough for every allowed size.
            /// </summary>
            public byte mFieldSize;
            public uint mSampleCount;
            public LinkedList<UInt16> mList;

            public Stz2Box()
            {
                mReserved = new byte[3];
            }
        }

        public class StcoBox
        {
	        public FullBox mFullBox;
	        public uint mEntryCount;
	        /// <summary>
	        /// One 32-bit offset per chunk, stored as an array. The 64-bit Co64Box variant keeps
	        /// its offsets in a LinkedList, which has no indexed access.
	        /// </summary>
	        public uint[] mChunkOffsets;
        }

        public class Co64Box
        {
	        public FullBox mFullBox;
	        public uint mEntryCount;
	        public LinkedList<UInt64> mList;
        }

        public class FreeBox
        {
            public BoxHeader mBoxHeader;
            /// <summary>
            /// FreeBox and SkipBox share the same shape: payload bytes plus a separate length.
            /// </summary>
            public byte[] mData;
            public uint mDataLen;
        }

        public class SkipBox
        {
            public BoxHeader mBoxHeader;
            public byte[] mData;
            public uint mDataLen;
        }

        public class VmhdBox
        {
            public FullBox mFullBox;
            public UInt16 mGraphicsMode;
            /// <summary>
            /// The constructor allocates three elements for the opcolor's red, green and blue
            /// components.
            /// </summary>
            public UInt16[] mOpColor;

            public VmhdBox()
            {
                mOpColor = new UInt16[3];
            }
        }

        public class SmhdBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// Balance is 8.8 fixed point, with 0 meaning centre.
            /// </summary>
            public UInt16 mBalance;
            public UInt16 mReserved1;
        }

        public class NmhdBox
        {
            /// <summary>
            /// Like StshBox, PadbBox, StdpBox, SbgpBox, SdtpBox, SgpdBox, SubsBox, MfroBox, IpmcBox
            /// and MetaBox, this class keeps only the FullBox and none of the box's contents.
            /// </summary>
            public FullBox mFullBox;
        }

        public class MaxrBox
        {   
	        /// <summary>
	        /// mBytes is the largest number of bytes sent in any window of mPeriod length.
	        /// </summary>
	        public uint mPeriod;
	        public uint mBytes;
        }

        public class PaytBox
        {
	        public uint mPayloadId;
	        /// <summary>
	        /// mCount is the length of the rtpmap string that follows. Being a byte, it caps
	        /// mRTPMapString at 255 bytes.
	        /// </summary>
	        public byte mCount;
	        public byte[] mRTPMapString;
        }

        public class HinfBox
        {
            public BoxHeader mBoxHeader;
            /// <summary>
            /// Each statistic is named after the four-character code of its hint statistics box.
            /// mMaxrBox and mPaytBox are created by field initializers, so a new HinfBox never has
            /// them null, as is also true of HntiBox.mRTPBox.
            /// </summary>
            public UInt64 mTrpyBytesSent;
	        public UInt64 mNumpPacketsSent;
            public UInt64 mTpylBytesSent;
            public UInt32 mTotlBytesSent;
            public UInt32 mNpckPacketsSent;
            public UInt32 mTpayBytesSent;
            public UInt64 mDmedBytesSent;
            public UInt64 mDimmBytesSent;
            public UInt64 mDrepBytesSent;
            public int mTminTime;
            public int mTmaxTime;
            public UInt32 mPmaxBytes;
            public UInt32 mDmaxTime;
            public MaxrBox mMaxrBox = new MaxrBox();
            public PaytBox mPaytBox = new PaytBox();
        }

        public class UrlBox
        {
            /// <summary>
            /// When bit 1 of the FullBox flags is set, the media data is in the same file and the
            /// format stores no location string.
            /// </summary>
            public FullBox mFullBox;
            public string mLocation;
        }

        public class UrnBox
        {
            public FullBox mFullBox;
            public string mName;
            public string mLocation;
        }

        public class DataEntry
        {
            /// <summary>
            /// mType selects mUrlBox or mUrnBox. An unset tag reads as kUrlBox.
            /// </summary>
            public eDataEntryType mType;
            public UrlBox mUrlBox;
            public UrnBox mUrnBox;
        }

        public class DrefBox
        {
            public FullBox mFullBox;
            public uint mEntryCount;
            public LinkedList<DataEntry> mList;
        }

        public class DinfBox
        {
            public BoxHeader mBoxHeader;
            public DrefBox mDrefBox;
        }

        public class HmhdBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// PDU sizes are in bytes and bitrates in bits per second, measured over the hint
            /// stream.
            /// </summary>
            public UInt16 mMaxPDUSize;
            public UInt16 mAvgPDUSize;
            public uint mMaxBitrate;
            public uint mAvgBitrate;
        }

        public class StshBox
        {
            public FullBox mFullBox;
        }

        public class PadbBox
        {
            public FullBox mFullBox;
        }

        public class StdpBox
        {
            public FullBox mFullBox;
        }

        public class SbgpBox
        {
            public FullBox mFullBox;
        }

        public class MehdBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// Gives the whole fragmented movie's duration in movie time scale units. It is 64-bit
            /// so it can hold a version 1 value.
            /// </summary>
            public UInt64 mFragmentDuration;
        }

        public class TrexBox
        {
            /// <summary>
            /// Per-track defaults for movie fragments. The format lets a TfhdBox value override the
            /// default here, and a per-sample TrunSampleEntry value override both.
            /// </summary>
            public FullBox mFullBox;
            public uint mTrackID;
            public uint mDefaultSampleDescriptionIndex;
            public uint mDefaultSampleDuration;
            public uint mDefaultSampleSize;
            public uint mDefaultSampleFlags;
        }

        public class TfhdBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// Bits in mFullBox.mFlags signal which optional fields are present. An absent field
            /// falls back to the TrexBox default for the same track ID.
            /// </summary>
            public uint mTrackID;
            public UInt64 mBaseDataOffset;
            public uint mSampleDescriptionIndex;
            public uint mDefaultSampleDuration;
            public uint mDefaultSampleSize;
            public uint mDefaultSampleFlags;

        }

        public class TrunSampleEntry
        {
            /// <summary>
            /// Each field is optional in the format and is present only when the matching trun flag
            /// bit is set.
            /// </summary>
            public uint mDuration;
            public uint mSize;
            public uint mFlags;
            public uint mCompositionTimeOffset;
        }

        public class TfraEntry
        {
            public UInt64 mTime;
            /// <summary>
            /// mMoofOffset is the moof's byte offset from the start of the file. mTrafNumber,
            /// mTrunNumber and mSampleNumber are 1-based.
            /// </summary>
            public UInt64 mMoofOffset;
            public uint mTrafNumber;
            public uint mTrunNumber;
            public uint mSampleNumber;	
        }

        public class TrunBox
        {
            public FullBox mFullBox;
            public uint mSampleCount;
            public uint mDataOffset;
            public uint mFirstSampleFlags;
		    public TrunSampleEntry[] mSamples;
            /// <summary>
            /// mCalculatedDuration, like TrafBox.mCalculatedDuration, has no counterpart in the box
            /// layout, so it is derived rather than read from the file.
            /// </summary>
            public uint mCalculatedDuration;
        }

        public class SdtpBox
        {
            public FullBox mFullBox;
        }

        public class SgpdBox
        {
            public FullBox mFullBox;
        }
        
        public class SubsBox
        {
            public FullBox mFullBox;
        }

        public class TrafListEntry
        {
            public eBoxType mType;
            public SdtpBox mSdtpBox;
            public SbgpBox mSbgpBox;
            public SubsBox mSubsBox;
        }

        public class StblListEntry
        {
            /// <summary>
            /// Tags one sample table child. mType names the box kind, and the field with the
            /// matching name holds it, for example kStts with mSttsBox.
            /// </summary>
            public eBoxType mType;
            public StsdBox mStsdBox;
            public SttsBox mSttsBox;
            public CttsBox mCttsBox;
            public StscBox mStscBox;
            public StszBox mStszBox;
            public Stz2Box mStz2Box;
            public StcoBox mStcoBox;
            public Co64Box mCo64Box;
            public StssBox mStssBox;
            public StshBox mStshBox;
            public PadbBox mPadbBox;
            public StdpBox mStdpBox;
            public SdtpBox mSdtpBox;
            public SbgpBox mSbgpBox;
            public SgpdBox mSgpdBox;
            public SubsBox mSubsBox;
        }      

        public class StblBox
        {
            public BoxHeader mBoxHeader;
            public LinkedList<StblListEntry> mList;
        }

        public class MinfBox
        {
            public BoxHeader mBoxHeader;
            public StblBox mStblBox;
            public DinfBox mDinfBox;
            /// <summary>
            /// The enum has kVmhd, kSmhd, kHmhd and kNmhd, which match the four optional media
            /// header fields below.
            /// </summary>
            public eBoxType mType;
            /* Optional Atoms */
            public VmhdBox mVmhdBox;
	        public SmhdBox mSmhdBox;
	        public HmhdBox mHmhdBox;
	        public NmhdBox mNmhdBox;
        }

        public class RtpBox
        {
            public BoxHeader mBoxHeader;
            /// <summary>
            /// A four-character code naming the format of mSDPText.
            /// </summary>
            public uint mDescriptionFormat;
            public string mSDPText;
        }

        public class HntiBox
        {
            public BoxHeader mBoxHeader;
            public string mSDPText;
            public RtpBox mRTPBox = new RtpBox();
        }        

        public class EdtsBox
        {
            public BoxHeader mBoxHeader;
            public ElstBox mElstBox;
        }

        public class MfroBox
        {
            public FullBox mFullBox;
        }

        public class UdtaBoxListEntry
        {
            public eBoxType mType;
            public HinfBox mHinfBox;
            public HntiBox mHntiBox;
        }

        public class UdtaBox
        {
            public BoxHeader mBoxHeader;
            public LinkedList<UdtaBoxListEntry> mList;
        }

        public class MdiaBox
        {
            public BoxHeader mBoxHeader;
            public MinfBox mMinfBox;
            public HdlrBox mHdlrBox;
            public MdhdBox mMdhdBox;
        }

        public class TrakBoxListEntry
        {
            public eBoxType mType;
            public MdiaBox mMdiaBox;
            public UdtaBox mUdtaBox;
            public TrefBox mTrefBox;
            public EdtsBox mEdtsBox;
            public TkhdBox mTkhdBox;
        }
        
        public class TrakBox
        {
            public BoxHeader mBoxHeader;
            /// <summary>
            /// The track header is reachable here and through TrakBoxListEntry.mTkhdBox, and the
            /// two fields are separate.
            /// </summary>
            public TkhdBox mTkhdBox;
            public LinkedList<TrakBoxListEntry> mList;
            /* Playback state*/
            public uint mNextSample;
        }
        
        public class MvexBox
        {
            public BoxHeader mBoxHeader;
            public MehdBox mMehdBox;
            /// <summary>
            /// Holds one TrexBox per track extension. In the format, an mvex box in moov signals
            /// that movie fragments may follow.
            /// </summary>
            public LinkedList<TrexBox> mTrackExtensions;
        }

        public class IpmcBox
        {
            public FullBox mFullBox;
        }
        
        public class MfhdBox
        {
            public FullBox mFullBox;
            public uint mSequenceNumber;
        }

        public class TrafBox
        {
            public BoxHeader mBoxHeader;
            public TfhdBox mTfhdBox;
            /// <summary>
            /// trun boxes get their own typed list, while the other traf children go in mList as
            /// tagged entries.
            /// </summary>
            public LinkedList<TrunBox> mTrackFragmentRuns;
            public LinkedList<TrafListEntry> mList;
            public uint mCalculatedDuration;
        }

        public class TfraBox
        {
            public FullBox mFullBox;
	        public uint mTrackID;
	        public uint mNumberOfEntries;
	        /// <summary>
	        /// mNumberOfEntries is stored next to the mEntries array rather than read from its
	        /// Length.
	        /// </summary>
	        public TfraEntry[] mEntries;
        }

        public class MoovListEntry
        {
            public eBoxType mType;
            public MvhdBox mMvhdBox;
            public TrakBox mTrakBox;
            public MvexBox mMvexBox;
            public IpmcBox mIpmcBox;
            public MfhdBox mMfhdBox;
            public TrafBox mTrafBox;
            public TfraBox mTfraBox;
            public MfroBox mMfroBox;
            public UdtaBox mUdtaBox;
        }

        public class MoovBox
        {
            public BoxHeader mBoxHeader;
            public LinkedList<MoovListEntry> mList;
            /// <summary>
            /// mTracks gives typed access to the traks, alongside the tagged entries in mList.
            /// </summary>
            public LinkedList<TrakBox> mTracks;
        }

        /// <summary>
        /// Declares no members.
        /// </summary>
        public class MfraListEntry
        {
        }

        public class MfraBox
        {
            public BoxHeader mBoxHeader;
            public LinkedList<TfraBox> mList;
        }

        public class MdatBox
        {
            public BoxHeader mBoxHeader;
            public byte[] mData;
            /// <summary>
            /// Buffer offset, length, capacity and file offset are all uint, so each ranges from 0
            /// to 4,294,967,295.
            /// </summary>
            public uint mDataOffset;
            public uint mDataLen;
            public uint mDataCapacity;
            public uint mDataOffsetInFile;
        }
        
        public class PitmBox
        {
            public FullBox mFullBox;
            public UInt16 mItemId;
        }

        public class IlocListEntryExtent
        {
            public UInt16[] mExtentOffset;
            public UInt16[] mExtentLenght;

            public IlocListEntryExtent()
            {
                // The constructor fixes capacity at eight extents, and mBaseOffset in
                // IlocListEntry at 64 elements. These arrays are not resized here.
                mExtentOffset = new UInt16[8];
                mExtentLenght = new UInt16[8];
            }
        }

        public class IlocListEntry
        {
            public UInt16 mItemId;
            public UInt16 mDataReferenceIndex;
            public UInt16[] mBaseOffset;
            public UInt16 mExtentCount;

            public IlocListEntry()
            {
                mBaseOffset = new UInt16[64];
            }
        } 

        public class IlocBox
        {
            public FullBox mFullBox;
            /// <summary>
            /// The byte widths of the offset, length and base offset fields in item entries; the
            /// format allows 0, 4 or 8.
            /// </summary>
            public byte mOffsetSize;
            public byte mLengthSize;
            public byte mBaseOffsetSize;
            public UInt16 mItemCount;
        }

        public class MetaBox
        {
            public FullBox mFullBox;
        }

        public class MfexEntry
        {
            public uint mTrackId;
            public uint mSyncTimeAdjustment;
        }

        public class MfexBox
        {
            public FullBox mFullBox;
	        public uint mMoofSequenceNumber;
            public UInt64 mStartTime;
	        public uint mNumberOfEntries;
            public MfexEntry[] mEntries;
        }

        public class BndwEntry
        {
            public uint mBitrateKbps;
            /// <summary>
            /// Byte-typed size fields in the Suva classes cap their strings at 255, while this uint
            /// size does not.
            /// </summary>
            public uint mVariantIdentifierSize; //NULL terminated
            public string mVariantIdentifier;
        }

        public class BndwBox
        {
            public FullBox mFullBox;
            public uint mBndwEntryCount;
            public BndwEntry[] mEntries;
        }

        public class SuvaParam
        {
            public byte KeySize;
            public string Key;
            public byte ValSize;
            public string Val;
        }

        public class SuvaEntry
        {
            public uint BitrateKbps;
            public uint VariantIdentifierSize; //NULL terminated
            public string VariantIdentifier;
            public byte VideoCodecSize; //NULL terminated
            public string VideoCodec;
            public UInt16 VideoWidth;
            public UInt16 VideoHeight;
            public byte AudioCodecSize; //NULL terminated
            public string AudioCodec;
            public uint AudioSampleRate;
            public byte AudioChannels;
            public byte EncodingFlags;
            public byte ParameterCount;
            public SuvaParam[] Parameters;
        }

        public class SuvaBox
        {
            public FullBox FullBox;
            public uint EntryCount;
            public SuvaEntry[] Entries;
        }

        /* Not an official box, only to get the media file raw size */
        public class MK_VinfBox
        {
            public BoxHeader mBoxHeader;
            public byte[] Ver;
            public uint Sz;
        }

        public class EofBox
        {
            public BoxHeader mBoxHeader;
            public string mNextFile;
        }

        public class FileBox
        {
            public BoxHeader mBoxHeader;
            public string mFileName; //NULL terminated
        }

        public class sElranexBox
        {
            /// <summary>
            /// There is no constructor, so every child field starts null. FileContainer creates one
            /// instance of this class.
            /// </summary>
            public BoxHeader mBoxHeader;
            public EofBox mEofBox;
	        public FileBox mFileBox;
	        public BndwBox mBndwBox;
	        public SuvaBox mSuvaBox;
	        public MfexBox mMfexBox;
            public MK_VinfBox mVinfBox;
        }

        public class MoofListEntry
        {
            public eBoxType mType;
            public MfhdBox mMfhdBox;
            public TrafBox mTrafBox;
        }

        public class MoofBox //Track fragment
        {
            public BoxHeader mBoxHeader;
            /// <summary>
            /// mCorrespondingMdatBox pairs this fragment with its media data. mTrackFragments is
            /// the only LinkedList of TrafBox here, so FragmentPlaybackCursor.mTrafNode can only
            /// point into it.
            /// </summary>
            public MfhdBox mMfhdBox;
            public LinkedList<TrafBox> mTrackFragments;
            public MdatBox mCorrespondingMdatBox;
            public MfexBox mExtensionBox;
        }

        public class FileContainerListEntry
        {
            public eBoxType mType;
            public FtypBox mFtypBox;
            public PdinBox mPdinBox;
            public MoovBox mMoovBox;
            public MoofBox mMoofBox;
            public MfraBox mMfraBox;
            public MdatBox mMdatBox;
            public FreeBox mFreeBox;
            public SkipBox mSkipBox;
            public MetaBox mMetaBox;
        }

        /* Fragment playback cursor class to be used while there are two or
         * more fragments in memory. It keeps the moof/mdat and the trak
         * playback state for each trak.
         */
        public class FragmentPlaybackCursor
        {
            /// <summary>
            /// The node fields can only belong to FileContainer.mMoofBoxes, MoofBox.mTrackFragments
            /// and TrafBox.mTrackFragmentRuns, the only lists of those element types. A
            /// LinkedListNode's Next and Previous become null once the node is removed from its
            /// list, so removing a moof the cursor still holds stops it from stepping onward.
            /// </summary>
            public TrakBox mTrakBox;             /* Current trak box for this playback cursor */
            public LinkedListNode<MoofBox> mLastMoofNode;
            public LinkedListNode<MoofBox> mMoofNode;      /* Current moof box for this playback cursor */
            public LinkedListNode<TrafBox> mTrafNode;      /* Current traf box for this cursor */
            public LinkedListNode<TrunBox> mTrunNode;      /* Current trun box for this cursor */
            public uint mSampleIndex;     /* Current sample index within the box */
            public uint mSampleOffset;    /* Current sample data offset within the box*/
            public uint mTimeScale;         /* Time scale, depends on handler type */
            public long mRefTime;          /* Used for adaptation set switching*/
            public long mPlayTime;          /* Play time of the sample, used for singlefile playback */
            public uint mReadTrafSamples; /* Number of samples read from current traf box */
            /// <summary>
            /// Defaults to false on a new cursor.
            /// </summary>
            public bool mNewFragment;
        }

        public class FileContainer
        {
            /// <summary>
            /// The constructor creates the three lists and mElranexBox, but mMoovBox and mMfraBox
            /// stay null until assigned, so readers must handle null.
            /// </summary>
            public MoovBox mMoovBox;
            public LinkedList<FileContainerListEntry> mBoxes;
            /// <summary>
            /// A uint, so offsets tracked here stop at 4,294,967,295 bytes.
            /// </summary>
            public uint mCurOffsetInFile;
            public LinkedList<MoofBox> mMoofBoxes;
            public LinkedList<MdatBox> mMdatBoxes;
            public sElranexBox mElranexBox;
            public MfraBox mMfraBox;

            public FileContainer()
            {
                mBoxes = new LinkedList<FileContainerListEntry>();
                mMoofBoxes = new LinkedList<MoofBox>();
                mMdatBoxes = new LinkedList<MdatBox>();
                mElranexBox = new sElranexBox();
            }
        }

    }
}
