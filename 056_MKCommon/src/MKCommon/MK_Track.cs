using ElvaZo;

namespace MKCommon
{
    /**
        Collection of functions for tracks.
        JAVA-MODIFIED
    */
    public class MK_Track
    {
        public MK_Node mSink = null;
        public MK_Node mSrc = null;
        public MK_TrackInfo mTrackInfo = null;
        public MK_TrackInfo mTrackInfoInt = null; // the interim trackinfo might be different due to BA or Adaption; it is used to set up the pipeline

        public bool mEnabled = false;
        public bool mEnded = false;
        public long mTotTime = ((long)(0));
        public long mBaseTime = ((long)(0));
        private uint mIdx = ((uint)(0));

        private MK_TrackEvtFunc EvtFunc = null;
        private object EvtFuncObj = null;

        /**
            Track constructor
        */
        public MK_Track(
                MK_TrackInfo aInfo,
                uint aIdx)
        {
            mTrackInfo = aInfo;
            mEnabled = MKResult.MK_FALSE;
            mEnded = MKResult.MK_FALSE;
            mIdx = aIdx;
        }

        /// <summary>
        /// Relays a sink event to the track's own callback, adding this track's index so one
        /// handler can serve several tracks.
        /// </summary>
        private void MK_Track_HandleTrackEvt(
                object aObj,
                MK_TrackEvt aEvt,
                object aData)
        {
            MK_Track mtrack;
            MK_Track track;
            mtrack = null;
            track = (MK_Track)aObj;
            mtrack = track;
            // Events are dropped silently until MK_Track_SetEventFunc has installed a callback.
            if (((null != track) && (null != mtrack.EvtFunc)))
            {
                mtrack.EvtFunc(
                    mtrack.EvtFuncObj,
                    mtrack.mIdx,
                    aEvt,
                    aData);
            }
        }

        /**
            Set the sink of a track.

            Parameters:
            track - pointer to track
            sink - pointer to sink
        */
        public void MK_Track_SetSink(
                MK_Sink aSink)
        {
            MK_Sink sink;

            // The old node is detached without calling its FreeFunc, so replacing a sink does not
            // free the previous one.
            if ((null != mSink))
            {
                mSink.mObject = null;
                mSink = null;
            }
            if ((null != aSink))
            {
                mSink = new MK_Node();
                mSink.mObject = aSink;
                mSink.FreeFunc = MK_Sink.MK_Sink_FreeNode;
                // The sink is read back through the new node so it gets the relay handler, with
                // this track as the object passed back.
                if ((null != (sink = MK_Track_GetSink())))
                {
                    sink.MK_Sink_SetEvtFunc(
                    MK_Track_HandleTrackEvt,
                    this);
                }
            }
        }

        /**
            Returns the track sink.

            Parameters:
            track - pointer to track

            Return:
            Sink of the track on success, NULL on error
        */
        public MK_Sink MK_Track_GetSink()
        {
            MK_Node node;

            if ((null != (node = mSink)))
                return ((MK_Sink)node.mObject);
            return null;
        }

        /**
            Free a track.

            Parameters:
            track - pointer to track

            Returns:
            MK_S_OK on success, MK_E_FAIL on error
        */
        public int MK_Track_Free()
        {
            // FreeFunc runs before the node is dropped; afterwards the track has no sink and
            // sink-based getters fall back to their defaults.
            if ((null != mSink))
            {
                if ((null != mSink.FreeFunc))
                {
                    mSink.FreeFunc(mSink);
                }
                mSink = null;
            }
            if ((null != mTrackInfo))
            {
                mTrackInfo.MK_TrackInfo_Destroy();
            }
            // The interim info is destroyed separately from mTrackInfo, so both may be set at
            // once.
            if ((null != mTrackInfoInt))
            {
                mTrackInfoInt.MK_TrackInfo_Destroy();
            }
            return MKResult.MK_S_OK;
        }

        /**
            Flush the buffer of a track.

            Parameters:
            track - pointer to track

            Returns:
            MK_S_OK on success, MK_E_FAIL on error
        */
        public int MK_Track_Flush()
        {
            MK_Sink sink;
            sink = null;
            if ((null != (sink = MK_Track_GetSink())))
            {
                return sink.MK_Sink_FlushBuffer();
            }
            return MKResult.MK_E_FAIL;
        }

