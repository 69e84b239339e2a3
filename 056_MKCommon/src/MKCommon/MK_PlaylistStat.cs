/*
 * Playlist-level statistics: an owned MK_Stat and an item count, both cleared together by Destroy.
 */
using System;

namespace MKCommon {
  public class MK_PlaylistStat {
    public MK_Stat mStat = new MK_Stat();
    public UInt32 mNumItems;

    public void MK_PlaylistStat_Destroy() {
      mStat.MK_Stat_Destroy();
      mNumItems = 0;
    }

    public UInt32 MK_PlaylistStat_NumItems() { return mNumItems; }
    public MK_Stat MK_PlaylistStat_Stat() { return mStat; }
  }
}
