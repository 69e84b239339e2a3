/*
 * Models a blocked call log entry and a list of them that converts to and from string rows through
 * IDataArray. AddItem reads the date, number, optional type, id and blocking list from a row of at
 * least two fields. GetItemByIndex writes the same five columns back in that order. Unlike the
 * phone-list classes, any add recreates a null list, so ClearAll only drops the list until the
 * next add.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nokia.SpamFilter.DataAccess
{
    public class Call
    {
        /// <summary>
        /// Enum.Parse in the row readers accepts a member name or its number, so both "2" and
        /// "Normal" give Normal.
        /// </summary>
        public enum PhoneNumberType
        {
            Private = 0x00,
            Unknown = 0x01,
            Normal = 0x02
        }

        //log time
        public string DateTime
        {
            get;
            set;
        }
        //blocked number
        public string PhoneNumber
        {
            get;
            set;
        }
        //private / normal / unknown
        public PhoneNumberType Type
        {
            get;
            set;
        }

        //id
        public string Id
        {
            get;
            set;
        }

        //blocked by wl / bl
        public string BlockedBy
        {
            get;
            set;
        }
    }

    public class BlockedCall : IDataArray
    {
		IList<Call> _calls;

		public BlockedCall()
		{
			this._calls = new List<Call>();
		}

		public BlockedCall(IList<Call> calls)
		{
			this._calls = calls;
		}

		public void AddItem(string[] data)
		{
			// Rows with fewer than two fields are ignored; a two-field row gives a call with the
			// default Type Private and a null Id.
			if (data.Length < 2)
			{
				return;
			}

			if (null == this._calls)
			{
				this._calls = new List<Call>();
			}

			Call call = new Call();
			call.DateTime = data[0];
			call.PhoneNumber = data[1];
			if (data.Length > 2)
			{
				// Enum.Parse throws on text that is neither a member name nor a number;
				// GetItemByIndex writes the name through Convert.ToString, for example "Normal",
				// which parses back here.
				call.Type = (Call.PhoneNumberType)(Enum.Parse(typeof(Call.PhoneNumberType), data[2]));
			}

			if (data.Length > 3)
			{
				call.Id = data[3];
			}
			if (data.Length > 4)
			{
				call.BlockedBy = data[4];
			}
			// A missing or empty fifth field becomes "bl".
			if (string.IsNullOrEmpty(call.BlockedBy))
			{
				call.BlockedBy = "bl";
			}
			this._calls.Add(call);
		}

		public void AddCall(Call call)
		{
			if(null == call)
			{
				return;
			}
			
			if (null == this._calls)
			{
				this._calls = new List<Call>();
			}

			this._calls.Add(call);
		}

		public void AddCalls(IList<Call> calls)
		{
			if (null == calls || calls.Count <= 0)
			{
				return;
			}

			if (null == this._calls)
			{
				this._calls = new List<Call>();
			}

			for (int i = 0; i < calls.Count; i++)
			{
				this._calls.Add(calls[i]);
			}
		}

		public IList<Call> GetCalls()
		{
			return _calls;
		}

		public void ClearAll()
		{
			_calls = null;
		}

		public int GetItemsCount()
		{
			if (null != this._calls)
			{
				return this._calls.Count;
			}

			return 0;
		}

		public string[] GetItemByIndex(int index)
		{
			string[] sRet = null;
			if ((null != this._calls) && (this._calls.Count > 0) && (index >= 0) && (index < this._calls.Count))
			{
				Call call = this._calls[index];
				if (null != call)
				{
					sRet = new string[5];
					sRet[0] = call.DateTime;
					sRet[1] = call.PhoneNumber;
					sRet[2] = Convert.ToString(call.Type);
					sRet[3] = call.Id;
					sRet[4] = call.BlockedBy;
				}
			}
			return sRet;
		}

		public void RemoveItemByIndex(int index)
		{
			if ((null != this._calls) && (index >= 0) && (index < this._calls.Count))
			{
				_calls.RemoveAt(index);
			}
		}
    }
}
