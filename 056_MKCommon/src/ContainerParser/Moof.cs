/*
 * Parses the fragment boxes of a fragmented MP4 stream and plays their samples back through one
 * cursor per track. ParseMoofBox walks a moof box and fills its mfhd and traf children, including
 * per-sample tables whose missing fields take defaults from tfhd and then trex. It then rebases
 * each run's data offset so that it indexes the matching mdat payload. ParseElranexBox handles the
 * custom boxes (eof, file, mfex, bndw, suva, vinf), attaching mfex boxes to already parsed moofs
 * and reporting through mFileBoxFunc. The playback cursors, set up once and re-anchored as
 * fragments arrive, keep track of moof, traf, trun, sample index and byte offset. Samples are read
 * by interleaving tracks, with all tracks crossing into a new fragment together.
 */
using ElvaZo;
using MKCommon;

namespace ContainerParser
{
    /// <summary>
    /// Static helpers that share no state beyond the ContainerParser and FileContainer objects
    /// passed in, apart from the two version limits below.
    /// </summary>
    public class Moof
    {
        /// <summary>
        /// Parses the children of one moof box, starting at offset, whose payload is aDataLen
        /// bytes, and returns the number of bytes consumed. aMoovBox supplies the trex defaults for
        /// each traf, and aMoofBox.mMfhdBox must already exist because only its fields are written.
        /// </summary>
        public static uint ParseMoofBox(ContainerParser.MoofBox aMoofBox,
                                        byte[] aData,
                                        uint offset,
                                        uint aDataLen,
                                        ContainerParser.MoovBox aMoovBox)
        {

            uint sz = 0;
            ContainerParser.BoxHeader tempHeader = new ContainerParser.BoxHeader();
            ContainerParser.TrafBox trafBox = null;

            // Every length check below is measured from this start, so offset stays absolute in
            // aData while (offset - initOffset) is the amount consumed so far.
            uint initOffset = offset;


            // A fresh list is made on each call, so parsing the same MoofBox again discards its
            // previous track fragments.
            aMoofBox.mTrackFragments = new System.Collections.Generic.LinkedList<ContainerParser.TrafBox>();

            while ((offset - initOffset) < aDataLen)
            {

                // A header parse that returns 0 ends the walk early, and the bytes consumed up to
                // that point are returned without rebasing any run offsets.
                if (0 == (sz = Box.ParseBoxHeader(tempHeader, aData, offset, aDataLen - (offset - initOffset))))
                {
                    return offset - initOffset;
                }

                // sz is the header length, so from here offset points at the child's payload and
                // each child parser gets mSize - sz bytes.
                offset += sz;

                if (Constants.MFHDBOX == tempHeader.mType)
                {
                    aMoofBox.mMfhdBox.mFullBox.mBoxHeader = tempHeader;
                    offset += Moof.ParseMfhdBox(aMoofBox.mMfhdBox, aData, offset, tempHeader.mSize - sz);
                }
                else if (Constants.TRAFBOX == tempHeader.mType)
                {
                    // ParseTfhdBox writes into trafBox.mTfhdBox.mFullBox, and ParseTrunBox later
                    // reads the tfhd defaults, so both objects must exist before ParseTrafBox
                    // runs.
                    trafBox = new ContainerParser.TrafBox();
                    trafBox.mTfhdBox = new ContainerParser.TfhdBox();
                    trafBox.mTfhdBox.mFullBox = new ContainerParser.FullBox();
                    trafBox.mBoxHeader = tempHeader;
                    // Each traf is appended in file order, and the playback cursors later search
                    // this list by track ID.
                    offset += Moof.ParseTrafBox(trafBox, aData, offset, tempHeader.mSize - sz, aMoovBox);

                    aMoofBox.mTrackFragments.AddLast(trafBox);
                }
                else
                {
                    // Children other than mfhd and traf are stepped over by their full size
                    // without being read.
                    offset += tempHeader.mSize - sz;
                }

            }

            // Runs at once after all trafs are in the list, because FixTrunOffsets walks the whole
            // list and rebases every run only once.
            FixTrunOffsets(aMoofBox);

            MKType.MK_ASSERT(offset == aDataLen);

            // Returns the payload bytes consumed, which callers add to their own offset.
            return offset - initOffset;

        }

        public static void FreeMoofBox(ContainerParser.MoofBox aMoofBox)
        {
        }

        /// <summary>
        /// Reads an mfhd full box followed by a 32-bit big-endian sequence number, then returns the
        /// bytes consumed. MK_ContainerParser_GetMoofBox later matches mfex boxes to moofs through
        /// this number.
        /// </summary>
        public static uint ParseMfhdBox(ContainerParser.MfhdBox aMfhdBox, byte[] aData, uint aOffset, uint aDataLen)
        {

            uint offset = aOffset;

            offset += Box.ParseFullBox(aMfhdBox.mFullBox, aData, aOffset);

            aMfhdBox.mSequenceNumber = Endian.MK_LdB_U32(aData, offset); offset += 4;

            // offset is turned from an absolute position into a length here, so the assert and the
            // return compare against aDataLen.
            offset -= aOffset;

            ElvaZo.MKType.MK_ASSERT(offset == aDataLen);

            return offset;

        }

        /// <summary>
        /// Parses the children of a traf box, returning bytes consumed. tfhd fills
        /// aTrafBox.mTfhdBox, each trun becomes a TrunBox appended to mTrackFragmentRuns, and the
        /// run durations are summed into aTrafBox.mCalculatedDuration, which
        /// MK_ContainerParser_GetMoofBoxDuration reads.
        /// </summary>
        public static uint ParseTrafBox(ContainerParser.TrafBox aTrafBox,
                                        byte[] aData,
                                        uint aOffset,
                                        uint aDataLen,
                                        ContainerParser.MoovBox aMoovBox)
        {
            uint offset = aOffset;
            uint sz = 0;
            ContainerParser.TrafListEntry trafListEntry = null;
            ContainerParser.BoxHeader tempBoxHeader = new ContainerParser.BoxHeader();
            ContainerParser.TrunBox tempTrunBox = null;

            // Both lists are recreated, so a traf always ends up with empty (not null) run and
            // entry lists even when no children are found.
            aTrafBox.mList = new System.Collections.Generic.LinkedList<ContainerParser.TrafListEntry>();
            aTrafBox.mTrackFragmentRuns = new System.Collections.Generic.LinkedList<ContainerParser.TrunBox>();

            while ((offset - aOffset) < aDataLen)
            {

                sz = Box.ParseBoxHeader(tempBoxHeader, aData, offset, aDataLen - (offset - aOffset));
                offset += sz;

                if (Constants.TFHDBOX == tempBoxHeader.mType)
                {
                    aTrafBox.mTfhdBox.mFullBox.mBoxHeader = tempBoxHeader;
                    // tfhd must come before any trun in the traf: each run takes its default
                    // duration, size and flags from aTrafBox.mTfhdBox as it stands at that moment.
                    offset += Moof.ParseTfhdBox(aTrafBox.mTfhdBox, aData, offset, tempBoxHeader.mSize - sz, aMoovBox);
                }
                else if (Constants.TRUNBOX == tempBoxHeader.mType)
                {
                    tempTrunBox = new ContainerParser.TrunBox();
                    tempTrunBox.mFullBox = new ContainerParser.FullBox();
                    tempTrunBox.mFullBox.mBoxHeader = tempBoxHeader;

                    // The run gets the traf's tfhd so samples with no per-sample duration, size or
                    // flags take its defaults.
                    offset += Moof.ParseTrunBox(tempTrunBox, aData, offset, tempBoxHeader.mSize - sz, aTrafBox.mTfhdBox);

                    aTrafBox.mTrackFragmentRuns.AddLast(tempTrunBox);
                    // Accumulated per run, so mCalculatedDuration ends up as the sum of all sample
                    // durations in this traf, in the track's media time units.
                    aTrafBox.mCalculatedDuration += tempTrunBox.mCalculatedDuration;
                }
                else
                {

                    // sdtp, sbgp and subs are parsed through the Box helpers into a TrafListEntry
                    // tagged with the matching eBoxType.
                    trafListEntry = new ContainerParser.TrafListEntry();

                    if (Constants.SDTPBOX == tempBoxHeader.mType)
                    {
                        trafListEntry.mType = ContainerParser.eBoxType.kSdtp;
                        trafListEntry.mSdtpBox.mFullBox.mBoxHeader = tempBoxHeader;
                        offset += Box.ParseSdtpBox(trafListEntry.mSdtpBox, aData, offset, tempBoxHeader.mSize - sz);
                    }
                    else if (Constants.SBGPBOX == tempBoxHeader.mType)
                    {
                        trafListEntry.mType = ContainerParser.eBoxType.kSbgp;
                        trafListEntry.mSbgpBox.mFullBox.mBoxHeader = tempBoxHeader;
                        offset += Box.ParseSbgpBox(trafListEntry.mSbgpBox, aData, offset, tempBoxHeader.mSize - sz);
                    }
                    else if (Constants.SUBSBOX == tempBoxHeader.mType)
                    {
                        trafListEntry.mType = ContainerParser.eBoxType.kSubs;
                        trafListEntry.mSubsBox.mFullBox.mBoxHeader = tempBoxHeader;
                        offset += Box.ParseSubsBox(trafListEntry.mSubsBox, aData, offset, tempBoxHeader.mSize - sz);
                    }
                    else
                    {
                        trafListEntry = null;
                        // Any other child is skipped by its full size, and the entry object is
                        // dropped.
                        offset += tempBoxHeader.mSize - sz;
                    }

                }
            }

            // As in ParseMfhdBox, offset becomes the byte count consumed relative to aOffset.
            offset -= aOffset;

            ElvaZo.MKType.MK_ASSERT(offset == aDataLen);

            return offset;

        }

        void FreeTrafBox(ContainerParser.TrafBox aTrafBox)
        {
        }

