/*
 * Models a blocked SMS and a list of them that converts to and from seven-column string rows
 * through IDataArray, the way BlockedCall does for calls. AddItem needs the date, number and
 * content, and takes the type, id, read flag and blocking reason when they are present. When no
 * reason is given, it asks the shared static engine for one. Any add recreates a null list, so
 * ClearAll only empties it until the next add.
 */
using System;
using System.Collections.Generic;
using Nokia.SpamFilter.DataAccess;

namespace Nokia.SpamFilter.DataAccess
{
    public class Message
    {
        private string phoneNumber;
        public string DateTime
        {
            get;
            set;
        }
        //不带全球码
        public string PhoneNumber
        {
            // The raw value is stored as set, but every read passes it through
            // PhoneNumbersUtils.RemovePhoneNumberSoymol, so GetItemByIndex and the engine lookup
            // in AddItem both see the processed number.
            get
            {
                return PhoneNumbersUtils.RemovePhoneNumberSoymol(this.phoneNumber);
            }
            set { phoneNumber = value; }
        }
        //content
        public string Content
        {
            get;
            set;
        }
        //private / normal / unknown
        public Call.PhoneNumberType Type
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

        public string HasBeenRead
        {
            get;
            set;
        }
        //blocked by wl / bl / mdtm resionCode
        public string BlockedBy
        {
            get;
            set;
        }
    }

    public class BlockedMessage : IDataArray
    {
		/// <summary>
		/// Must be set, normally by constructing a StorageAccessor, before AddItem receives a row
		/// without a blocking reason, because AddItem calls it in that case.
		/// </summary>
		public static StorageAccessorEngine _engine;
		IList<Message> _messages;
		 
		public BlockedMessage()
		{
			this._messages = new List<Message>();
		}

		public BlockedMessage(IList<Message> messages)
		{
			this._messages = messages;
		}

		public IList<Message> GetMessages()
		{
			return _messages;
		}

		public void ClearAll()
		{
			_messages = null;
		}

		public void AddMessage(Message message)
		{
			if (null == message)
			{
				return;
			}

			if (null == this._messages)
			{
				this._messages = new List<Message>();
			}
			this._messages.Add(message);
		}
		 
		public void AddMessages(IList<Message> messages)
		{
			if (null == messages || messages.Count <= 0)
			{
				return;
			}

			if (null == this._messages)
			{
				this._messages = new List<Message>();
			}
			for (int i = 0; i < messages.Count; i++)
			{
				this._messages.Add(messages[i]);
			}
		}

		public void AddItem(string[] data)
		{
			// Rows shorter than three fields are ignored.
			if (data.Length < 3) return;
			
			if (null == this._messages)
			{
				this._messages = new List<Message>();
			}
			Message message = new Message();
			message.DateTime = data[0];
			message.PhoneNumber = data[1];
			message.Content = data[2];
			if (data.Length > 3)
			{
				message.Type = (Call.PhoneNumberType)(Enum.Parse(typeof(Call.PhoneNumberType), data[3]));
			}
			if (data.Length > 4)
			{
				message.Id = data[4];
			}

			if (data.Length > 5)
			{
				message.HasBeenRead = data[5];
			}
			if (data.Length > 6)
			{
				message.BlockedBy = data[6];
			}
			// The reason is looked up from the processed phone number, with null as the second
			// argument.
			if (string.IsNullOrEmpty(message.BlockedBy))
			{
				message.BlockedBy = _engine.MessageBlockedReason(message.PhoneNumber, null);
			}
			
			this._messages.Add(message);
		}

		public int GetItemsCount()
		{
			if (null != this._messages)
			{
				return this._messages.Count;
			}
			return 0;
		}

		public string[] GetItemByIndex(int index)
		{
			string[] sRet = null;
			if ((null != this._messages) && (this._messages.Count > 0) && (index >= 0) && (index < this._messages.Count))
			{
				Message message = this._messages[index];
				if (null != message)
				{
					// The column order matches what AddItem reads, so a row written here can be
					// read back; index 3 holds the type name.
					sRet = new string[7];
					sRet[0] = message.DateTime;
					sRet[1] = message.PhoneNumber;
					sRet[2] = message.Content;
					sRet[3] = Convert.ToString(message.Type);
					sRet[4] = message.Id;
					sRet[5] = message.HasBeenRead;
					sRet[6] = message.BlockedBy;
				}
			}
			return sRet;
		}
		 
		public void RemoveItemByIndex(int index)
		{
			if ((null != this._messages) && (index >= 0) && (index < this._messages.Count))
			{
				_messages.RemoveAt(index);
			}
		}
    }
}
