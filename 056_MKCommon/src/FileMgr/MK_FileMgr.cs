/*
 * Plays a playlist of file or HTTP items. For each opened resource it builds one data chain and
 * routes all control through delegates bound to that chain's methods. Open picks the chain type
 * from the URL, binds Open, Play, Stop, Seek and the rest, and registers callbacks on the chain's
 * base. Through those callbacks the chain pushes item, fragment and playlist event samples into
 * every track. Consumers pull samples per track with MK_FileMgr_GetTrackSample, which hands
 * embedded events to the user callback, but only for the active track. The state (Idle, Stopped,
 * Playing) and the play type (AfterOpen, AfterStop, AfterSeek, AfterPlay) decide what Play does.
 * Track buffering events and a one-shot timeout timer move the state between Stopped and Playing,
 * so Open must come before Play or Seek.
 */
using ElvaZo;
using MKCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;

namespace FileMgr
{
    /*
     * MK-File: Manages a playlist consisting of items. An item is either a file or stream.
     * If an item is a file either plain HTTP or fragmented formats may be used.
     */
    public class MK_FileMgr
    {
        /// <summary>
        /// Filled by the chain's Open with MK_Track objects stored as object. MK_FileMgr_GetTrack
        /// reaches them by position with a linear walk, so every index-based loop in this class
        /// re-walks the list.
        /// </summary>
        public LinkedList<object> mTracks;
        /// <summary>
        /// -1 until the first MK_FileMgr_EnableTrack. Only this track's events reach mEventFunc,
        /// and only its BufferHigh and BufferingLevel events are acted on.
        /// </summary>
        public int mActiveTrackIdx;

        /// <summary>
        /// Current data chain, either MK_DataChainHTTP or MK_DataChainFile, and null once reset.
        /// Several methods branch on its exact runtime type.
        /// </summary>
        public object mChain;

        /// <summary>
        /// These delegates are bound in MK_FileMgr_OpenResource to the current chain's methods. For
        /// a file chain, Play, NotifyBufferingEnd, DecStat and ApplyConstraints stay null; for an
        /// HTTP chain, DisableEvtCtrl stays null. Wrappers such as MK_FileMgr_EnableEvtCtrl test
        /// for null before invoking.
        /// </summary>
        MK_OpenFunc Open;
        MK_PlayFunc Play;
        ElvaZo.MK_CallFunc Stop;
        MK_FreeFunc Free;
        MK_SeekFunc Seek;
        MK_NotifyBufferingEndFunc NotifyBufferingEnd;
        MK_EnableEvtCtrlFunc EnableEvtCtrl;
        MK_DisableEvtCtrlFunc DisableEvtCtrl;
        /// <summary>
        /// Has the same delegate type as DisableEvtCtrl. For a file chain both fields point at
        /// MK_DataChainFile_DisableEvtCtrl.
        /// </summary>
        MK_DisableEvtCtrlFunc StopEvtCtrl;
        MK_GetUrlFunc GetUrl;
        MK_NextFunc Next;
        MK_DecStatFunc DecStat;
        MK_ConstraintsFunc ApplyConstraints;

        /// <summary>
        /// Event controller that is handed to the chain's Open. At playlist end it is also used to
        /// queue the deferred Stop call.
        /// </summary>
        ElvaZo.MK_EvtCtrl mCtrl;

        public MK_FileConfig mConfig;
        public MK_State mState;
        public MKCommon.State.MK_StateFunc mStateFunc;
        public object mStateFuncObj;
        public MKCommon.Event.MK_EventFunc mEventFunc;
        public object mEventFuncObj;
        public MKCommon.Event.MK_BufferFunc mBufferFunc;
        public object mBufferFuncObj;
        /// <summary>
        /// Last buffering level reported by the active track, returned by
        /// MK_FileMgr_GetBufferFullness.
        /// </summary>
        public uint mBufferLevel;
        /// <summary>
        /// True between the BufferingStart and BufferingEnd notifications. While it is set,
        /// MK_FileMgr_PlayResource reports MK_S_ASYNC instead of MK_S_OK.
        /// </summary>
        public bool mBuffering;
        public MKCommon.Event.MK_RequestFunc mReqFunc;
        public object mReqFuncObj;
        /// <summary>
        /// Records which operation last left the manager Stopped, so MK_FileMgr_Play knows whether
        /// to start, resume, seek or just wait for buffering.
        /// </summary>
        public MK_PlayType mPlayType;
        public DRM.MK_ElranexDrmOptions mElranexDrm = new DRM.MK_ElranexDrmOptions();

        public MK_MediaInfo mMediaInfo = new MK_MediaInfo();
        public MK_PlaylistStat mPlaylistStat = new MK_PlaylistStat();
        /// <summary>
        /// Seek target stored by MK_FileMgr_Seek. MK_FileMgr_SeekResource adjusts it in place, and
        /// the adjusted value is then passed to MK_FileMgr_StartEvt.
        /// </summary>
        public long mSeekTime;
        public long mStartTime;

        public MK_Playlist mPlaylist;

        /// <summary>
        /// One-shot timer, created disarmed. It is armed on an HTTP open and on buffering start or
        /// level events, and disarmed on buffering end, a failed open and reset. When it fires it
        /// sends an End event carrying MK_E_TMOUT.
        /// </summary>
        System.Threading.Timer TimeoutTmr;

        MK_Env mEnv;

        public MK_FileMgr(ElvaZo.MK_EvtCtrl aEvtCtrl, MKCommon.MK_Env aEnv)
        {
            // The assert only reports a null controller. Construction then skips every
            // initialisation, so mTracks, mConfig, mPlaylist and the timer all keep their default
            // null values.
            ElvaZo.MKType.MK_ASSERT(null != aEvtCtrl);

            if (null != aEvtCtrl)
            {
                this.mCtrl = aEvtCtrl;

                this.mState = MK_State.MK_kState_Idle;
                this.mBuffering = false;

                // -1 means no track is active yet; the first enabled track takes this slot.
                this.mActiveTrackIdx = -1;
                this.mTracks = new LinkedList<object>();
                this.mElranexDrm.mLicenseKeys = new LinkedList<DRM.MK_DrmKey>();
                this.mPlayType = MK_PlayType.kPlayType_Unknown;

                MK_FileMgr_Configure();
                this.mPlaylist = new MK_Playlist();

                // Both periods are Timeout.Infinite, so the callback cannot run until a later
                // Change call gives it a due time.
                this.TimeoutTmr = new System.Threading.Timer(_MK_FileMgr_TimeoutCallback, null, Timeout.Infinite, Timeout.Infinite);

                this.mEnv = aEnv;
            }
        }

        /// <summary>
        /// Static, so these two events are shared by every MK_FileMgr instance.
        /// </summary>
        public static AutoResetEvent[] events = { new AutoResetEvent(false), new AutoResetEvent(false) };

        public enum Event
        {
            OPEN_DONE,
            CLOSE,
            LAST
        }

        public void MK_FileMgr_Destroy()
        {
            // Closing first stops the chain when something is loaded. Reset then releases whatever
            // is left, including when the state is already Idle.
            if (this.MK_FileMgr_IsPlaying() || this.MK_FileMgr_IsStopped())
                this.MK_FileMgr_Close();

            this.MK_FileMgr_Reset();
            // The timer is disposed last, after everything that might re-arm it has been reset.
            this.TimeoutTmr.Dispose();
        }

        public int MK_FileMgr_Open(MK_Item aItem)
        {
            int rslt = MKResult.MK_E_CRIT;
            string url = aItem.MK_Item_GetUrl();

            // Only file, HTTP or fragmented URLs are accepted; anything else returns MK_E_NIMPL. A
            // URL that passes only as fragmented still fails later, because
            // MK_FileMgr_OpenResource builds chains for HTTP or file URLs only.
            if (!MKCommon.MK_Common.IsFile(url) && !MKCommon.MK_Common.IsHTTP(url) && !MKCommon.MK_Common.IsFragmented(url))
                return MKResult.MK_E_NIMPL;

            // Close the current item
            if (this.MK_FileMgr_IsPlaying() || this.MK_FileMgr_IsStopped())
            {
                // Close resets the chain, tracks and playlist and leaves the manager Idle before
                // the new resource is built.
                this.MK_FileMgr_Close();
                ElvaZo.MKType.MK_ASSERT(this.MK_FileMgr_IsIdle());
            }

            // The user receives Reset and then Flush before any event from the new resource.
            this.MK_FileMgr_ResetEvt();
            this.MK_FileMgr_FlushEvt();

            if (MKResult.MK_OK(rslt = this.MK_FileMgr_OpenResource(ref aItem)))
            {
                // On success the state becomes Stopped with AfterOpen, so the next Play goes
                // through MK_FileMgr_PlayResource.
                this.MK_FileMgr_SetState(MK_State.MK_kState_Stopped);
                this.MK_FileMgr_SetPlayType(MK_PlayType.kPlayType_AfterOpen);
                return MKResult.MK_S_OK;
            }
            else
            {
                // Undoes a partial open: frees the chain, drops any tracks and the playlist entry,
                // and disarms the timer that an HTTP open armed. The state set by the earlier
                // Close is kept.
                if (null != this.mChain)
                {
                    this.Free();
                    this.mChain = null;
                }

                this.MK_FileMgr_FreeTracks(this.mTracks);
                this.mPlaylist.MK_Playlist_Destroy();
                this.TimeoutTmr.Change(Timeout.Infinite, Timeout.Infinite);
                return rslt;
            }
        }

        public int MK_FileMgr_Queue(MK_Item aItem)
        {
            int rslt = MKResult.MK_S_OK;
            MK_Item item = null;

            // Fragmented items are wrapped in MK_FragItem and all others go through MK_Item_Copy,
            // in the same way MK_FileMgr_OpenResource prepares the first item.
            if (MK_ItemType.kItemType_Frag == aItem.MK_Item_GetType())
                item = new MK_FragItem(aItem);
            else
                item = aItem.MK_Item_Copy();

            if (MKResult.MK_FAIL(rslt = this.mPlaylist.MK_Playlist_Add(item)))
            {
                ElvaZo.Log.MK_LOGERR("MK_Playlist_Add failed {0:x}", rslt);
                return rslt;
            }

            // Appending an item extends every track's end time and the media end time by that
            // item's duration, so the total reflects the whole queue.
            MK_FileMgr_AddDuration(aItem.MK_Item_GetDur());

            return rslt;
        }