        /// <summary>
        /// Parses a tfhd box. After the full-box header and the 32-bit track ID, each optional
        /// field is present only if its flag bit is set and is read in the fixed order base data
        /// offset, sample description index, duration, size, flags. Every field absent from the box
        /// falls back to the trex box for the same track in aMoovBox, if one exists.
        /// </summary>
        public static uint ParseTfhdBox(ContainerParser.TfhdBox aTfhdBox,
                                        byte[] aData,
                                        uint aOffset,
                                        uint aDataLen,
                                        ContainerParser.MoovBox aMoovBox)
        {

            uint offset = aOffset;
            ContainerParser.TrexBox trexBox;

            // The full box supplies mFlags, which decides which of the following fields exist and
            // therefore how many bytes are read.
            offset += Box.ParseFullBox(aTfhdBox.mFullBox, aData, aOffset);

            aTfhdBox.mTrackID = Endian.MK_LdB_U32(aData, offset); offset += 4;

            // Looked up once before the optional fields. A null result (no moov, no mvex or no
            // matching trex) leaves absent fields at their current values.
            trexBox = Moof.GetTrexBox(aMoovBox, aTfhdBox.mTrackID);


            if (0 != (aTfhdBox.mFullBox.mFlags & Constants.BASE_DATA_OFFSET_PRESENT))
            {
                // The base data offset is the only 64-bit field. Its presence also stops
                // FixTrunOffsets from rebasing this traf's runs.
                aTfhdBox.mBaseDataOffset = Endian.MK_LdB_U64(aData, offset); offset += 8;
            }
            if (0 != (aTfhdBox.mFullBox.mFlags & Constants.SAMPLE_DESCRIPTION_INDEX_PRESENT))
            {
                // Each present field moves offset by 4, so with only the duration and size flags
                // set the box payload after the header is 4 + 4 + 4 = 12 bytes.
                aTfhdBox.mSampleDescriptionIndex = Endian.MK_LdB_U32(aData, offset); offset += 4;
            }
            else if (null != trexBox)
            {
                aTfhdBox.mSampleDescriptionIndex = trexBox.mDefaultSampleDescriptionIndex;
            }
            if (0 != (aTfhdBox.mFullBox.mFlags & Constants.DEFAULT_SAMPLE_DURATION_PRESENT))
            {
                aTfhdBox.mDefaultSampleDuration = Endian.MK_LdB_U32(aData, offset); offset += 4;
            }
            else if (null != trexBox)
            {
                aTfhdBox.mDefaultSampleDuration = trexBox.mDefaultSampleDuration;
            }
            if (0 != (aTfhdBox.mFullBox.mFlags & Constants.DEFAULT_SAMPLE_SIZE_PRESENT))
            {
                aTfhdBox.mDefaultSampleSize = Endian.MK_LdB_U32(aData, offset); offset += 4;
            }
            else if (null != trexBox)
            {
                aTfhdBox.mDefaultSampleSize = trexBox.mDefaultSampleSize;
            }
            if (0 != (aTfhdBox.mFullBox.mFlags & Constants.DEFAULT_SAMPLE_FLAGS_PRESENT))
            {
                aTfhdBox.mDefaultSampleFlags = Endian.MK_LdB_U32(aData, offset); offset += 4;
            }
            else if (null != trexBox)
            {
                aTfhdBox.mDefaultSampleFlags = trexBox.mDefaultSampleFlags;
            }

            // Converted to bytes consumed so that it can be checked against aDataLen and returned.
            offset -= aOffset;

            ElvaZo.MKType.MK_ASSERT(offset == aDataLen);

            return offset;

        }

        /// <summary>
        /// Parses a trun box into mSampleCount TrunSampleEntry objects. For every sample, duration,
        /// size, flags and composition offset are read only when the run's flag bit for that field
        /// is set; otherwise duration, size and flags come from aTfhdBox. The durations are summed
        /// into mCalculatedDuration.
        /// </summary>
        public static uint ParseTrunBox(ContainerParser.TrunBox aTrunBox,
                                        byte[] aData,
                                        uint aOffset,
                                        uint aDataLen,
                                        ContainerParser.TfhdBox aTfhdBox)
        {

            uint offset = aOffset;
            uint i = 0;


            ContainerParser.TrunSampleEntry tempEntry = null;

            offset += Box.ParseFullBox(aTrunBox.mFullBox, aData, aOffset);
            // The optional data offset and first-sample flags come right after the count and
            // before the sample table, in this order, so the order of these reads must not change.
            aTrunBox.mSampleCount = Endian.MK_LdB_U32(aData, offset); offset += 4;
            if (0 != (aTrunBox.mFullBox.mFlags & Constants.DATA_OFFSET_PRESENT))
            {
                aTrunBox.mDataOffset = Endian.MK_LdB_U32(aData, offset); offset += 4;
            }
            if (0 != (aTrunBox.mFullBox.mFlags & Constants.FIRST_SAMPLE_FLAGS_PRESENT))
            {
                aTrunBox.mFirstSampleFlags = Endian.MK_LdB_U32(aData, offset); offset += 4;
            }

            // With a zero count mSamples is never allocated, and playback code skips such runs by
            // checking mSampleCount before indexing.
            if (0 < aTrunBox.mSampleCount)
            {

                aTrunBox.mSamples = new ContainerParser.TrunSampleEntry[aTrunBox.mSampleCount];
                for (i = 0; i < aTrunBox.mSampleCount; ++i)
                {

                    tempEntry = new ContainerParser.TrunSampleEntry();
                    aTrunBox.mSamples[i] = tempEntry;

                    // The per-sample record is laid out duration, size, flags, composition offset,
                    // and each present field takes 4 bytes. With duration and size flagged, 10
                    // samples read 80 bytes.
                    if (0 != (aTrunBox.mFullBox.mFlags & Constants.SAMPLE_DURATION_PRESENT))
                    {
                        tempEntry.mDuration = Endian.MK_LdB_U32(aData, offset); offset += 4;
                    }
                    else if (null != aTfhdBox)
                    {
                        tempEntry.mDuration = aTfhdBox.mDefaultSampleDuration;
                    }

                    if (0 != (aTrunBox.mFullBox.mFlags & Constants.SAMPLE_SIZE_PRESENT))
                    {
                        tempEntry.mSize = Endian.MK_LdB_U32(aData, offset); offset += 4;
                    }
                    else if (null != aTfhdBox)
                    {
                        tempEntry.mSize = aTfhdBox.mDefaultSampleSize;
                    }

                    if (0 != (aTrunBox.mFullBox.mFlags & Constants.SAMPLE_FLAGS_PRESENT))
                    {
                        // Flags follow a precedence: a per-sample value wins, then the run's
                        // first-sample flags for sample 0 only, then the tfhd default.
                        tempEntry.mFlags = Endian.MK_LdB_U32(aData, offset); offset += 4;
                    }
                    else if (0 == i && 0 != (aTrunBox.mFullBox.mFlags & Constants.FIRST_SAMPLE_FLAGS_PRESENT))
                    {
                        tempEntry.mFlags = aTrunBox.mFirstSampleFlags;
                    }
                    else if (null != aTfhdBox)
                    {
                        tempEntry.mFlags = aTfhdBox.mDefaultSampleFlags;
                    }

                    if (0 != (aTrunBox.mFullBox.mFlags & Constants.SAMPLE_COMPOSITION_TIME_OFFSET_PRESENT))
                    {
                        // The composition time offset has no default; when absent it keeps
                        // whatever value a new TrunSampleEntry starts with.
                        tempEntry.mCompositionTimeOffset = Endian.MK_LdB_U32(aData, offset); offset += 4;
                    }

                    // Example: three samples with no per-sample duration and a tfhd default of
                    // 1024 give mCalculatedDuration = 3072.
                    aTrunBox.mCalculatedDuration += tempEntry.mDuration;
                }
            }

            offset -= aOffset;

            // assert the lenght of the box is what we expect...
            ElvaZo.MKType.MK_ASSERT(offset == aDataLen);

            return offset;

        }

        void FreeTrunBox(ContainerParser.TrunBox aTrunBox)
        {
        }

        /// <summary>
        /// Rebases trun data offsets for trafs whose tfhd has no base data offset, so that each
        /// offset indexes the mdat payload. GetSampleFromPlaybackCursor copies sample bytes from
        /// mCorrespondingMdatBox.mData starting at this value.
        /// </summary>
        public static void FixTrunOffsets(ContainerParser.MoofBox aMoofBox)
        {

            ContainerParser.TrafBox traf = null;
            ContainerParser.TrunBox trun = null;

            System.Collections.Generic.LinkedListNode<ContainerParser.TrafBox> trafIt = aMoofBox.mTrackFragments.First;
            System.Collections.Generic.LinkedListNode<ContainerParser.TrunBox> trunIt;


            while (null != trafIt)
            {
                traf = trafIt.Value;
                // Trafs that carry an explicit base data offset keep their run offsets unchanged.
                if (0 == (traf.mTfhdBox.mFullBox.mFlags & Constants.BASE_DATA_OFFSET_PRESENT))
                {
                    trunIt = traf.mTrackFragmentRuns.First;
                    while (null != trunIt)
                    {
                        trun = trunIt.Value;
                        // mBoxHeader.mSize comes from the MoofBox itself, which ParseMoofBox never
                        // assigns, so it must be set before parsing. Example: a 500-byte moof and
                        // a run offset of 508 give 0, the first byte of the mdat data. The
                        // subtraction is unsigned, so an offset smaller than size + 8 wraps
                        // around.
                        trun.mDataOffset -= aMoofBox.mBoxHeader.mSize + 8;
                        trunIt = trunIt.Next;
                    }
                }
                trafIt = trafIt.Next;
            }

        }

        /// <summary>
        /// Highest full-box versions accepted by ParseBndwBox and ParseSuvaBox. Boxes with a
        /// greater version are skipped whole.
        /// </summary>
        static uint MK_SUPPORTED_BNDW_VERSION = 0;
        static int MK_SUPPORTED_SUVA_VERSION = 0;

