using System;
using System.Collections.Generic;
using ElvaZo;
using MKCommon;

namespace ContainerParser
{
    /*! \brief This class is the entry point to the container parser module.
        This module is able to read a file buffer and parse the info, all the
        container structures are created and allocated within the container parser
        object and can be accessed from this class.
        Initially the file parser doesn't know how to handle different container
        formats so it relies on a method to identify the container format and
        initialize the necessary objects and methods to handle the parsing of the
        media sample data.
    */
    public partial class ContainerParser
    {
        /*! this is the structure holding everything related to the container box part*/
        public FileContainer mFileContainer;

        /*! Current offset in the stream that has been parsed*/
        public uint mCurOffsetInFile;

        /*! Number of track fragment playback cursors*/
        public uint mNumberOfPlaybackCursors;

        /*! Track fragment playback cursors*/
        public FragmentPlaybackCursor[] mPlaybackCursors;
        
        public MK_GetNextSampleFunc GetNextSampleFunc;

        public MK_ContainerParser_SeekFunc SeekFunc;

        bool mHasIncompleteMdat;

        public string mFileName;

        public bool mHasReachedEndOfFile;

        public MK_FileBoxFunc mFileBoxFunc;

        public object mFileBoxFuncObj;

        public bool mNewSegment;

        public FileContainer GetFileContainer()
        {
            return mFileContainer;
        }

        public ContainerParser()
        {
            mFileContainer = new FileContainer();
        }

        private void _MK_ContainerParser_Nullify()
        {
            Log.MK_LOGTRAC("<ContainerParser> FreeBoxes:");
            if(mFileContainer.mMoovBox != null)
            {
                Moov.FreeMoovBox(mFileContainer.mMoovBox);
                mFileContainer.mMoovBox = null;
            }

            foreach(FileContainerListEntry entry in mFileContainer.mBoxes)
            {
                if(entry.mType == eBoxType.kFtyp)
                {
                    Box.FreeFtypBox(entry.mFtypBox);
                }
                else if(entry.mType == eBoxType.kPdin)
                {
                    Box.FreePdinBox(entry.mPdinBox);
                }
                else if (entry.mType == eBoxType.kMdat)
                {
                    Mdat.FreeMdatBox(entry.mMdatBox);
                }
                else if (entry.mType == eBoxType.kFree)
                {
                    Box.FreeFreeBox(entry.mFreeBox);
                }
                else if (entry.mType == eBoxType.kSkip)
                {
                    Box.FreeSkipBox(entry.mSkipBox);
                }
                else
                {
                    Log.MK_LOGTRAC("<ContainerParser> Unsupported box in file container");
                }
            }
            mFileContainer.mBoxes.Clear();


            foreach (MoofBox box in mFileContainer.mMoofBoxes)
            {
                Moof.FreeMoofBox(box);
            }
            mFileContainer.mMoofBoxes.Clear();

            foreach (MdatBox box in mFileContainer.mMdatBoxes)
            {
                Mdat.FreeMdatBox(box);
            }
            mFileContainer.mMdatBoxes.Clear();
            Moof.MK_ContainerParser_FreeEofBox(mFileContainer);
            Moof.MK_ContainerParser_FileBoxConsumed(mFileContainer);
            if(null != mPlaybackCursors)
            {
                mPlaybackCursors = null;
            }
                
            if(mFileContainer.mMfraBox != null)
            {
                Box.FreeMfraBox(mFileContainer.mMfraBox);
                mFileContainer.mMfraBox = null;
            }

            if(mFileContainer.mElranexBox.mBndwBox != null)
            {
                Moof.FreeBndwBox(mFileContainer.mElranexBox.mBndwBox);
                mFileContainer.mElranexBox.mBndwBox = null;
            }

            if (mFileContainer.mElranexBox.mSuvaBox != null)
            {            
                Moof.FreeSuvaBox(mFileContainer.mElranexBox.mSuvaBox);
                mFileContainer.mElranexBox.mSuvaBox = null;
            }

            if (mFileContainer.mElranexBox.mVinfBox != null)
            {                
                mFileContainer.mElranexBox.mVinfBox = null;
            }

            mFileContainer = null;
        }

        /*! This method is called when the parser module is to be destroyed. 
         *  It may only work if called from the Player nullify function 
         *  */
        public void MK_ContainerParser_Destroy()
        {
            _MK_ContainerParser_Nullify();
        }

        /*! \brief This is the main parsing function, it tries to parse the input buffer
         *  \param[in] buffer The input buffer to parse.
         *  \return Error codes or MK_S_OK.
         */
        public int ParseData(RBuf buffer)
        {
            int status = MKResult.MK_S_OK;

            /* read as many boxes from the buffer as possible */
            while (buffer.Readable() > 0)
            {
                if (MKResult.MK_FAIL(status = MK_ContainerParser_ParseBox(buffer)))
                {
                    return status;
                }
                else if (MKResult.MK_S_COND == status)
                {
                    /* we need more data to carry on */
                    break;
                }
            }

            return status;
        }

