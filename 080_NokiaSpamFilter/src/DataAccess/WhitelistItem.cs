/*
 * Keeps a list of phone-number entries and exposes it through the string-array row interface,
 * where each row holds exactly one field, the number. The list can start empty or wrap a
 * caller-supplied list, which is then shared by reference, so adds and removes show up for the
 * caller and through GetWhitelist. A null list is tolerated throughout: the count reads as zero,
 * adds and removes do nothing and reads return null.
 */
using System;
using System.Collections.Generic;

namespace Nokia.SpamFilter.DataAccess
{
    public class WhitelistItem
    {
        public string PhoneNumber { get; set; }
    }

    public class Whitelist : IDataArray
    {
        private IList<WhitelistItem> _items;

        public Whitelist()
        {
            _items = new List<WhitelistItem>();
        }

        public Whitelist(IList<WhitelistItem> items)
        {
            _items = items;
        }

        public IList<WhitelistItem> GetWhitelist()
        {
            return _items;
        }

        #region IDataArray Members

        public void AddItem(string[] data)
        {
            // Rows of any other length are dropped without notice, so a two-field row such as
            // {number, name} adds nothing.
            if (data.Length == 1 && _items != null)
            {
                var item = new WhitelistItem();
                item.PhoneNumber = data[0];
                _items.Add(item);
            }
        }

        public int GetItemsCount()
        {
            if (_items != null)
            {
                return _items.Count;
            }

            return 0;
        }

        public string[] GetItemByIndex(int index)
        {
            string[] ret = null;
            // Out-of-range indexes and null entries yield null instead of throwing.
            if (_items != null && _items.Count > 0 && index >= 0 && index < _items.Count)
            {
                var item = _items[index];
                if (item != null)
                {
                    ret = new string[1];
                    ret[0] = item.PhoneNumber;
                }
            }

            return ret;
        }

        public void RemoveItemByIndex(int index)
        {
            if (_items != null && index >= 0 && index < _items.Count)
            {
                _items.RemoveAt(index);
            }
        }

        #endregion
    }
}
