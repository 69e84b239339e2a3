/*
 * Feeds H.264 video and AAC audio from an MK_Player into the media pipeline as a
 * MediaStreamSource. The constructor wires up the player's event, error, state, buffer and request
 * callbacks. OpenMediaAsync opens the stored URL or playlist, and the player's Open event then
 * builds the Track table, starts playback and reports the streams. GetSampleAsync pulls samples
 * for each stream from the player and converts their timestamps to 100-ns ticks, while SeekAsync
 * and the Start event together complete seeks. Errors raised during playback are held in
 * mErrorOccurred until the next sample request, and mIsClosing, guarded by a lock on the instance,
 * keeps a late Open event from reporting after Stop.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Media;

using ElvaZo;
using ElvaZo.MKEvent;
using MKCommon;
using static MKCommon.Event;
using static MKCommon.State;
using MediaKit;

namespace MideLia
{
    /// <summary>
    /// Per-stream record that links a player track to the description handed to the pipeline.
    /// Entries are created in the Open event, and mDesc is only filled later in ReportOpened.
    /// </summary>
    public class Track
    {
        public MK_TrackInfo mInfo;
        public MediaStreamDescription mDesc;
        /// <summary>
        /// Index of this track in the player's own track list. It differs from the track's position
        /// in mTracks when unsupported tracks are skipped.
        /// </summary>
        public UInt32 mMediaKitTrackIdx;
        /// <summary>
        /// Set when a PlaylistEnd sample arrives for this track; GetSampleAsync then answers
        /// requests for it with an empty end-of-stream sample.
        /// </summary>
        public bool mEnded;
        public Track()
        {
            mEnded = false;
        }
    }

    public class ElranexSrc : MediaStreamSource
    {
        /// <summary>
        /// Means both "seek allowed" and "playback still active". SeekAsync sets it on the first
        /// seek, Stop and CloseMedia clear it, and GetSampleAsync clears it once every track has
        /// ended.
        /// </summary>
        private bool mCanSeek;
        private string mUrl;

        /// <summary>
        /// Playlist source and its add flag; OpenMediaSync uses them only when no URL was stored.
        /// </summary>
        private string mPlaylist;
        private bool mAdd;

        private MK_Player mPlayer;
        /// <summary>
        /// Sized in the Open event to the number of supported tracks; mTrackCnt counts the filled
        /// entries and bounds every loop over the array.
        /// </summary>
        private Track[] mTracks;
        private UInt32 mTrackCnt;
        /// <summary>
        /// Last buffer fill reported by the player, or 100 when buffering is off; values under 100
        /// make GetSampleAsync report progress.
        /// </summary>
        private UInt32 mBufferLevel;
        /// <summary>
        /// Set by ErrorFunc when an error arrives during playback, so the error is reported from
        /// GetSampleAsync and not from the player callback.
        /// </summary>
        private bool mErrorOccurred;
        private _GetDecoderStat mDecStatCallback;
        private _StreamClosed mStreamClosedCallback;
        /// <summary>
        /// Maximum video size from the Open event; it is copied into the H.264 stream attributes.
        /// </summary>
        private MK_MaxRes mMaxRes;
        /// <summary>
        /// Position in milliseconds set through SetPosition; SeekAsync substitutes it when asked to
        /// seek to zero.
        /// </summary>
        private UInt32 mSeekPos;
        private string mErrorMsg = "";
        /// <summary>
        /// Guarded by a lock on this instance; once Stop sets it, a pending Open event no longer
        /// calls ReportOpened.
        /// </summary>
        private bool mIsClosing = false;
        /// <summary>
        /// Registers an additional event callback on the player, with this source as its context
        /// object.
        /// </summary>
        public void SetEventFuncJ(MK_EventFunc aEvtFuncJ)
        {
            mPlayer.MK_Player_SetEventFuncJ(aEvtFuncJ, this);
        }
        public void SetStreamClosedCallback(_StreamClosed aCallback)
        {
            mStreamClosedCallback = aCallback;
        }
        public void SetPosition(UInt32 aPos)
        {
            mSeekPos = aPos;
        }

        /// <summary>
        /// Player event handler. The Open event drives stream setup and playback start, the Start
        /// event finishes a seek begun in SeekAsync, and an End event carrying a failure code goes
        /// to ErrorFunc; every other event is only logged.
        /// </summary>
        private void EventFunc(object aObj, MK_Event aEvt, object aArg)
        {
            if (MK_Event.MK_kEvent_Open == aEvt) 
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_Open");

                // The Open event's argument carries the maximum resolution, which is kept for
                // ReportOpened.
                mMaxRes = (MK_MaxRes)aArg;
                Log.MK_LOGDBG("[ElranexSrc] MaxHeight: {0}, MaxWidth: {1}", mMaxRes.mMaxHeight, mMaxRes.mMaxWidth);

                // retrieves the number of tracks available
                UInt32 lTracks=mPlayer.MK_Player_GetTrackCount();

                // The first pass only counts supported tracks so the array can be sized exactly.
                // The second pass must accept the same tracks, because mTrackCnt indexes the array
                // sized from this count.
                UInt32 trcnt = 0;
                UInt32 i;
                UInt32 lTrackid;

                // counts how many AAC and H.264 tracks the source has
                for (i = 0; i < lTracks; i++)
                { 
                    MK_TrackInfo lInfo=null;
                    if (null!=(lInfo=mPlayer.MK_Player_GetTrackInfo(i)))
                    {
                        if (MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264 == lInfo.mFormat ||
                            MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A == lInfo.mFormat) { ++trcnt; }                        
                    }
                }

                // creates the MediaKitTrack array
                mTracks = new Track[trcnt];
                
                // inits all supported MediaKitTracks and enables the acctually playing MediaKitTracks
                for (lTrackid = 0; lTrackid < lTracks; ++lTrackid)
                {
                    MK_TrackInfo lInfo = null;
                    // Second pass: each supported track gets a Track entry in player order and is
                    // enabled, while other formats are neither stored nor enabled. Example: tracks
                    // [H264, other, MP4A] give mTracks[0] with index 0 and mTracks[1] with index
                    // 2.
                    if (null != (lInfo = mPlayer.MK_Player_GetTrackInfo(lTrackid)))
                    { // dealing only with MP4A or H264 tracks
                        if (MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264 == lInfo.mFormat ||
                            MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A == lInfo.mFormat)
                        {
                            // adds Track Description
                            mTracks[mTrackCnt] = new Track();
                            mTracks[mTrackCnt].mInfo = lInfo;
                            mTracks[mTrackCnt].mMediaKitTrackIdx = lTrackid;
                            
                            // enables track
                            mPlayer.MK_Player_EnableTrack(lTrackid);
                            ++mTrackCnt;
                        }                       
                    }
                }

				//Start Playing
                int lRes = 0;
                // MK_S_COND is a success code, so it is tested before MK_FAIL; on it the method
                // returns without reporting the media as opened. Any failing code throws out of
                // the event handler.
                if (MKResult.MK_S_COND == (lRes = mPlayer.MK_Player_Play())) 
                {
                    Log.MK_LOGDBG("MK_Player_Play returned MK_S_COND - closing");
                    return;
                }
                else if (MKResult.MK_FAIL(lRes)) { throw new Exception("MK_Player_Play Failed!"); }
                // This lock pairs with the one in Stop. Whichever call takes it first decides the
                // outcome, so ReportOpened runs only if Stop has not yet marked the source as
                // closing.
                bool locked = false;
                try
                {
                    Monitor.Enter(this, ref locked);
                    if (!mIsClosing)
                        ReportOpened();
                }
                finally
                {
                    if (locked) Monitor.Exit(this);
                }

            }
            else if (MK_Event.MK_kEvent_Start == aEvt) // seek or play procedure has been comleted
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_Start");
                // The Start event's argument is the position reached. It is reported as a seek
                // completion only while mCanSeek is set, scaled by 10000000 into the 100-ns ticks
                // the pipeline expects.
                Int64 lWantedTime = (Int64)aArg;

                if (mCanSeek)
                {
                    Int64 lActualTime = ElvaZo.Time.MK_Time_Scale(lWantedTime, 10000000L, 1, false);
                    Log.MK_LOGDBG("[ElranexSrc] lActualTime {0}", lActualTime);
                    ReportSeekCompleted(lActualTime);
                }
            }
            else if (MK_Event.MK_kEvent_End == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_End");
                // The End event's argument is a result code. A successful end is ignored here,
                // because end of stream is detected from PlaylistEnd samples in GetSampleAsync.
                int lErr = (int)aArg;
                if (MKResult.MK_FAIL(lErr))
                {
                    ErrorFunc(aObj, lErr);
                }
            }
            else if (MK_Event.MK_kEvent_Reset == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_Reset");
            }
            else if (MK_Event.MK_kEvent_Flush == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_Flush");
            }
            else if (MK_Event.MK_kEvent_Stat == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_Stat");
            }
            else if (MK_Event.MK_kEvent_FragStart == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_FragStart");
            }
            else if (MK_Event.MK_kEvent_FragEnd == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_FragEnd");
            }
            else if (MK_Event.MK_kEvent_ItemStart == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_ItemStart");
            }
            else if (MK_Event.MK_kEvent_ItemEnd == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_ItemEnd");
            }
            else if (MK_Event.MK_kEvent_PlaylistStart == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_PlaylistStart");
            }
            else if (MK_Event.MK_kEvent_PlaylistEnd == aEvt)
            {
                Log.MK_LOGDBG("[ElranexSrc] Got MK_kEvent_PlaylistEnd");
            }
            else
            {
                Log.MK_LOGDBG("[ElranexSrc] Got unknown event");
            }
        }

        /// <summary>
        /// Looks up a readable description of the code and stores it in mErrorMsg. Outside the
        /// Playing state the error is reported to the pipeline at once; while playing, only
        /// mErrorOccurred is set, and GetSampleAsync reports the error on the next request.
        /// </summary>
        private void ErrorFunc(object aObj, int aErr)
        {
            string lName = null;
            mErrorMsg = MediaKit.Result.MK_Player_GetResultDesc(aErr, ref lName);
            Log.MK_LOGDBG("[ElranexSrc] An error was encountered. Code:{0} Description:{1}", aErr, mErrorMsg);

            if (MK_State.MK_kState_Playing != mPlayer.MK_Player_GetState())
            {
                base.ErrorOccurred(mErrorMsg);
            }
            else
                mErrorOccurred = true;
        }

        private void StateFunc(object aObj, MK_State aWas, MK_State aIs)
        {
            Log.MK_LOGTRAC("[ElranexSrc] StateFunc: Old state: {0}, New state: {1}", aWas, aIs);
        }

        /// <summary>
        /// aOn tells whether buffering is active. Example: aOn true with aFill 40 stores 40, and
        /// GetSampleAsync reports 0.4 progress; aOn false stores 100, which stops the progress
        /// reports.
        /// </summary>
        private void BufferFunc(object aObj, bool aOn, UInt32 aFill)
        {
            Log.MK_LOGTRAC("[ElranexSrc] BufferFunc: Buffer fill {0}", aFill);

            mBufferLevel = aOn ? aFill : 100;
        }

        /// <summary>
        /// Requires a player. Registers all callbacks with this instance as context, and registers
        /// the request callback only when a decoder statistics delegate is given, since
        /// RequestCallback has nothing to supply without one.
        /// </summary>
        public ElranexSrc(Assembly resourceAssembly, MK_Player aPlayer, _GetDecoderStat aDecStatCallback)
            : base()
        {
            MKType.MK_ASSERT(null != aPlayer);
            mPlayer = aPlayer;

            mDecStatCallback = aDecStatCallback;
            mPlayer.MK_Player_SetEventFunc(EventFunc,this);
            mPlayer.MK_Player_SetErrorFunc(ErrorFunc, this);
            mPlayer.MK_Player_SetStateFunc(StateFunc, this);
            mPlayer.MK_Player_SetBufferFunc(BufferFunc, this);
            if (mDecStatCallback != null)
            {
                mPlayer.MK_Player_SetRequestFunc(RequestCallback, this);
            }

            base.AudioBufferLength = 15;
        }

        /// <summary>
        /// Marks the source as closing under the same lock EventFunc takes before ReportOpened,
        /// then clears mCanSeek and stops the player. Later sample requests in the Stopped state
        /// then return without a sample.
        /// </summary>
        public void Stop()
        {
            Log.MK_LOGTRAC("[ElranexSrc] Stop Enter");

            bool locked = false;
            try
            {
                Monitor.Enter(this, ref locked);
                mIsClosing = true;
            }
            finally
            {
                if (locked) Monitor.Exit(this);
            }

            mCanSeek = false;
            mPlayer.MK_Player_Stop();
            Log.MK_LOGTRAC("[ElranexSrc] Stop Leave");
        }

        /// <summary>
        /// Called by the pipeline when the media closes: stops and closes the player, then notifies
        /// the closed callback, if one was set.
        /// </summary>
        protected override void CloseMedia()
        {
            Log.MK_LOGTRAC("[ElranexSrc] CloseMedia Enter");

            mCanSeek = false;
            mPlayer.MK_Player_Stop();
            mPlayer.MK_Player_Close(true);
            if (mStreamClosedCallback != null)
                mStreamClosedCallback();
            Log.MK_LOGTRAC("[ElranexSrc] CloseMedia Leave");
        }

        protected override void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind)
        {
            Log.MK_LOGDBG("[ElranexSrc] GetDiagnosticAsync {0}", diagnosticKind);
        }

        /// <summary>
        /// Serves one sample request for the given stream type. A pending error is reported first,
        /// and a stopped player with mCanSeek cleared gets no answer. Otherwise the method finds
        /// the matching track and polls the player until a media sample, an end of track, an error
        /// or a stop ends the loop; each exit path reports at most one sample.
        /// </summary>
        protected override void GetSampleAsync(MediaStreamType aMediaStreamType)
        {
            UInt32 lTrackNum=0;
            MK_Sample lSmp=null;
            var attributes = new Dictionary<MediaSampleAttributeKeys, string>();

            Log.MK_LOGTRAC("[ElranexSrc] GetSampleAsync Enter");

            // Deferred error from ErrorFunc: a video request gets the error reported, and an audio
            // request gets an empty sample, which ends the audio stream.
            if (mErrorOccurred)
            {
                Log.MK_LOGERR("[ElranexSrc] ErroOccurred {0}", mErrorMsg);
                if (MediaStreamType.Video == aMediaStreamType)
                {
                    Log.MK_LOGDBG("[ElranexSrc] Video sample requested, Report ErrorOccurred");
                    
                    base.ErrorOccurred(mErrorMsg);
                    return;
                }
                else if (MediaStreamType.Audio == aMediaStreamType)
                {
                    Log.MK_LOGDBG("[ElranexSrc] Audio sample requested, send null sample");
                    MediaStreamSample msSamp = new MediaStreamSample(mTracks[lTrackNum].mDesc, null, 0, 0, 0, attributes);
                    base.ReportGetSampleCompleted(msSamp);
                }

                return;
            }
            else if ((MK_State.MK_kState_Stopped == mPlayer.MK_Player_GetState()) && !mCanSeek)
            {
                return;
            }

            // Maps the requested stream type to the first track with that type; if none matches,
            // lTrackNum stays 0.
            for (UInt32 i = 0; i < mTrackCnt; ++i)
            {
                if (mTracks[i].mDesc.Type == aMediaStreamType)
                {
                    lTrackNum = i;
                    break;
                }
            }

            while (true)
            {
                 // The player returns null when no sample is ready; the loop then checks the
                 // error, stop and end conditions before trying again.
                 lSmp = mPlayer.MK_Player_GetTrackSample(mTracks[lTrackNum].mMediaKitTrackIdx);

                 if (null == lSmp)
                 {
                     if (mErrorOccurred)
                     {
                         Log.MK_LOGERR("[ElranexSrc] ErroOccurred {0}", mErrorMsg);
                         if (MediaStreamType.Video == aMediaStreamType)
                         {
                             Log.MK_LOGDBG("[ElranexSrc] Video sample requested, Report ErrorOccurred");
                             
                             base.ErrorOccurred(mErrorMsg);
                             return;
                         }
                         else if (MediaStreamType.Audio == aMediaStreamType)
                         {
                             Log.MK_LOGDBG("[ElranexSrc] Audio sample requested, send null sample");
                             MediaStreamSample msSamp = new MediaStreamSample(mTracks[lTrackNum].mDesc, null, 0, 0, 0, attributes);
                             base.ReportGetSampleCompleted(msSamp);
                         }

                         return;
                     }
                     else if ((MK_State.MK_kState_Stopped == mPlayer.MK_Player_GetState()) && !mCanSeek)
                     {
                         return;
                     }                     
                     else if (mTracks[lTrackNum].mEnded)
                     {
                         // mCanSeek stays true while any track has not ended and becomes false
                         // once all have. Example: with video ended and audio not, the loop breaks
                         // at audio with true; with both ended, every pass sets false.
                         for (int trackidx = 0; trackidx < mTrackCnt; trackidx++)
                         {
                             if(mTracks[trackidx].mEnded == false)
                             {
                                 mCanSeek = true;
                                 break;
                             }
                             mCanSeek = false;
                         }
                        Log.MK_LOGDBG("[ElranexSrc] Track id {0} ended, report ended", lTrackNum);
                        // An empty sample tells the pipeline this stream has ended.
                        MediaStreamSample msSamp = new MediaStreamSample(mTracks[lTrackNum].mDesc, null, 0, 0, 0, attributes);
                        base.ReportGetSampleCompleted(msSamp);
                        break;
                    }
                     else if (mBufferLevel < 100)
                     {
                         // While buffering, reports the fill as a fraction, so 40 becomes 0.4. At
                         // 100 the loop polls again without a report.
                         base.ReportGetSampleProgress(((Double)mBufferLevel)/100.0);
                     }
				}
                else
                {
                    // Media samples without data are skipped; a non-media sample matters only when
                    // it marks the playlist end.
                    if (lSmp.MK_Sample_IsMedia())
                    {
                        if (null == lSmp.mData)
                        {
                            continue;
                        }

                        if (MediaStreamType.Video == aMediaStreamType)
                        {
                            lSmp.MK_Sample_ReplaceStartCode();
                        }

                        MemoryStream memoryStream = new MemoryStream(lSmp.mData, 0, lSmp.mData.Length);
                        // Converts the sample time from the track's time resolution to 100-ns
                        // ticks. Example: time 180000 at mTimeRes 90000 is 2 s, so startTime is
                        // 20,000,000.
                        long startTime = (long)(lSmp.MK_Sample_GetTime() / (1.0 * mTracks[lTrackNum].mInfo.mTimeRes) * (10 * 1000 * 1000));

                        // add key frame info
                        attributes.Add(MediaSampleAttributeKeys.KeyFrameFlag, lSmp.mSyncSample.ToString());

                        // attributes receives only one entry per call, because the loop breaks
                        // right after this sample is reported.
                        MediaStreamSample lMediaSample = new MediaStreamSample(
                                                                mTracks[lTrackNum].mDesc,
                                                                memoryStream,
                                                                0,
                                                                lSmp.mData.Length,
                                                                startTime,
                                                                attributes);
                        if (null != lMediaSample) {
                            base.ReportGetSampleCompleted(lMediaSample);
                        }	
                        break;
                    }
                    else if (MK_SampleType.MK_kSampleType_PlaylistEnd == lSmp.mType)
                    {
                        // Marks the track as ended and keeps looping; the next null sample then
                        // takes the ended branch and reports end of stream.
                        Log.MK_LOGDBG("[ElranexSrc] Got MK_kSampleType_PlaylistEnd: RefTime {0} ended", lSmp.mRefTime);
                        mTracks[lTrackNum].mEnded = true;                        
                    }
                }
            }

            Log.MK_LOGTRAC("[ElranexSrc] GetSampleAsync leave");
        }      
     
        /// <summary>
        /// Builds one stream description per Track in mTracks order and stores it back in the
        /// Track, so GetSampleAsync can tag samples with it. Then reports the source as opened.
        /// Called only from the Open event, after mTracks is filled and while the source is not
        /// closing.
        /// </summary>
        private void ReportOpened()
        {
            Log.MK_LOGDBG("[ElranexSrc] ReportOpened enter");

            List<MediaStreamDescription> msds = new List<MediaStreamDescription>();

            var sourceAttributes = new Dictionary<MediaSourceAttributesKeys, string>();

            for (UInt32 i = 0; i < mTrackCnt; ++i)
            {
                Dictionary<MediaStreamAttributeKeys, string> streamAttributes;
                MediaStreamType lMediaStremeType = MediaStreamType.Video;

                if (null != mTracks[i])
                {
                    streamAttributes = new Dictionary<MediaStreamAttributeKeys, string>();
                    // Both formats pass the codec configuration from the track info as hex. H.264
                    // also gets the FourCC and the maximum size from the Open event.
                    if (mTracks[i].mInfo.mFormat == MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A)
                    {
                        MK_TrackInfo_MP4A lInfo_MP4A = (MK_TrackInfo_MP4A)mTracks[i].mInfo;
                        streamAttributes[MediaStreamAttributeKeys.CodecPrivateData] = lInfo_MP4A.ToHexString();
                        lMediaStremeType = MediaStreamType.Audio;
                    }
                    else if (mTracks[i].mInfo.mFormat == MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264)
                    {
                        MK_TrackInfo_H264 lInfo_H264 = (MK_TrackInfo_H264)mTracks[i].mInfo;
                        streamAttributes[MediaStreamAttributeKeys.CodecPrivateData] = lInfo_H264.ToHexString();
                        // Additional info for Hardware decoding
                        streamAttributes[MediaStreamAttributeKeys.VideoFourCC] = "H264";
                        streamAttributes[MediaStreamAttributeKeys.Width] = mMaxRes.mMaxWidth.ToString();
                        streamAttributes[MediaStreamAttributeKeys.Height] = mMaxRes.mMaxHeight.ToString();
                        lMediaStremeType = MediaStreamType.Video;
                        Log.MK_LOGDBG("[ElranexSrc] Set max resolution Width: {0}, Height: {1}", mMaxRes.mMaxWidth, mMaxRes.mMaxHeight);
                    }
                    else
                    {
                        Log.MK_LOGERR("Format {0} is not supported", mTracks[i].mInfo.mFormat);
                        // An unsupported format is reported through ErrorFunc, but a Video
                        // description with empty attributes is still added for the track.
                        ErrorFunc(this, MKResult.MK_E_NSUP);
                    }

                    MediaStreamDescription msd = new MediaStreamDescription(lMediaStremeType, streamAttributes);
                    mTracks[i].mDesc = msd;
                    msds.Add(msd);
                }
            }

            long initialduration = 0;

            MK_MediaInfo lInfo = mPlayer.MK_Player_GetMediaInfo();
            if (null != lInfo)
            {
                // The duration comes from the media's begin and end times scaled with 1000, then
                // turned into ticks. Example: 120000 gives TimeSpan.FromMilliseconds(120000),
                // which is 1,200,000,000 ticks. Without media info it stays 0.
                initialduration = ElvaZo.Time.MK_Time_Scale(lInfo.EndTime - lInfo.BeginTime, 1000L, 1, false);
            }

            sourceAttributes[MediaSourceAttributesKeys.Duration] = TimeSpan.FromMilliseconds(initialduration).Ticks.ToString();
            // A zero duration, as when no media info is available, makes the source report that it
            // cannot seek.
            sourceAttributes[MediaSourceAttributesKeys.CanSeek] = (0 == initialduration ? false : true).ToString();

            base.ReportOpenMediaCompleted(sourceAttributes, msds);
            Log.MK_LOGDBG("[ElranexSrc] ReportOpened Leave");
        }

        /// <summary>
        /// Opening runs on the calling thread; completion is reported later from the Open event,
        /// not here.
        /// </summary>
        protected override void OpenMediaAsync()
        {
            OpenMediaSync();
        }

        /// <summary>
        /// Opens the stored URL, or the playlist when no URL is set; with neither, nothing is
        /// opened. Failures go to ErrorFunc, which reports them at once unless the player is in the
        /// Playing state.
        /// </summary>
        private void OpenMediaSync()
        {
            Log.MK_LOGTRAC("[ElranexSrc] OpenMediaAsync Enter");
            int lRes=MKResult.MK_S_OK;

            if (null != mUrl)
            {
                if (MKResult.MK_FAIL(lRes=mPlayer.MK_Player_Open(mUrl)))
                { 
                    Log.MK_LOGERR("MK_Player_Open failed {0:x}",lRes);
                    ErrorFunc(this, lRes);
                }
            }
            else if (null != mPlaylist)
            {
                if (MKResult.MK_FAIL(lRes=mPlayer.MK_Player_OpenList(mPlaylist, mAdd)))
                {
                    Log.MK_LOGERR("MK_Player_OpenList failed {0:x}", lRes);
                    ErrorFunc(this, lRes);
                }
            }
            Log.MK_LOGTRAC("[ElranexSrc] OpenMediaAsync Leave");
        }

        /// <summary>
        /// Handles a seek request given in 100-ns ticks. In the Stopped state, and on the first
        /// seek, completion is reported at once, and the first seek also enables later ones.
        /// Otherwise the player is stopped, repositioned and restarted, and the Start event in
        /// EventFunc reports completion.
        /// </summary>
        protected override void SeekAsync(long seekToTime)
        {
            int lRes = 0;
            Int64 lWantedTime=seekToTime;

            Log.MK_LOGTRAC("[ElranexSrc] SeekAsync Enter. Time: {0}",seekToTime);

            //When looping strange seektime is sent hack
            if ((0L == lWantedTime) && ( 0 != mSeekPos)) 
            {
                Log.MK_LOGDBG("Re-setting seek time from zero to {0}", mSeekPos);
                // mSeekPos is in milliseconds, and there are 10000 ticks per millisecond. Example:
                // 2500 ms becomes 25,000,000 ticks.
                lWantedTime = mSeekPos * 10000L;
            }

            if ( MK_State.MK_kState_Stopped == mPlayer.MK_Player_GetState() ) 
            {                
                base.ReportSeekCompleted(lWantedTime); 
                return;
            }

            if (mCanSeek)
            {
                mPlayer.MK_Player_Stop();

                // Converts the tick value into the player's time representation using 10000000
                // ticks per second.
                Int64 lActualTime = ElvaZo.Time.MK_Time_Init(lWantedTime, 10000000, false);

                if (MKResult.MK_FAIL(lRes=mPlayer.MK_Player_Seek(lActualTime)))
                {
                    Log.MK_LOGERR("MK_Player_Seek failed {0}", lRes);
                    // On failure Play is not called, and no seek completion is reported here.
                    ErrorFunc(this, lRes);
                    return;
                }
                mPlayer.MK_Player_Play();
            }
            else
            {
                mCanSeek = true;
                base.ReportSeekCompleted(lWantedTime);
            }
            
            Log.MK_LOGTRAC("[ElranexSrc] SeekAsync leave. Time {0}", lWantedTime);

        }

        protected override void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription)
        {
            Log.MK_LOGDBG("[ElranexSrc] SwitchMediaStreamAsync");
        }

        // offical API - caller must handle close and open by itself
        public int SetOption(string aKey, string aVal)
        {
            return mPlayer.MK_Player_SetOption(aKey, aVal);
        }
        public string GetOption(string aKey)
        {
             return mPlayer.MK_Player_GetOption(aKey);
        }
        public int SetOptions(string aOpts)
        {
             return mPlayer.MK_Player_SetOptions(aOpts);
        }
        public string GetOptions()
        {
             return mPlayer.MK_Player_GetOptions();
        }
        public int GetInfo(string aKey, ref string aVal)
        {
             return mPlayer.MK_Player_GetInfo(aKey, ref aVal);
        }
        /// <summary>
        /// Reads both positions from the player and rescales them with factor 1000, as the duration
        /// is in ReportOpened. On failure, aTime and aItemTime are left unchanged.
        /// </summary>
        public int GetPosition(ref Int64 aTime, ref Int64 aItemTime, ref string aFile)
        {
            int lRet = MKResult.MK_S_OK;
            Int64 lTime = 0;
            Int64 lItemTime = 0;

             if (MKResult.MK_FAIL(lRet = mPlayer.MK_Player_GetPosition(ref lTime, ref lItemTime, ref aFile)))
             {
                 Log.MK_LOGERR("MK_Player_GetPosition failed {0}", lRet);
                 return lRet;
             }

             aTime = ElvaZo.Time.MK_Time_Scale(lTime, 1000L, 1U, false);
             aItemTime  = ElvaZo.Time.MK_Time_Scale(lItemTime, 1000L, 1U, false);
             return lRet;
        }
        // non official API - for legacy support
        public int Open(string aUrl)
        {
            // Only records the URL and clears the maximum resolution until the Open event supplies
            // it. The player is opened later, when the pipeline calls OpenMediaAsync. Always
            // returns MK_S_OK.
            mUrl = aUrl;
            mMaxRes.mMaxHeight = 0;
            mMaxRes.mMaxWidth = 0;            
            return MKResult.MK_S_OK;
        }
        public int OpenPlaylist(string aPlaylist, bool aAdd)
        {
            // Records the playlist for OpenMediaSync, which uses it only if Open stored no URL.
            mPlaylist = aPlaylist;
            mAdd = aAdd;
            return MKResult.MK_S_OK;
        }
        public int QueueItem(string aUrl, TordaBex.MK_AssetType aType, UInt32 aStart, UInt32 aEnd, UInt32 aDur, bool aAdd)
        {
             // Passes the item straight to the player, unlike Open and OpenPlaylist, which only
             // store their target.
             return mPlayer.MK_Player_OpenItem(aUrl, aType, aStart, aEnd, aDur, aAdd);
        }
        public void RequestCallback(object aObj, MK_Request aReq, object aArg)
        {
            double DFPS = 0;
            double RFPS = 0;
            Log.MK_LOGTRAC("RequestCallback enter");
            // Answers only the BAStat request, where the total is the rendered plus the dropped
            // frame rate. Example: 28 rendered and 2 dropped give 30 total and 2 dropped.
            if (mDecStatCallback != null && aReq == MK_Request.MK_kRequest_BAStat)
            {
                mDecStatCallback(out DFPS, out RFPS);
                Log.MK_LOGDBG("[ElranexSrc:RequestCallback] DFPS: {0}, RFPS: {1}", DFPS, RFPS);
                MK_BAStat lBAStat = (MK_BAStat)aArg;
                lBAStat.MK_BAStat_SetTotalFrames(RFPS + DFPS);
                lBAStat.MK_BAStat_SetDroppedFrames(DFPS);
            }
            Log.MK_LOGTRAC("RequestCallback leave");
        }
        public string GetMKPlayerResultDesc(int aErr, ref string aMsg)
        {
            return MediaKit.Result.MK_Player_GetResultDesc(aErr, ref aMsg);
        }
 
    }
}