        private int MK_ContainerParser_HandleMdatData(RBuf aBuf)
        {
            int status = MKResult.MK_S_OK;
            uint DataCap;
            MdatBox mdatBox = null;

            if(mFileContainer.mMdatBoxes.Count > 0)
            {
                mdatBox = mFileContainer.mMdatBoxes.Last.Value;
            }
            if(null != mdatBox)
            {
                DataCap = mdatBox.mBoxHeader.mSize - 8;

                mFileContainer.mCurOffsetInFile += Mdat.MK_MdatAppendData(mdatBox, ref aBuf);
                Log.MK_LOGTRAC("<ContainerParser> Pushing Data to Mdat box: {0} of {1}", mdatBox.mDataLen, DataCap);

                if(mdatBox.mDataLen >= DataCap)
                {
                    /* We have received all the data, the box can be closed */
                    mHasIncompleteMdat = false;
                    MKType.MK_ASSERT(mdatBox.mDataLen == DataCap);

                    return MKResult.MK_S_OK;
                }

                /* We need more data to complete this mdat box */
                return MKResult.MK_S_COND;
            }

            return MKResult.MK_E_FAIL;
        }

        /*! \brief This method parses the data contained in a buffer.
         *  \param[in] aBuf Input buffer to parse.
         *  \return Error codes or MK_S_OK on success.
         */
        public int MK_ContainerParser_ParseBox(RBuf aBuf)
        {
            int status = MKResult.MK_S_OK;
            BoxHeader header =  new BoxHeader();
            uint headerSize = 0;
            byte[] TempBuffer = null;
            uint DataLen = 0;
            FileContainerListEntry NewEntry = null;

            if(mHasIncompleteMdat)
            {
                if(MKResult.MK_PASS(status = MK_ContainerParser_HandleMdatData(aBuf)))
                {
                    return MKResult.MK_S_OK;
                }

                return status;
            }

            uint headerMaxSize = 50;
            byte[] data = new byte[headerMaxSize];
            int readsize = aBuf.Peek(data, 0, (int)headerMaxSize);
            headerMaxSize = (uint)readsize;

            if(((uint)readsize) > 0)
            {
                if(0 == (headerSize = Box.ParseBoxHeader(header, data, 0, headerMaxSize)))
                {
                    Log.MK_LOGDBG("<ContainerParser> Not enough data to parse header");
                    data = null;
                    return MKResult.MK_S_COND;
                }
                Box.PrintBoxHeader(header);
            }

            data = null;
            /* Check if the box is an Mdat*/
            if(header.mType == Constants.MDATBOX)
            {
                MdatBox mbox = null;
                MoofBox moofBox = null;

                mHasIncompleteMdat = MKResult.MK_TRUE;
                mbox = new MdatBox();
                mbox.mBoxHeader = header;
                mFileContainer.mMdatBoxes.AddLast(mbox);

                if(mFileContainer.mMoofBoxes.Count > 0)
                {
                    if(null != (moofBox = mFileContainer.mMoofBoxes.Last.Value))
                    {
                        moofBox.mCorrespondingMdatBox  = mbox;
                    }
                }

                mbox.mDataOffset = mFileContainer.mCurOffsetInFile + headerSize;
                aBuf.Skip((int)headerSize);
                MK_ContainerParser_HandleMdatData(aBuf);

                return MKResult.MK_S_OK;
            }
            
            /* All other boxes must be parsed as a whole. So check if the full box data is
             *  in the buffer.
             */
            if(header.mSize == 0)
            {
                /* box extends to the entire file. NOT supported */
                Log.MK_LOGERR("<ContainerParser> Box extends to the entire file. NOT supported");
                return MKResult.MK_E_SNTX;
            }

            if(header.mSize  > aBuf.Readable())
            {
                /* We need to wait for more data */
                return MKResult.MK_S_COND;
            }

            if(header.mSize == headerSize)
            {
                /* box is empty, skip it */
                aBuf.Skip((int)headerSize);
                mFileContainer.mCurOffsetInFile += header.mSize;
                Log.MK_LOGWARN("<ContainerParser> Skipping empty Box: {0}{1}{2}{3}", (header.mType >> 24) & 0xFF,
                    (header.mType >> 16) & 0xFF, (header.mType >> 8) & 0xFF, header.mType & 0xFF);
            }
            else if(header.mSize >= headerSize)
            {
                DataLen = header.mSize - headerSize;
                TempBuffer = new byte[DataLen];
                aBuf.Skip((int)headerSize);
                aBuf.Read(TempBuffer, 0, (int)DataLen);

                // This update is used to correctly check if the current offset is the 
                // seek point, which is used when we perform a program stream selection
                mFileContainer.mCurOffsetInFile += header.mSize;

                /* Check if the box is a Moov box, as this is the one that probably will
                 * be used to find all the track information.
                 */
                if(header.mType == Constants.MOOVBOX)
                {
                    MoovBox moovBox = new MoovBox();
                    MvexBox mvexBox = null;
                    moovBox.mBoxHeader = header;

                    if(DataLen != Moov.ParseMoovBox(moovBox, TempBuffer, 0, DataLen))
                    {
                        throw new Exception("MK_ContainerParser_ParseBox : Moov.ParseMoovBox data length incorrect");
                    }
                    if(null == mFileContainer.mMoovBox)
                    {
                        mFileContainer.mMoovBox = moovBox;
                    }

                    TempBuffer = null;

                    /* Check if the file container has an mvex box inside the moov box*/
                    mvexBox = Moov.GetMvexBox(mFileContainer.mMoovBox);
                    if(null != mvexBox)
                    {
                        /* We have a fragmented stream */
                        GetNextSampleFunc = new MK_GetNextSampleFunc(MK_GetNextFragSample);
                        SeekFunc = new MK_ContainerParser_SeekFunc(MK_ContainerParser_FragSeek);
                    }
                    else
                    {
                        /* This could be an adaptation set for a single media file */
                        GetNextSampleFunc = new MK_GetNextSampleFunc(MK_ContainerParser_GetNextNonFragSample);
                        SeekFunc = new MK_ContainerParser_SeekFunc(MK_ContainerParser_NonFragSeek);
                    }
                    
                    if(null != mFileBoxFunc)
                    {
                        mFileBoxFunc(mFileBoxFuncObj, MK_FileBoxType.kFileBox_Moov, moovBox);
                    }

                    if(null == mvexBox)
                    {
                        if(null != mFileBoxFunc)
                        {
                            mFileBoxFunc(mFileBoxFuncObj, MK_FileBoxType.kFileBox_Start, null);
                        }                        
                    }

                    return MKResult.MK_S_OK;
                }     

                NewEntry = new FileContainerListEntry();

                if(header.mType == Constants.FTYPBOX)
                {
                    NewEntry.mType = eBoxType.kFtyp;
                    NewEntry.mFtypBox = new FtypBox();
                    NewEntry.mFtypBox.mBoxHeader = header;
                    Box.ParseFtypeBox(NewEntry.mFtypBox, TempBuffer, 0, DataLen);
                }
                else if(header.mType == Constants.PDINBOX)
                {
                    NewEntry.mType = eBoxType.kPdin;
                    NewEntry.mPdinBox = new PdinBox();
                    NewEntry.mPdinBox.mFullBox = new FullBox();
                    NewEntry.mPdinBox.mFullBox.mBoxHeader = header;

                    Box.ParsePdinBox(NewEntry.mPdinBox, TempBuffer, 0, DataLen);
                }
                else  if(header.mType == Constants.FREEBOX)
                {
                    NewEntry.mType = eBoxType.kFree;
                    NewEntry.mFreeBox = new FreeBox();
                    NewEntry.mFreeBox.mBoxHeader = header;

                    Box.ParseFreeBox(NewEntry.mFreeBox, TempBuffer, 0, DataLen);
                }
                else if(header.mType == Constants.MOOFBOX)
                {
                    MoofBox moofBox = null;
                    mHasReachedEndOfFile = MKResult.MK_FALSE;
                    moofBox = new MoofBox();
                    moofBox.mMfhdBox = new MfhdBox();
                    moofBox.mMfhdBox.mFullBox = new FullBox();
                    moofBox.mBoxHeader = header;
                    if(DataLen != Moof.ParseMoofBox(moofBox, TempBuffer, 0, DataLen, mFileContainer.mMoovBox))
                    {
                        return MKResult.MK_E_FAIL;
                    }
                    mFileContainer.mMoofBoxes.AddLast(moofBox);
                    if(2 < mFileContainer.mMoofBoxes.Count)
                    {
                        Moof.MK_ContainerParser_PopFirstFragment(this);
                    }

                    if (0 == mNumberOfPlaybackCursors)
                    {
                        Moof.MK_ContainerParser_SetupFragmentedPlayback(this);
                    }
                    else
                    {
                        Moof.MK_ContainerParser_UpdatePlaybackCursors(this);
                    }
                }
                else if(Constants.SKIPBOX == header.mType)
                {
                    BoxHeader BHeader =  new BoxHeader();
                    uint BHeaderSize = Box.ParseBoxHeader(BHeader, TempBuffer, 0, DataLen);

                    if (Constants.MOBIBOX == BHeader.mType)
                    {
                        Moof.ParseElranexBox(this, TempBuffer, BHeaderSize, BHeader.mSize - BHeaderSize);
                    }
                }
                else if(Constants.MFRABOX == header.mType)
                {
                    if(null != mFileContainer.mMfraBox)
                    {
                        Box.FreeMfraBox(mFileContainer.mMfraBox);
                        mFileContainer.mMfraBox = null;
                    }
                    mFileContainer.mMfraBox = new MfraBox();
                    mFileContainer.mMfraBox.mBoxHeader = header;

                    Box.ParseMfraBox(mFileContainer.mMfraBox, TempBuffer, 0, DataLen);
                }
                else if(Constants.MBDCBOX == header.mType)
                {
                    Log.MK_LOGERR("Content is DRM encrypted");
                    return MKResult.MK_E_FAIL;
                }
                else
                {
                    Log.MK_LOGDBG("<ContainerParser> Unsupported Box type: {0}{1}{2}{3}", (header.mType >> 24) & 0xFF,
                    (header.mType >> 16) & 0xFF, (header.mType >> 8) & 0xFF, header.mType & 0xFF);
                    NewEntry = null;
                }

                if(null != NewEntry)
                {
                    mFileContainer.mBoxes.AddLast(NewEntry);
                }

                TempBuffer = null;
            }
            else
            {
                Log.MK_LOGERR("<ContainerParser> Box size smaller than header size");
                return MKResult.MK_E_SNTX;
            }

            return MKResult.MK_S_OK;
        }

