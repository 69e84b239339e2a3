/*
 * Keeps an in-memory list of allow-list phone numbers and exposes it through IDataArray as
 * one-field string rows, so a storage engine can fill it with AddItem and read it back with
 * GetItemByIndex. A null list makes every method a no-op that returns 0 or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nokia.SpamFilter.DataAccess
{
	public class AllowListItem
	{
		public string PhoneNumber { get; set; }
	}

	public class Allowlist : IDataArray
	{
		IList<AllowListItem> _items;

		public Allowlist()
		{
			this._items = new List<AllowListItem>();
		}

		/// <summary>
		/// The given list is stored, not copied, so adds and removals here change the caller's
		/// list.
		/// </summary>
		public Allowlist(IList<AllowListItem> items)
		{
			this._items = items;
		}

		public IList<AllowListItem> GetAllowlist()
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

			AllowListItem item = new AllowListItem();
			item.PhoneNumber = data[0];
			this._items.Add(item);
		} 

		public string[] GetItemByIndex(int index)
		{
			string[] sRet = null;
			if ((null != this._items) && (this._items.Count > 0) && (index >= 0) && (index < this._items.Count))
			{
				AllowListItem item = this._items[index];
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
