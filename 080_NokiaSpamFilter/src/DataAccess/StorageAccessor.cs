/*
 * Gives the app one entry point to stored spam-filter data, delegating all of it to a
 * StorageAccessorEngine: blocked calls and messages, the black, allow and white lists, settings,
 * tile counts and the last database update time. The constructor builds the engine, publishes it
 * to BlockedMessage and calls Construct, retrying once before throwing. Reads hand the engine an
 * empty IDataArray container such as Blacklist, let it fill the rows, and return the container's
 * list. List writes first remove numbers that IsSameNumber treats as equal, and membership checks
 * reload the whole list on every call.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace Nokia.SpamFilter.DataAccess
{
    
    public class StorageAccessor
    {
		StorageAccessorEngine _engine;
		/// <summary>
		/// Holds the result of the last Construct call; most public methods test it and, when it is
		/// false, return false, null, 0 or an empty string, or do nothing.
		/// </summary>
		bool _bEngine;
		/// <summary>
		/// Static, so one flag is shared by every instance.
		/// </summary>
		public static bool HasUnreadMsg = false;

		public StorageAccessor()
		{
			this._engine = new StorageAccessorEngine();
			// BlockedMessage.AddItem calls this static engine to fill in a missing blocking
			// reason, and each new StorageAccessor replaces it with its own engine.
			BlockedMessage._engine = _engine;

			this._bEngine = this._engine.Construct();
			// A failed Construct is retried once after 100 ms; if that also fails an IOException
			// is thrown, so a constructor that returns normally leaves the flag true.
			if (!this._bEngine)		//test retry
			{
				System.Threading.Thread.Sleep(100);
				this._bEngine = this._engine.Construct();
				if (!this._bEngine)
				{
					IOException ex = new IOException("StorageAccessorEngine constructor fail.");
					throw ex;
				}
			}
		}
		
		#region Blocked call/message

		public bool PrepareToReadBlockedCall()
		{
			if (!_bEngine)
			{
				return false;
			}
			return _engine.PrepareToReadBlockedCall();
		}

		public bool PrepareToReadBlockedMessage()
		{
			if (!_bEngine)
			{
				return false;
			}
			return _engine.PrepareToReadBlockedMessage();
		}

        public bool AddBlockedCall(Call call)
        {
			if (!_bEngine)
			{
				return false;
			}
			return _engine.AddNewBlockedCall(call);
        }

        public bool AddBlockedCall(IList<Call> calls)
        {
			if (!_bEngine)
			{
				return false;
			}
			// A null or empty list returns false without reaching the engine.
			if (null != calls && (calls.Count > 0))
			{
				return _engine.AddNewBlockedCall(calls);
			}
			
			return false;
        }

		public bool AddBlockedMessage(Message message)
        {
			if (!_bEngine)
			{
				return false;
			}
			return _engine.AddNewBlockedSMS(message);
        }

		public bool AddBlockedMessage(IList<Message> messages)
        {
			if (!_bEngine)
			{
				return false;
			}
			if (null != messages && (messages.Count > 0))
			{
				return _engine.AddNewBlockedSMS(messages);
			}
			return false;
        }
		
		#endregion

		/// <summary>
		/// Unlike the other engine calls, this one is not guarded by the flag.
		/// </summary>
		public void RemoveAllFiles()
		{
			this._engine.RemoveAllFiles();
		}

		#region blacklist / whitelist
		public bool AddBlacklist(IList<BlacklistItem> items)
		{
			if(!_bEngine)
			{
				return false;
			}
			if (null != items && items.Count > 0)
			{
				// Duplicates are removed from the caller's own list, so the caller sees it
				// shortened after the call.
				RemoveDuplicateNumbers(ref items);
				if (items.Count > 0)
				{
					Blacklist bl = new Blacklist(items);
					return _engine.AddBlacklist(bl);
				}
			}
			return false;
		}

		public bool AddAllowlist(IList<AllowListItem> items)
		{
			if (!_bEngine)
			{
				return false;
			}
			if (null != items && items.Count > 0)
			{
				RemoveDuplicateNumbers(ref items);
				if (items.Count > 0)
				{
					Allowlist bl = new Allowlist(items);
					return _engine.AddAllowlist(bl);
				}
			}
			return false;
		}

        public bool AddWhitelist(IList<WhitelistItem> items)
        {
			if (!_bEngine)
			{
				return false;
			}
			if (null != items && items.Count > 0)
			{
				RemoveDuplicateNumbers(ref items);
				if (items.Count > 0)
				{
					Whitelist wl = new Whitelist(items);
					return _engine.AddWhitelist(wl);
				}
			}
			return false;
        }

		public int GetBlacklistCount()
		{
			if (_bEngine == true)
			{
				return _engine.GetBlacklistCount();
			}
			return 0;
		}
		public int GetAllowlistCount()
		{
			if (_bEngine == true)
			{
				return _engine.GetAllowlistCount();
			}
			return 0;
		}
		public void SetBlockedMessageToRead(IList<Message> messages)
		{
			if (true == _bEngine)
			{
				_engine.SetBlockedMessageToRead(messages);
			}
		}
      
		/// <summary>
		/// Unlike GetAllBlacklist, no success flag is tested here; whatever list the container
		/// holds after the engine call is returned.
		/// </summary>
		public IList<Call> GetAllBlockedCalls()
        {
			if (!_bEngine)
			{
				return null;
			}

			IList<Call> result = null;
			BlockedCall call = new BlockedCall();
			this._engine.GetBlockedCall(call);
			result = call.GetCalls();

			return result;
        }

		public IList<Message> GetAllBlockedMessages()
		{
			if (!_bEngine)
			{
				return null;
			}

			IList<Message> result = null;
			BlockedMessage message = new BlockedMessage();
			this._engine.GetBlockedMessage(message);
			result = message.GetMessages();
			return result;
		}

		public IList<BlacklistItem> GetAllBlacklist()
		{
			if (!_bEngine)
			{
				return null;
			}

			IList<BlacklistItem> result = null;
			Blacklist bl = new Blacklist();
			// Null is returned when the engine reports failure, while a successful read with no
			// entries gives an empty list.
			if (_engine.GetBlacklist(bl))
			{
				result = bl.GetBlacklist();
			}
			return result;
		}
		
		public IList<AllowListItem> GetAllAllowlist()
		{
			if (!_bEngine)
			{
				return null;
			}

			IList<AllowListItem> result = null;
			Allowlist bl = new Allowlist();
			if (_engine.GetAllowlist(bl))
			{
				result = bl.GetAllowlist();
			}
			return result;
		}

		public IList<WhitelistItem> GetAllWhitelist()
		{
			if (!_bEngine)
			{
				return null;
			}

			IList<WhitelistItem> result = null;
			Whitelist wl = new Whitelist();
			if (_engine.GetWhitelist(wl))
			{
				result = wl.GetWhitelist();
			}
			return result;
		}

		public void RemoveBlacklist(IList<BlacklistItem> items)
		{
			if (true == _bEngine)
			{
				_engine.RemoveBlacklist(items);
			}
		}

		public void RemoveWhitelist(IList<WhitelistItem> items)
		{
			if (true == _bEngine)
			{
				_engine.RemoveWhitelist(items);
			}
		}
		public void RemoveAllowlist(IList<AllowListItem> items)
		{
			if (true == _bEngine)
			{
				_engine.RemoveAllowlist(items);
			}
		}
		public void RemoveBlockedCall(IList<Call> calls)
		{
			if (true == _bEngine)
			{
				_engine.RemoveBlockedCall(calls);
			}
		}

		public void RemoveBlockedMessage(IList<Message> messages)
		{
			if (true == _bEngine)
			{
				_engine.RemoveBlockedMessage(messages);
			}
		}

		#endregion

		#region check lists contains a number
		public bool InBlacklist(string phoneNumber)
		{
			if (!string.IsNullOrEmpty(phoneNumber))
			{
				IList<BlacklistItem> items = this.GetAllBlacklist();
				if (null == items)
				{
					return false;
				}
				// Entries are matched with PhoneNumbersUtils.IsSameNumber rather than string
				// equality. The whole blacklist is fetched from the engine on each call, so the
				// cost grows with list size. Null or empty input gives false.
				return items.Any<BlacklistItem>(b => (PhoneNumbersUtils.IsSameNumber(b.PhoneNumber, phoneNumber)));
			}
			
			return false;
		}
		public bool InAllowlist(string phoneNumber)
		{
			if (!string.IsNullOrEmpty(phoneNumber))
			{
				IList<AllowListItem> items = this.GetAllAllowlist();
				if (null == items)
				{
					return false;
				}
				return items.Any<AllowListItem>(a => (PhoneNumbersUtils.IsSameNumber(a.PhoneNumber, phoneNumber)));
			}
			return false;
		}
		public bool InBlacklistMDTM(string phoneNumber)
		{
			if (!string.IsNullOrEmpty(phoneNumber))
			{
				IList<BlacklistItem> items = this.GetAllBlacklist();
				if (null == items)
				{
					return false;
				}
				// The MDTM checks pass a comparison type: USER_MDTM for the blacklist here and
				// SMS_MDTM for the allow list below.
				return items.Any<BlacklistItem>(b => (PhoneNumbersUtils.IsSameNumber((int)PhoneNumbersUtils.CompareType.USER_MDTM, b.PhoneNumber, phoneNumber)));
			}
			return false;
		}
		public bool InAllowlistMDTM(string phoneNumber)
		{
			if (!string.IsNullOrEmpty(phoneNumber))
			{
				IList<AllowListItem> items = this.GetAllAllowlist();
				if (null == items)
				{
					return false;
				}
				return items.Any<AllowListItem>(a => (PhoneNumbersUtils.IsSameNumber((int)PhoneNumbersUtils.CompareType.SMS_MDTM, a.PhoneNumber, phoneNumber)));
			}
			return false;
		}

		public bool InWhitelist(string phoneNumber)
		{
			if (!string.IsNullOrEmpty(phoneNumber))
			{
				IList<WhitelistItem> items = this.GetAllWhitelist();
				if (null == items)
				{
					return false;
				}
				return items.Any<WhitelistItem>(w => (PhoneNumbersUtils.IsSameNumber(w.PhoneNumber, phoneNumber)));
			}
			return false;
		}
		#endregion 

		#region setting
		public System.Collections.Generic.Dictionary<string, object> GetAllSettings()
        {
			if (!_bEngine)
			{
				return null;
			}

			return _engine.GetAllSettings();
        }

		public void SetAllSettings(IList<Setting.SettingItem> items, IList<object> values)
		{
			// Nothing is done for a null or empty item list; the values are passed on without
			// checking that their count matches.
			if (!_bEngine || null == items || items.Count == 0)
			{
				return;
			}

			_engine.SetSettingValue(items, values);
		}

		public void SetSettingValue(Setting setting)
		{
			if (true == _bEngine)
			{
				_engine.SetSettingValue(setting);
			}
		}
        /// <summary>
        /// Returns an empty string, not null, when the engine is not constructed.
        /// </summary>
        public string GetSettingValue(Setting.SettingItem settingName)
		{
			if (!_bEngine)
			{
				return "";
			}

			return _engine.GetSettingValue(settingName);
		}
		#endregion setting

		#region tile
		public IList<Call> GetNewAddedBlockedCalls()
		{
			IList<Call> result = null; 
			if (!_bEngine)
			{
				return result;
			}
			// The new calls are fetched, then wrapped in a BlockedCall and handed back to the
			// engine through AddBlockedCall; the wrapper holds the same list object that is
			// returned to the caller.
			result = _engine.GetNewBlockedCall();
			
			BlockedCall call = new BlockedCall(result);
			_engine.AddBlockedCall(call);

			return result;
		}

		public IList<Message> GetNewAddedBlockedMessages()
		{
			IList<Message> result = null;
			if (!_bEngine)
			{
				return result;
			}
			// Follows the same fetch-then-hand-back order as for calls, using a BlockedMessage
			// wrapper.
			result = _engine.GetNewBlockedMessage();
			BlockedMessage message = new BlockedMessage(result);
			_engine.AddBlockedMessage(message);
		
			return result;
		}

		public bool IsHasNewBlockedCall()
		{
			if (!_bEngine)
			{
				return false;
			}

			return _engine.IsHasNewBlockedCall();
		}

		public bool IsHasNewBlockedMessage()
		{
			if (!_bEngine)
			{
				return false;
			}

			return _engine.IsHasNewBlockedSMS();
		}
		
		#endregion

		#region private method
		/// <summary>
		/// Compares every pair and keeps the first of each group of numbers that IsSameNumber
		/// treats as equal. After a removal, j stays put because the next item shifts into its
		/// place. Example: with A2 matching A and B2 matching B, [A, B, A2, B2] becomes [A, B, B2]
		/// at i = 0 and [A, B] at i = 1.
		/// </summary>
		private void RemoveDuplicateNumbers(ref System.Collections.Generic.IList<BlacklistItem> items)
		{
			BlacklistItem item = null;
			for ( int i = 0; i < items.Count; i++)
			{
				int j = i + 1;
				item = items[i];
				while(j < items.Count)
				{
					if (PhoneNumbersUtils.IsSameNumber(item.PhoneNumber, items[j].PhoneNumber))
					{
						items.RemoveAt(j);
					}
					else
					{
						j++;
					}
				}
			}
		}

		/// <summary>
		/// Does the same pairwise removal as the blacklist overload, for allow-list items.
		/// </summary>
		private void RemoveDuplicateNumbers(ref System.Collections.Generic.IList<AllowListItem> items)
		{
			AllowListItem item = null;
			for (int i = 0; i < items.Count; i++)
			{
				int j = i + 1;
				item = items[i];
				while (j < items.Count)
				{
					if (PhoneNumbersUtils.IsSameNumber(item.PhoneNumber, items[j].PhoneNumber))
					{
						items.RemoveAt(j);
					}
					else
					{
						j++;
					}
				}
			}
		}

		/// <summary>
		/// Does the same pairwise removal again, for white-list items.
		/// </summary>
		private void RemoveDuplicateNumbers(ref System.Collections.Generic.IList<WhitelistItem> items)
		{
			WhitelistItem item = null;
			for (int i = 0; i < items.Count; i++)
			{
				int j = i + 1;
				item = items[i];
				while (j < items.Count)
				{
					if (PhoneNumbersUtils.IsSameNumber(item.PhoneNumber, items[j].PhoneNumber))
					{
						items.RemoveAt(j);
					}
					else
					{
						j++;
					}
				}
			}
		}

		public void SetLastDBUpdateTime(DateTime updateTime)
		{
			if (true == this._bEngine)
			{
				this._engine.SetLastDBUpdateTime(updateTime);
			}
			return ;
		}

		public bool GetLastDBUpdateTime(out DateTime lastUpdateTime)
		{
			// The out value is preset to the current time, so it is assigned even when the flag is
			// false and false is returned.
			lastUpdateTime = DateTime.Now;

			if (true == this._bEngine)
			{
				return this._engine.GetLastDBUpdateTime(out lastUpdateTime);
			}
			return false;
		}

		/// <summary>
		/// Saving and loading tile counts, like RemoveAllFiles, go straight to the engine without
		/// the flag check.
		/// </summary>
		public bool SaveTileCount(int blockedCallCount, int blockedMessageCount)
		{
			return this._engine.SaveTileCount(blockedCallCount, blockedMessageCount);
		}
		
		public bool LoadTileCount(out int blockedCallCount, out int blockedMessageCount)
		{
			return this._engine.LoadTileCount(out blockedCallCount, out blockedMessageCount);
		}

		#endregion
    }
}
