/*
 * A plain list of phone numbers wrapped for IDataArray and read and written as one-field string
 * rows. AddItem accepts only one-field rows, and GetItemByIndex returns one-field rows or null for
 * a bad index. A null list turns every method into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nokia.SpamFilter.DataAccess
{
    public class PhoneNumber
    {
        public string Number
        {
            get;
            set;
        }
    }

    public class PhoneNumbers : IDataArray
    {
		IList<PhoneNumber> _phones;

		public PhoneNumbers()
		{
			this._phones = new List<PhoneNumber>();
		}

		/// <summary>
		/// The given list is kept by reference, so changes here show up in the caller's list.
		/// </summary>
		public PhoneNumbers(IList<PhoneNumber> phones)
		{
			this._phones = phones;
		}

		public IList<PhoneNumber> GetPhoneNumbers()
        {
            return _phones;
        }

		public void AddItem(string[] data)
		{
			// Unlike BlockedCall, this method does not recreate a null list.
			if ((data.Length != 1) || (null == this._phones)) return;

			PhoneNumber item = new PhoneNumber();
			item.Number = data[0];
			this._phones.Add(item);
			
		}

		public int GetItemsCount()
		{
			if (null != this._phones)
			{
				return this._phones.Count;
			}
			return 0;
		}

		public string[] GetItemByIndex(int index)
		{
			string[] sRet = null;
			if ((null != this._phones) && (this._phones.Count > 0) && (index >= 0) && (index < this._phones.Count))
			{
				PhoneNumber item = this._phones[index];
				if (null != item)
				{
					sRet = new string[1];
					sRet[0] = item.Number;

				}
			}
			return sRet;

			
		}

		public void RemoveItemByIndex(int index)
		{
			if ((null != this._phones) && (index >= 0) && (index < this._phones.Count))
			{
				_phones.RemoveAt(index);
			}
		}
    }
}