        public uint MK_ContainerParser_GetNumberOfTracks()
        {
            if(null != mFileContainer.mMoovBox)
            {
                return (uint)mFileContainer.mMoovBox.mTracks.Count;
            }

            return 0;
        }

        private MK_Sample MK_ReadAndCreateSample(MdatBox aMdatBox, uint aDataOffset, uint aDataLen)
        {
            MK_Sample sample = null;

            uint sampleStartInd = aDataOffset;
            uint sampleEndInd = aDataOffset + aDataLen;
            uint mdatStartInd = aMdatBox.mDataOffset;
            uint mdatEndInd = aMdatBox.mDataOffset + aMdatBox.mDataLen;

            if(null != aMdatBox && null != aMdatBox.mData)
            {
                if(sampleStartInd > mdatStartInd && sampleStartInd < mdatEndInd)
                {
                    // There is an overlap between sample and mdat data so we need to re-allocate the mdat buffer
                    uint dataIndex = sampleStartInd - mdatStartInd;

                    // Copy the mdat data
                    System.Buffer.BlockCopy(aMdatBox.mData, (int)dataIndex, aMdatBox.mData, 0, (int)(aMdatBox.mDataLen - dataIndex));

                    // Update mdat parameters
                    aMdatBox.mDataLen -= dataIndex;
                    aMdatBox.mDataOffset += dataIndex;

                    // Update mdat start and end index
                    mdatStartInd = aMdatBox.mDataOffset;
                    mdatEndInd = aMdatBox.mDataOffset + aMdatBox.mDataLen;
                }

                if (sampleStartInd == mdatStartInd && sampleEndInd <= mdatEndInd)
                {
                    // Allocate the sample data
                    sample = new MK_Sample(aMdatBox.mData, aDataLen, 0, 0, MKResult.MK_TRUE, 0, 0);

                    // The media sample is located at the beggining of the mdat box, so we just have to 
                    // move the mdat buffer and adjust the length and offset
                    System.Buffer.BlockCopy(aMdatBox.mData, (int)aDataLen, aMdatBox.mData, 0, (int)(aMdatBox.mDataLen - aDataLen));

                    // Update mdat parameters
                    aMdatBox.mDataLen -= aDataLen;
                    aMdatBox.mDataOffset += aDataLen;
                }
            }

            return sample;
        }