        /**
            Get a sample from the track sink.

            Parameters:
            track - pointer to track

            Returns:
            pointer to sample on success, NULL on error
        */
        public MK_Sample MK_Track_GetSample()
        {
            MK_Sample sp;
            MK_Sink snk;
            snk = null;
            sp = null;
            // A playlist-end sample still goes to the caller; it only marks the track as ended.
            if ((null != (snk = MK_Track_GetSink())))
            {
                if ((null != (sp = snk.MK_Sink_GetSample())))
                {
                    if (MK_SampleType.MK_kSampleType_PlaylistEnd == sp.MK_Sample_GetType())
                    {
                        MK_Track_SetEnded(MKResult.MK_TRUE);
                    }
                    return sp;
                }
                else if (MK_Track_GetEnded())
                {
                    snk.MK_Sink_Ended();
                }
            }
            return null;
        }

        /**
            Get the TimeRes (e.g. for AMR a value of 8000 equals 50ms with a Time::mUnits = 20). With this resolution the Sample time in
            "ticks" can be converted to a time value.

            Parameters:
            track - pointer to track

            Returns:
            value in units, 0 on error
        */
        public uint MK_Track_GetTimeRes()
        {
            if ((null == mTrackInfo))
            {
                return ((uint)(0));
            }
            return mTrackInfo.mTimeRes;
        }

        /**
            Update the timeline.

            Parameters:
            track - pointer to track

            Returns:
            MK_S_OK on success, MK_E_FAIL on error
        */
        public int MK_Track_UpdateTimeline()
        {
            MK_FileSrc fs;
            fs = null;
            if ((MKResult.MK_TRUE == mEnabled))
            {
                // mSrc is dereferenced without a null check, so an enabled track must have a
                // source before this is called.
                if ((null != (fs = ((MK_FileSrc)mSrc.mObject))))
                {
                    // The times add up across items: each next item's duration grows mTotTime,
                    // which AddSample adds to every sample time.
                    mTotTime += fs.MK_FileSrc_GetNext();
                }
            }
            return MKResult.MK_S_OK;
        }

        /**
            Adds a sample to a track.

            Parameters:
            track - pointer to track
            aSample - sample to add

            Returns:
            Result of the source data function on success, MK_E_FAIL on error
        */
        public int MK_Track_AddSample(
                MK_Sample aSample)
        {
            if ((null != mSrc))
            {
                if ((null != mSrc.DataFunc))
                {
                    // Changes the caller's sample in place to the running timeline; calling it
                    // twice on one sample adds the offset twice.
                    aSample.mTime += mTotTime;
                    /* No flags currently used */
                    return mSrc.DataFunc(
                            mSrc,
                            aSample,
                            0);
                }
            }
            return MKResult.MK_E_FAIL;
        }

        /**
            Switch track to buffering state

            Parameters:
            track - pointer to track
        */
        public void MK_Track_SetBuffering()
        {
            MK_Sink snk;
            snk = null;
            if ((null != (snk = MK_Track_GetSink())))
            {
                // State is set before the event fires, so handlers already read Buffering.
                snk.MK_Sink_SetState(MK_TrackState.kTrackState_Buffering);
                snk.MK_Sink_Evt(MK_TrackEvt.kTrackEvt_BufferingStart, null);
            }
        }

        /**
            Returns the track state.
            JAVA-MODIFIED

            Parameters:
            track - pointer to track

            Return:
            Track state of the track on success, MK_TrackState_Unknown on error
        */
        public MK_TrackState MK_Track_GetState()
        {
            MK_Sink sink;
            sink = null;
            if ((null != (sink = MK_Track_GetSink())))
                return sink.MK_Sink_GetState();
            return MK_TrackState.kTrackState_Unknown;
        }


        /**
            Returns the track sink empty state

            Parameters:
            track - pointer to track

            Return:
            MK_TRUE if sink is empty, otherwise MK_FALSE
        */
        public bool MK_Track_IsEmpty()
        {
            MK_Sink snk;
            snk = null;
            if ((null != (snk = MK_Track_GetSink())))
            {
                return snk.MK_Sink_IsEmpty();
            }
            // A track with no sink counts as empty.
            return MKResult.MK_TRUE;
        }

        /**
            Returns the track info

            Parameters:
            track - pointer to track

            Return:
            Pointer to MK_TrackInfo of the track, NULL on error
        */
        public MK_TrackInfo MK_Track_GetInfo()
        {
            return (mTrackInfo);
        }

        /**
            Enables a track.

            Parameters:
            track - pointer to track
        */
        public void MK_Track_Enable()
        {
            MK_FileSrc fs;
            // The flag is set even when there is no source to pass it on to.
            mEnabled = MKResult.MK_TRUE;
            if ((null != (fs = MK_Track_GetSrc())))
            {
                fs.MK_FileSrc_SetEnabled(MKResult.MK_TRUE);
            }
        }