        /// <summary>
        /// Builds one FragmentPlaybackCursor per trak in the moov and points each one at the first
        /// sample of its track in the first moof. Returns MK_E_NOENT when there is no moov or no
        /// moof. mNumberOfPlaybackCursors counts only the cursors for which a trak box was found.
        /// </summary>
        public static int MK_ContainerParser_SetupFragmentedPlayback(ContainerParser aCP)
        {
            int result = MKResult.MK_S_OK;
            uint index = 0;
            uint numMoov = 0;

            ContainerParser.MoofBox tempMoof = null;
            ContainerParser.TrafBox tempTrafBox = null;
            ContainerParser.TrakBox tempTrakBox = null;
            ContainerParser.MdiaBox tempMdiaBox = null;
            ContainerParser.TrunBox tempTrunBox = null;

            System.Collections.Generic.LinkedListNode<ContainerParser.MoofBox> firstMoof = null;
            System.Collections.Generic.LinkedListNode<ContainerParser.TrafBox> trafNode = null;

            // Any previous cursor array is dropped, and the count restarts at 0 so it can be
            // rebuilt below.
            aCP.mNumberOfPlaybackCursors = 0;

            if (aCP.mPlaybackCursors != null)
            {
                aCP.mPlaybackCursors = null;
            }

            if (aCP.mFileContainer.mMoovBox != null)
            {

                numMoov = (uint)aCP.mFileContainer.mMoovBox.mTracks.Count;

                // The array is sized and filled before any moof check, so on the MK_E_NOENT
                // returns below it holds blank cursors while the count stays 0.
                aCP.mPlaybackCursors = new ContainerParser.FragmentPlaybackCursor[numMoov];
                for (int i = 0; i < numMoov; i++)
                {
                    aCP.mPlaybackCursors[i] = new ContainerParser.FragmentPlaybackCursor();
                }

                firstMoof = aCP.mFileContainer.mMoofBoxes.First;
                if (null == firstMoof)
                {
                    // With no fragments parsed yet, setup fails, and it must be run again once a
                    // moof is present.
                    return MKResult.MK_E_NOENT;
                }

                tempMoof = firstMoof.Value;
                if (null == tempMoof)
                {
                    return MKResult.MK_E_NOENT;
                }


                for (index = 0; index < numMoov; ++index)
                {
                    aCP.mPlaybackCursors[index].mReadTrafSamples = 0;

                    // Cursor index i corresponds to the trak at index i in the moov, and its track
                    // ID is what ties it to trafs in each fragment.
                    tempTrakBox = Moov.GetTrakBoxFromIndex(aCP.mFileContainer.mMoovBox, index);

                    if (null != tempTrakBox)
                    {

                        aCP.mPlaybackCursors[index].mTrakBox = tempTrakBox;
                        aCP.mPlaybackCursors[index].mMoofNode = firstMoof;
                        // Every cursor starts flagged as entering a new fragment, so the first
                        // sample read sets reference times from the first moof's mfex box.
                        aCP.mPlaybackCursors[index].mNewFragment = ElvaZo.MKResult.MK_TRUE;
                        trafNode = tempMoof.mTrackFragments.First;

                        while (null != trafNode)
                        {
                            tempTrafBox = trafNode.Value;

                            // The first traf whose tfhd track ID equals the trak's tkhd track ID
                            // becomes the cursor's traf.
                            if (tempTrafBox.mTfhdBox.mTrackID == tempTrakBox.mTkhdBox.mTrackId)
                            {
                                aCP.mPlaybackCursors[index].mTrafNode = trafNode;
                                break;
                            }
                            trafNode = trafNode.Next;
                        }

                        // A track with no traf in the first moof keeps a null mTrunNode, so
                        // GetSampleFromPlaybackCursor returns null for it until the cursor is
                        // moved.
                        if (null != aCP.mPlaybackCursors[index].mTrafNode && 0 < tempTrafBox.mTrackFragmentRuns.Count)
                        {
                            aCP.mPlaybackCursors[index].mTrunNode = tempTrafBox.mTrackFragmentRuns.First;
                            tempTrunBox = aCP.mPlaybackCursors[index].mTrunNode.Value;

                            // Check if there are samples in the trun
                            while (null != tempTrunBox && 0 == tempTrunBox.mSampleCount)
                            {
                                // Empty runs are skipped, but the walk stops on the last run even
                                // when that run is also empty.
                                if (null == aCP.mPlaybackCursors[index].mTrunNode.Next)
                                {
                                    break;
                                }
                                aCP.mPlaybackCursors[index].mTrunNode = aCP.mPlaybackCursors[index].mTrunNode.Next;
                                tempTrunBox = aCP.mPlaybackCursors[index].mTrunNode.Value;
                            }

                            // The run's rebased data offset is where this track's first sample
                            // starts in the mdat payload.
                            aCP.mPlaybackCursors[index].mSampleOffset = tempTrunBox.mDataOffset;
                        }

                        tempMdiaBox = Trak.GetMdiaBox(aCP.mPlaybackCursors[index].mTrakBox);

                        // The cursor's time scale comes from the trak's mdhd and is the unit for
                        // its play and reference times.
                        aCP.mPlaybackCursors[index].mTimeScale = tempMdiaBox.mMdhdBox.mTimeScale;
                        aCP.mNumberOfPlaybackCursors += 1;
                    }
                }
            }
            else
            {
                result = MKResult.MK_E_NOENT;
            }

            return result;

        }

        /**
	 * @param *aCursor an intialized FragmentPlaybackCursor
	 * @param ** aList is a pointer to a pointer to the head of the Moof list
	 * @return MK_S_OK if all is ok, MK_FAIL otherwise
	 */
        public static int MK_ContainerParser_UpdatePlaybackCursor(ContainerParser.FragmentPlaybackCursor aCursor,
                                                                    System.Collections.Generic.LinkedListNode<ContainerParser.MoofBox> aMoofNode)
        {

            // Re-anchors one cursor on aMoofNode. It acts only on a cursor that has neither a
            // current nor a last moof node; otherwise it returns MK_S_COND and leaves the cursor
            // where it is, apart from clearing mReadTrafSamples.
            ContainerParser.MoofBox moofbox = null;
            System.Collections.Generic.LinkedListNode<ContainerParser.TrafBox> trafNode = null;
            ContainerParser.TrafBox tempTraf = null;
            ContainerParser.TrunBox tempTrunBox = null;
            ContainerParser.MdiaBox mediaBox;

            MKType.MK_ASSERT(null != aCursor);

            // mReadTrafSamples is cleared even on the MK_S_COND path.
            aCursor.mReadTrafSamples = 0;

            if (null != aCursor.mLastMoofNode || null != aCursor.mMoofNode)
            {
                return MKResult.MK_S_COND;
            }

            mediaBox = Trak.GetMdiaBox(aCursor.mTrakBox);

            // The reset also sets mTimeScale to 0 and mNewFragment to true, so the time scale is
            // restored right after it.
            MK_ContainerParser_ResetPlaybackCursor(aCursor);
            aCursor.mTimeScale = mediaBox.mMdhdBox.mTimeScale;
            aCursor.mMoofNode = aMoofNode;

            moofbox = aMoofNode.Value;

            trafNode = moofbox.mTrackFragments.First;
            while (null != trafNode)
            {
                tempTraf = trafNode.Value;

                // Same track matching as in setup. If no traf matches, mTrafNode stays null from
                // the reset and no run is chosen.
                if (tempTraf.mTfhdBox.mTrackID == aCursor.mTrakBox.mTkhdBox.mTrackId)
                {
                    aCursor.mTrafNode = trafNode;
                    break;
                }
                trafNode = trafNode.Next;
            }

            if (null != aCursor.mTrafNode && 0 < tempTraf.mTrackFragmentRuns.Count)
            {
                aCursor.mTrunNode = tempTraf.mTrackFragmentRuns.First;
                tempTrunBox = aCursor.mTrunNode.Value;

                // Check if there are samples in the trun
                while (null != tempTrunBox && 0 == tempTrunBox.mSampleCount)
                {
                    Log.MK_LOGDBG("'trun' is empty, go to next one");
                    aCursor.mTrunNode = aCursor.mTrunNode.Next;
                    if (null == aCursor.mTrunNode)
                    {
                        break;
                    }
                    tempTrunBox = aCursor.mTrunNode.Value;
                }

                aCursor.mSampleOffset = tempTrunBox.mDataOffset;

            }

            return MKResult.MK_S_OK;
        }

