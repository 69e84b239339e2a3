/*
 * Keeps per-track timing for a file source: a time resolution fixed at construction, a base set at
 * each start, a running total, the next sample timestamp and an expected per-frame duration, plus
 * ended and enabled flags. Instances are built only through MK_SrcNode_Create, which stores the
 * source in a new MK_Node's mObject. Reset clears every timing value and the ended flag but keeps
 * the resolution, track index and enabled flag.
 */
using ElvaZo;

namespace MKCommon {
  public class MK_FileSrc {

    public uint mTrackIndex;

    //current file time base in seconds
    public long	mTimeOutBase;	    
    // Time base for this track in this file
    public long   mFileBase;      
    //sum of file timestamps
    public long	mTotTime;	          
    //next sample timestamp
    public long	mNext;	            

    public long   mMfex;              // The time expected for each frame

    public uint   mTimeRes;             // Time scale

    /// <summary>
    /// Cleared by Reset and by Start; it becomes true only through MK_FileSrc_SetEnded.
    /// </summary>
    public bool   mEnded;
    /// <summary>
    /// Neither Reset nor Start changes this flag.
    /// </summary>
    public bool   mEnabled;

    public static MK_Node MK_SrcNode_Create(uint aTimeRes) {
      MK_Node node = null;
      MK_FileSrc src = null;

      // The check cannot fail because new never yields null, so every call returns a fresh node
      // wrapping a fresh source.
      if (null != (src = new MK_FileSrc(aTimeRes))) {
        node = new MK_Node();
        node.mObject = src;
      }
      return node;
    }

    /// <summary>
    /// Private, so MK_SrcNode_Create is the only way to build a source.
    /// </summary>
    private MK_FileSrc(uint aRes) {
      mTimeRes = aRes;
    }

    public int MK_FileSrc_Reset() {
      mTotTime = 0;
      mFileBase = 0;
      mMfex = 0;
      mTimeOutBase = 0;
      mEnded = false;
      mNext = 0;
      return MKResult.MK_S_OK;
    }

    public long MK_FileSrc_GetTotTime() { return mTotTime; }
    public void MK_FileSrc_SetTotTime(long aTime) { mTotTime = aTime; }
    public long MK_FileSrc_GetFileBase() { return mFileBase; }
    public void MK_FileSrc_SetFileBase(long aBase) { mFileBase = aBase; }
    public long MK_FileSrc_GetNext() { return mNext; }
    public void MK_FileSrc_SetNext(long aNext) { mNext = aNext; }
    public uint MK_FileSrc_GetTimeRes() { return mTimeRes; }
    public bool MK_FileSrc_GetEnded() { return mEnded; }
    public void MK_FileSrc_SetEnded(bool aEnded) { mEnded = aEnded; }
    public bool MK_FileSrc_GetEnabled() { return mEnabled; }
    public void MK_FileSrc_SetEnabled(bool aEnabled) { mEnabled = aEnabled; }

    /// <summary>
    /// Replaces only the base and clears the ended flag; totals and the next timestamp are left as
    /// they were.
    /// </summary>
    public void MK_FileSrc_Start(long aBase) {
      mFileBase = aBase;
      mEnded = false;
      // Multiplying by 1.0 forces floating-point division, so ticks print as seconds; for example,
      // a base of 90000 at resolution 90000 logs 1.0000.
      Log.MK_LOGDBG("Setting base for track {0} to {1:f4} MFEX {2:f4}", mTrackIndex, mFileBase / (1.0 * MK_FileSrc_GetTimeRes()), mMfex / (1.0 * MK_FileSrc_GetTimeRes()));
    }

    public long MK_FileSrc_GetMfex() { return mMfex; }
    public void MK_FileSrc_SetMfex(long aMfex) { mMfex = aMfex; }
  }
}