        /**
            Disables a track.

            Parameters:
            track - pointer to track
        */
        private void MK_Track_Disable()
        {
            MK_FileSrc fs;
            mEnabled = MKResult.MK_FALSE;
            if ((null != (fs = MK_Track_GetSrc())))
            {
                fs.MK_FileSrc_SetEnabled(MKResult.MK_FALSE);
            }
        }

        /**
            Get the time, time item and name.

            Parameters:
            track - pointer to track
            time - pointer to time variable
            item_time - pointer to item time variable
            name - pointer to name variable
            JAVA-MODIFIED

            Return:
            Returns MK_S_OK on succes, MK_E_FAIL on error
        */
        public int MK_Track_GetPosition(
                ref long aTime,
                ref long aTimeItem,
                ref string aNameItem)
        {
            MK_Sink sink;
            sink = null;
            if ((null != (sink = MK_Track_GetSink())))
                return sink.MK_Sink_GetPosition(ref aTime, ref aTimeItem, ref aNameItem);
            return MKResult.MK_E_FAIL;
        }

        /**
            Get the track index.

            Parameters:
            track - pointer to track

            Return:
            Track index on success, 0 on error
        */
        public uint MK_Track_Idx()
        {
            return mIdx;
        }

        /**
            Check if track is video track
            Assumes at most one video track! Make sure of this when constructing the session.

            Parameters:
            track - pointer to track

            Return:
            MK_TRUE if video track
        */
        public bool MK_Track_IsVideo()
        {
            // Without track info the track never counts as video.
            if ((null == mTrackInfo))
            {
                return MKResult.MK_FALSE;
            }

            return (MK_MediaInfo.MK_MediaType.kMediaType_Video == mTrackInfo.mType);
        }

        /**
            Set track event function.
            JAVA-MODIFIED

            Parameters:
            track - pointer to track
            func - pointer to my event function
        */
        public void MK_Track_SetEventFunc(
                MK_TrackEvtFunc aFunc,
                object aObj)
        {
            this.EvtFunc = aFunc;
            this.EvtFuncObj = aObj;
        }

        /**
            Sets a tracks enabled variable.

            Parameters:
            track - pointer to track
            enabled - _TRUE, _FALSE
        */
        public void MK_Track_SetEnabled(
                bool aEnabled)
        {
            // Only the flag changes; unlike Enable and Disable, the source is not told.
            mEnabled = aEnabled;
        }

        /**
            Gets a tracks enabled variable.
            JAVA-MODIFIED

            Parameters:
            track - pointer to track

            Return:
            _TRUE, _FALSE
        */
        public bool MK_Track_GetEnabled()
        {
            return (mEnabled);
        }

        /**
            Checks if a track at end of media
            JAVA-MODIFIED

            Parameters:
            track - pointer to track

            Return:
            MK_TRUE if at end, MK_FALSE otherwise
        */
        public bool MK_Track_IsEnded()
        {
            // This asks the sink node, while mEnded holds the playlist-end flag; the two can
            // differ.
            return ((null != mSink) && (null != mSink.IsEndedFunc) && (mSink.IsEndedFunc()));
        }

        /**
            Sets a tracks ended variable.

            Parameters:
            track - pointer to track
            MK_TRUE when end reached, MK_FALSE otherwise
        */
        public void MK_Track_SetEnded(bool aEnded)
        {
            mEnded = aEnded;
        }

        /**
            Gets a tracks ended variable

            Parameters:
            track - pointer to track

            Return:
            MK_TRUE when end reached, MK_FALSE otherwise
        */
        public bool MK_Track_GetEnded()
        {
            return (mEnded);
        }

        /**
            Get the source of a track.

            Parameters:
            track - pointer to track

            Return:
            Pointer to source of a track on success, NULL on error
        */
        public MK_FileSrc MK_Track_GetSrc()
        {
            MK_Node node;

            if ((null != (node = mSrc)))
                return ((MK_FileSrc)node.mObject);
            return null;
        }

        /**
            Get the buffering level (duration of buffered media) of a track.

            Parameters:
            track - pointer to track

            Return:
            Duration of buffered media, 0 on error
        */
        public long MK_Track_BufferSize()
        {
            MK_Sink snk;
            snk = null;
            if ((null != (snk = MK_Track_GetSink())))
            {
                // The result is a duration of buffered media, not a byte count.
                return snk.MK_Sink_GetTimeInBuffer();
            }
            return ((long)(0));
        }
    }
}