        /**
	 * @param * aCP an initialized ContainerParser	 
	 * @return MK_S_OK or MK_FAIL
	 */
        public static int MK_ContainerParser_UpdatePlaybackCursors(ContainerParser aCP)
        {
            int result = MKResult.MK_S_OK;
            uint tempIndex = 0;
            System.Collections.Generic.LinkedListNode<ContainerParser.MoofBox> lastMoof = null;

            // Only the newest fragment in the container is offered to each cursor.
            lastMoof = aCP.mFileContainer.mMoofBoxes.Last;

            for (tempIndex = 0; tempIndex < aCP.mNumberOfPlaybackCursors; tempIndex++)
            {

                // Stops at the first cursor whose update MK_FAIL reports as failed and returns
                // that result. Cursors after it are not updated.
                if (MKResult.MK_FAIL(result = MK_ContainerParser_UpdatePlaybackCursor(aCP.mPlaybackCursors[tempIndex], lastMoof)))
                {
                    Log.MK_LOGERR("MK_ContainerParser_UpdatePlaybackCursor failed with result {0:x} for index {1}", result, tempIndex);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Advances a cursor by one sample. When the current run is used up, it searches forward
        /// for the next non-empty run of the cursor's track: first in later runs of the current
        /// traf, then in later trafs, then in following moofs. Passing into another moof records
        /// mLastMoofNode and sets mNewFragment.
        /// </summary>
        public static void MK_ContainerParser_StepPlaybackCursorToNextSample(ContainerParser aCP, ContainerParser.FragmentPlaybackCursor aPlaybackCursor)
        {
            ContainerParser.TrunBox tempTrunBox = null;
            ContainerParser.TrafBox tempTrafBox;
            ContainerParser.MoofBox tempMoofBox;

            tempMoofBox = aPlaybackCursor.mMoofNode.Value;
            tempTrunBox = aPlaybackCursor.mTrunNode.Value;
            // mSampleIndex indexes the current run's mSamples, and mReadTrafSamples counts samples
            // taken since the cursor entered its current fragment.
            aPlaybackCursor.mSampleIndex += 1;
            aPlaybackCursor.mReadTrafSamples += 1;

            // While samples remain in the run nothing else changes. The byte offset was already
            // advanced by the caller.
            if (aPlaybackCursor.mSampleIndex >= tempTrunBox.mSampleCount)
            {
                //moove to next trun
                while (null != aPlaybackCursor.mMoofNode)
                {
                    tempMoofBox = aPlaybackCursor.mMoofNode.Value;
                    if (null == aPlaybackCursor.mTrafNode)
                    {
                        // A null traf node means a new moof was just entered, so the search starts
                        // at its first traf.
                        aPlaybackCursor.mTrafNode = tempMoofBox.mTrackFragments.First;
                    }
                    while (null != aPlaybackCursor.mTrafNode)
                    {
                        tempTrafBox = aPlaybackCursor.mTrafNode.Value;

                        if (tempTrafBox.mTfhdBox.mTrackID == aPlaybackCursor.mTrakBox.mTkhdBox.mTrackId)
                        {
                            if (null == aPlaybackCursor.mTrunNode)
                            {
                                // On entering a new moof the previous search has left mTrunNode
                                // null, so the first run of the matching traf is taken; otherwise
                                // the search continues after the current run.
                                aPlaybackCursor.mTrunNode = tempTrafBox.mTrackFragmentRuns.First;
                            }
                            else
                            {
                                aPlaybackCursor.mTrunNode = aPlaybackCursor.mTrunNode.Next;
                            }

                            tempTrunBox = null;

                            while (null != aPlaybackCursor.mTrunNode)
                            {

                                tempTrunBox = aPlaybackCursor.mTrunNode.Value;

                                if (0 < tempTrunBox.mSampleCount)
                                {
                                    break;
                                }

                                tempTrunBox = null;

                                aPlaybackCursor.mTrunNode = aPlaybackCursor.mTrunNode.Next;

                            }

                            // A run with at least one sample was found: the offset jumps to its
                            // data offset, which need not follow on from the previous run's bytes.
                            if (null != tempTrunBox)
                            {
                                aPlaybackCursor.mSampleOffset = tempTrunBox.mDataOffset;
                                aPlaybackCursor.mSampleIndex = 0;
                                return;
                            }
                        }
                        // The traf list is walked all the way to the end, so the inner loop always
                        // leaves mTrafNode null before the cursor moves on to another moof.
                        aPlaybackCursor.mTrafNode = aPlaybackCursor.mTrafNode.Next;
                    }
                    if (null != aPlaybackCursor.mMoofNode)
                    {
                        // mLastMoofNode keeps the fragment being left, so
                        // GetSampleFromPlaybackCursor can later resume from its Next once more
                        // moofs are appended.
                        aPlaybackCursor.mLastMoofNode = aPlaybackCursor.mMoofNode;
                    }
                    aPlaybackCursor.mMoofNode = aPlaybackCursor.mLastMoofNode.Next;
                    aPlaybackCursor.mNewFragment = ElvaZo.MKResult.MK_TRUE;
                    if (null == aPlaybackCursor.mMoofNode)
                    {
                        // With no further moof, the cursor parks with null moof, traf and run
                        // nodes and a set mLastMoofNode, and the outer loop ends.
                        aPlaybackCursor.mTrunNode = null;
                        aPlaybackCursor.mTrafNode = null;
                    }
                    else
                    {

                        // A following moof exists, so the fragment sample count restarts and the
                        // outer loop searches that moof.
                        aPlaybackCursor.mReadTrafSamples = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cursor's current sample as an MK_Sample holding a copy of its bytes, times
        /// and sync flag, then advances the cursor. It returns null, without advancing, when the
        /// cursor has no sample, when the fragment lacks an mfex box while all tracks are entering
        /// it, or when the mdat does not hold the sample's bytes.
        /// </summary>
        public static MK_Sample MK_ContainerParser_GetSampleFromPlaybackCursor(ContainerParser aCP, ContainerParser.FragmentPlaybackCursor aPlaybackCursor)
        {
            ContainerParser.TrunSampleEntry tempEntry = null;
            ContainerParser.TrunBox tempTrunBox = null;
            ContainerParser.MoofBox tempMoofBox = null;
            ContainerParser.TrafBox tempTrafBox = null;
            MK_Sample tempSample = null;

            // A cursor parked past the end of the list resumes here once a new moof has been
            // appended after mLastMoofNode, and selects that moof's first non-empty run for its
            // track.
            if (null == aPlaybackCursor.mMoofNode && null != aPlaybackCursor.mLastMoofNode)
            {

                aPlaybackCursor.mMoofNode = aPlaybackCursor.mLastMoofNode.Next;
                if (null != aPlaybackCursor.mMoofNode)
                {
                    aPlaybackCursor.mTrunNode = null;
                    aPlaybackCursor.mTrafNode = null;
                    tempMoofBox = aPlaybackCursor.mMoofNode.Value;
                    // This search resets the traf and run nodes and mirrors the one in
                    // StepPlaybackCursorToNextSample.
                    aPlaybackCursor.mTrafNode = tempMoofBox.mTrackFragments.First;

                    while (null != aPlaybackCursor.mTrafNode)
                    {
                        tempTrafBox = aPlaybackCursor.mTrafNode.Value;

                        if (tempTrafBox.mTfhdBox.mTrackID == aPlaybackCursor.mTrakBox.mTkhdBox.mTrackId)
                        {
                            break;
                        }

                        aPlaybackCursor.mTrafNode = aPlaybackCursor.mTrafNode.Next;
                    }

                    // tempTrafBox is the last traf looked at; when no traf matched, mTrafNode is
                    // null and this block is skipped.
                    if (null != aPlaybackCursor.mTrafNode && null != tempTrafBox)
                    {
                        aPlaybackCursor.mTrunNode = tempTrafBox.mTrackFragmentRuns.First;

                        while (null != aPlaybackCursor.mTrunNode)
                        {
                            tempTrunBox = aPlaybackCursor.mTrunNode.Value;

                            if (0 < tempTrunBox.mSampleCount)
                            {
                                break;
                            }

                            tempTrunBox = null;

                            aPlaybackCursor.mTrunNode = aPlaybackCursor.mTrunNode.Next;

                        }

                        if (null != tempTrunBox)
                        {
                            aPlaybackCursor.mSampleOffset = tempTrunBox.mDataOffset;
                            aPlaybackCursor.mSampleIndex = 0;
                        }
                    }
                }
            }

            if (null == aPlaybackCursor || null == aPlaybackCursor.mMoofNode || null == aPlaybackCursor.mTrunNode)
            {
                return null;
            }


            tempMoofBox = aPlaybackCursor.mMoofNode.Value;
            tempTrunBox = aPlaybackCursor.mTrunNode.Value;
            // fragChanged stays true only if every non-null cursor has mNewFragment set, meaning
            // all tracks have reached the new fragment.
            bool fragChanged = true;

            for (uint i = 0; i < aCP.mNumberOfPlaybackCursors; i++)
            {
                ContainerParser.FragmentPlaybackCursor tempCursor = aCP.mPlaybackCursors[i];

                if (tempCursor != null)
                {

                    if (!tempCursor.mNewFragment)
                    {
                        fragChanged = false;
                        break;
                    }
                }
            }

            // New fragment for all tracks, update fragment reference times
            if (fragChanged)
            {
                ContainerParser.MvhdBox tempMvhdBox = null;
                // Crossing into a fragment together requires the moof's mfex box: its start time
                // becomes the new base for every cursor's play and reference time.
                if (tempMoofBox.mExtensionBox != null)
                {
                    if (null != (tempMvhdBox = Moov.GetMvhdBox(aCP.mFileContainer.mMoovBox)))
                    {
                        for (uint i = 0; i < aCP.mNumberOfPlaybackCursors; i++)
                        {
                            // The mfex start time is given in the movie time scale from mvhd and
                            // is rescaled to each cursor's media time scale before being stored.
                            long referenceTime = MK_FracS64.MK_FracS64_Scale(new MK_FracS64((long)tempMoofBox.mExtensionBox.mStartTime, tempMvhdBox.mTimeScale), aCP.mPlaybackCursors[i].mTimeScale, false).Num;
                            aCP.mPlaybackCursors[i].mPlayTime = referenceTime;
                            aCP.mPlaybackCursors[i].mRefTime = referenceTime;
                            Log.MK_LOGDBG("Updating ref time for cursor {0} : {1}", i, (referenceTime / (double)aCP.mPlaybackCursors[i].mTimeScale));
                        }
                    }
                    for (uint i = 0; i < aCP.mNumberOfPlaybackCursors; i++)
                    {
                        // Flags are cleared even if no mvhd was found, so this rebasing happens
                        // once per fragment.
                        aCP.mPlaybackCursors[i].mNewFragment = false;
                    }
                    if (aCP.mFileBoxFunc != null)
                    {
                        aCP.mFileBoxFunc(aCP.mFileBoxFuncObj, MK_FileBoxType.kFileBox_Mfex, tempMoofBox.mExtensionBox);
                    }

                }
                else
                {
                    Log.MK_LOGDBG("No MFEX-box available");
                    // Without an mfex box the cursor does not move, so each retry returns null
                    // until ParseElranexBox attaches the fragment's mfex box.
                    return null;
                }
            }

            tempEntry = tempTrunBox.mSamples[aPlaybackCursor.mSampleIndex];

            if (null == tempEntry)
            {
                Log.MK_LOGDBG("{0} Failed to get sample entry({1}) => 0", aPlaybackCursor.mTrakBox.mTkhdBox.mTrackId, aPlaybackCursor.mSampleIndex);
                return null;
            }

            // The sample must lie wholly inside the mdat payload. Example: offset 1000 and size
            // 200 need mDataLen of at least 1200.
            if (null == tempMoofBox.mCorrespondingMdatBox || tempMoofBox.mCorrespondingMdatBox.mDataLen < (aPlaybackCursor.mSampleOffset + tempEntry.mSize))
            {
                return null;
            }

            tempSample = new MK_Sample();
            tempSample.mDur = tempEntry.mDuration;

            tempSample.mRefTime = (ulong)aPlaybackCursor.mRefTime;
            tempSample.mTime = aPlaybackCursor.mPlayTime;
            tempSample.mOffset = tempEntry.mCompositionTimeOffset;
            // The sample counts as sync only when the two flag bits under mask 0x03000000 read
            // binary 10.
            tempSample.mSyncSample = (tempEntry.mFlags & 0x03000000) == 0x02000000 ? ElvaZo.MKResult.MK_TRUE : ElvaZo.MKResult.MK_FALSE;
            tempSample.mDataLen = tempEntry.mSize;
            tempSample.mData = new byte[tempSample.mDataLen];
            // The sample gets its own buffer, so later removal of the mdat box does not affect
            // data already returned.
            System.Buffer.BlockCopy(tempMoofBox.mCorrespondingMdatBox.mData, (int)aPlaybackCursor.mSampleOffset, tempSample.mData, 0, (int)tempSample.mDataLen);

            tempSample.mFileName = MK_ContainerParser_GetFileName(aCP.mFileContainer);

            // The byte offset and both times move forward by this sample before stepping, so
            // consecutive samples in a run are read back to back. Example: offset 1000 plus size
            // 200 gives 1200 for the next sample.
            aPlaybackCursor.mSampleOffset += tempEntry.mSize;
            aPlaybackCursor.mPlayTime += tempSample.mDur;
            aPlaybackCursor.mRefTime += tempSample.mDur;
            MK_ContainerParser_StepPlaybackCursorToNextSample(aCP, aPlaybackCursor);

            return tempSample;
        }

        /// <summary>
        /// Picks which track to read next and returns its sample, setting aTrackIndex to that
        /// cursor's index. At least one cursor is required, because index 0 is read unconditionally
        /// and the retry takes the index modulo the cursor count.
        /// </summary>
        public static MK_Sample MK_ContainerParser_GetNextFragmentedSample(ContainerParser aCP, ref uint aTrackIndex)
        {
            ContainerParser.FragmentPlaybackCursor cursor = null;
            ContainerParser.FragmentPlaybackCursor newcursor = null;
            uint index = 0;
            MK_Sample sample = null;

            cursor = aCP.mPlaybackCursors[0];
            aTrackIndex = 0;

            for (index = 1; index < aCP.mNumberOfPlaybackCursors; index++)
            {

                newcursor = aCP.mPlaybackCursors[index];

                // A cursor still inside a fragment is chosen over one that has already crossed
                // into the next. Example: cursor 0 new and cursor 1 not gives index 1, so lagging
                // tracks catch up before any fragment change.
                if (cursor.mNewFragment && !newcursor.mNewFragment)
                {
                    cursor = newcursor;
                    aTrackIndex = index;
                }
            }

            if (null == (sample = MK_ContainerParser_GetSampleFromPlaybackCursor(aCP, cursor)))
            {
                // If the chosen cursor yields nothing, exactly one other cursor (the next index,
                // wrapping around) is tried before null is returned.
                aTrackIndex = (aTrackIndex + 1) % aCP.mNumberOfPlaybackCursors;
                cursor = aCP.mPlaybackCursors[aTrackIndex];
                sample = MK_ContainerParser_GetSampleFromPlaybackCursor(aCP, cursor);
            }

            return sample;
        }

        /// <summary>
        /// Returns the duration of a moof as the summed sample durations of its first traf,
        /// converted by MK_Time_Init with that track's mdhd time scale. It returns 0 when there is
        /// no traf, no matching trak or no mdia.
        /// </summary>
        public static long MK_ContainerParser_GetMoofBoxDuration(ContainerParser.FileContainer aCP, ContainerParser.MoofBox aMoofBox)
        {

            System.Collections.Generic.LinkedListNode<ContainerParser.TrafBox> trafNode = null;
            ContainerParser.TrafBox traf = null;
            ContainerParser.TrakBox trak = null;
            ContainerParser.MdiaBox mdia = null;
            long duration = 0;

            if (null != (trafNode = aMoofBox.mTrackFragments.First))
            {
                traf = trafNode.Value;
                if (null != traf)
                {
                    trak = Moov.GetTrakBox(aCP.mMoovBox, traf.mTfhdBox.mTrackID);
                    if (null != trak)
                    {
                        mdia = Trak.GetMdiaBox(trak);
                        if (null != mdia)
                        {
                            // Only the first traf is used, on the assumption that all tracks in
                            // the fragment span the same time.
                            duration = ElvaZo.Time.MK_Time_Init(traf.mCalculatedDuration, mdia.mMdhdBox.mTimeScale, true);
                        }
                    }
                }
            }
            return duration;
        }

        /// <summary>
        /// Linear search of the parsed moofs for the first whose mfhd sequence number equals
        /// aSequenceNumber. Returns null when none match.
        /// </summary>
        public static ContainerParser.MoofBox MK_ContainerParser_GetMoofBox(ContainerParser.FileContainer aFileContainer, uint aSequenceNumber)
        {

            System.Collections.Generic.LinkedListNode<ContainerParser.MoofBox> moofNode = null;
            ContainerParser.MoofBox moof = null;

            moofNode = aFileContainer.mMoofBoxes.First;
            while (null != moofNode)
            {
                moof = moofNode.Value;
                if (null != moof)
                {
                    if (moof.mMfhdBox.mSequenceNumber == aSequenceNumber)
                    {
                        break;
                    }
                }
                moofNode = moofNode.Next;
            }
            // The node, not moof, decides the result, so a null return always means the list ran
            // out.
            return null != moofNode ? moof : null;
        }

        /// <summary>
        /// Looks in the mfra's tfra boxes for aTrackID and returns the random-access entry whose
        /// time, in milliseconds, is closest to aTime, moved back to the earliest entry of the same
        /// moof. aIndex receives the 1-based count of distinct moof offsets seen up to the chosen
        /// entry. Returns null without mfra, without a trak for the track, or without entries.
        /// </summary>
        public static ContainerParser.TfraEntry MK_ContainerParser_GetTfraEntryForTime(ContainerParser.FileContainer aFileContainer, uint aTrackID, long aTime, ref uint aIndex)
        {

            System.Collections.Generic.LinkedListNode<ContainerParser.TfraBox> tfraNode = null;
            ContainerParser.TfraBox tfra = null;
            ContainerParser.TrakBox trak = null;
            ContainerParser.MdiaBox mdia = null;

            ContainerParser.TfraEntry candidate = null;
            uint i = 0;
            long diff = 0;
            long temp = 0;

            uint numOfMoofBoxes = 0;
            ulong previousMoofOffset = 0;

            if (null != aFileContainer.mMfraBox)
            {
                if (null != (trak = Moov.GetTrakBox(aFileContainer.mMoovBox, aTrackID)))
                {
                    mdia = Trak.GetMdiaBox(trak);

                    tfraNode = aFileContainer.mMfraBox.mList.First;

                    while (null != tfraNode)
                    {

                        tfra = tfraNode.Value;

                        if (tfra.mTrackID == aTrackID)
                        {

                            //try to find time 0 (negative time) playback
                            if (aTime < 0)
                            {
                                if (0 < tfra.mNumberOfEntries)
                                {
                                    // A negative time selects the first entry of the track,
                                    // counted as fragment 1.
                                    aIndex = 1;
                                    candidate = tfra.mEntries[0];
                                    break;
                                }
                            }
                            else
                            {
                                for (i = 0; i < tfra.mNumberOfEntries; i++)
                                {

                                    // Entry times are in media units, so they are turned into
                                    // milliseconds. Example: 90000 at time scale 90000 gives 1000.
                                    temp = (long)(1000 * tfra.mEntries[i].mTime / mdia.mMdhdBox.mTimeScale);

                                    // Each change of moof offset between consecutive entries
                                    // counts one more fragment, so numOfMoofBoxes is the ordinal
                                    // of the current entry's moof.
                                    if (tfra.mEntries[i].mMoofOffset != previousMoofOffset)
                                    {
                                        numOfMoofBoxes++;
                                        previousMoofOffset = tfra.mEntries[i].mMoofOffset;

                                    }

                                    // diff holds the millisecond time of the best entry so far
                                    // (entry i, even after the walk back below), and an entry
                                    // replaces it only when strictly closer to aTime, so ties keep
                                    // the earlier entry.
                                    if (null == candidate || Util.MK_Abs_S64(aTime - temp) < (Util.MK_Abs_S64(aTime - diff)))
                                    {
                                        // Example: entries 2, 3 and 4 share one moof offset and
                                        // entry 4 is closest, so the loop below walks candidate
                                        // back to entry 2.
                                        uint j = i;
                                        candidate = tfra.mEntries[i];
                                        diff = (long)(1000 * tfra.mEntries[i].mTime / mdia.mMdhdBox.mTimeScale);

                                        // Skip back to lowest time TRAF in MOOF, and
                                        // increase aIndex accordingly.
                                        for (; j > 0 && tfra.mEntries[j - 1].mMoofOffset == candidate.mMoofOffset; j--, candidate = tfra.mEntries[j])
                                            ;

                                        // Example: closest entry in the third distinct moof offset
                                        // seen sets aIndex to 3.
                                        aIndex = numOfMoofBoxes;


                                    }

                                }
                            }

                        }

                        tfraNode = tfraNode.Next;

                    }

                }
            }
            return candidate;


        }

        /// <summary>
        /// Applies an mfex box's per-track sync adjustments to the cursors' play times, and clears
        /// every cursor's mNewFragment. Does nothing when the moof has no mfex box.
        /// </summary>
        public static void MK_ContainerParser_DoMfexCompensation(ContainerParser aCP, ContainerParser.MoofBox aMoofBox)
        {
            uint i;
            uint j;

            if (aMoofBox.mExtensionBox != null)
            {
                for (i = 0; i < aCP.mNumberOfPlaybackCursors; i++)
                {
                    ContainerParser.FragmentPlaybackCursor c = aCP.mPlaybackCursors[i];

                    // The new-fragment flag is cleared for every cursor, matched or not.
                    c.mNewFragment = false;

                    for (j = 0; j < aMoofBox.mExtensionBox.mNumberOfEntries; j++)
                    {
                        if (aCP.mPlaybackCursors[i].mTrakBox.mTkhdBox.mTrackId == aMoofBox.mExtensionBox.mEntries[j].mTrackId)
                        {
                            long expectedPlayTime = aMoofBox.mExtensionBox.mEntries[j].mSyncTimeAdjustment;
                            // The adjustment is read in the cursor's own media units, so the
                            // fraction is built with c.mTimeScale.
                            MK_FracS64 expectedPlayTimeFrac = new MK_FracS64(aMoofBox.mExtensionBox.mEntries[j].mSyncTimeAdjustment, c.mTimeScale);
                            // A zero adjustment leaves the play time untouched.
                            if (expectedPlayTime != 0)
                            {
                                long correction = 0;
                                // The reference is the next cursor in index order, wrapping
                                // around. With one cursor it is c itself, the difference is zero,
                                // and the correction equals the adjustment.
                                ContainerParser.FragmentPlaybackCursor o = aCP.mPlaybackCursors[(i + 1) % aCP.mNumberOfPlaybackCursors];

                                MK_FracS64 currentPlayTime = new MK_FracS64(c.mPlayTime, c.mTimeScale);
                                MK_FracS64 currentPlayTimeOther = new MK_FracS64(o.mPlayTime, o.mTimeScale);
                                MK_FracS64 diff = MK_FracS64.MK_FracS64_Sub(currentPlayTime, currentPlayTimeOther);
                                MK_FracS64 correct = MK_FracS64.MK_FracS64_Sub(expectedPlayTimeFrac, diff);
                                correction = MK_FracS64.MK_FracS64_Scale(correct, c.mTimeScale, false).Num;
                                // Example at time scale 1000: own play time 5000, other 4900,
                                // adjustment 200. The difference is 0.1 s and the target 0.2 s, so
                                // 100 is added and the play time becomes 5100.
                                c.mPlayTime += correction;
                                Log.MK_LOGTRAC("Adjusting playtime with {0} (MFEX {1}) for track {2}", correction, aMoofBox.mExtensionBox.mEntries[j].mSyncTimeAdjustment, aMoofBox.mExtensionBox.mEntries[j].mTrackId);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes from mMdatBoxes the first node whose value is the same object as the moof's
        /// mCorrespondingMdatBox. Compares by reference and removes at most one node.
        /// </summary>
        public static void MK_ContainerParser_RemoveCorrespondingMdatBox(ContainerParser.FileContainer aFileContainer, ContainerParser.MoofBox aMoofBox)
        {
            System.Collections.Generic.LinkedListNode<ContainerParser.MdatBox> tempNode;

            tempNode = aFileContainer.mMdatBoxes.First;
            while (null != tempNode)
            {
                if (tempNode.Value == aMoofBox.mCorrespondingMdatBox)
                {
                    aFileContainer.mMdatBoxes.Remove(tempNode);
                    break;
                }
                tempNode = tempNode.Next;
            }
        }

        public static void MK_ContainerParser_PopFirstFragment(ContainerParser aCP)
        {
            System.Collections.Generic.LinkedListNode<ContainerParser.MoofBox> tempNode = null;
            ContainerParser.MoofBox tempMoofBox = null;

            tempNode = aCP.mFileContainer.mMoofBoxes.First;
            // The moof list must not be empty, because First is read without a check.
            tempMoofBox = tempNode.Value;

            for (uint i = 0; i < aCP.mNumberOfPlaybackCursors; i++)
            {
                // While any cursor still stands on the oldest fragment, it is kept and nothing is
                // removed.
                if (ReferenceEquals(tempNode, aCP.mPlaybackCursors[i].mMoofNode))
                {
                    return;
                }
            }

            // The fragment and its mdat leave the container together, so no orphaned mdat stays
            // behind.
            aCP.mFileContainer.mMoofBoxes.Remove(tempNode);

            if (null != tempMoofBox.mCorrespondingMdatBox)
            {
                MK_ContainerParser_RemoveCorrespondingMdatBox(aCP.mFileContainer, tempMoofBox);
            }

            tempMoofBox = null;
        }

        /* Moov Box Traversing Methods */
        public static ContainerParser.TrexBox GetTrexBox(ContainerParser.MoovBox aMoovBox, uint aTrackID)
        {

            // Searches the moov's entries for mvex boxes and returns the first trex whose track ID
            // matches aTrackID, or null. ParseTfhdBox uses the result as the source of default
            // sample values.
            if (null != aMoovBox)
            {

                System.Collections.Generic.LinkedListNode<ContainerParser.MoovListEntry> temp = aMoovBox.mList.First;
                ContainerParser.MoovListEntry entry = null;
                ContainerParser.MvexBox mvexBox;
                System.Collections.Generic.LinkedListNode<ContainerParser.TrexBox> trexNode;
                ContainerParser.TrexBox aTrexBox;

                while (null != temp)
                {

                    entry = temp.Value;

                    // Every mvex entry in the list is searched, not just the first.
                    if (ContainerParser.eBoxType.kMvex == entry.mType)
                    {

                        mvexBox = entry.mMvexBox;

                        trexNode = mvexBox.mTrackExtensions.First;

                        while (trexNode != null)
                        {

                            aTrexBox = trexNode.Value;



                            if (aTrexBox.mTrackID == aTrackID)
                            {
                                return aTrexBox;
                            }
                            trexNode = trexNode.Next;

                        }

                    }

                    temp = temp.Next;
                }


            }

            return null;

        }
        /* End Moov Box traversing methods */

        public static uint ParseElranexBox(ContainerParser aCP,
                                        byte[] aData,
                                        uint offset,
                                        uint aDataLen)
        {

            // Walks the custom child boxes in aData from offset over aDataLen bytes, updating
            // aCP.mFileContainer.mElranexBox and notifying mFileBoxFunc. moofBox is remembered
            // from an mfex box earlier in this same call and supplies the start time for a later
            // file box.
            uint initOffset = offset;
            uint sz = 0;
            ContainerParser.BoxHeader tempHeader = new ContainerParser.BoxHeader();
            ContainerParser.MfexBox mfexBox;
            ContainerParser.MoofBox moofBox = null;
            ContainerParser.BndwBox bndwBox = null;


            while ((offset - initOffset) < aDataLen)
            {

                // The header size is not added to offset here: eof, file and unknown boxes advance
                // by mSize from the header start, and the other branches add sz first.
                sz = Box.ParseBoxHeader(tempHeader, aData, offset, aDataLen - (offset - initOffset));

                if (tempHeader.mType == Constants.EOFBOX)
                {
                    // Seeing an eof box marks the parser as at end of file; file boxes after it
                    // are ignored.
                    aCP.mHasReachedEndOfFile = ElvaZo.MKResult.MK_TRUE;
                    // Only the first eof box is stored. Later eof boxes still fire the end
                    // callback with the stored name.
                    if (aCP.mFileContainer.mElranexBox.mEofBox == null)
                    {
                        ContainerParser.EofBox tempBox = new ContainerParser.EofBox();
                        // A payload beyond the header holds the next file name, one byte per
                        // character. An eof box without a payload leaves mNextFile null.
                        if (tempHeader.mSize > 8)
                        {
                            uint sizeOfName = tempHeader.mSize - sz;
                            char[] name = new char[sizeOfName];
                            for (uint i = 0; i < sizeOfName;i++) {
                                name[i] = (char)aData[offset + sz + i];
                            }
                            tempBox.mNextFile = new string(name);
                        }
                        aCP.mFileContainer.mElranexBox.mEofBox = tempBox;
                    }
                    offset += tempHeader.mSize;

                    if (aCP.mFileBoxFunc != null)
                    {
                      
                        MK_FileBox_Obj fileBox = new MK_FileBox_Obj();
                        fileBox.Name = aCP.mFileContainer.mElranexBox.mEofBox.mNextFile;
                        fileBox.SeqNo = 0;
                        fileBox.Time = 0;

                        aCP.mFileBoxFunc(aCP.mFileBoxFuncObj, MK_FileBoxType.kFileBox_End, fileBox);
                    }
                }
                else if (tempHeader.mType == Constants.FILEBOX)
                {
                    if (!aCP.mHasReachedEndOfFile && tempHeader.mSize > 8)
                    {
                        // A file box replaces the current one only when none is stored or a new
                        // segment was flagged; otherwise only the name callback below fires.
                        if (aCP.mFileContainer.mElranexBox.mFileBox == null || aCP.mNewSegment)
                        {
                            ContainerParser.FileBox tempBox = new ContainerParser.FileBox();
                            uint sizeOfName = tempHeader.mSize - sz;
                            char[] name = new char[sizeOfName];
                            for (uint i = 0; i < sizeOfName; i++)
                            {
                                name[i] = (char)aData[offset + sz + i];
                            }
                            tempBox.mFileName = new string(name);  
                            // The previous file box is released before the new one is stored.
                            MK_ContainerParser_FileBoxConsumed(aCP.mFileContainer);
                            aCP.mFileContainer.mElranexBox.mFileBox = tempBox;

                            ContainerParser.MvhdBox mvhdBox = Moov.GetMvhdBox(aCP.mFileContainer.mMoovBox);

                            aCP.mNewSegment = false;
                            if (aCP.mFileBoxFunc != null)
                            {
                                MK_FileBox_Obj fileBox = new MK_FileBox_Obj();
                                fileBox.Name = aCP.mFileContainer.mElranexBox.mFileBox.mFileName;
                                fileBox.SeqNo = ContainerParser.MK_ContainerParser_GetLastFragSeqNo(aCP);
                                // The start time comes from the mfex box handled earlier in this
                                // call, converted with the mvhd time scale; with no such mfex box
                                // it is 0.
                                fileBox.Time = (null != moofBox) ? ElvaZo.Time.MK_Time_Init((long)moofBox.mExtensionBox.mStartTime, mvhdBox.mTimeScale, false) : 0;


                                aCP.mFileBoxFunc(aCP.mFileBoxFuncObj, MK_FileBoxType.kFileBox_Start, fileBox);
                            }
                        }

                        // Every accepted file box reports its name with the last fragment sequence
                        // number, even when the stored box was not replaced.
                        if (aCP.mFileBoxFunc != null)
                        {
                            MK_FileBox_Obj fileBox = new MK_FileBox_Obj();
                            fileBox.Name = aCP.mFileContainer.mElranexBox.mFileBox.mFileName;
                            fileBox.SeqNo = ContainerParser.MK_ContainerParser_GetLastFragSeqNo(aCP);
                            fileBox.Time = 0;
                            aCP.mFileBoxFunc(aCP.mFileBoxFuncObj, MK_FileBoxType.kFileBox_Name, fileBox);
                        }
                    }

                    offset += tempHeader.mSize;

                }
                else if (tempHeader.mType == Constants.MFEXBOX)
                {

                    mfexBox = new ContainerParser.MfexBox();
                    mfexBox.mFullBox = new ContainerParser.FullBox();
                    mfexBox.mFullBox.mBoxHeader = tempHeader;

                    offset += sz;

                    // The mfex payload length excludes the header already stepped over.
                    offset += ParseMfexBox(aCP.mFileContainer, mfexBox, aData, offset, tempHeader.mSize - sz);

                    // An mfex box is linked to the already parsed moof with the same sequence
                    // number. If that moof has not been parsed yet the mfex box is dropped, so
                    // moofs must be parsed before their mfex boxes.
                    if (null != (moofBox = Moof.MK_ContainerParser_GetMoofBox(aCP.mFileContainer, mfexBox.mMoofSequenceNumber)))
                    {

                        moofBox.mExtensionBox = mfexBox;

                    }
                    else
                    {
                        mfexBox = null;
                    }

                }
                else if (tempHeader.mType == Constants.BNDWBOX)
                {


                    // remove the previous bndw box, if any
                    if (null != aCP.mFileContainer.mElranexBox.mBndwBox)
                    {
                        aCP.mFileContainer.mElranexBox.mBndwBox = null;
                    }


                    // A new bndw box replaces the stored one each time, and the callback gets the
                    // new box.
                    bndwBox = new ContainerParser.BndwBox();
                    bndwBox.mFullBox = new ContainerParser.FullBox();
                    bndwBox.mFullBox.mBoxHeader = tempHeader;

                    offset += sz;
                    offset += ParseBndwBox(aCP.mFileContainer, bndwBox, aData, offset, tempHeader.mSize - sz);

                    aCP.mFileContainer.mElranexBox.mBndwBox = bndwBox;

                    if (aCP.mFileBoxFunc != null)
                    {
                        aCP.mFileBoxFunc(aCP.mFileBoxFuncObj, MK_FileBoxType.kFileBox_Bndw, bndwBox);
                    }


                }
                else if (tempHeader.mType == Constants.SUVABOX)
                {

                    ContainerParser.SuvaBox suvaBox = null;


                    // remove the previous suva box, if any
                    if (null != aCP.mFileContainer.mElranexBox.mSuvaBox)
                    {

                        // The previous suva box's strings and arrays are cleared before the new
                        // one is stored.
                        FreeSuvaBox(aCP.mFileContainer.mElranexBox.mSuvaBox);

                        aCP.mFileContainer.mElranexBox.mSuvaBox = null;
                    }


                    suvaBox = new ContainerParser.SuvaBox();

                    suvaBox.FullBox = new ContainerParser.FullBox();
                    suvaBox.FullBox.mBoxHeader = tempHeader;

                    offset += sz;
                    // The returned length is added even when the version check skipped the box,
                    // because that path returns the full payload length.
                    offset += ParseSuvaBox(suvaBox, aData, offset, tempHeader.mSize - sz);

                    aCP.mFileContainer.mElranexBox.mSuvaBox = suvaBox;

                    if (aCP.mFileBoxFunc != null)
                    {
                        aCP.mFileBoxFunc(aCP.mFileBoxFuncObj, MK_FileBoxType.kFileBox_Suva, suvaBox);
                    }

                }
                else if (Constants.VINFBOX == tempHeader.mType)
                {
                    ContainerParser.MK_VinfBox vinfBox = null;

                    // Only care about the first one, ignore it if we already have one
                    if (aCP.mFileContainer.mElranexBox.mVinfBox == null)
                    {
                        vinfBox = new ContainerParser.MK_VinfBox();
                        vinfBox.mBoxHeader = tempHeader;

                        offset += sz;

                        vinfBox.Sz = tempHeader.mSize - sz;
                        vinfBox.Ver = new byte[vinfBox.Sz];

                        // The vinf payload is kept as raw bytes, without interpreting them.
                        ElvaZo.Memory.MK_Mem_Copy(aData, offset, vinfBox.Ver, 0, vinfBox.Sz);
                        offset += vinfBox.Sz;

                        aCP.mFileContainer.mElranexBox.mVinfBox = vinfBox;

                        if (aCP.mFileBoxFunc != null)
                        {
                            aCP.mFileBoxFunc(aCP.mFileBoxFuncObj, MK_FileBoxType.kFileBox_Vinf, vinfBox);
                        }

                    }
                    else
                    {
                        // A later vinf box is skipped whole, so the first one stays stored.
                        offset += tempHeader.mSize;
                    }
                }
                else
                {
                    offset += tempHeader.mSize;
                }


            }


            // Always reports the full aDataLen as consumed, whatever the loop read.
            return aDataLen;

        }


        /// <summary>
        /// Parses a bndw full box into mBndwEntryCount entries, each a 24-bit big-endian bitrate in
        /// kbps, a one-byte identifier length and that many identifier bytes. Returns bytes
        /// consumed, or the whole aDataLen when the version is too new.
        /// </summary>
        public static uint ParseBndwBox(ContainerParser.FileContainer aFileContainer, ContainerParser.BndwBox aBndwBox, byte[] aData, uint offset, uint aDataLen)
        {

            uint initialOffset = offset;
            uint i;

            offset += Box.ParseFullBox(aBndwBox.mFullBox, aData, offset);

            if (aBndwBox.mFullBox.mVersion > MK_SUPPORTED_BNDW_VERSION)
            {
                Log.MK_LOGWARN("<ContainerParser> Version of BNDW is {0} is greater than supported version 0. Ignoring BNDW box.", aBndwBox.mFullBox.mVersion);
                // Skipping returns aDataLen so the caller steps over the whole payload.
                return aDataLen;
            }

            aBndwBox.mBndwEntryCount = Endian.MK_LdB_U32(aData, offset); offset += 4;

            if (0 < aBndwBox.mBndwEntryCount)
            {

                aBndwBox.mEntries = new ContainerParser.BndwEntry[aBndwBox.mBndwEntryCount];

                for (i = 0; i < aBndwBox.mBndwEntryCount; ++i)
                {

                    aBndwBox.mEntries[i] = new ContainerParser.BndwEntry();

                    // Three bytes, most significant first. Example: 0x00, 0x01, 0xF4 give 500.
                    aBndwBox.mEntries[i].mBitrateKbps = ((uint)aData[offset] << 16) |
                                                        ((uint)aData[offset + 1] << 8) | ((uint)aData[offset + 2]);

                    // The fourth byte of the fixed part is the identifier length, so the
                    // identifier starts at offset + 4.
                    aBndwBox.mEntries[i].mVariantIdentifierSize = aData[offset + 3];

                    offset += 4;

                    uint variantIdSize = aBndwBox.mEntries[i].mVariantIdentifierSize;
                    char[] variantId = new char[variantIdSize];
                    for (uint j = 0; j < variantIdSize; j++){
                        // Each byte becomes one char, so identifiers are read as single-byte text.
                        variantId[j] = (char)aData[offset + j];
                    }
                    aBndwBox.mEntries[i].mVariantIdentifier = new string(variantId);
                    offset += aBndwBox.mEntries[i].mVariantIdentifierSize;
                }
            }

            return offset - initialOffset;

        }

        public static void FreeBndwBox(ContainerParser.BndwBox aBndwBox)
        {
        }

        /// <summary>
        /// Parses one suva entry, returning its length in bytes. The layout is a 16-bit bitrate,
        /// then the variant identifier, the video codec with width and height only when the codec
        /// is non-empty, the audio codec, a 24-bit sample rate, channels, encoding flags and a list
        /// of key and value pairs. Each string is preceded by a one-byte length.
        /// </summary>
        public static uint ParseSuvaEntry(ContainerParser.SuvaEntry aEntry, byte[] aData, uint aOffset, uint aDataLen)
        {

            uint offset = aOffset;
            uint i;

            ElvaZo.MKType.MK_ASSERT(null != aEntry);

            aEntry.BitrateKbps = Endian.MK_LdB_U16(aData, offset); offset += 2;

            aEntry.VariantIdentifierSize = Endian.MK_LdB_U8(aData, offset); offset += 1;
            // Each text field is copied out as bytes and then carried into a char array, one char
            // per byte, to build the string.
            char[] temp = new char[aEntry.VariantIdentifierSize];
            byte[] b = new byte[aEntry.VariantIdentifierSize];
            ElvaZo.Memory.MK_Mem_Copy(aData, offset, b, 0, aEntry.VariantIdentifierSize);
            b.CopyTo(temp, 0);
            aEntry.VariantIdentifier = new string(temp);
            offset += aEntry.VariantIdentifierSize;
            temp = null;
            b = null;

            aEntry.VideoCodecSize = Endian.MK_LdB_U8(aData, offset); offset += 1;
            // Width and height are present only when the video codec string is non-empty; with an
            // empty codec they are not read and offset does not move past them.
            if (0 < aEntry.VideoCodecSize)
            {
                temp = new char[aEntry.VideoCodecSize];
                b = new byte[aEntry.VideoCodecSize];
                ElvaZo.Memory.MK_Mem_Copy(aData, offset, b, 0, aEntry.VideoCodecSize);
                b.CopyTo(temp, 0);
                aEntry.VideoCodec = new string(temp);
                offset += aEntry.VideoCodecSize;
                temp = null;
                b = null;

                aEntry.VideoWidth = Endian.MK_LdB_U16(aData, offset); offset += 2;
                aEntry.VideoHeight = Endian.MK_LdB_U16(aData, offset); offset += 2;
            }

            aEntry.AudioCodecSize = Endian.MK_LdB_U8(aData, offset); offset += 1;
            if (0 < aEntry.AudioCodecSize)
            {
                temp = new char[aEntry.AudioCodecSize];
                b = new byte[aEntry.AudioCodecSize];
                ElvaZo.Memory.MK_Mem_Copy(aData, offset, b, 0, aEntry.AudioCodecSize);
                b.CopyTo(temp, 0);
                aEntry.AudioCodec = new string(temp);
                offset += aEntry.AudioCodecSize;
                temp = null;
                b = null;
            }

            // Four bytes are loaded but only three are consumed: shifting right by 8 keeps the
            // first three. Example: 00 BB 80 gives 48000. The byte after the field must exist in
            // aData for this read.
            aEntry.AudioSampleRate = Endian.MK_LdB_U32(aData, offset);
            aEntry.AudioSampleRate = (aEntry.AudioSampleRate >> 8) & 0x00FFFFFF;
            offset += 3;

            aEntry.AudioChannels = Endian.MK_LdB_U8(aData, offset); offset += 1;
            aEntry.EncodingFlags = Endian.MK_LdB_U8(aData, offset); offset += 1;

            // The parameter array is always allocated, and is empty when the count is 0.
            aEntry.ParameterCount = Endian.MK_LdB_U8(aData, offset); offset += 1;
            aEntry.Parameters = new ContainerParser.SuvaParam[aEntry.ParameterCount];

            for (i = 0; i < aEntry.ParameterCount; ++i)
            {

                aEntry.Parameters[i] = new ContainerParser.SuvaParam();

                aEntry.Parameters[i].KeySize = Endian.MK_LdB_U8(aData, offset); offset += 1;
                temp = new char[aEntry.Parameters[i].KeySize];
                b = new byte[aEntry.Parameters[i].KeySize];
                ElvaZo.Memory.MK_Mem_Copy(aData, offset, b, 0, aEntry.Parameters[i].KeySize);
                b.CopyTo(temp, 0);
                aEntry.Parameters[i].Key = new string(temp);
                offset += aEntry.Parameters[i].KeySize;
                temp = null;
                b = null;

                aEntry.Parameters[i].ValSize = Endian.MK_LdB_U8(aData, offset); offset += 1;   
                temp = new char[aEntry.Parameters[i].ValSize];
                b = new byte[aEntry.Parameters[i].ValSize];
                ElvaZo.Memory.MK_Mem_Copy(aData, offset, b, 0, aEntry.Parameters[i].ValSize);
                b.CopyTo(temp, 0);
                aEntry.Parameters[i].Val = new string(temp);
                offset += aEntry.Parameters[i].ValSize;
                temp = null;
                b = null;
            }

            // Only the bytes read are counted; aDataLen does not limit this parse.
            return offset - aOffset;

        }

        /// <summary>
        /// Parses a suva full box: a 32-bit entry count followed by that many variable-length
        /// entries. Returns bytes consumed, or the full aDataLen when the version is too new.
        /// </summary>
        public static uint ParseSuvaBox(ContainerParser.SuvaBox aSuvaBox, byte[] aData, uint aOffset, uint aDataLen)
        {

            uint offset = aOffset;
            uint i;


            offset += Box.ParseFullBox(aSuvaBox.FullBox, aData, offset);

            if (aSuvaBox.FullBox.mVersion > MK_SUPPORTED_SUVA_VERSION)
            {
                Log.MK_LOGWARN("<ContainerParser> Version of SUVA is {0} is greater than supported version 0. Ignoring BNDW box.", aSuvaBox.FullBox.mVersion);
                return aDataLen;
            }

            aSuvaBox.EntryCount = Endian.MK_LdB_U32(aData, offset); offset += 4;

            if (0 < aSuvaBox.EntryCount)
            {

                aSuvaBox.Entries = new ContainerParser.SuvaEntry[aSuvaBox.EntryCount];

                for (i = 0; i < aSuvaBox.EntryCount; ++i)
                {

                    aSuvaBox.Entries[i] = new ContainerParser.SuvaEntry();

                    // Entries are laid out back to back, and each parse returns its own length so
                    // the next entry starts right after it.
                    offset += ParseSuvaEntry(aSuvaBox.Entries[i], aData, offset, aDataLen - offset);

                }

            }

            return offset - aOffset;

        }

        /// <summary>
        /// Clears each entry's strings and parameters, then drops the entry array. EntryCount is
        /// left unchanged, so calling this a second time would index a null array.
        /// </summary>
        public static void FreeSuvaBox(ContainerParser.SuvaBox aSuvaBox)
        {

            uint i, j;

            // Free each entry in this suva
            for (i = 0; i < aSuvaBox.EntryCount; ++i)
            {

                aSuvaBox.Entries[i].VariantIdentifier = null;
                aSuvaBox.Entries[i].VideoCodec = null;
                aSuvaBox.Entries[i].AudioCodec = null;

                for (j = 0; j < aSuvaBox.Entries[i].ParameterCount; ++j)
                {
                    aSuvaBox.Entries[i].Parameters[j].Key = null;
                    aSuvaBox.Entries[i].Parameters[j].Val = null;
                }

                aSuvaBox.Entries[i].Parameters = null;

            }

            aSuvaBox.Entries = null;

        }

        /// <summary>
        /// Parses an mfex box: the moof sequence number it belongs to, a start time, and per-track
        /// entries of track ID and sync time adjustment. Returns bytes consumed.
        /// </summary>
        public static uint ParseMfexBox(ContainerParser.FileContainer aFileContainer, ContainerParser.MfexBox aMfexBox, byte[] aData, uint offset, uint aDataLen)
        {

            uint initOffset = offset;
            uint i;
            
            offset += Box.ParseFullBox(aMfexBox.mFullBox, aData, offset);
            
            aMfexBox.mMoofSequenceNumber = Endian.MK_LdB_U32(aData, offset); offset += 4;
            // Version 1 carries a 64-bit start time and any other version a 32-bit one, so the
            // rest of the box shifts by 4 bytes between them.
            if (aMfexBox.mFullBox.mVersion == 1)
            {
                aMfexBox.mStartTime = Endian.MK_LdB_U64(aData, offset); offset += 8;
            }
            else
            {
                aMfexBox.mStartTime = Endian.MK_LdB_U32(aData, offset); offset += 4;
            }
            // With zero entries mEntries is not allocated, and DoMfexCompensation's loop then does
            // not run.
            aMfexBox.mNumberOfEntries = Endian.MK_LdB_U32(aData, offset); offset += 4;

            if (aMfexBox.mNumberOfEntries > 0)
            {
                aMfexBox.mEntries = new ContainerParser.MfexEntry[aMfexBox.mNumberOfEntries];

                for (i = 0; i < aMfexBox.mNumberOfEntries; ++i)
                {
                    ContainerParser.MfexEntry tempEntry = new ContainerParser.MfexEntry();
                    aMfexBox.mEntries[i] = tempEntry;
                    aMfexBox.mEntries[i].mTrackId = Endian.MK_LdB_U32(aData, offset); offset += 4;
                    aMfexBox.mEntries[i].mSyncTimeAdjustment = Endian.MK_LdB_U32(aData, offset); offset += 4;
                }

            }

            return offset - initOffset;

        }

        private void FreeMfexBox(ContainerParser.MfexBox aMfexBox)
        {
        }

        /// <summary>
        /// Empties the moof list from the front, removing each moof's mdat box from mMdatBoxes as
        /// well. Cursors that point into the list are not touched.
        /// </summary>
        public static void MK_ContainerParser_ClearFragments(ContainerParser.FileContainer aFileContainer)
        {
            System.Collections.Generic.LinkedListNode<ContainerParser.MoofBox> moofNode = null;
            ContainerParser.MoofBox moof = null;

            while ((moofNode = aFileContainer.mMoofBoxes.First) != null)
            {
                moof = moofNode.Value;
                if (null != moof.mCorrespondingMdatBox)
                {
                    MK_ContainerParser_RemoveCorrespondingMdatBox(aFileContainer, moof);
                }
                moof = null;
                aFileContainer.mMoofBoxes.RemoveFirst();
            }
        }

        /// <summary>
        /// Clears a cursor's position and marks it as entering a new fragment. The track binding,
        /// play and reference times and mReadTrafSamples are kept.
        /// </summary>
        public static void MK_ContainerParser_ResetPlaybackCursor(ContainerParser.FragmentPlaybackCursor aPlaybackCursor)
        {
            aPlaybackCursor.mTimeScale = 0;
            aPlaybackCursor.mMoofNode = null;
            aPlaybackCursor.mLastMoofNode = null;
            aPlaybackCursor.mSampleIndex = 0;
            aPlaybackCursor.mSampleOffset = 0;
            aPlaybackCursor.mNewFragment = true;
            aPlaybackCursor.mTrafNode = null;
            aPlaybackCursor.mTrunNode = null;
        }

        /// <summary>
        /// Counts all samples of the cursor's track in its current moof, or in its last one when it
        /// is parked past the end. Empty runs add 0. Returns 0 for a null cursor or one with no
        /// moof at all.
        /// </summary>
        public static uint MK_ContainerParser_NoOfSamplesInTraf(ContainerParser.FragmentPlaybackCursor aPlaybackCursor)
        {
            ContainerParser.TrafBox tempTrafBox;
            ContainerParser.TrunBox tempTrunBox = null;
            uint sampleCount = 0;
            System.Collections.Generic.LinkedListNode<ContainerParser.MoofBox> tempMoofNode;
            ContainerParser.MoofBox tempMoofBox;
            System.Collections.Generic.LinkedListNode<ContainerParser.TrafBox> tempTrafNode;
            System.Collections.Generic.LinkedListNode<ContainerParser.TrunBox> tempTrunNode = null;

            if (null == aPlaybackCursor)
            {
                return 0;
            }

            tempMoofNode = null != aPlaybackCursor.mMoofNode ? aPlaybackCursor.mMoofNode : aPlaybackCursor.mLastMoofNode;
            if (null == tempMoofNode)
            {
                return 0;
            }

            tempMoofBox = tempMoofNode.Value;
            tempTrafNode = tempMoofBox.mTrackFragments.First;

            while (null != tempTrafNode)
            {
                tempTrafBox = tempTrafNode.Value;

                // Every traf of the track in the moof is summed, not just the one the cursor
                // stands on.
                if (tempTrafBox.mTfhdBox.mTrackID == aPlaybackCursor.mTrakBox.mTkhdBox.mTrackId)
                {
                    tempTrunNode = tempTrafBox.mTrackFragmentRuns.First;
                    while (null != tempTrunNode)
                    {
                        tempTrunBox = tempTrunNode.Value;
                        sampleCount += tempTrunBox.mSampleCount;
                        tempTrunNode = tempTrunNode.Next;
                    }
                }
                tempTrafNode = tempTrafNode.Next;
            }
            return sampleCount;
        }

        /// <summary>
        /// Drops the stored eof box and its next-file name; a later eof box can then be stored
        /// again.
        /// </summary>
        public static void MK_ContainerParser_FreeEofBox(ContainerParser.FileContainer aFileContainer)
        {
            if (null != aFileContainer.mElranexBox.mEofBox)
            {
                aFileContainer.mElranexBox.mEofBox.mNextFile = null;
                aFileContainer.mElranexBox.mEofBox = null;
               
            }
        }

        /// <summary>
        /// Returns the next-file name from the stored eof box, or null when there is no eof box or
        /// it carried no name.
        /// </summary>
        public static string MK_ContainerParser_GetNextFileName(ContainerParser.FileContainer aFileContainer)
        {
            if (null != aFileContainer.mElranexBox.mEofBox)
            {
                if ( null != aFileContainer.mElranexBox.mEofBox.mNextFile)
                {
                    return aFileContainer.mElranexBox.mEofBox.mNextFile;
                }
            }
            return null;
        }

        /// <summary>
        /// Drops the stored file box. ParseElranexBox calls this before storing a replacement.
        /// </summary>
        public static void MK_ContainerParser_FileBoxConsumed(ContainerParser.FileContainer aFileContainer)
        {
            if (null != aFileContainer.mElranexBox.mFileBox)
            {
                if (null != aFileContainer.mElranexBox.mFileBox.mFileName)
                {
                    aFileContainer.mElranexBox.mFileBox.mFileName = null;
                }
                aFileContainer.mElranexBox.mFileBox = null;
            }
           
        }
        /// <summary>
        /// Returns the current file box name, or null when none is stored. Each MK_Sample gets this
        /// name as it is read.
        /// </summary>
        public static string MK_ContainerParser_GetFileName(ContainerParser.FileContainer aFileContainer)
        {
            if (null != aFileContainer.mElranexBox.mFileBox)
            {
                if (null != aFileContainer.mElranexBox.mFileBox.mFileName)
                {
                    return aFileContainer.mElranexBox.mFileBox.mFileName;
                }
            }
            return null;
        }
    }
}
