/*
 * Keeps the listing sequence passed to SetData by reference and returns that same object from
 * GetData, separate from the inherited collection's own items.
 */
using System.Collections.Generic;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;
using SelreNo.Base;
using SelreNo.ValvaTia;

namespace SelreNo
{
    public class CBusinessSERPs : ObservableCollection<CSERPListing>
    {
        public CBusinessSERPs()
        {
        }

        public void SetData(IEnumerable<CSERPListing> list)
        {
            m_list = list;
        }

        public IEnumerable<CSERPListing> GetData()
        {
            return m_list;
        }

        IEnumerable<CSERPListing> m_list;

        /// <summary>
        /// Public count that no method of this class reads or writes.
        /// </summary>
        public int m_nTotalAvailable;
    }
}
