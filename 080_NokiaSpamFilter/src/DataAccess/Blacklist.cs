/*
 * Same shape as the allow list: an in-memory list of blocked phone numbers exposed through
 * IDataArray as one-field string rows for a storage engine to fill and read. AddItem drops rows of
 * any other length, and an out-of-range index gives null or does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nokia.SpamFilter.DataAccess
{
    public class BlacklistItem
    {
        public string PhoneNumber { get; set; }
    }

    public class Blacklist : IDataArray
    {
		IList<BlacklistItem> _items;

		public Blacklist()
		{
			this._items = new List<BlacklistItem>();
		}

		/// <summary>
		/// Keeps a reference to the given list, so changes made here are seen by its owner.
		/// </summary>
		public Blacklist(IList<BlacklistItem> items)
		{
			this._items = items;
		}

		public IList<BlacklistItem> GetBlacklist()
		{
			return _items;
		}

		public int GetItemsCount()
		{
			if (null != this._items)
			{
				return this._items.Count;
			}
			return 0;
		}

		public void AddItem(string[] data)
		{
			if ((data.Length != 1) || (null == this._items))
			{
				return;
			}

			BlacklistItem item = new BlacklistItem();
			item.PhoneNumber = data[0];
			this._items.Add(item);
		} 

		public string[] GetItemByIndex(int index)
		{
			string[] sRet = null;
			if ((null != this._items) && (this._items.Count > 0) && (index >= 0) && (index < this._items.Count))
			{
				BlacklistItem item = this._items[index];
				if (null != item)
				{
					sRet = new string[1];
					sRet[0] = item.PhoneNumber;
				}
			}
			return sRet;
		}
		 
		public void RemoveItemByIndex(int index)
		{
			if ((null != this._items) && (index >= 0) && (index < this._items.Count))
			{
				_items.RemoveAt(index);
			}
		}
    }
}