        private MK_Sample MK_ContainerParser_GetTrackPacket(uint aSampleIndex, uint aTrackIndex)
        {
            TrakBox trakBox = null;
            MdiaBox mdiaBox = null;
            MK_Sample packet = null;
            uint packetOffset = 0;
            MdatBox mdatBox = null;
            uint packetSize = 0;
            StblBox stblBox = null;

            if(aTrackIndex >= MK_ContainerParser_GetNumberOfTracks())
            {
                Log.MK_LOGWARN("Requesting track index {0} when there are {1} tracks available", aTrackIndex, MK_ContainerParser_GetNumberOfTracks());
                return null;
            }

            trakBox = Moov.GetTrakBoxFromIndex(mFileContainer.mMoovBox, aTrackIndex);
            if (null != trakBox)
            {
                mdiaBox = Trak.GetMdiaBox(trakBox);
                if (null != mdiaBox)
                {
                    mdatBox = Mdat.GetMdatBox(mFileContainer);
                    
                    if(null != mdatBox)
                    {
                        stblBox = mdiaBox.mMinfBox.mStblBox;
                        packetOffset = Stbl.MK_STBL_OffsetFromSample(stblBox, aSampleIndex);
                        packetSize = Stbl.MK_STBL_SampleSize(Stbl.MK_STBL_GetSTSZBox(stblBox), aSampleIndex);
                     
                        if(null != (packet = MK_ReadAndCreateSample(mdatBox, packetOffset, packetSize)))
                        {
                            packet.mDur = Stbl.MK_STBL_SampleDuration(stblBox, aSampleIndex);
                            if (null != Stbl.MK_STBL_GetCTTSBox(stblBox))
                            {
                                packet.mTime = Stbl.MK_STBL_SampleTime(stblBox, aSampleIndex);

                                packet.mOffset = Stbl.MK_STBL_CompositionOffset(Stbl.MK_STBL_GetCTTSBox(stblBox), aSampleIndex);
                            }
                            else
                            {
                                packet.mTime = Stbl.MK_STBL_SampleTime(stblBox, aSampleIndex);
                            }
                            packet.mRefTime = (ulong)packet.mTime;
                            packet.mSyncSample = Stbl.MK_STBL_IsSyncSample(stblBox, aSampleIndex);
                            packet.mDataOffset = packetOffset;
                        }
                    }
                }
            }

            return packet;
        }

