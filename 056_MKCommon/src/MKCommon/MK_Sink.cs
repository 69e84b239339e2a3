/*
 * Buffers media samples for one track in a linked list and turns the buffer's fill level into
 * track events. Producers push through MK_Sink_AddSample or the node callback
 * MK_SinkNode_AddSample, and a consumer pops from the front with MK_Sink_GetSample. Buffered time
 * is the timestamp span between the first and last frame-or-unknown samples. That span drives the
 * WaitData, Buffering and Playing states and raises low, high and max events through the
 * registered callback. The list is guarded by locking the sink itself, but the state checks in
 * AddSample and every event callback run outside that lock.
 */
using System.Collections.Generic;
using ElvaZo;

namespace MKCommon {
  public class MK_Sink {
    /// <summary>
    /// Samples are kept in arrival order and may include marker samples such as playlist ends,
    /// which the time calculations skip.
    /// </summary>
    private LinkedList<MK_Sample> mBuffer = new LinkedList<MK_Sample>();

    /// <summary>
    /// Buffered time needed to leave Buffering, compared directly against the
    /// MK_Sink_GetTimeInBuffer result.
    /// </summary>
    public long mBufferMin;
    /// <summary>
    /// MK_Sink_SetBufferLimits sets this to half of mBufferThs; in Playing, buffered time below it
    /// raises BufferLow.
    /// </summary>
    public long mBufferLow;
    /// <summary>
    /// Neither the constructor nor MK_Sink_SetBufferLimits sets this; in Playing, any add whose
    /// buffered time exceeds it raises BufferMax.
    /// </summary>
    public long mBufferHigh;
    /// <summary>
    /// In Playing, buffered time above this raises BufferHigh and makes the add return MK_S_COND.
    /// </summary>
    public long mBufferThs;

    private uint mTimeRes;
    private MK_TrackState mState;

    private MK_SinkEvtFunc mEvtFunc;
    private object         mEvtFuncObj;

    /// <summary>
    /// Starts in WaitData; a zero time resolution is replaced by 1, so time conversions never
    /// receive zero.
    /// </summary>
    public MK_Sink(long aMin, long aThs, uint aTimeRes) {
      this.mState = MK_TrackState.kTrackState_WaitData;
      MK_Sink_SetBufferLimits(aMin, aThs);
      this.mTimeRes = aTimeRes > 0 ? aTimeRes : 1;
    }

    private void MK_Sink_Free() {
      MK_Sink_FlushBuffer();
    }

    /// <summary>
    /// Destroys every buffered sample and returns to WaitData, so the next non-playlist-end add
    /// starts buffering again with a BufferingStart event.
    /// </summary>
    public int MK_Sink_FlushBuffer() {
      lock (this) {
        foreach (MK_Sample sample in mBuffer) {
          sample.MK_Sample_Destroy();
        }
        mBuffer.Clear();
        mState = MK_TrackState.kTrackState_WaitData;
        return MKResult.MK_S_OK;
      }
    }

    /// <summary>
    /// Returns the earliest sample that is a frame or of unknown type, or null if there is none; it
    /// is called only while the sink is locked.
    /// </summary>
    private MK_Sample MK_Sink_GetFirstSample() {
      foreach (MK_Sample sample in mBuffer) {
        if ((MK_SampleType.MK_kSampleType_Unknown == sample.MK_Sample_GetType()) ||
          (MK_SampleType.MK_kSampleType_Frame == sample.MK_Sample_GetType()))
          return sample;
      }
      return null;
    }
    /// <summary>
    /// Walks back from the tail to the latest frame-or-unknown sample; the loop also stops and
    /// returns null if a node holds a null sample.
    /// </summary>
    private MK_Sample MK_Sink_GetLastSample() {
      MK_Sample tail = null;
      LinkedListNode<MK_Sample> temp;

      temp = mBuffer.Last;
      while(temp != null && null != (tail = temp.Value)) {
        if ((MK_SampleType.MK_kSampleType_Unknown == tail.MK_Sample_GetType()) ||
           (MK_SampleType.MK_kSampleType_Frame == tail.MK_Sample_GetType()))
          return tail;
        temp = temp.Previous;
      }
      return null;
    }