        public int MK_FileMgr_Play()
        {
            // MK_E_NSTAT is what an Idle manager gets back, since only the Playing and Stopped
            // branches change rslt.
            int rslt = MKResult.MK_E_NSTAT;

            if (this.MK_FileMgr_IsPlaying())
                return MKResult.MK_S_OK;

            if (this.MK_FileMgr_IsStopped())
            {
                if (MK_PlayType.kPlayType_AfterOpen == this.MK_FileMgr_GetPlayType())
                {
                    // Playback needs at least one track enabled through MK_FileMgr_EnableTrack.
                    // With none enabled, MK_E_NOENT is returned and the state stays Stopped.
                    if (0 < this.MK_FileMgr_GetEnabledTrackCount())
                        rslt = this.MK_FileMgr_PlayResource();
                    else
                        return MKResult.MK_E_NOENT;
                }
                else if (MK_PlayType.kPlayType_AfterStop == this.MK_FileMgr_GetPlayType())
                {
                    // Play is only assigned for HTTP chains. For file chains it is null, so
                    // the call is skipped for a file chain.
                    if (null != this.Play)
                        this.Play();
                    rslt = MKResult.MK_S_OK;
                }
                else if (MK_PlayType.kPlayType_AfterSeek == this.MK_FileMgr_GetPlayType())
                {
                    // Samples queued before the seek are announced as flushed before the chain is
                    // repositioned.
                    this.MK_FileMgr_FlushEvt();

                    // mSeekTime is passed by ref and corrected to the real start position. A zero
                    // buffer minimum lets playback start at once; otherwise MK_S_ASYNC makes the
                    // tracks refill first.
                    if (MKResult.MK_OK(rslt = this.MK_FileMgr_SeekResource(ref this.mSeekTime)))
                        rslt = 0 == mConfig.MK_FileConfig_GetBufferMin() ? MKResult.MK_S_OK : MKResult.MK_S_ASYNC;
                }
                else if (MK_PlayType.kPlayType_AfterPlay == this.MK_FileMgr_GetPlayType())
                {
                    // AfterPlay while Stopped means buffering stopped playback. Play returns at
                    // once and leaves the switch back to Playing to the BufferingEnd handling.
                    return MKResult.MK_S_OK;
                }
                else
                {
                    ElvaZo.Log.MK_LOGERR("<FileMgr> Unsupported play type {0}", this.MK_FileMgr_GetPlayType());
                    rslt = MKResult.MK_E_CRIT;
                }

                // MK_S_OK enters Playing immediately. The lock is the same one
                // MK_FileMgr_HandleTrackEvt takes, so a track buffering event cannot slip in
                // between enabling event control and setting the play type and state.
                if (MKResult.MK_S_OK == rslt)
                {
                    // After seek we may need to wait for buffer to be available
                    ElvaZo.Log.MK_LOGTRAC("Ack lock in MK_FileMgr_Play");
                    lock (this)
                    {
                        this.MK_FileMgr_EnableEvtCtrl();
                        this.MK_FileMgr_StartEvt(ref this.mSeekTime);
                        this.MK_FileMgr_SetPlayType(MK_PlayType.kPlayType_AfterPlay);
                        this.MK_FileMgr_SetState(MK_State.MK_kState_Playing);
                    }

                    ElvaZo.Log.MK_LOGTRAC("Unlocked in MK_FileMgr_Play");
                }
                else if (MKResult.MK_S_ASYNC == rslt)
                {
                    ElvaZo.Log.MK_LOGTRAC("Ack lock in MK_FileMgr_Play");
                    lock (this)
                    {
                        this.MK_FileMgr_EnableEvtCtrl();
                        this.MK_FileMgr_StartEvt(ref this.mSeekTime);
                        this.MK_FileMgr_SetPlayType(MK_PlayType.kPlayType_AfterPlay);
                    }

                    ElvaZo.Log.MK_LOGTRAC("Unlocked in MK_FileMgr_Play");
                }
                else
                {
                    // MK_E_CRIT comes from an unknown play type or from the seek path, and it
                    // tears the resource down. Close already leaves Idle, so the SetState call
                    // that follows changes nothing and fires no callback.
                    if (MKResult.MK_E_CRIT == rslt)
                    {
                        this.MK_FileMgr_Close();
                        this.MK_FileMgr_SetState(MK_State.MK_kState_Idle);
                    }
                    else if (MKResult.MK_FAIL(rslt))
                    {
                        ElvaZo.MKType.MK_ASSERT(!(this.MK_FileMgr_IsStopped()));
                    }
                }
            }

            return rslt;
        }

        // Seek to a specific location
        public int MK_FileMgr_Seek(long aTime)
        {
            // Seeking is allowed only while Stopped; from Playing a caller must Stop first.
            if (this.MK_FileMgr_IsPlaying())
                return MKResult.MK_E_NSTAT;

            if (this.MK_FileMgr_IsStopped())
            {
                // The seek is only recorded here. Its position is applied on the next Play through
                // the AfterSeek branch, and the cleared ended flags let MK_FileMgr_IsEnded
                // evaluate the tracks afresh.
                this.mSeekTime = aTime;
                this.MK_FileMgr_SetPlayType(MK_PlayType.kPlayType_AfterSeek);
                foreach (MK_Track i in this.mTracks)
                    i.MK_Track_SetEnded(false);

                return MKResult.MK_S_ASYNC;
            }

            // Reaching this line means the state is Idle, so the assert reports it and MK_E_NSTAT
            // is returned.
            ElvaZo.MKType.MK_ASSERT(!(this.MK_FileMgr_IsIdle()));
            return MKResult.MK_E_NSTAT;
        }

        /// <summary>
        /// Changes only the reported state; the chain and the tracks are not touched.
        /// </summary>
        int MK_FileMgr_Pause()
        {
            if (this.MK_FileMgr_IsActive())
                this.MK_FileMgr_SetState(MK_State.MK_kState_Stopped);

            return MKResult.MK_S_OK;
        }

        /// <summary>
        /// Changes only the reported state, from Stopped back to Playing; the chain is not resumed
        /// here.
        /// </summary>
        int MK_FileMgr_Resume()
        {
            if (this.MK_FileMgr_IsStopped())
                this.MK_FileMgr_SetState(MK_State.MK_kState_Playing);

            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_Stop()
        {
            int rslt = MKResult.MK_S_OK;

            // The state changes to Stopped before the chain's Stop runs, so the state callback
            // fires first. Setting AfterStop makes the next Play just resume the chain.
            if (this.MK_FileMgr_IsPlaying())
            {
                this.MK_FileMgr_SetState(MK_State.MK_kState_Stopped);
                this.MK_FileMgr_SetPlayType(MK_PlayType.kPlayType_AfterStop);

                if (MKResult.MK_FAIL(rslt = this.MK_FileMgr_StopResource()))
                {
                    ElvaZo.Log.MK_LOGERR("MK_FileMgr_StopResource failed {0:x}", rslt);
                    return rslt;
                }

                return MKResult.MK_S_OK;
            }
            else if (this.MK_FileMgr_IsStopped())
            {
                // Stop while already Stopped also sets AfterStop, which replaces a pending
                // AfterSeek. A seek recorded before this call is therefore not applied by the next
                // Play.
                this.MK_FileMgr_SetPlayType(MK_PlayType.kPlayType_AfterStop);

                if (MKResult.MK_FAIL(rslt = this.MK_FileMgr_StopResource()))
                {
                    ElvaZo.Log.MK_LOGERR("MK_FileMgr_StopResource failed {0:x}", rslt);
                    return rslt;
                }

                return MKResult.MK_S_OK;
            }

            // Idle has nothing to stop.
            return MKResult.MK_E_NSTAT;
        }

        public void MK_FileMgr_Close()
        {
            // Stopping first sends the chain's Stop before Reset frees the chain.
            if (this.MK_FileMgr_IsPlaying())
                this.MK_FileMgr_Stop();

            // Reset frees the chain, the DRM key material, the tracks, the configuration values
            // and the playlist, then the state becomes Idle.
            if (!this.MK_FileMgr_IsIdle())
            {
                this.MK_FileMgr_Reset();
                this.MK_FileMgr_SetState(MK_State.MK_kState_Idle);
            }
        }

        public MK_MediaInfo MK_FileMgr_GetMediaInfo()
        {
            return this.mMediaInfo;
        }

        public MK_State MK_FileMgr_GetState()
        {
            return this.mState;
        }

        /// <summary>
        /// A null handler is rejected with MK_E_FAIL and the previous handler is kept. aObj is
        /// handed back as the first argument of every invocation; the three setters below follow
        /// the same rule.
        /// </summary>
        public int MK_FileMgr_SetStateFunc(MKCommon.State.MK_StateFunc aFunc, object aObj)
        {
            if (aFunc != null)
            {
                this.mStateFunc = aFunc;
                this.mStateFuncObj = aObj;
                return MKResult.MK_S_OK;
            }
            return MKResult.MK_E_FAIL;
        }

        public int MK_FileMgr_SetEventFunc(MKCommon.Event.MK_EventFunc aFunc, object aObj)
        {
            if (aFunc != null)
            {
                this.mEventFunc = aFunc;
                this.mEventFuncObj = aObj;
                return MKResult.MK_S_OK;
            }
            return MKResult.MK_E_FAIL;
        }

        public int MK_FileMgr_SetBufferFunc(MKCommon.Event.MK_BufferFunc aFunc, object aObj)
        {
            if (aFunc != null)
            {
                this.mBufferFunc = aFunc;
                this.mBufferFuncObj = aObj;
                return MKResult.MK_S_OK;
            }
            return MKResult.MK_E_FAIL;
        }

        public int MK_FileMgr_SetRequestFunc(MKCommon.Event.MK_RequestFunc aFunc, object aObj)
        {
            if (aFunc != null)
            {
                this.mReqFunc = aFunc;
                this.mReqFuncObj = aObj;
                return MKResult.MK_S_OK;
            }
            return MKResult.MK_E_FAIL;
        }

        /// <summary>
        /// Only clears the track's enabled flag. mActiveTrackIdx is left as it is even when it
        /// names this track.
        /// </summary>
        int MK_FileMgr_DisableTrack(uint aIdx)
        {
            MK_Track track = null;

            if ((track = this.MK_FileMgr_GetTrack(aIdx)) != null)
            {
                track.MK_Track_SetEnabled(false);
                return MKResult.MK_S_OK;
            }
            return MKResult.MK_E_FAIL;
        }

        void MK_FileMgr_NotifyItemStart(uint aIdx, ref MK_Sample aSample)
        {
            MK_SampleEvt_ItemStart evt = null;

            ElvaZo.MKType.MK_ASSERT(!(null == aSample));

            // An explicit cast of a reference type throws InvalidCastException on a type mismatch
            // instead of yielding null, so this test only guards a null sample.
            if (null != (evt = (MK_SampleEvt_ItemStart)aSample))
            {
                // Feed only the active track events to user
                if (null != this.mEventFunc && this.mActiveTrackIdx == aIdx)
                {
                    this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_ItemStart, evt);
                }

                // The event's Destroy call runs after the callback returns, whether or not the
                // event was delivered; the same order holds in the item-end, fragment and
                // playlist-start notifiers.
                evt.MK_SampleEvt_ItemStart_Destroy();
                evt = null;
            }
        }