        private uint MK_GetNextTrack()
        {
            LinkedListNode<TrakBox> it = null;
            TrakBox trak = null;
            MdiaBox mdia = null;
            uint TrackOffset = 0;
            uint TmpOffset;
            uint trackIndex = uint.MaxValue;
            uint returnTrackIndex = 0;

            it = mFileContainer.mMoovBox.mTracks.First;
            TrackOffset = 0;
            while(null != it)
            {
                if(null != (trak = it.Value))
                {
                    if(null != (mdia = Trak.GetMdiaBox(trak)))
                    {
                        TmpOffset = Stbl.MK_STBL_OffsetFromSample(mdia.mMinfBox.mStblBox, trak.mNextSample);
                        if( 0 < TmpOffset && TmpOffset < trackIndex)
                        {
                            /* Found a valid track with a smaller offset*/
                            trackIndex = TmpOffset;
                            returnTrackIndex = TrackOffset;
                        }
                    }
                }

                it = it.Next;
                TrackOffset = TrackOffset + 1;
            }

            return returnTrackIndex;
        }

        private MK_Sample MK_GetNextFragSample(ref uint aTrackIndex)
        {
            if(null == mFileContainer.mMoovBox || mFileContainer.mMdatBoxes.Count == 0)
            {
                aTrackIndex = 0;
                return null;
            }

            return Moof.MK_ContainerParser_GetNextFragmentedSample(this, ref aTrackIndex);
        }


        private MK_Sample MK_ContainerParser_GetNextNonFragSample(ref uint aTrackIndex)
        {
            MK_Sample sample = null;

            TrakBox TrakBox = null;
            uint TrackIndex = 0;

            if( null == mFileContainer.mMoovBox || mFileContainer.mMdatBoxes.Count == 0)
            {
                return null;
            }

            TrackIndex = MK_GetNextTrack();

            TrakBox = Moov.GetTrakBoxFromIndex(mFileContainer.mMoovBox, TrackIndex);
            if(null != TrakBox)
            {
                if( null != (sample = MK_ContainerParser_GetTrackPacket(TrakBox.mNextSample, TrackIndex)))
                {
                    TrakBox.mNextSample = TrakBox.mNextSample + 1;
                    aTrackIndex = TrackIndex;
                    return sample;
                }
            }
            return sample;
        }

        public uint MK_ContainerParser_GetTrackIdByIndex(uint aTrackIndex)
        {
            TrakBox TrakBox = null;

            TrakBox = Moov.GetTrakBoxFromIndex( mFileContainer.mMoovBox, aTrackIndex);

            return TrakBox.mTkhdBox.mTrackId;
        }

        public MK_Sample MK_ContainerParser_GetNextSample(ref uint aIdx)
        {
            if(null != GetNextSampleFunc)
            {
                return GetNextSampleFunc(ref aIdx);
            }

            return null;
        }

        public MK_TrackInfo MK_ContainerParser_GetTrackInfo(uint aIdx)
        {
            TrakBox it = null;
            if(null != mFileContainer)
            {
                if( null != (it = Moov.GetTrakBoxFromIndex(mFileContainer.mMoovBox, aIdx) ))
                {
                    return Trak.MK_Trak_GetInfo(it);
                }
            }
            return null;
        }

        /*! \brief This method is called to perform a seek in the container parser.
         *  \param[in] aTime The time in ms of the requested seek time.
         *  \param[out] aActualTime The actual time of the seek, sample aligned.
         *  \return The number of bytes to skip from the input until the new position.
         */
        public long MK_ContainerParser_Seek(long aTime, ref long aActualTime, ref uint aSeqNo)
        {
            if(null != SeekFunc)
            {
                return SeekFunc(aTime, ref aActualTime, ref aSeqNo);
            }

            return -1;
        }

        private void PrintBoxes()
        {
            LinkedListNode<FileContainerListEntry> it = null;
            FileContainerListEntry Entry = null;
            
            /* For DEBUG reasons only */

            Log.MK_LOGDBG("PrintBoxes:");
            Box.PrintBoxHeader(mFileContainer.mMoovBox.mBoxHeader);
            Moov.PrintMoovBox(mFileContainer.mMoovBox);

            if(mFileContainer.mBoxes.Count == 0)
            {
                return;
            }

            it = mFileContainer.mBoxes.First;

            for(;null != it; it = it.Next)
            {
                Entry = it.Value;
                if(Entry.mType == eBoxType.kFtyp)
                {
                    Box.PrintBoxHeader(Entry.mFtypBox.mBoxHeader);
                }
                else if(Entry.mType == eBoxType.kPdin)
                {
                    Box.PrintBoxHeader(Entry.mPdinBox.mFullBox.mBoxHeader);
                }
                else if (Entry.mType == eBoxType.kMdat)
                {
                    Box.PrintBoxHeader(Entry.mMdatBox.mBoxHeader);
                }
                else if (Entry.mType == eBoxType.kFree)
                {
                    Box.PrintBoxHeader(Entry.mFreeBox.mBoxHeader);
                }
                else if (Entry.mType == eBoxType.kSkip)
                {
                    Box.PrintBoxHeader(Entry.mSkipBox.mBoxHeader);
                }
                else
                {
                    Log.MK_LOGDBG("<ContainerParser> Unsupported box in file container");
                }
            }
        }

