/*
 * Describes one playable entry: its URL, its start, end and duration times and its asset type,
 * with the item type worked out from the URL. MK_Item_IsEnded compares a time measured from the
 * item's start against the item's length.
 */
namespace MKCommon
{

        public class MK_Item
        {
            public  string  mUrl;
            public  long    mStart;
            public  long    mDur;
            public  MK_AssetType    mAssetType;
            public  MK_ItemType     mType;
            public  long    mEnd;

            public MK_Item(string aUrl, long aStart, long aEnd, long aDur, MK_AssetType aType)
            {
                this.mUrl = aUrl;
                this.mStart = aStart;
                this.mDur   = aDur;
                this.mEnd   = aEnd;
                this.mAssetType = aType;
                this.mType  = MK_Common.IsHTTP(aUrl) ? MK_ItemType.MK_kItemType_HTTP : MK_ItemType.MK_kItemType_Local;
            }

            public void MK_Item_Nullify()
            {
                this.mUrl = null;
            }

            public void MK_Item_Destroy()
            {
                this.MK_Item_Nullify();
            }

            public string MK_Item_GetUrl()
            {
                return this.mUrl;
            }

            public long MK_Item_GetStart()
            {
                return this.mStart;
            }

            public long MK_Item_GetEnd()
            {
                return this.mEnd;
            }

            public void MK_Item_SetDur(long aDur)
            {
                this.mDur = aDur;
            }
            public long MK_Item_GetDur()
            {
                return this.mDur;
            }

            public MK_AssetType MK_Item_GetAssetType()
            {
                return this.mAssetType;
            }
            public MK_ItemType MK_Item_GetType()
            {
                return this.mType;
            }

            public bool MK_Item_IsEnded(long aTime)
            {
                // aTime is relative to the item start: with mStart 10 and mEnd 40 the span is 30,
                // so 31 ends the item and 30 does not. An mEnd of zero or less means no end is set
                // and the item never ends here.
                if (0 < this.mEnd && (aTime > (this.mEnd - this.mStart)))
                {
                    ElvaZo.Log.MK_LOGDBG("End of Item: Time {0:f4} > End {1:f4}", ElvaZo.Time.MK_Time_ToFP(aTime), ElvaZo.Time.MK_Time_ToFP(this.mEnd - this.mStart));
                    return true;
                }

                return false;
            }

            /// <summary>
            /// The copy's item type is recomputed from the URL by the constructor.
            /// </summary>
            public MK_Item MK_Item_Copy()
            {
                return new MK_Item(this.mUrl, this.mStart, this.mEnd, this.mDur, this.mAssetType);
            }
        }
    }