    /// <summary>
    /// A single counted sample gives a zero span and no counted samples gives 0. Example: a head at
    /// 1000 and a tail at 4000 pass a span of 3000 ticks, at resolution mTimeRes, to MK_Time_Init.
    /// </summary>
    public long MK_Sink_GetTimeInBuffer() {
      long ret = 0;
      MK_Sample head, tail;
      head = null;
      tail = null;
      lock (this) {
        if (null != (head = MK_Sink_GetFirstSample())) {
          if (null != (tail = MK_Sink_GetLastSample())) {
            ret = Time.MK_Time_Init(tail.MK_Sample_GetTime() - head.MK_Sample_GetTime(), 
              mTimeRes > 0 ? mTimeRes : 1, false);
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Appends the sample, then lets the new buffered time choose exactly one branch of the state
    /// logic. Returns MK_E_FAIL for a null sample, MK_S_COND when a Playing add is above
    /// mBufferThs, and MK_S_OK otherwise.
    /// </summary>
    public int MK_Sink_AddSample(MK_Sample aSample) {
      int ret = MKResult.MK_S_OK;
      long bufferingTime = 0;
      uint percentFull = 0;

      if (aSample != null) {
        
        lock (this) {
          mBuffer.AddLast(new LinkedListNode<MK_Sample>(aSample));
        }
        // GetTimeInBuffer takes its own lock; it is measured after the append, so the new sample
        // counts toward the span.
        bufferingTime = MK_Sink_GetTimeInBuffer();
        
        // A playlist-end sample arriving in WaitData skips this branch and the next one, so it
        // moves straight to Playing through the third branch.
        if (MK_TrackState.kTrackState_WaitData == mState && MK_SampleType.MK_kSampleType_PlaylistEnd != aSample.mType) {
          MK_Sink_SetState(MK_TrackState.kTrackState_Buffering);
          MK_Sink_Evt(MK_TrackEvt.kTrackEvt_BufferingStart, null);
        } else if (MK_TrackState.kTrackState_Buffering == mState && bufferingTime < mBufferMin && MK_SampleType.MK_kSampleType_PlaylistEnd != aSample.mType) {
          // Buffering holds while below mBufferMin; for example, 2000 buffered against a minimum
          // of 5000 reports 40, and a zero minimum reports 100.
          percentFull = (uint)((0 < mBufferMin) ? (100 * bufferingTime / mBufferMin) : 100);
          MK_Sink_Evt(MK_TrackEvt.kTrackEvt_BufferingLevel, percentFull);
        } else if (MK_TrackState.kTrackState_Playing != mState) {
          // Reached from Buffering once the minimum is met or a playlist end arrives, and from any
          // other non-Playing state not caught by the first branch.
          MK_Sink_SetState(MK_TrackState.kTrackState_Playing);
          MK_Sink_Evt(MK_TrackEvt.kTrackEvt_BufferingEnd, null);
        } else if (MK_TrackState.kTrackState_Playing == mState) {
          // The three checks are independent, so one add can raise BufferHigh and BufferMax
          // together.
          if (bufferingTime > mBufferThs) {
            MK_Sink_Evt(MK_TrackEvt.kTrackEvt_BufferHigh, null);
            ret = MKResult.MK_S_COND;
          }
          if (bufferingTime < mBufferLow) {
            MK_Sink_Evt(MK_TrackEvt.kTrackEvt_BufferLow, null);
          }
          if (bufferingTime > mBufferHigh) {
            MK_Sink_Evt(MK_TrackEvt.kTrackEvt_BufferMax, null);
          }
        }
        return ret;
      }
      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Replaces any earlier callback; aObj is handed back as the first argument of every event.
    /// </summary>
    public int MK_Sink_SetEvtFunc(MK_SinkEvtFunc aFunc, object aObj) {
      mEvtFunc = aFunc;
      mEvtFuncObj = aObj;
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Pops the front sample whatever its type, including markers. On an empty buffer it returns
    /// null and drops back to WaitData.
    /// </summary>
    public MK_Sample MK_Sink_GetSample() {      
      LinkedListNode<MK_Sample> sample = null;
      MK_Sample ret = null;
      lock (this) {
        if (null != (sample = mBuffer.First)) {
          ret = sample.Value;
          mBuffer.Remove(sample);
        } else {
          MK_Sink_SetState(MK_TrackState.kTrackState_WaitData);
        }
      }

      // Runs after every pop; an empty buffer measures 0, so it fires BufferLow whenever
      // mBufferLow is positive.
      if (MK_Sink_GetTimeInBuffer() < mBufferLow) {
        MK_Sink_Evt(MK_TrackEvt.kTrackEvt_BufferLow, null);
      }

      return ret;
    }

    /// <summary>
    /// Counts marker samples too and reads the count without taking the lock.
    /// </summary>
    public bool MK_Sink_IsEmpty() { return (0 == mBuffer.Count); }

    public void MK_Sink_Ended() {        
      MK_Sink_Evt(MK_TrackEvt.kTrackEvt_End, null);
    }

    /// <summary>
    /// Delivers the event synchronously on the calling thread and does nothing if no callback is
    /// registered.
    /// </summary>
    public void MK_Sink_Evt(MK_TrackEvt aEvt, object aData) {
      if (mEvtFunc != null) {
        mEvtFunc(mEvtFuncObj, aEvt, aData);
      }
    }

    /// <summary>
    /// Example: a threshold of 8000 gives mBufferLow 4000 by integer division; mBufferHigh is left
    /// as it is.
    /// </summary>
    public void MK_Sink_SetBufferLimits(long aMin, long aThs) {
      mBufferMin = aMin;
      mBufferThs = aThs;
      mBufferLow = mBufferThs / 2;
    }

    /// <summary>
    /// Reports the first counted sample's timestamp and reference time, both converted with
    /// mTimeRes, plus its file name. With no frame-or-unknown sample buffered it leaves the ref
    /// arguments untouched and returns MK_E_FAIL.
    /// </summary>
    public int MK_Sink_GetPosition(ref long aTime, ref long aFileTime, ref string aFileName) {
      int ret = MKResult.MK_S_OK;		
      MK_Sample head = null;
      lock (this) {
        if (null != (head = MK_Sink_GetFirstSample())) {
          aTime = Time.MK_Time_Init(head.MK_Sample_GetTime(), mTimeRes, false);
          aFileTime = Time.MK_Time_Init(head.MK_Sample_GetRefTime(), mTimeRes, false);
          aFileName = head.MK_Sample_GetFileName();
        } else {
          ret = MKResult.MK_E_FAIL;
        }
      }
      return ret;
    }

    public MK_TrackState MK_Sink_GetState() {
      return mState;
    }

    public void MK_Sink_SetState(MK_TrackState aState) {
      mState = aState;
    }

    // Node callbacks
    public static void MK_Sink_FreeNode(MK_Node aNode) {
      // Frees the node below first, then flushes this sink and detaches it; the cast throws if
      // mObject holds something other than an MK_Sink.
      MK_Sink sink = null;

      if (aNode != null) {
        if (aNode.mDown != null && aNode.mDown.FreeFunc != null)
          aNode.mDown.FreeFunc(aNode.mDown);

        if (null != (sink = (MK_Sink)aNode.mObject)) {
          sink.MK_Sink_Free();
          sink = null;
          aNode.mObject = null;
        }
      }
    }

    /// <summary>
    /// Asks the downstream node's callback; with no downstream node or no callback it reports not
    /// ended.
    /// </summary>
    private bool MK_SinkNode_IsEnded(ref MK_Node aNode) {
      if (aNode.mDown != null && aNode.mDown.IsEndedFunc != null)
        return aNode.mDown.IsEndedFunc();

      return MKResult.MK_FALSE;
    }

    /// <summary>
    /// Ignores this instance and forwards to the sink held by aNode, which must not be null.
    /// </summary>
    public int MK_SinkNode_GetPosition(ref MK_Node aNode, ref long aTime, ref long aTimeItem, ref string aNameItem) {
      MK_Sink sink = null;

      if (null != (sink = (MK_Sink)aNode.mObject)) {
        return sink.MK_Sink_GetPosition(ref aTime, ref aTimeItem, ref aNameItem);
      }

      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Matches MK_Node_DataFunc and ignores aSize. aData must be an MK_Sample or the cast throws; a
    /// null node, null data or null object gives MK_E_FAIL.
    /// </summary>
    public static int MK_SinkNode_AddSample(MK_Node aNode, object aData, uint aSize) {
      MK_Sink sink = null;

      if (aData != null && aNode != null && null != (sink = (MK_Sink)aNode.mObject)) {
        return sink.MK_Sink_AddSample((MK_Sample)aData);
      }

      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Wraps a new sink in a new node and leaves all of the node's delegates null.
    /// </summary>
    public static MK_Node MK_SinkNode_Create(uint aIdx, long aMin, long aThs, uint aTimeRes) {
      MK_Node node = null;
      MK_Sink sink = null;

      if (null != (sink = new MK_Sink(aMin, aThs, aTimeRes))) {
        node = new MK_Node();
        node.mObject = sink;
      }
      return node;
    }
  }
}