        private uint GetSampleNumberFromTime(TrakBox aTrakBox, long aTime)
        {
            MdiaBox mdiaBox = null;
            StszBox stszBox = null;
            long initialSampleTime = 0;
            long finalSampleTime = 0;
            uint sampleNumber = 0;
            long sampleTime = 0;
            long sampleTimeBefore = 0;
            long sampleTimeAfter = 0;

            MKType.MK_ASSERT(!(null == aTrakBox));

            if(null != (mdiaBox = Trak.GetMdiaBox(aTrakBox)))
            {
                /* The start time corresponds to the time of the first sample */
                if(null != (stszBox=  Stbl.MK_STBL_GetSTSZBox(mdiaBox.mMinfBox.mStblBox)))
                {
                    initialSampleTime = Stbl.MK_STBL_SampleTime(mdiaBox.mMinfBox.mStblBox, 1);
                    finalSampleTime = Stbl.MK_STBL_SampleTime(mdiaBox.mMinfBox.mStblBox, stszBox.mSampleCount);
                    sampleNumber = (uint)(aTime/(finalSampleTime - initialSampleTime) * stszBox.mSampleCount);

                    sampleNumber++;

                    while(true)
                    {
                        sampleTime = Stbl.MK_STBL_SampleTime(mdiaBox.mMinfBox.mStblBox, sampleNumber) - aTime;
                        sampleTimeBefore = Stbl.MK_STBL_SampleTime(mdiaBox.mMinfBox.mStblBox, sampleNumber - 1) - aTime;
                        sampleTimeAfter = Stbl.MK_STBL_SampleTime(mdiaBox.mMinfBox.mStblBox, sampleNumber + 1) - aTime;
                        if(Util.MK_Abs_S64(sampleTime) <= Util.MK_Abs_S64(sampleTimeBefore) &&
                            Util.MK_Abs_S64(sampleTime) <= Util.MK_Abs_S64(sampleTimeAfter))
                        {
                            MKType.MK_ASSERT(!(0 == sampleNumber));
                            return sampleNumber;
                        }
                        else
                        {
                            sampleNumber = (Util.MK_Abs_S64(sampleTimeAfter) < Util.MK_Abs_S64(sampleTimeBefore)) ? sampleNumber + 1 : sampleNumber - 1;
                            MKType.MK_ASSERT(!(0 == sampleNumber));
                        }
                        
                    }
                }
            }

            return 0;
        }

        public long MK_ContainerParser_FragSeek(long aTime, ref long aActualTime, ref uint aSeqNo)
        {
            long TargetFileOffset = 0;
            TfraEntry TfraEntry = null;
            MdiaBox Mdia = null;
            TrakBox trakBox = null;
            uint Track = 0;

            if(null == mFileContainer.mMfraBox)
            {
                Log.MK_LOGERR("<ContainerParser> Frag_Seek: Missing Mfra box");
                return MKResult.MK_E_FAIL;
            }

            mHasReachedEndOfFile = MKResult.MK_FALSE;
            mHasIncompleteMdat = MKResult.MK_FALSE;
            mNewSegment = MKResult.MK_TRUE;

            for(Track = 0; Track < MK_ContainerParser_GetNumberOfTracks(); Track++)
            {
                trakBox = Moov.GetTrakBoxFromIndex(mFileContainer.mMoovBox, Track);
                Mdia = Trak.GetMdiaBox(trakBox);

                if (null != (TfraEntry = Moof.MK_ContainerParser_GetTfraEntryForTime(mFileContainer, trakBox.mTkhdBox.mTrackId, Time.MK_Time_Scale(aTime, 1000, 1, MKResult.MK_FALSE), ref aSeqNo)))
                {
                    Log.MK_LOGDBG("<MK_ContainerParser_FragSeek> MK_DataChainFrag_Seek: Time: {0}, SeqNrb: {1}", aTime, aSeqNo);

                    TargetFileOffset = (long)TfraEntry.mMoofOffset;
                    aActualTime = Time.MK_Time_Init((long)TfraEntry.mTime, Mdia.mMdhdBox.mTimeScale, MKResult.MK_FALSE);
                    break;
                }
            }

            if (null == TfraEntry)
            {
                return MKResult.MK_E_FAIL;
            }
            Moof.MK_ContainerParser_ClearFragments(mFileContainer);

            for (Track = 0; Track < mNumberOfPlaybackCursors; Track++)
            {
                Moof.MK_ContainerParser_ResetPlaybackCursor(mPlaybackCursors[Track]);
            }

            return TargetFileOffset;
        }

