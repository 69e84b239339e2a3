/*
 * Backs the viewer component's media list with an in-memory List. Items are kept in the order
 * AddItem is called and read back by zero-based index, with SIZE as the count.
 */
using SinglePhotoViewerComp;
using System.Collections.Generic;

namespace SinglePhotoViewerUserControl
{
    // 2.0.14.0 Update H <SegregateNonRenderingLogicFromMediaPerception> BEGIN
    public class MediaContentList : SinglePhotoViewerComp.MediaContentList
    {
        List<SinglePhotoViewerComp.MediaContentItem> mItemList;

        public MediaContentList()
        {
            mItemList = new List<SinglePhotoViewerComp.MediaContentItem>();
        }
        /// <summary>
        /// Accepts null items and duplicates as given; nothing is checked.
        /// </summary>
        public void AddItem(SinglePhotoViewerComp.MediaContentItem item)
        {
            mItemList.Add(item);
        }

        public SinglePhotoViewerComp.MediaContentItem GetAt(int index)
        {
            // An out-of-range index returns null instead of throwing; e.g. with 3 items, both
            // GetAt(-1) and GetAt(3) give null.
            if (index < 0 || index >= SIZE)
            {
                return null;
            }
            return mItemList[index];
        }

        public int SIZE
        {
            get
            {
                return mItemList.Count;
            }
        }
    }
    // 2.0.14.0 Update H <SegregateNonRenderingLogicFromMediaPerception> END
}
