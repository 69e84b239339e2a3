using System;

using HC = MKCommon;
using ElvaZo;
using MKCommon;

namespace FileMgr
{
    public class MK_Playlist
    {
        public static uint      MK_PLAYLIST_MAX = 2048;

        private HC.MK_Item[]    mList;
        private UInt32          mN;

        public UInt32           mIdx;
        

        public MK_Playlist()
        {
            mList   = new HC.MK_Item[MK_PLAYLIST_MAX];
            mN     = 0;
            mIdx    = 0;
        }

        public void MK_Playlist_Destroy()
        {

            for (UInt32 u = 0; u < mN; u++)
            {
                if (HC.MK_ItemType.kItemType_Frag == mList[u].mType)
                {
                    // Items tagged as fragments are assumed to be MK_FragItem, or this cast
                    // throws.
                    MK_FragItem     f   = (MK_FragItem)mList[u];
                    f.MK_FragItem_Destroy();
                }
                else
                {
                    mList[u].MK_Item_Nullify();
                }

                mList[u]    = null;
            }
            mN              = 0;
            mIdx            = 0;
        }

        public HC.MK_Item MK_Playlist_GetCurItem()
        {
            return mIdx < mN ? mList[mIdx] : null;
        }
        public MK_Url MK_Playlist_GetCurUrl()
        {
            // Throws when the index is past the end (null item) or the item is not an MK_FragItem.
            MK_FragItem     i       = ((MK_FragItem)MK_Playlist_GetCurItem());
            return i.MK_FragItem_GetFragUrl();
        }
        

        /// <summary>
        /// Move index to next item.
        /// </summary>
        /// <returns>MK_S_OK on success.  MK_S_COND is returned if at the end of the playlist.  MK_E_FAIL is returned otherwise.</returns>
        public int MK_Playlist_Next()
        {
            if (0 < mN)
            {
                // Stepping stops at the last item with MK_S_COND; the index is never moved past
                // the end.
                if (mIdx < (mN - 1))
                {
                    Log.MK_LOGDBG("MK_Playlist_Next: Stepping from {0} to {1}", mList[mIdx].mUrl, mList[mIdx+1].mUrl);


                    mIdx++;

                    return MKResult.MK_S_OK;
                }
                return MKResult.MK_S_COND;
            }

            return MKResult.MK_E_FAIL;
        }

        /// <summary>
        /// Add an item to the end of the playlist.  
        /// Playlist does not take ownership of the item.
        /// </summary>
        public int MK_Playlist_Add(HC.MK_Item aItem)
        {
            if (aItem != null     &&      // Have item
                mN < MK_PLAYLIST_MAX)      // Have room in list
            {
                mList[mN]    = aItem;
                mN++;

                return MKResult.MK_S_OK;
            }

            return MKResult.MK_E_FAIL;
        }

        /// <summary>
        /// Count of items in list.
        /// </summary>
        public UInt32 MK_Playlist_Cnt()
        {
            return mN;
        }

        /// <summary>
        /// Current index in playlist.  DOES NOT REFLECT THE TRUE PLAYBACK POSITION!!
        /// </summary>
        /// <returns>Index.</returns>
        public UInt32 MK_Playlist_Idx()
        {
            return mIdx;
        }


        /**
        * Seek to absolute time.  Return item time by reference.
        * 
        * @param    aTime       Time
        * @param    aItemTime   Time within the item
        **/
        public int MK_Playlist_Seek(long aTime, ref long aItemTime)
        {
            long        tot     = 0;

            for (UInt32 u = 0; u < mN; u++)
            {
                long        dur     = mList[u].MK_Item_GetDur();
                

                // Target is encompassed in fragment.
                if (aTime >= tot   &&    aTime <= tot + dur)
                {
                    aItemTime       = aTime - tot;

                    mIdx            = u;

                    return MKResult.MK_S_OK;
                }


                tot                 += dur;
                
                // A time past the total duration clamps to the last item at its full duration
                // instead of failing; only an empty list fails.
                if (aTime >= tot    &&    u == mN-1)
                {
                    mIdx            = u;
                    aItemTime       = dur;

                    return MKResult.MK_S_OK;
                }
            }

            return MKResult.MK_E_FAIL;
        }

        public long MK_Playlist_GetStart()
        {
            long        tot     = 0;

            // Sums durations of items before the current one, e.g. durations 4, 5, 6 with index 2
            // give 9.
            for (UInt32 u = 0; u < mIdx; u++)
            {
                tot += mList[u].MK_Item_GetDur();
            }

            return tot;
        }
    }    
}