        public long MK_ContainerParser_NonFragSeek(long aTime, ref long aActualTime, ref uint aSeqNo)
        {
            MdiaBox mdiaBox = null;
            TrakBox trakBox = null;
            LinkedListNode<TrakBox> trakBoxIterator = null;

            uint SampleNumber = 0;
            StssBox StssBox = null;
            LinkedListNode<uint> SampleKeyframe = null;
            uint KeySampleNumber = 1;
            long TargetFileOffset = 0;

            uint ChunkNumber = 0;

            StblBox StblBox = null;

            bool SyncSampleFound = false;

            trakBoxIterator = mFileContainer.mMoovBox.mTracks.First;
            while(null != trakBoxIterator)
            {
                trakBox = trakBoxIterator.Value;
                mdiaBox = Trak.GetMdiaBox(trakBox);
                StblBox = mdiaBox.mMinfBox.mStblBox;

                SampleNumber = GetSampleNumberFromTime(trakBox, Time.MK_Time_Scale(aTime, mdiaBox.mMdhdBox.mTimeScale, 1, MKResult.MK_FALSE));

                if(null != (StssBox = Stbl.MK_STBL_GetSTSSBox(StblBox)))
                {
                    /* Sync point found */
                    SyncSampleFound = true;

                    // Find the first sample smaller or equal to the requested SampleNumber
                    SampleKeyframe = StssBox.mSampleNumber.First;
                    while(null != SampleKeyframe)
                    {
                        /* Find the corresponding keyframe */

                        if(SampleNumber >= KeySampleNumber && SampleNumber <= SampleKeyframe.Value)
                        {
                            Log.MK_LOGDBG("Found sync sample {0} offset in file {1} Time {2}", KeySampleNumber, Stbl.MK_STBL_OffsetFromSample(StblBox, KeySampleNumber), Stbl.MK_STBL_SampleTime(StblBox, KeySampleNumber));
                            break;
                        }

                        KeySampleNumber = SampleKeyframe.Value;
                        SampleKeyframe = SampleKeyframe.Next;
                    }

                    trakBox.mNextSample = KeySampleNumber;

                    
                    TargetFileOffset = Stbl.MK_STBL_OffsetFromSample(StblBox, KeySampleNumber);

                    aActualTime = Time.MK_Time_Init(Stbl.MK_STBL_SampleTime(StblBox, KeySampleNumber), mdiaBox.mMdhdBox.mTimeScale, MKResult.MK_FALSE);
                    
                    break;
                }

                trakBoxIterator = trakBoxIterator.Next;
            }

            trakBoxIterator = mFileContainer.mMoovBox.mTracks.First;
            while(null != trakBoxIterator)
            {
                trakBox = trakBoxIterator.Value;
                mdiaBox = Trak.GetMdiaBox(trakBox);
                StblBox = mdiaBox.mMinfBox.mStblBox;

                if(null == (StssBox = Stbl.MK_STBL_GetSTSSBox(StblBox)))
                {
                    if(SyncSampleFound)
                    {
                        StscBox StscBox = null;

                        ChunkNumber = Stbl.MK_STBL_ChunkFromOffset(StblBox, (uint)TargetFileOffset);
                        if(null != (StscBox = Stbl.MK_STBL_GetSTSCBox(StblBox)))
                        {
                            trakBox.mNextSample = Stbl.MK_STBL_FirstSampleInChunk(StscBox, ChunkNumber);
                            Log.MK_LOGDBG("Offset {0} -> chunk {1} -> sample {2} -> offset {3}", TargetFileOffset, ChunkNumber, trakBox.mNextSample, Stbl.MK_STBL_OffsetFromSample(StblBox, trakBox.mNextSample));
                        }
                    }
                    else
                    {
                        /* If there is no sync point it is not possible to find it, so then we infer the sample number from the time */ 

                        trakBox.mNextSample = GetSampleNumberFromTime(trakBox, Time.MK_Time_Scale(aTime, mdiaBox.mMdhdBox.mTimeScale, 1, MKResult.MK_FALSE));
                        TargetFileOffset = Stbl.MK_STBL_OffsetFromSample(StblBox, trakBox.mNextSample);
                        aActualTime = Time.MK_Time_Init(Stbl.MK_STBL_SampleTime(StblBox, trakBox.mNextSample), mdiaBox.mMdhdBox.mTimeScale, MKResult.MK_FALSE);
                        Log.MK_LOGDBG("Didn't find a track with sync samples, using seek time as reference(time {0} -> sample {1} -> offset {2} and actual time {3})", aTime, trakBox.mNextSample, TargetFileOffset, aActualTime);

                    }
                }

                trakBoxIterator = trakBoxIterator.Next;
            }            

            LinkedListNode<MdatBox> MdatBoxIterator = mFileContainer.mMdatBoxes.First;
            MdatBox CurrMdatBox = null;
            if(null != MdatBoxIterator && null != (CurrMdatBox = MdatBoxIterator.Value))
            {
                CurrMdatBox.mDataOffset = (uint)TargetFileOffset;
                CurrMdatBox.mDataLen = 0;
            }

            return TargetFileOffset;
        }

