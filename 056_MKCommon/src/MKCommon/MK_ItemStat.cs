/*
 * Per-item statistics: an owned MK_Stat plus a fragment count. Copy fills an existing target, and
 * Destroy clears both the stat and the count.
 */
using System;
using ElvaZo;

namespace MKCommon {
  public class MK_ItemStat {
    public MK_Stat mStat = new MK_Stat();
    public UInt32  mNumFrags;
    public void MK_ItemStat_Destroy() {
      mStat.MK_Stat_Destroy();
      mNumFrags = 0;
    }

    public void MK_ItemStat_Copy(MK_ItemStat aTo) {
      MKType.MK_ASSERT(null != aTo);
      // Copies into the target's own MK_Stat instead of sharing this one, so later changes here
      // don't show in the copy.
      mStat.MK_Stat_Copy(ref aTo.mStat);
      aTo.mNumFrags = mNumFrags;
    }

    public UInt32 MK_ItemStat_NumFrags() { return mNumFrags; }
    public MK_Stat MK_ItemStat_Stat() { return mStat; }
  }
}
