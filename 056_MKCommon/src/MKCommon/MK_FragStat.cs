/*
 * Statistics for one fragment: a number, a name, a URL and an owned MK_Stat. Copy fills an
 * existing target, copying the stat contents element by element and sharing the string references.
 * Destroy resets every field to an empty value.
 */
using System;
using ElvaZo;

namespace MKCommon {
  public class MK_FragStat {
    public UInt32   mNum;
    public string   mName;
    public string   mUrl;

    public MK_Stat  mStat = new MK_Stat();

    public void MK_FragStat_Destroy() {
      mStat.MK_Stat_Destroy();
      mName = null;
      mUrl = null;
      mNum = 0;
    }

    /// <summary>
    /// aTo and its mStat must already exist, because MK_Stat_Copy writes into the target's arrays
    /// rather than allocating new ones.
    /// </summary>
    public void MK_FragStat_Copy(ref MK_FragStat aTo) {
      MKType.MK_ASSERT(null != aTo);
      mStat.MK_Stat_Copy(ref aTo.mStat);
      aTo.mName = mName;
      aTo.mUrl = mUrl;
      aTo.mNum = mNum;
    }

    public UInt32 MK_FragStat_Num() { return mNum; }
    public string MK_FragStat_Name() { return mName; }
    public string MK_FragStat_Url() { return mUrl; }
    public MK_Stat MK_FragStat_Stat() { return mStat; }
  }
}