        public long MK_ContainerParser_GetDuration()
        {
            MvhdBox MvhdBox = null;
            long BiggestDuration = 0;
            long CurrTrackDuration;
            uint TrackCount;

            if(null != (MvhdBox = Moov.GetMvhdBox(mFileContainer.mMoovBox)))
            {
                if((MvhdBox.mTimeScale != 0) && (0 != (BiggestDuration = Time.MK_Time_Init((long)MvhdBox.mDuration, MvhdBox.mTimeScale, MKResult.MK_FALSE))))
                {
                    return BiggestDuration;
                }
            }

            for(TrackCount = 0; TrackCount < MK_ContainerParser_GetNumberOfTracks(); TrackCount++)
            {
                MK_TrackInfo info = null;
                if(null != (info = MK_ContainerParser_GetTrackInfo(TrackCount)))
                {
                    CurrTrackDuration = info.mEndTime - info.mBeginTime;
                    if(CurrTrackDuration > BiggestDuration)
                    {
                        BiggestDuration = CurrTrackDuration;
                    }
                }
            }
            return BiggestDuration;
        }

        public int MK_ContainerParser_SetFileBoxFunc(MK_FileBoxFunc aFunc, object aObj)
        {
            mFileBoxFunc = aFunc;
            mFileBoxFuncObj = aObj;

            return MKResult.MK_S_OK;
        }

        public bool MK_ContainerParser_IsTrackEnded(uint aIdx)
        {
            StblBox StblBox = null;
            StszBox StszBox = null;
            TrakBox TrakBox = null;
            MdiaBox MdiaBox = null;

            if(null != (TrakBox = Moov.GetTrakBoxFromIndex(mFileContainer.mMoovBox, aIdx)))
            {
                if(null != (MdiaBox = Trak.GetMdiaBox(TrakBox)))
                {
                    StblBox = MdiaBox.mMinfBox.mStblBox;
                    StszBox = Stbl.MK_STBL_GetSTSZBox(StblBox);

                    if(0 < StszBox.mSampleCount) /* There is an Stsz box, sample sizes are known */
                    {
                        Log.MK_LOGDBG("MK_ContainerParser_IsTrackEnded: StszBox with samples found");
                        if(StszBox.mSampleCount != TrakBox.mNextSample - 1)
                        {
                            return MKResult.MK_FALSE;
                        }
                        else
                        {
                            return MKResult.MK_TRUE;
                        }
                    }
                    else /* Sample size no defined, look for Trex box */
                    {
                        if(null == mPlaybackCursors)
                        {
                            return MKResult.MK_FALSE;
                        }

                        if(Moof.MK_ContainerParser_NoOfSamplesInTraf(mPlaybackCursors[aIdx]) == mPlaybackCursors[aIdx].mReadTrafSamples &&
                            MKResult.MK_TRUE ==  mHasReachedEndOfFile)
                        {
                            return MKResult.MK_TRUE;
                        }
                        else
                        {
                            return MKResult.MK_FALSE;
                        }
                    }
                }
            }

            return MKResult.MK_FALSE;
        }

        public static uint MK_ContainerParser_GetLastFragSeqNo(ContainerParser aCP)
        {
            LinkedListNode<MoofBox> lastMoofNode = null;
            MoofBox lastMoof = null;

            if( 0 < aCP.mFileContainer.mMoofBoxes.Count)
            {
                lastMoofNode = aCP.mFileContainer.mMoofBoxes.Last;
                lastMoof = lastMoofNode.Value;
                return lastMoof.mMfhdBox.mSequenceNumber;
            }
            return 0;
        }

        public bool MK_ContainerParser_HasMfraBox()
        {
            if(null == mFileContainer)
            {
                return MKResult.MK_FALSE;
            }

            return (null != mFileContainer.mMfraBox) ? MKResult.MK_TRUE : MKResult.MK_FALSE;
        }

        public uint MK_ContainerParser_GetMfraSize(byte[] aData, uint aOffset, uint aDataLen)
        {
            uint mfroSize = 0;
            uint headerSize = 0;
            BoxHeader Header = new BoxHeader();
            FullBox FullBox = new FullBox();
            uint Offset = aOffset;

            headerSize = Box.ParseBoxHeader(Header, aData, Offset, aDataLen);
            Offset += headerSize;

            if(Constants.MFROBOX == Header.mType)
            {
                Offset += Box.ParseFullBox(FullBox, aData, Offset);
                mfroSize = Endian.MK_LdB_U32(aData, Offset);
            }

            return mfroSize;
        }

        public bool MK_ContainerParser_HasMoovBox()
        {
            if (null == mFileContainer)
            {
                return MKResult.MK_FALSE;
            }

            return (null != mFileContainer.mMoovBox) ? MKResult.MK_TRUE : MKResult.MK_FALSE;

        }

        public bool MK_ContainerParser_HasIncompletMdat()
        {
            return mHasIncompleteMdat;
        }

        public BndwBox MK_ContainerParser_GetBndwBox()
        {
            if (null == mFileContainer)
            {
                return null;
            }

            return mFileContainer.mElranexBox.mBndwBox;
        }

        public SuvaBox MK_ContainerParser_GetSuvaBox()
        {
            if (null == mFileContainer)
            {
                return null;
            }

            return mFileContainer.mElranexBox.mSuvaBox;
        }

        public MK_VinfBox MK_ContainerParser_GetVinfBox()
        {
            if (null == mFileContainer)
            {
                return null;
            }

            return mFileContainer.mElranexBox.mVinfBox;
        }

        public void MK_ContainerParser_ClearOffset()
        {
            mCurOffsetInFile = 0;
        }
    }
}