        void MK_FileMgr_NotifyItemEnd(uint aIdx, ref MK_Sample aSample)
        {
            MK_SampleEvt_ItemEnd evt = null;

            ElvaZo.MKType.MK_ASSERT(!(null == aSample));

            if (null != (evt = (MK_SampleEvt_ItemEnd)aSample))
            {
                // Feed only the active track events to user
                if (null != this.mEventFunc && this.mActiveTrackIdx == aIdx)
                {
                    this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_ItemEnd, evt);
                }

                evt.MK_SampleEvt_ItemEnd_Destroy();
                evt = null;
            }
        }

        void MK_FileMgr_NotifyFragStart(uint aIdx, ref MK_Sample aSample)
        {
            MK_SampleEvt_FragStart evt = null;

            ElvaZo.MKType.MK_ASSERT(!(null == aSample));

            if (null != (evt = (MK_SampleEvt_FragStart)aSample))
            {
                // Feed only the active track events to user
                if (null != this.mEventFunc && this.mActiveTrackIdx == aIdx)
                {
                    this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_FragStart, evt);
                }

                evt.MK_SampleEvt_FragStart_Destroy();
                evt = null;
            }
        }

        void MK_FileMgr_NotifyFragEnd(uint aIdx, ref MK_Sample aSample)
        {
            MK_SampleEvt_FragEnd evt = null;

            ElvaZo.MKType.MK_ASSERT(!(null == aSample));

            if (null != (evt = (MK_SampleEvt_FragEnd)aSample))
            {
                // MK_FileMgr_GetTrack returns null for an index past the end of the list.
                MK_Track track = this.MK_FileMgr_GetTrack(aIdx);

                // Decode statistics are gathered at the end of each fragment on any video track,
                // not just the active one, by asking the user through mReqFunc to fill an
                // MK_BAStat.
                if ((track.MK_Track_IsVideo()) && null != this.mReqFunc)
                {
                    MK_BAStat stat = new MK_BAStat();
                    this.mReqFunc.Invoke(this.mReqFuncObj, MK_Request.MK_kRequest_BAStat, (object)stat);

                    ElvaZo.Log.MK_LOGDBG("Frag End - Variant {0}: Tot {1} Dropped {2}",
                        evt.MK_SampleEvt_FragEnd_VarCur(), stat.MK_BAStat_GetTotalFrames(), stat.MK_BAStat_GetDroppedFrames());

                    // The statistics reach the chain only when the chain provides DecStat, which
                    // only the HTTP chain does, and the configuration enables its use.
                    if (null != this.DecStat && this.mConfig.MK_FileConfig_Video_DecStatUse())
                        this.DecStat(evt.MK_SampleEvt_FragEnd_VarCur(), stat);
                }

                // Feed only the active track events to user
                if (null != this.mEventFunc && this.mActiveTrackIdx == aIdx)
                {
                    this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_FragEnd, evt);
                }

                evt.MK_SampleEvt_FragEnd_Destroy();
                evt = null;
            }
        }

        void MK_FileMgr_NotifyPlaylistStart(uint aIdx, ref MK_Sample aSample)
        {
            MK_SampleEvt_PlaylistStart evt = null;

            ElvaZo.MKType.MK_ASSERT(!(null == aSample));

            if (null != (evt = (MK_SampleEvt_PlaylistStart)aSample))
            {
                // Feed only the active track events to user
                if (null != this.mEventFunc && this.mActiveTrackIdx == aIdx)
                {
                    this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_PlaylistStart, evt);
                }

                evt.MK_SampleEvt_PlaylistStart_Destroy();
                evt = null;
            }
        }

        /// <summary>
        /// Drains event samples from the track's queue and dispatches each one in turn. It returns
        /// the first sample that is not an event, or the PlaylistEnd sample. Null means there is no
        /// such track, no sink, or an empty queue. For example, a queue of ItemStart, FragStart and
        /// one media sample gives two callbacks and then returns the media sample.
        /// </summary>
        public MK_Sample MK_FileMgr_GetTrackSample(uint aTrackIndex)
        {
            MK_Track track = null;
            MK_Sample sample = null;

            if (null != (track = this.MK_FileMgr_GetTrack(aTrackIndex)) && null != track.MK_Track_GetSink())
            {
                while (null != (sample = track.MK_Track_GetSample()))
                {
                    MK_SampleType type = sample.MK_Sample_GetType();

                    if (MK_SampleType.MK_kSampleType_ItemStart == type)
                    {
                        this.MK_FileMgr_NotifyItemStart(aTrackIndex, ref sample);
                    }
                    else if (MK_SampleType.MK_kSampleType_ItemEnd == type)
                    {
                        this.MK_FileMgr_NotifyItemEnd(aTrackIndex, ref sample);
                    }
                    else if (MK_SampleType.MK_kSampleType_FragStart == type)
                    {
                        this.MK_FileMgr_NotifyFragStart(aTrackIndex, ref sample);
                    }
                    else if (MK_SampleType.MK_kSampleType_FragEnd == type)
                    {
                        this.MK_FileMgr_NotifyFragEnd(aTrackIndex, ref sample);
                    }
                    else if (MK_SampleType.MK_kSampleType_PlaylistStart == type)
                    {
                        this.MK_FileMgr_NotifyPlaylistStart(aTrackIndex, ref sample);
                    }
                    else if (MK_SampleType.MK_kSampleType_PlaylistEnd == type)
                    {
                        // PlaylistEnd is returned to the caller rather than consumed.
                        // MK_FileMgr_IsEnded runs first so the End event can go out once every
                        // enabled track has finished.
                        this.MK_FileMgr_NotifyPlaylistEnd(aTrackIndex, ref sample);
                        this.MK_FileMgr_IsEnded(aTrackIndex);
                        return sample;
                    }

                    else
                        return sample;
                }

                // An empty queue is also the point where a playing track that is waiting for data
                // is switched into buffering by MK_FileMgr_IsEnded.
                this.MK_FileMgr_IsEnded(aTrackIndex);
            }

            return null;
        }

        public int MK_FileMgr_GetPosition(ref long aTime, ref long aItemTime, ref string aUrl)
        {
            int rslt = MKResult.MK_S_OK;

            // Position comes from the chain's GetPosition method. With no chain loaded, MK_E_FAIL
            // is returned and the references are left unchanged.
            if (null != this.GetUrl)
            {
                if (MKResult.MK_FAIL(rslt = this.GetUrl(ref aTime, ref aItemTime, ref aUrl)))
                {
                    ElvaZo.Log.MK_LOGERR("GetUrl failed {0:x}", rslt);
                    return rslt;
                }

                return MKResult.MK_S_OK;
            }
            return MKResult.MK_E_FAIL;
        }

        public MK_TrackInfo MK_FileMgr_GetTrackInfo(uint aIdx)
        {
            MK_Track track = null;

            if ((track = this.MK_FileMgr_GetTrack(aIdx)) != null)
                return track.mTrackInfo;

            return null;
        }

        public uint MK_FileMgr_GetTrackCount()
        {
            return (uint)mTracks.Count;
        }

        public int MK_FileMgr_EnableTrack(uint aIdx)
        {
            MK_Track track = null;

            if ((track = this.MK_FileMgr_GetTrack(aIdx)) != null)
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Enabling track {0}", aIdx);
                track.MK_Track_Enable();

                // Only the first enabled track becomes active. Enabling track 2 and then track 0
                // leaves mActiveTrackIdx at 2.
                if (0 > this.mActiveTrackIdx)
                    this.mActiveTrackIdx = (int)aIdx;

                return MKResult.MK_S_OK;
            }

            return MKResult.MK_E_FAIL;
        }

        public int MK_FileMgr_ElranexDRM_SetKey(byte[] aKey, uint aSz)
        {
            // The old key is dropped before the null test, so a null aKey clears the key and
            // returns MK_S_COND.
            this.mElranexDrm.mPrivateKeyLength = 0;
            this.mElranexDrm.mDevicePrivateKey = null;

            if (null != aKey)
            {
                // aSz bytes are copied, so aSz must not exceed aKey.Length; otherwise Array.Copy
                // throws ArgumentException after the buffer has been allocated.
                this.mElranexDrm.mDevicePrivateKey = new byte[aSz];
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Setting ElranexDRM: Private Key");
                System.Array.Copy(aKey, this.mElranexDrm.mDevicePrivateKey, aSz);
                this.mElranexDrm.mPrivateKeyLength = aSz;

                this.mElranexDrm.mPrivateKeyLength = aSz;
                return MKResult.MK_S_OK;
            }

            return MKResult.MK_S_COND;
        }

        public int MK_FileMgr_ElranexDRM_SetKeyF(string aKeyF)
        {
            // A null argument clears the key file setting.
            this.mElranexDrm.mKeyF = null;

            if (null != aKeyF)
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Setting ElranexDRM: Key File");
                this.mElranexDrm.mKeyF = aKeyF;
            }

            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_ElranexDRM_SetDeviceIDs(byte[] aDID, uint aDSz, byte[] aXID, uint aXSz)
        {
            // Each ID is cleared before it is replaced, so a null array leaves that ID empty. The
            // lengths are stored as byte, so in an unchecked context only sizes up to 255 are kept
            // exactly; 300 would be recorded as 44 while the array holds 300 bytes.
            this.mElranexDrm.mIDs.mDeviceIDLen = 0;
            this.mElranexDrm.mIDs.mDeviceID = null;
            if (null != aDID)
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Setting ElranexDRM: Device-ID");
                this.mElranexDrm.mIDs.mDeviceID = new byte[aDSz];
                System.Array.Copy(aDID, this.mElranexDrm.mIDs.mDeviceID, aDSz);
                this.mElranexDrm.mIDs.mDeviceIDLen = (byte)aDSz;
            }
            else
            {
                this.mElranexDrm.mIDs.mDeviceID = null;
            }

            this.mElranexDrm.mIDs.mXvalueIDLen = 0;
            this.mElranexDrm.mIDs.mXvalueID = null;

            if (null != aXID)
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Setting ElranexDRM: XValue-ID");
                this.mElranexDrm.mIDs.mXvalueID = new byte[aXSz];
                System.Array.Copy(aXID, this.mElranexDrm.mIDs.mXvalueID, aXSz);
                this.mElranexDrm.mIDs.mXvalueIDLen = (byte)aXSz;
            }
            else
            {
                this.mElranexDrm.mIDs.mXvalueID = null;
            }

            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_ElranexDRM_SetUserID(byte[] aUID, uint aSz)
        {
            // Same pattern as the device IDs: cleared first, copied when present, length stored as
            // byte.
            this.mElranexDrm.mIDs.mUserIDLen = 0;
            this.mElranexDrm.mIDs.mUserID = null;

            if (null != aUID)
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Setting ElranexDRM: User-ID");
                this.mElranexDrm.mIDs.mUserID = new byte[aSz];
                System.Array.Copy(aUID, this.mElranexDrm.mIDs.mUserID, aSz);
                this.mElranexDrm.mIDs.mUserIDLen = (byte)aSz;
            }
            else
            {
                this.mElranexDrm.mIDs.mUserID = null;
            }

            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_ElranexDRM_SetLicense(DRM.MK_ElranexDrmLicense aLicInfo, LinkedList<DRM.MK_DrmKey> aLicKeys, uint aNow)
        {
            ElvaZo.MKType.MK_ASSERT(null != aLicInfo);
            ElvaZo.MKType.MK_ASSERT(null != aLicKeys);

            ElvaZo.Log.MK_LOGDBG("<FileMgr> Setting ElranexDRM: License");

            // The license object and the key list are stored as the given references.
            // MK_FileMgr_Reset later clears the IDs inside that license object and drops the
            // reference to it.
            this.mElranexDrm.mCurrentTime = aNow;
            this.mElranexDrm.mLicenseInfo = aLicInfo;
            this.mElranexDrm.mLicenseKeys = aLicKeys;

            return MKResult.MK_S_OK;
        }

        public long MK_FileMgr_GetStartTime()
        {
            return this.mStartTime;
        }

        public uint MK_FileMgr_GetBufferFullness()
        {
            return this.mBufferLevel;
        }

        public int MK_FileMgr_Net_SetIFs(string[] aKeys, string[] aNames, uint[] aMaxBRs, uint aN)
        {
            int i = 0;

            // Interface switching is turned on and the old list freed even when aN is 0, in which
            // case MK_E_NOENT is returned. aNames and aMaxBRs must hold at least aN entries, and
            // the config arrays must already have room for them.
            this.mConfig.mNetwork.mSwitchIF = true;
            this.mConfig.mNetwork.MK_Net_Config_IFs_Free();

            if (0 != aN)
            {
                this.mConfig.mNetwork.mIFs.mCnt = aN;
                for (i = 0; i < aN; i++)
                {
                    this.mConfig.mNetwork.mIFs.mName[i] = aNames[i];
                    this.mConfig.mNetwork.mIFs.mMaxRate[i] = aMaxBRs[i];
                }

                return MKResult.MK_S_OK;
            }

            return MKResult.MK_E_NOENT;
        }

        public int MK_FileMgr_Net_SetTimeout(uint aMSec)
        {
            ElvaZo.Log.MK_LOGDBG("<FileMgr> Configuring time-out to {0} msec", aMSec);
            // The milliseconds are converted through MK_Time_Init with a scale of 1000.
            // MK_FileMgr_OpenResource later uses the result as the due time of TimeoutTmr.
            this.mConfig.mNetwork.mTimeOutAfter = ElvaZo.Time.MK_Time_Init(aMSec, 1000, false);
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_HTTP_SetProxy(string aHost, ushort aPort)
        {
            ElvaZo.Log.MK_LOGDBG("<FileMgr> Configuring proxy to Host: {0} Port: {1}", aHost, aPort);

            this.mConfig.mNetwork.mProxy.mHost = null;
            this.mConfig.mNetwork.mProxy.mHost = aHost;

            this.mConfig.mNetwork.mProxy.mPort = aPort;
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_HTTP_SetUserAgentVals(string aName, string aVer, string aDev, string aExtra)
        {
            MK_UserAgent ua = null;

            ua = this.mConfig.mNetwork.mUserAgent;

            // All four parts are required. If any of them is null, the whole previous User-Agent
            // is kept and the call still returns MK_S_OK.
            if (aName == null || aVer == null || aDev == null || aExtra == null)
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Keeping User-Agent configuration Name: {0} Ver: {1} Dev: {2} Extra: {3}",
                 ua.mName, ua.mVer, ua.mDev, ua.mExtra);
                return MKResult.MK_S_OK;
            }

            ElvaZo.Log.MK_LOGDBG("<FileMgr> Configuring User-Agent to Name: {0} Ver: {1} Dev: {2} Extra: {3}",
                aName, aVer, aDev, aExtra);

            this.mConfig.mNetwork.mUserAgent.mName = null;
            this.mConfig.mNetwork.mUserAgent.mName = aName;

            this.mConfig.mNetwork.mUserAgent.mVer = null;
            this.mConfig.mNetwork.mUserAgent.mVer = aVer;

            this.mConfig.mNetwork.mUserAgent.mDev = null;
            this.mConfig.mNetwork.mUserAgent.mDev = aDev;

            this.mConfig.mNetwork.mUserAgent.mExtra = null;
            this.mConfig.mNetwork.mUserAgent.mExtra = aExtra;

            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_HTTP_SetUseKeepAlive(bool aUse)
        {
            this.mConfig.mNetwork.mUseKeepAlive = aUse;
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_HTTP_SetUseBA(bool aUse)
        {
            this.mConfig.mNetwork.mUseBA = aUse;
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_HTTP_SetBALimits(uint aLower, uint aUpper)
        {
            this.mConfig.mNetwork.mLower = aLower;
            this.mConfig.mNetwork.mUpper = aUpper;
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_Video_SetUseDecStat(bool aUse, uint aThs, uint aDisableCnt, uint aToggleCnt)
        {
            ElvaZo.Log.MK_LOGDBG("<FileMgr> Configuring UseDecStat to Use: {0} Ths {1} DisableCnt {2} ToggleCnt {3}",
                aUse, aThs, aDisableCnt, aToggleCnt);

            this.mConfig.mNetwork.mVideo.mDecStat.mUse = aUse;
            this.mConfig.mNetwork.mVideo.mDecStat.mThs = aThs;
            this.mConfig.mNetwork.mVideo.mDecStat.mDisableCnt = aDisableCnt;
            this.mConfig.mNetwork.mVideo.mDecStat.mToggleCnt = aToggleCnt;
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_Video_SetFmtSwitch(bool aUse)
        {
            this.mConfig.mNetwork.mVideo.mFmtSwitch = aUse;
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_HTTP_SetHeader(string[] aKeys, string[] aVals, uint aN)
        {
            uint i = 0;

            // The previous headers are freed before aN new pairs are copied. Both arrays and the
            // config storage must hold at least aN entries, and the count is set only after the
            // copy has finished.
            this.mConfig.mNetwork.MK_Net_Config_Headers_Free();

            for (i = 0; i < aN; i++)
            {
                this.mConfig.mNetwork.mHeaders.mKeys[i] = aKeys[i];
                this.mConfig.mNetwork.mHeaders.mVals[i] = aVals[i];
            }

            this.mConfig.mNetwork.mHeaders.mCnt = aN;

            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_HTTP_SetUsePipelining(bool aUse, uint aVal)
        {
            this.mConfig.mNetwork.mPipelining.mUse = aUse;
            this.mConfig.mNetwork.mPipelining.mVal = aVal;
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_HTTP_SetQueryParams(string[] aKeys, string[] aVals, uint aN)
        {
            uint i = 0;

            // Same replace-all pattern as the headers: free, copy aN pairs, then set the count.
            this.mConfig.mNetwork.MK_Net_Config_QueryParams_Free();

            for (i = 0; i < aN; i++)
            {
                this.mConfig.mNetwork.mQueryParams.mKeys[i] = aKeys[i];
                this.mConfig.mNetwork.mQueryParams.mVals[i] = aVals[i];
            }

            this.mConfig.mNetwork.mQueryParams.mCnt = aN;

            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_Media_SetBufferLimits(uint aMinMSec, uint aThsMSec)
        {
            uint i = 0;
            MK_Track track = null;
            MK_Sink sink = null;

            ElvaZo.Log.MK_LOGDBG("<FileMgr> Configuring buffer limits to Min: {0} msec Threshold: {1} msec", aMinMSec, aThsMSec);

            // The new limits are stored for later use and also pushed into the sink of every
            // existing track, so already opened tracks use them straight away.
            this.mConfig.mCommon.mBufferMin = ElvaZo.Time.MK_Time_Init(aMinMSec, 1000, false);
            this.mConfig.mCommon.mBufferThs = ElvaZo.Time.MK_Time_Init(aThsMSec, 1000, false);

            for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
            {
                if (null != (track = this.MK_FileMgr_GetTrack(i)))
                {
                    if (null != (sink = track.MK_Track_GetSink()))
                    {
                        sink.MK_Sink_SetBufferLimits(this.mConfig.mCommon.mBufferMin, this.mConfig.mCommon.mBufferThs);
                    }
                }
            }

            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_Media_SetBufferTimeout(uint aMSec)
        {
            ElvaZo.Log.MK_LOGDBG("<FileMgr> Configuring buffer timeout to: {0} msec", aMSec);
            this.mConfig.mCommon.mTimeOutDataAfter = ElvaZo.Time.MK_Time_Init(aMSec, 1000, false);
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_Media_SetStatInterval(uint aMSec)
        {
            ElvaZo.Log.MK_LOGDBG("<FileMgr> Configuring statistics interval to: {0} msec", aMSec);
            // Stored in raw milliseconds, unlike the other timing settings, which go through
            // MK_Time_Init.
            this.mConfig.mCommon.mStatInterval = aMSec;
            return MKResult.MK_S_OK;
        }

        public int MK_FileMgr_Media_SetSwitchConstraints(string[] aKeys, int[] aOps,
            string[] aVals, uint aN)
        {
            uint i = 0;

            this.mConfig.mNetwork.MK_Net_Config_SwitchConstraints_Free();

            for (i = 0; i < aN; i++)
            {
                this.mConfig.mNetwork.mSwitchConstraints.mKeys[i] = aKeys[i];
                this.mConfig.mNetwork.mSwitchConstraints.mOps[i] = aOps[i];
                this.mConfig.mNetwork.mSwitchConstraints.mVals[i] = aVals[i];
            }

            this.mConfig.mNetwork.mSwitchConstraints.mCnt = aN;

            // On an HTTP chain the new constraints are applied at once. A file chain has no
            // ApplyConstraints, so for it they are only stored.
            if (null != this.ApplyConstraints)
            {
                this.ApplyConstraints();
            }

            return MKResult.MK_S_OK;
        }

        bool MK_FileMgr_IsTrackEnded(uint aIdx)
        {
            MK_Track track = this.MK_FileMgr_GetTrack(aIdx);

            // An index with no track counts as ended.
            return null != track ? track.mEnded : true;
        }

        void MK_FileMgr_SetPlayType(MK_PlayType aType)
        {
            this.mPlayType = aType;
        }

        MK_PlayType MK_FileMgr_GetPlayType()
        {
            return this.mPlayType;
        }

        bool MK_FileMgr_IsIdle()
        {
            if (MK_State.MK_kState_Idle == this.MK_FileMgr_GetState())
                return true;

            return false;
        }

        bool MK_FileMgr_IsStopped()
        {
            if (MK_State.MK_kState_Stopped == this.MK_FileMgr_GetState())
                return true;

            return false;
        }

        bool MK_FileMgr_IsPlaying()
        {
            if (MK_State.MK_kState_Playing == this.MK_FileMgr_GetState())
                return true;

            return false;
        }
        int MK_FileMgr_Update_PlaylistStat(MK_ItemStat aItemStat)
        {
            // Keeps a running mean of the item rates, weighted by the number of items so far. With
            // a mean of 2000 over 3 items and a new item at 1000: (2000*3 + 1000) / 4 = 1750.
            // Bytes are simply summed.
            this.mPlaylistStat.mStat.mRate.mRate = ((this.mPlaylistStat.mStat.mRate.mRate * this.mPlaylistStat.mNumItems) +
                aItemStat.mStat.mRate.mRate) / (this.mPlaylistStat.mNumItems + 1);
            this.mPlaylistStat.mStat.mRate.mBytes += aItemStat.mStat.mRate.mBytes;
            this.mPlaylistStat.mNumItems++;

            return MKResult.MK_S_OK;
        }

        public void MK_FileMgr_AddDuration(long aDur)
        {
            uint i = 0;
            MK_Track track = null;
            MK_TrackInfo info = null;

            // Every track's end time and the media end time grow by the same duration, keeping
            // them in step for queued items.
            for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
            {
                if (null != (track = this.MK_FileMgr_GetTrack(i)))
                {
                    if (null != (info = track.MK_Track_GetInfo()))
                    {
                        info.mEndTime += aDur;
                    }
                }
            }
            this.mMediaInfo.EndTime += aDur;
        }

        int MK_FileMgr_End()
        {
            // Sends End with MK_S_OK, goes Stopped and stops the chain's event control, the same
            // closing steps MK_FileMgr_IsEnded takes when all tracks finish.
            this.MK_FileMgr_EndEvt(MKResult.MK_S_OK);

            this.MK_FileMgr_SetState(MK_State.MK_kState_Stopped);

            if (null != this.StopEvtCtrl)
                this.StopEvtCtrl.Invoke();

            return MKResult.MK_S_OK;
        }

        int MK_FileMgr_AddSample(MK_Sample aSample, uint aIdx)
        {
            MK_Track track = null;

            // A null sample or an index with no track is dropped silently, and MK_S_OK is
            // returned.
            if (null != aSample)
            {
                if (null != (track = this.MK_FileMgr_GetTrack(aIdx)))
                    return track.MK_Track_AddSample(aSample);
            }

            return MKResult.MK_S_OK;
        }

        int MK_FileMgr_AddSampleFunc(ref MK_Sample aSample, uint aIdx)
        {
            return MK_FileMgr_AddSample(aSample, aIdx);
        }

        /// <summary>
        /// Called back by the chain when it opens an item; aMaxRes is passed through to the Open
        /// event.
        /// </summary>
        int MK_FileMgr_OpenFunc(MK_Item aItem, MK_MaxRes aMaxRes)
        {
            uint i = 0;
            MK_Track track = null;
            MK_TrackInfo info = null;
            MK_Item pItem = this.mPlaylist.MK_Playlist_GetCurItem();

            // For an HTTP chain that is not live, or for a file chain, a playlist item that has no
            // duration takes the duration the chain reports.
            if ((typeof(MK_DataChainHTTP) == this.mChain.GetType() && !((MK_DataChainHTTP)this.mChain).MK_DataChainHTTP_IsLive()) ||
               typeof(MK_DataChainFile) == this.mChain.GetType())
            {
                if (0 == pItem.MK_Item_GetDur())
                {
                    pItem.MK_Item_SetDur(aItem.MK_Item_GetDur());
                }
            }

            for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
            {
                if (null != (track = this.MK_FileMgr_GetTrack(i)))
                {
                    if (null != (info = track.MK_Track_GetInfo()))
                    {
                        // Track end times are set to this item's duration rather than added to it,
                        // while the media end time is accumulated.
                        info.mEndTime = aItem.MK_Item_GetDur();
                    }
                }
            }

            this.mMediaInfo.EndTime += aItem.MK_Item_GetDur();

            // The Open event reaches listeners only when a handler has been set.
            if (null != this.mEventFunc)
                this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_Open, (object)aMaxRes);
            return MKResult.MK_S_OK;
        }

        /// <summary>
        /// Runs once per track while the chain sets it up. It connects the sink node's free and
        /// data handlers and routes the track's events to MK_FileMgr_HandleTrackEvt.
        /// </summary>
        int MK_FileMgr_SetupTrackFunc(ref MK_Track aTrack)
        {
            // Sink node is accessed from track thread
            if (null != aTrack.mSink)
            {
                aTrack.mSink.FreeFunc = new MKCommon.MK_Node.MK_Node_FreeFunc(MKCommon.MK_Sink.MK_Sink_FreeNode);
                aTrack.mSink.DataFunc = new MKCommon.MK_Node.MK_Node_DataFunc(MKCommon.MK_Sink.MK_SinkNode_AddSample);
                aTrack.MK_Track_SetEventFunc(new MKCommon.MK_TrackEvtFunc(this.MK_FileMgr_HandleTrackEvt), this);
            }

            // Src/Track node is accessed from callback thread
            if (null != aTrack.mSrc)
                aTrack.mSrc.DataFunc = new MKCommon.MK_Node.MK_Node_DataFunc(MK_FileMgr.MK_FileMgr_SrcNodeAddSample);

            // Mark the start of the playlist on the track
            this.MK_FileMgr_AddSample(new MK_SampleEvt_PlaylistStart(), aTrack.MK_Track_Idx());

            return MKResult.MK_S_OK;
        }

        int MK_FileMgr_ItemStartFunc(string aName)
        {
            int rslt = MKResult.MK_S_OK;
            uint i = 0;

            ElvaZo.Log.MK_LOGDBG("Pushed Item start");

            for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
            {
                // Each track gets its own ItemStart instance because each sample has Destroy
                // called on it separately after dispatch. The URL comes from the playlist's
                // current item.
                MK_SampleEvt_ItemStart evt = new MK_SampleEvt_ItemStart(aName, this.mPlaylist.MK_Playlist_GetCurItem().MK_Item_GetUrl());
                MK_FileMgr_AddSample(evt, i);
            }
            return rslt;
        }

        /// <summary>
        /// Called by the chain when an item finishes. It queues ItemEnd on every track, folds the
        /// item statistics into the playlist totals, and then either steps the chain to the next
        /// item or queues PlaylistEnd and a deferred Stop.
        /// </summary>
        public int MK_FileMgr_ItemEndFunc(MK_ItemStat aStat)
        {
            uint i = 0;
            int rslt = MKResult.MK_S_OK;
            MK_Track track = null;

            ElvaZo.Log.MK_LOGDBG("Pushed Item End");

            for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
            {
                string name = null;
                MK_SampleEvt_ItemEnd evt = null;
                MK_Item item = this.mPlaylist.MK_Playlist_GetCurItem();
                string item_name = null;

                // For a fragmented item the name is the filename of the current fragment URL. For
                // a file chain the resource name is parsed from the item URL; otherwise the URL
                // itself is used.
                if (MK_ItemType.kItemType_Frag == item.MK_Item_GetType())
                {
                    name = this.mPlaylist.MK_Playlist_GetCurUrl().MK_Url_GetFilename();
                }
                else
                {
                    /*for data-URI: "data:" resource name will be "anonymous_item" this is by design
                    so dataURI could be recognized by the presence of word anonymous followed by URL
                    within the item name */
                    MK_DataChainFile dcf = this.mChain as MK_DataChainFile;
                    if (null != dcf)
                        item_name = dcf.MK_DataChainFile_ParseResource(item.MK_Item_GetUrl());
                    else
                        item_name = item.MK_Item_GetUrl();
                    name = item_name;
                }

                evt = new MK_SampleEvt_ItemEnd(name, item.MK_Item_GetUrl(), aStat);
                MK_FileMgr_AddSample(evt, i);

                item_name = null;
            }

            this.MK_FileMgr_Update_PlaylistStat(aStat);

            // MK_OK means there is a further item. A result that passes but is not OK is treated
            // as the end of the playlist, and a failure is returned unchanged.
            if (MKResult.MK_OK(rslt = this.mPlaylist.MK_Playlist_Next()))
            {
                // The ItemStart callback is registered again on the chain's base before the chain
                // is stepped to the new item.
                if (typeof(MK_DataChainHTTP) == this.mChain.GetType())
                    ((MK_DataChainHTTP)this.mChain).mBase.MK_DataChainBase_SetItemStartFunc(this.MK_FileMgr_ItemStartFunc, this);
                else if (typeof(MK_DataChainFile) == this.mChain.GetType())
                    ((MK_DataChainFile)this.mChain).mBase.MK_DataChainBase_SetItemStartFunc(this.MK_FileMgr_ItemStartFunc, this);

                for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
                {
                    if (null != (track = this.MK_FileMgr_GetTrack(i)))
                    {
                        // Each track's timeline is updated before the chain is stepped with Next,
                        // so samples of the new item follow on from the previous item's timing.
                        track.MK_Track_UpdateTimeline();
                    }
                }

                if (MKResult.MK_FAIL(rslt = this.Next(this.mPlaylist.MK_Playlist_GetCurItem())))
                {
                    ElvaZo.Log.MK_LOGERR("Next failed {0:x}", rslt);
                    return rslt;
                }
            }
            else if (MKResult.MK_PASS(rslt))
            {
                ElvaZo.Log.MK_LOGDBG("Pushed Playlist End");
                for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
                {
                    // Each track gets its own PlaylistEnd sample carrying mPlaylistStat. It is
                    // returned to the consumer by MK_FileMgr_GetTrackSample instead of being
                    // destroyed there.
                    MK_Sample sample = new MK_SampleEvt_PlaylistEnd(ref this.mPlaylistStat);
                    this.MK_FileMgr_GetTrack(i).MK_Track_AddSample(sample);
                }

                ElvaZo.Log.MK_LOGDBG("Playlist has ended");
                if (null != Stop)
                {
                    // The chain's Stop is queued on the event controller instead of being called
                    // inside this chain callback.
                    this.mCtrl.MK_EvtCtrl_PushCall(Stop, 0);
                }
            }

            return rslt;
        }

        /// <summary>
        /// Runs on a thread-pool thread, as with any System.Threading.Timer callback. It only sends
        /// End with MK_E_TMOUT and does not change the state.
        /// </summary>
        void _MK_FileMgr_TimeoutCallback(object aObj)
        {
            ElvaZo.Log.MK_LOGDBG("_MK_FileMgr_TimeoutCallback Enter");

            this.MK_FileMgr_EndEvt(MKResult.MK_E_TMOUT);
        }

        /// <summary>
        /// Registered with the HTTP chain together with this manager as aObj, so the handler is
        /// read from aObj rather than from this.
        /// </summary>
        public void MK_FileMgr_StatFunc(object aObj, object aArg)
        {
            MK_FileMgr o = null;

            o = (MK_FileMgr)aObj;
            if (null != o.mEventFunc)
                o.mEventFunc.Invoke(o.mEventFuncObj, MK_Event.MK_kEvent_Stat, aArg);
        }

        int MK_FileMgr_OpenResource(ref MK_Item aItem)
        {
            int rslt = MKResult.MK_E_FAIL;
            string aUrl = aItem.MK_Item_GetUrl();
            MK_Item item = null;

            if (MK_Common.IsHTTP(aUrl))
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Creating HTTP chain from url {0}", aUrl);
                // The HTTP chain receives the full configuration, the DRM options and the
                // environment; the file chain below receives only the common configuration and the
                // DRM options.
                this.mChain = new MK_DataChainHTTP(ref this.mConfig, ref this.mElranexDrm, this.mEnv);

                if (null != this.mChain)
                {
                    MK_DataChainHTTP c = (MK_DataChainHTTP)this.mChain;
                    this.Open = c.MK_DataChainHTTP_Open;
                    this.Play = c.MK_DataChainHTTP_Play;
                    this.Stop = c.MK_DataChainHTTP_Stop;
                    this.Free = c.MK_DataChainHTTP_Free;
                    this.Seek = c.MK_DataChainHTTP_Seek;
                    this.NotifyBufferingEnd = c.MK_DataChainHTTP_NotifyBufferingEnd;
                    this.EnableEvtCtrl = c.MK_DataChainHTTP_EnableEvtCtrl;
                    this.DisableEvtCtrl = null;
                    this.StopEvtCtrl = c.MK_DataChainHTTP_StopEvtCtrl;
                    this.GetUrl = c.MK_DataChainHTTP_GetPosition;
                    this.Next = c.MK_DataChainHTTP_Step;
                    this.DecStat = c.MK_DataChainHTTP_UpdateDecStat;
                    this.ApplyConstraints = c.MK_DataChainHTTP_ApplyContraints;

                    // Only an HTTP open arms the timeout. If no BufferingEnd arrives within the
                    // configured time-out, End is sent with MK_E_TMOUT.
                    this.TimeoutTmr.Change(this.mConfig.MK_FileConfig_GetTimeOutAfter(), Timeout.Infinite);
                    c.MK_DataChainHTTP_SetStatFunc(this.MK_FileMgr_StatFunc, this);
                }
                else
                {
                    ElvaZo.Log.MK_LOGERR("<FileMgr> Unable to create data chain for HTTP {0}", aUrl);
                    return MKResult.MK_E_FAIL;
                }
            }
            else if (MK_Common.IsFile(aUrl))
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Creating file chain from url {0}", aUrl);
                this.mChain = new MK_DataChainFile(ref this.mConfig.mCommon, ref this.mElranexDrm);

                if (null != this.mChain)
                {
                    MK_DataChainFile c = (MK_DataChainFile)this.mChain;
                    this.Open = c.MK_DataChainFile_Open;
                    this.Play = null;
                    this.Stop = c.MK_DataChainFile_Stop;
                    this.Free = c.MK_DataChainFile_Free;
                    this.Seek = c.MK_DataChainFile_Seek;
                    this.NotifyBufferingEnd = null;
                    this.EnableEvtCtrl = c.MK_DataChainFile_EnableEvtCtrl;
                    this.DisableEvtCtrl = c.MK_DataChainFile_DisableEvtCtrl;
                    this.StopEvtCtrl = c.MK_DataChainFile_DisableEvtCtrl;
                    this.GetUrl = c.MK_DataChainFile_GetPosition;
                    this.Next = c.MK_DataChainFile_Step;
                    this.DecStat = null;
                    this.ApplyConstraints = null;
                }
                else
                {
                    ElvaZo.Log.MK_LOGERR("<FileMgr> Unable to create data chain for file {0}", aUrl);
                    return MKResult.MK_E_FAIL;
                }
            }
            else
            {
                ElvaZo.Log.MK_LOGERR("<FileMgr> Url {0} is not file or http", aUrl);
                return MKResult.MK_E_FAIL;
            }

            // The item-end, item-start, track-setup and open callbacks are registered before the
            // chain's Open is called, so they are in place if the chain invokes them during Open.
            if (typeof(MK_DataChainHTTP) == this.mChain.GetType())
            {
                MK_DataChainHTTP c = (MK_DataChainHTTP)this.mChain;
                c.mBase.MK_DataChainBase_SetItemEndFunc(this.MK_FileMgr_ItemEndFunc, this);
                c.mBase.MK_DataChainBase_SetItemStartFunc(this.MK_FileMgr_ItemStartFunc, this);
                c.mBase.MK_DataChainBase_SetSetupTrackFunc(this.MK_FileMgr_SetupTrackFunc, this);
                c.mBase.MK_DataChainBase_SetOpenFunc(this.MK_FileMgr_OpenFunc, this);
            }
            else if (typeof(MK_DataChainFile) == this.mChain.GetType())
            {
                MK_DataChainFile c = (MK_DataChainFile)this.mChain;
                c.mBase.MK_DataChainBase_SetItemEndFunc(this.MK_FileMgr_ItemEndFunc, this);
                c.mBase.MK_DataChainBase_SetItemStartFunc(this.MK_FileMgr_ItemStartFunc, this);
                c.mBase.MK_DataChainBase_SetSetupTrackFunc(this.MK_FileMgr_SetupTrackFunc, this);
                c.mBase.MK_DataChainBase_SetOpenFunc(this.MK_FileMgr_OpenFunc, this);
            }

            if (MK_ItemType.kItemType_Frag == aItem.MK_Item_GetType())
                item = new MK_FragItem(aItem);
            else
                item = aItem.MK_Item_Copy();

            // The item is added to the playlist before the chain opens it, so callbacks that read
            // MK_Playlist_GetCurItem during Open can see it.
            if (MKResult.MK_FAIL(rslt = this.mPlaylist.MK_Playlist_Add(item)))
            {
                ElvaZo.Log.MK_LOGERR("MK_Playlist_Add failed {0:x}", rslt);
                return rslt;
            }

            // The chain fills mTracks through the reference passed here; the item is passed by
            // reference as well.
            if (MKResult.MK_FAIL(rslt = this.Open(this.mCtrl, ref this.mTracks, ref item)))
            {
                ElvaZo.Log.MK_LOGERR("<FileMgr> Unable to open {0}", aUrl);
                return rslt;
            }

            return MKResult.MK_S_OK;

        }

        int MK_FileMgr_PlayResource()
        {
            if (null != this.Play)
                this.Play();

            // If a buffering period is already running, the caller gets MK_S_ASYNC and Playing is
            // set later by the BufferingEnd handling.
            if (!this.mBuffering)
                return MKResult.MK_S_OK;
            else
                return MKResult.MK_S_ASYNC;
        }

        /// <summary>
        /// Maps a playlist-wide time to an item and an offset, seeks the chain within that item,
        /// and rewrites aTime to the position actually reached. Event control is stopped and the
        /// tracks are flushed first, so no old samples remain.
        /// </summary>
        int MK_FileMgr_SeekResource(ref long aTime)
        {
            int rslt = MKResult.MK_S_OK;
            long base_time = 0;

            this.StopEvtCtrl();

            if (MKResult.MK_OK(this.MK_FileMgr_FlushTracks(this.mTracks)))
            {
                long offset = 0;
                long item_time = 0;

                if (MKResult.MK_FAIL(rslt = this.mPlaylist.MK_Playlist_Seek(aTime, ref item_time)))
                {
                    ElvaZo.Log.MK_LOGERR("MK_Playlist_Seek failed {0:x}", rslt);
                    return rslt;
                }

                // Example: for aTime 100, the playlist selects an item and a time within it of 30,
                // so offset is 70. Each track's total time is then set to that offset scaled to
                // the track's time resolution.
                offset = aTime - item_time;

                ElvaZo.Log.MK_LOGDBG("<MK_FileMgr_SeekResource>: aTime {0:f4} => base {1:f4} + idx {2} time in item: {3:f4}", ElvaZo.Time.MK_Time_ToFP(aTime), ElvaZo.Time.MK_Time_ToFP(offset), this.mPlaylist.mIdx, ElvaZo.Time.MK_Time_ToFP(item_time));

                // The chain's Seek returns base_time, the position it actually landed on within
                // the item.
                if (MKResult.MK_FAIL(rslt = this.Seek(this.mPlaylist.MK_Playlist_GetCurItem(), item_time, ref base_time)))
                {
                    ElvaZo.Log.MK_LOGERR("<MK_FileMgr> Seek failed {0:x}", rslt);
                    return rslt;
                }

                MK_Track track = null;
                uint i = 0;
                for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
                {
                    if (null != (track = this.MK_FileMgr_GetTrack(i)))
                    {
                        track.mTotTime = Time.MK_Time_Scale(offset, track.MK_Track_GetTimeRes(), 1, true);
                    }
                }

                // Total seek time == seek time requested by user + base time for specific item
                aTime += base_time - item_time;

                // Keep aTime positive
                if (0 > aTime)
                {
                    aTime = 0;
                    ElvaZo.Log.MK_LOGWARN("<MK_FileMgr_SeekResource>: Seek position is earlier than start position of the item");
                }

                // The HTTP chain is restarted after the seek. The file chain has no Play and
                // resumes when its event control is enabled again.
                if (null != this.Play)
                    this.Play();

                return MKResult.MK_S_OK;
            }
            return MKResult.MK_E_FAIL;
        }

        int MK_FileMgr_StopResource()
        {
            // With no chain Stop bound, stopping counts as success.
            if (null != this.Stop)
                return this.Stop();

            return MKResult.MK_S_OK;
        }

        uint MK_FileMgr_GetEnabledTrackCount()
        {
            MK_Track track = null;
            uint i = 0;
            uint cnt = 0;

            for (i = 0; i < this.MK_FileMgr_GetTrackCount(); i++)
            {
                // Counts only tracks whose enabled flag is set; Play refuses to start from
                // AfterOpen when this count is 0.
                if (null != (track = this.MK_FileMgr_GetTrack(i)))
                    if (track.MK_Track_GetEnabled())
                        cnt++;
            }
            return cnt;
        }

        bool MK_FileMgr_IsActive()
        {
            return MKCommon.State.MK_State_IsActive(this.MK_FileMgr_GetState());
        }

        [SuppressMessage("Microsoft.Concurrency", "CA8001:AvoidCodeWithoutClearOwnershipOfMutableData", Justification = "Reviewed. Suppression is OK here.")]
        public void MK_FileMgr_SetState(MK_State aState)
        {
            bool state_change = false;
            MK_State old_state = MK_State.MK_kState_Idle;

            // Only the comparison and the assignment are done under the lock. The callback
            // receives the old and new state, and it fires only when the state really changes.
            // Callers such as MK_FileMgr_Play and MK_FileMgr_HandleTrackEvt already hold this same
            // lock when they call in.
            lock (this)
            {
                if (this.mState != aState)
                {
                    old_state = this.mState;
                    ElvaZo.Log.MK_LOGDBG("<FileMgr> Changing state from {0} to {1}", MKCommon.State.MK_State_ToCStr(this.mState), MKCommon.State.MK_State_ToCStr(aState));
                    this.mState = aState;
                    state_change = true;
                }
            }

            if (state_change && null != this.mStateFunc)
            {
                ElvaZo.Log.MK_LOGTRAC("StateFunc Enter");
                this.mStateFunc.Invoke(this.mStateFuncObj, old_state, aState);
                ElvaZo.Log.MK_LOGTRAC("StateFunc Leave");
            }
        }

        int MK_FileMgr_Configure()
        {
            this.mConfig = new MK_FileConfig();
            return MKResult.MK_S_OK;
        }

        public MK_Track MK_FileMgr_GetTrack(uint aIdx)
        {
            int idx = 0;

            // Linear walk over the list; any index at or beyond the count returns null.
            foreach (MK_Track i in this.mTracks)
            {
                if (idx == aIdx)
                    return i;

                idx++;
            }

            return null;
        }

        static void MK_FileMgr_SrcNodeFree(MK_Node aNode)
        {
            ElvaZo.MKType.MK_ASSERT(!(null == aNode));

            // Only the node's object reference is cleared; setting aNode to null affects just the
            // local parameter.
            if (null != aNode)
            {
                if (null != aNode.mObject)
                    aNode.mObject = null;

                aNode = null;
            }
        }

        static int MK_FileMgr_SrcNodeAddSample(MK_Node aNode, object aData, uint aSize)
        {
            // Forwards data unchanged to the parent node, so mUp must be set on every source node
            // that receives data.
            return aNode.mUp.DataFunc(aNode.mUp, aData, aSize);
        }

        public void MK_FileMgr_ResetEvt()
        {
            if (null != this.mEventFunc)
                this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_Reset, null);
        }

        public void MK_FileMgr_FlushEvt()
        {
            if (null != this.mEventFunc)
                this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_Flush, null);
        }

        public void MK_FileMgr_EndEvt(int aResult)
        {
            if (null != this.mEventFunc)
            {
                ElvaZo.Log.MK_LOGDBG("<FileMgr> Send MK_kEvent_End: {0:x}", aResult);
                this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_End, (object)aResult);
            }
        }

        public void MK_FileMgr_StartEvt(ref long aTime)
        {
            if (null != this.mEventFunc)
                this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_Start, (object)aTime);

            // The start time is recorded even when no event handler is set.
            this.mStartTime = aTime;
        }

        public void MK_FileMgr_BufferingStartEvt()
        {
            ElvaZo.Log.MK_LOGDBG("<FileMgr> Got kTrackEvt_BufferingStart evt");

            if (null != this.mBufferFunc)
            {
                ElvaZo.Log.MK_LOGTRAC("BufferFunc Start Enter");
                // Buffering start is reported with a level of 0.
                this.mBufferFunc.Invoke(this.mBufferFuncObj, true, 0);
                ElvaZo.Log.MK_LOGTRAC("BufferFunc Start Leave");
            }
        }

        private void MK_FileMgr_BufferingLevelEvt()
        {
            ElvaZo.Log.MK_LOGDBG("<FileMgr> Got kTrackEvt_BufferingLevel evt. Level is: {0}", this.mBufferLevel);

            if (null != this.mBufferFunc)
            {
                ElvaZo.Log.MK_LOGTRAC("BufferFunc Enter");
                this.mBufferFunc.Invoke(this.mBufferFuncObj, true, this.mBufferLevel);
                ElvaZo.Log.MK_LOGTRAC("BufferFunc Leave");
            }
        }

        private void MK_FileMgr_BufferingEndEvt()
        {
            ElvaZo.Log.MK_LOGDBG("<FileMgr> Got kTrackEvt_BufferingEnd evt");

            if (null != this.mBufferFunc)
            {
                // The chain is told that buffering ended only when a buffer handler is set. End is
                // then reported with a level of 100.
                this.MK_FileMgr_NotifyBufferingEnd();

                ElvaZo.Log.MK_LOGTRAC("BufferFunc End Enter");
                this.mBufferFunc.Invoke(this.mBufferFuncObj, false, 100);
                ElvaZo.Log.MK_LOGTRAC("BufferFunc End Leave");
            }
        }

        /* Must only be called with FileMgr locked */
        bool _MK_FileMgr_IsBuffering()
        {
            foreach (MK_Track it in this.mTracks)
            {
                if (it.mEnabled && MKCommon.MK_TrackState.kTrackState_Playing != it.MK_Track_GetState())
                {
                    return true;
                }
            }
            return false;
        }

        [SuppressMessage("Microsoft.Concurrency", "CA8001:AvoidCodeWithoutClearOwnershipOfMutableData", Justification = "Reviewed.")]
        void MK_FileMgr_HandleTrackEvt(object aObj, uint aIdx, MKCommon.MK_TrackEvt aEvt, object aData)
        {
            // Read on every event, so a changed data time-out applies to the next timer re-arm.
            uint timeout = this.mConfig.MK_FileConfig_GetTimeOutDataAfter();

            // BufferLow and BufferHigh are handled without the lock. Low turns the chain's event
            // control on so it keeps feeding data; High from the active track turns it off, which
            // only the file chain supports.
            if (MK_TrackEvt.kTrackEvt_BufferLow == aEvt)
            {
                ElvaZo.Log.MK_LOGTRAC("<FileMgr> Got kTrackEvt_BufferLow evt {0}", aIdx);
                this.MK_FileMgr_EnableEvtCtrl();
                return;
            }

            if (MK_TrackEvt.kTrackEvt_BufferHigh == aEvt)
            {
                ElvaZo.Log.MK_LOGTRAC("<FileMgr> Got kTrackEvt_BufferHigh evt {0}", aIdx);

                if (this.mActiveTrackIdx == aIdx)
                {
                    this.MK_FileMgr_DisableEvtCtrl();
                }

                return;
            }

            if (MK_TrackEvt.kTrackEvt_BufferMax == aEvt)
                return;

            ElvaZo.Log.MK_LOGTRAC("Ack lock in MK_FileMgr_HandleTrackEvt {0}", aEvt);
            lock (this)
            {
                ElvaZo.Log.MK_LOGTRAC("Locked in MK_FileMgr_HandleTrackEvt");

                // BufferingStart is ignored while any enabled track is still playing. Otherwise
                // the user hears about it once, the state goes to Stopped and the timeout is
                // armed.
                if (MK_TrackEvt.kTrackEvt_BufferingStart == aEvt)
                {
                    foreach (MK_Track it in this.mTracks)
                    {
                        if (it.mEnabled && MKCommon.MK_TrackState.kTrackState_Playing == it.MK_Track_GetState())
                        {
                            return;
                        }
                    }
                    if (!this.mBuffering)
                    {
                        this.MK_FileMgr_BufferingStartEvt();
                        this.mBuffering = true;
                    }
                    this.MK_FileMgr_SetState(MK_State.MK_kState_Stopped);
                    TimeoutTmr.Change(timeout, Timeout.Infinite);
                }
                else if (MK_TrackEvt.kTrackEvt_BufferingLevel == aEvt)
                {
                    // Only the active track's level is recorded and reported. Any track's level
                    // event re-arms the timer, so the timeout counts from the last progress
                    // report; aData must hold a boxed uint.
                    if (this.mActiveTrackIdx == aIdx)
                    {
                        this.mBufferLevel = (uint)aData;
                        this.MK_FileMgr_BufferingLevelEvt();
                    }
                    TimeoutTmr.Change(timeout, Timeout.Infinite);
                }
                else if (MK_TrackEvt.kTrackEvt_BufferingEnd == aEvt)
                {
                    // Buffering ends only when every enabled track is playing; until then the
                    // event is ignored.
                    foreach (MK_Track it in this.mTracks)
                    {
                        if (it.mEnabled && it.MK_Track_GetState() != MKCommon.MK_TrackState.kTrackState_Playing)
                        {
                            ElvaZo.Log.MK_LOGTRAC("Releasing lock in MK_FileMgr_HandleTrackEvt");
                            return;
                        }
                    }
                    if (this.mBuffering)
                    {
                        this.MK_FileMgr_BufferingEndEvt();
                        this.mBuffering = false;
                    }
                    // Playing resumes only under AfterPlay, so a Stop or Seek issued during
                    // buffering keeps the manager Stopped.
                    if (MK_PlayType.kPlayType_AfterPlay == this.MK_FileMgr_GetPlayType())
                    {
                        this.MK_FileMgr_SetState(MK_State.MK_kState_Playing);
                    }
                    TimeoutTmr.Change(Timeout.Infinite, Timeout.Infinite);
                }
                else
                {
                    ElvaZo.MKType.MK_ASSERT(false);
                }
            }

            ElvaZo.Log.MK_LOGTRAC("Releasing lock in MK_FileMgr_HandleTrackEvt");
        }

        public int MK_FileMgr_FlushTracks(LinkedList<object> aTracks)
        {
            // Callers are expected to have at least one track; an empty list only trips the
            // assert.
            ElvaZo.MKType.MK_ASSERT(0 < aTracks.Count);

            foreach (MK_Track it in aTracks)
            {
                MK_Track track = null;

                if (null != (track = it))
                {
                    track.MK_Track_Flush();
                }
            }

            return MKResult.MK_S_OK;
        }

        void MK_FileMgr_FreeTracks(LinkedList<object> aTracks)
        {
            foreach (MK_Track it in aTracks)
            {
                MK_Track track = null;

                if (null != (track = it))
                {
                    // Each track is freed and its source node detached before the list is emptied.
                    track.MK_Track_Free();

                    if (null != track.mSrc)
                    {
                        track.mSrc.mObject = null;
                        track.mSrc = null;
                    }

                    track = null;
                }
            }
            aTracks.Clear();
        }

        public void MK_FileMgr_Reset()
        {
            // Free is called only while a chain exists, so its delegate is bound whenever it is
            // used here.
            if (null != this.mChain)
            {
                this.Free();
                this.mChain = null;
            }

            if (this.mElranexDrm.mLicenseInfo != null && this.mElranexDrm.mLicenseInfo.mIDs != null)
            {
                this.mElranexDrm.mLicenseInfo.mIDs.mUserID = null;
                this.mElranexDrm.mLicenseInfo.mIDs.mDeviceID = null;
                this.mElranexDrm.mLicenseInfo.mIDs.mXvalueID = null;
            }

            this.mElranexDrm.mLicenseInfo = null;
            this.mElranexDrm.mCurrentTime = 0;
            this.mElranexDrm.mDevicePrivateKey = null;
            this.mElranexDrm.mPrivateKeyLength = 0;

            // MK_FileMgr_Open reaches this method through Close when an item is already loaded.
            // Configuration set before reopening therefore passes through these free calls before
            // the new chain is built.
            MK_FileMgr_FreeTracks(this.mTracks);
            this.mConfig.mCommon.MK_Config_Free();
            this.mConfig.mNetwork.MK_Net_Config_Free();
            this.mPlaylist.MK_Playlist_Destroy();
            this.mMediaInfo.EndTime = 0;
            this.TimeoutTmr.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The return type is bool, with MK_TRUE and MK_FALSE as the values. True means every
        /// enabled track has ended, and in that case End has just been sent.
        /// </summary>
        public bool MK_FileMgr_IsEnded(uint aIdx)
        {
            uint i = 0;
            MK_Track track = null;
            int res = MKResult.MK_S_OK;

            MK_Track curr = MK_FileMgr_GetTrack(aIdx);
            if (null != curr && !curr.MK_Track_GetEnded())
            {
                // A track that still has data to come, is waiting for data and belongs to a
                // playing manager is put into buffering. Its BufferingStart event then drives
                // MK_FileMgr_HandleTrackEvt.
                if (MKCommon.MK_TrackState.kTrackState_WaitData == curr.MK_Track_GetState() &&
                    MK_State.MK_kState_Playing == this.MK_FileMgr_GetState())
                {
                    curr.MK_Track_SetBuffering();
                }
            }

            for (i = 0; i < this.mTracks.Count; i++)
            {
                if (null != (track = this.MK_FileMgr_GetTrack(i)))
                {
                    if (track.MK_Track_GetEnabled())
                    {
                        // One enabled track that has not ended, or a missing track, keeps the
                        // playlist running.
                        if (!track.MK_Track_GetEnded())
                            return MKResult.MK_FALSE;
                    }
                }
                else
                {
                    return MKResult.MK_FALSE;
                }
            }

            ElvaZo.Log.MK_LOGDBG("<MK_FileMgr> All tracks ended");

            // res is always MK_S_OK here, so a normal end is reported with a success code.
            this.MK_FileMgr_EndEvt(res);

            this.MK_FileMgr_SetState(MK_State.MK_kState_Stopped);

            if (null != this.StopEvtCtrl)
                this.StopEvtCtrl.Invoke();

            return MKResult.MK_TRUE;
        }

        int MK_FileMgr_NotifyBufferingEnd()
        {
            // A chain without this operation gives MK_E_FAIL. Only the HTTP chain binds
            // NotifyBufferingEnd.
            if (null != this.NotifyBufferingEnd)
                return this.NotifyBufferingEnd();

            return MKResult.MK_E_FAIL;
        }

        int MK_FileMgr_EnableEvtCtrl()
        {
            // Both chain types bind EnableEvtCtrl, so this fails only when no chain is loaded.
            if (null != this.EnableEvtCtrl)
                return this.EnableEvtCtrl();

            return MKResult.MK_E_FAIL;
        }

        int MK_FileMgr_DisableEvtCtrl()
        {
            // Only the file chain binds DisableEvtCtrl, so for HTTP this returns MK_E_FAIL and
            // BufferHigh has no effect.
            if (null != this.DisableEvtCtrl)
                return this.DisableEvtCtrl();

            return MKResult.MK_E_FAIL;
        }

        void MK_FileMgr_NotifyPlaylistEnd(uint aIdx, ref MK_Sample aSample)
        {
            MK_SampleEvt_PlaylistEnd evt = null;

            ElvaZo.MKType.MK_ASSERT(!(null == aSample));

            // Unlike the other notifiers, the event is not destroyed here, because
            // MK_FileMgr_GetTrackSample returns this sample to its caller.
            if (null != (evt = (MK_SampleEvt_PlaylistEnd)aSample))
            {
                // Feed only the active track events to user
                if (null != this.mEventFunc && this.mActiveTrackIdx == aIdx)
                {
                    this.mEventFunc.Invoke(this.mEventFuncObj, MK_Event.MK_kEvent_PlaylistEnd, evt);
                }
            }
        }
    }
}
