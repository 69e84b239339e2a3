/*
 * Wraps a playlist item as a fragment. The constructor copies the base item's URL, times and asset
 * type, marks the item as a fragment and parses the URL into FragUrl. When the asset type is
 * unknown, it is then inferred from the parsed command. The parsed FragUrl backs GetFragUrl and
 * WriteUrl, while Seek and IsEnded map playback times against the inherited start, duration and
 * end values.
 */
using System;

using HC = MKCommon;
using ElvaZo;
using MKCommon;

namespace FileMgr
{
    public class MK_FragItem : MKCommon.MK_Item
    {
        private MK_Url          FragUrl             = new MK_Url();


        /** 
        * @param    aItem
        **/	
        public MK_FragItem(HC.MK_Item aItem) : base(aItem.mUrl, aItem.mStart, aItem.mEnd, aItem.mDur, aItem.mAssetType)
        {
            mType       = MKCommon.MK_ItemType.kItemType_Frag;
            
            // A failed parse clears both FragUrl and the inherited fields but does not stop
            // construction, so the asset-type step below still runs.
            if (MKResult.MK_FAIL(FragUrl.MK_Url_Parse(aItem.mUrl)))
            {
                MK_FragItem_Destroy();

                Log.MK_LOGERR("MK_Url_Parse failed {0:x}");

            }

            if (mAssetType == HC.MK_AssetType.kAssetType_Unknown)
            {
                MK_Url          u       = null;
                String          s       = null;

                if ((u = MK_FragItem_GetFragUrl()) != null)
                {
                    if ((s = u.MK_Url_GetCmd()) != null)
                    {
                        // The command "live" in any letter case gives Live, and any other non-null
                        // command gives Vod; with no command the type stays unknown.
                        mAssetType      = s.Equals(MK_Url.LIVE_CMD, StringComparison.InvariantCultureIgnoreCase) ? HC.MK_AssetType.kAssetType_Live : HC.MK_AssetType.kAssetType_Vod;
                    }
                }
            }
        }


        public void MK_FragItem_Destroy()
        {
            FragUrl.MK_Url_Nullify();

            MK_Item_Nullify();
        }

        public MK_Url MK_FragItem_GetFragUrl()
        {
            return FragUrl;
        }


        public void MK_FragItem_SetStart(long aStart)
        {
            mStart      = aStart;
        }
        public long MK_FragItem_GetStart()
        {
            return MK_Item_GetStart();
        }
        private long MK_FragItem_GetEnd()
        {
            return MK_Item_GetEnd();
        }
        public void MK_FragItem_SetDur(long aDur)
        {
            mDur        = aDur;
        }
        public long MK_FragItem_GetDur()
        {
            return MK_Item_GetDur();
        }
        private void MK_FragItem_SetAssetType(HC.MK_AssetType aType)
        {
            mAssetType  = aType;
        }
        private HC.MK_AssetType MK_FragItem_GetAssetType()
        {
            return MK_Item_GetAssetType();
        }
        private void MK_FragItem_SetUrl(String aUrl)
        {
            mUrl        = aUrl;
        }

        public String MK_FragItem_WriteUrl()
        {
            return FragUrl.MK_Url_Write();
        }

        /// <summary>
        /// Seek to time in fragment.  Return actual time.
        /// </summary>
        public int MK_FragItem_Seek(long aTime, ref long aActual)
        {
            if (aTime <= mDur)
            {
                // Converts an offset inside the fragment to an absolute time: with start 10000 and
                // dur 2000, aTime 500 gives 10500, while aTime 2500 fails and leaves aActual
                // unchanged.
                aActual = aTime + mStart;
                return (MKResult.MK_S_OK);
            }

            return MKResult.MK_E_FAIL;
        }

        /// <summary>
        /// A positive mEnd ends the item once aTime passes it strictly: with mEnd 5000, 5000 is not
        /// ended and 5001 is; an mEnd of 0 never ends it.
        /// </summary>
        public bool MK_FragItem_IsEnded(long aTime)
        {
            // Last fragment can be '0'.

            if (0 < mEnd && aTime > mEnd)
            {
                Log.MK_LOGDBG("End of Item: Time {0:f4} > End {1:f4}", Time.MK_Time_ToFP(aTime), Time.MK_Time_ToFP(mEnd));
                return true;
            }
            return false;
        }
    }
}
