/*
 * Holds deal items for binding to a list and tracks how many listings have been downloaded against
 * the total the source reports, so paging can tell whether to fetch more.
 */
using System.Collections.Generic;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using System.Collections;

namespace SelreNo
{
    public class HotDealsList : ObservableCollection<HotDealsItem>
    {
        /// <summary>
        /// Counts downloaded listings as reported by callers, which need not match the number of
        /// items added.
        /// </summary>
        private int m_nDownloadedListings = 0;

        public int TotalAvailable { get; set; }
        public HotDealsList()
        {
        }
        public void AppendDeals(IEnumerable<HotDealsItem> list, int nNewDownloadListings)
        {
            if (list != null)
            {
                foreach (var item in list)
                {
                    this.Add(item);
                }
            }
            m_nDownloadedListings += nNewDownloadListings;
        }
        public void ReplaceDeals(IEnumerable<HotDealsItem> list, int nNewDownloadListings)
        {
            this.Clear();
            m_nDownloadedListings = 0;
            AppendDeals(list, nNewDownloadListings);
        }
        /// <summary>
        /// Example: TotalAvailable 25 with 20 downloaded gives true; after appending 5 more it
        /// gives false.
        /// </summary>
        public bool hasMoreToDownload { get { return m_nDownloadedListings < TotalAvailable; } }
        public bool hasDealsDownloaded { get { return m_nDownloadedListings > 0; } }
    }
}
