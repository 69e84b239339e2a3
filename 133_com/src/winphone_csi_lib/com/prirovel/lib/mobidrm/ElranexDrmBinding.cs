/*
 * Exposes a Lua module named mobidrm. Invoking an instance built by the parameterless constructor
 * creates the table. The table's functions are further instances of this class, each fixed to one
 * opcode. Each function takes a Lua callback, wraps it in ElranexDrmCallback, and reports results
 * by queueing that callback on sys.schedule with a status code. sys is static and must be set
 * through setSys before any result is queued. init runs on the calling thread, while license and
 * content queries copy their input and run the DRM call on a new thread, so all results reach Lua
 * only through the queue.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using org.luaj.vm;
using DRM;
using ElvaZo;

using com.prirovel.client.sys;
using com.prirovel.client.luaj;

using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;

namespace winphone_csi_lib.com.prirovel.lib.mobidrm
{
	public class ElranexDrmBinding : LFunction
	{
		/// <summary>
		/// Storage name given to both the key lookup and the key creation in init, so both calls
		/// address the same key store.
		/// </summary>
		public static string KEY_FILE = "Keys";

		/// <summary>
		/// Status codes sent as the first argument of every callback and also published in the
		/// mobidrm table as OK, NEW_KEY, LICENSE_INFO, CONTENT_INFO and ERROR, so scripts can
		/// compare against them.
		/// </summary>
		const int DRM_OK = 0;
		const int DRM_NEW_KEY = 1;
		const int DRM_LICENSE_INFO = 2;
		const int DRM_CONTENT_INFO = 3;
		const int DRM_ERROR = -1;

		/// <summary>
		/// Picks the branch invoke runs; the values run 0 to 3 in declaration order and are passed
		/// as ints through newBinding.
		/// </summary>
		enum Opcodes
		{
			INSTALL,
			INIT,
			GET_LICENSE_INFO,
			GET_CONTENT_INFO
		};

		Opcodes opcode;
		/// <summary>
		/// Shared by every instance and read by the nested callback class whenever it queues a
		/// result.
		/// </summary>
		static Sys sys;

		public ElranexDrmBinding()
		{
			opcode = Opcodes.INSTALL;
		}

		public static void setSys( Sys sys )
		{
			ElranexDrmBinding.sys = sys;
		}

		/// <summary>
		/// The int is cast without a range check; a value outside 0..3 matches no case in invoke,
		/// which then returns 0 and does nothing.
		/// </summary>
		public ElranexDrmBinding(int opcode)
		{
			this.opcode = (Opcodes)opcode;
		}

		protected LFunction newBinding(int opcode)
		{
			return new ElranexDrmBinding(opcode);
		}

		protected string getVersion()
		{
			return "1.1";
		}

		/// <summary>
		/// The return value is the number of values pushed on the Lua stack: 1 for INSTALL (the
		/// table) and 0 for the rest, whose results arrive later through the callback.
		/// </summary>
		public override int invoke(LuaState vm)
		{
			switch(opcode)
			{
				case Opcodes.INSTALL:
				{
					LTable lmobidrm = new LTable();
					lmobidrm.put("init", this.newBinding((int)Opcodes.INIT));
					lmobidrm.put("VERSION", LString.valueOf(this.getVersion()));
					lmobidrm.put("getlicenseinfo", this.newBinding((int)Opcodes.GET_LICENSE_INFO));
					lmobidrm.put("getcontentinfo", this.newBinding((int)Opcodes.GET_CONTENT_INFO));
					lmobidrm.put("OK", ElranexDrmBinding.DRM_OK);
					lmobidrm.put("NEW_KEY", ElranexDrmBinding.DRM_NEW_KEY);
					lmobidrm.put("LICENSE_INFO", ElranexDrmBinding.DRM_LICENSE_INFO);
					lmobidrm.put("CONTENT_INFO", ElranexDrmBinding.DRM_CONTENT_INFO);
					lmobidrm.put("ERROR", ElranexDrmBinding.DRM_ERROR);
					
					// The table is stored as the global mobidrm and also pushed as the return
					// value, so scripts can reach it either way.
					vm._G.put("mobidrm", lmobidrm);
					vm.pushlvalue(lmobidrm);
					return 1;
				}

				case Opcodes.INIT:
					this.init(this.checkElranexDrmCallback(vm, 1));
					return 0;

				case Opcodes.GET_LICENSE_INFO:
					// A Lua string holds its bytes as array, offset and length; argument 1 is the
					// raw license data and argument 2 the callback function.
					LString license = vm.checklstring(1);
					this.getLicenseInfo(license.m_bytes, license.m_offset, license.m_length, this.checkElranexDrmCallback(vm, 2));
					return 0;

				case Opcodes.GET_CONTENT_INFO:
					LString contentHeader = vm.checklstring(1);
					this.getContentInfo(contentHeader.m_bytes, contentHeader.m_offset, contentHeader.m_length, this.checkElranexDrmCallback(vm, 2));
					return 0;
			}
			return 0;
		}

		public int encryptRSAFunction(byte[] aIn, uint aIdx, uint inlen,		
													out byte[] aOut, out uint outlen,		
													byte[] lparam, uint lparamlen,		
													int hash_idx, int padding, ref int stat, byte[] key)
		{
			aOut = new byte[1024];
			outlen = 0;
			return 0;
		}
		public int rsa_encrypt_key_ex(byte[] aIn, uint aIdx, uint inlen,	
												 out byte[] aOut, out uint outlen,	
												 byte[] lparam, uint lparamlen, 
												 int prng, int prng_idx, int hash_idx,  
												 int padding, byte[] key)
		{
			aOut = new byte[2048];
			outlen = 0;
			return 0;
		}


		void init(ElranexDrmCallback c)
		{
			ElranexDrmCallback callback = c;

			// The device name, encoded as UTF-8, is the identity passed with KEY_FILE to both key
			// calls below.
			string did = ElranexDrmBinding.getDid();
			UTF8Encoding uTF8Encoding0 = new UTF8Encoding();

			byte[] byteDid = uTF8Encoding0.GetBytes(did);

			byte[] bOut = null;
			uint uiOutLen = 0;
			bool keyCreated = false;
			try
			{
				// An OK result with a non-null buffer means a key already exists, and its bytes go
				// to Lua with status OK; any other result, or an exception, falls through to
				// creating new keys.
				int keyResult = DRMExternalApi.MK_ElranexDrmGetRsaPubKey( KEY_FILE, byteDid, (uint)byteDid.Length, ref bOut , ref uiOutLen);
				if (keyResult == MKResult.MK_S_OK && bOut != null) 
				{
					keyCreated = true;
					callback.onInitDrm(bOut);
				}
			}
			catch (Exception)
			{
				keyCreated = false;
			}

			if(!keyCreated)
			{
				// User idle detection is disabled while the key creation call runs, which keeps
				// the phone from locking during it.
				PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
				int result = DRMExternalApi.MK_ElranexDrmCreateRsaKeys(KEY_FILE, byteDid, (uint)byteDid.Length, ref bOut , ref uiOutLen );
				if (result == MKResult.MK_S_OK && bOut != null) 
				{
					callback.onNewKey(bOut);
					PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
				}
				else
				{
					// The numeric result code is appended to the message, so a result of 5 gives
					// "Key creation error 5".
					callback.onError("Key creation error "+result);
				}
			}
		}

		void getContentInfo(byte[] contentHeader, int offset, int length, ElranexDrmCallback c)
		{
			ElranexDrmCallback callback = c;
			// The input is copied before the thread starts, so the worker reads its own array of
			// exactly length bytes rather than the Lua string's buffer.
			byte[] contentHeaderArray = getByteArray(contentHeader, offset, length);
			Thread thread = new Thread(delegate()
			{
				MK_ElranexDrmMbdcHeader header = new MK_ElranexDrmMbdcHeader();
				// length equals the copy's size here, since getByteArray made the array exactly
				// that long.
				int result = DRMExternalApi.MK_ElranexDrmGetContentInfo(contentHeaderArray, (uint)length, ref header);
				if(result == MKResult.MK_S_OK)
				{
					// The version is "major.minor", so 2 and 1 give "2.1"; the inventory ID is
					// reported to Lua under the key assetid.
					string version = header.mMajorVersion.ToString()+"."+header.mMinorVersion.ToString();
					string inventoryId = header.mInventoryID.ToString();
					callback.onContentInfo(version, inventoryId, header.mContentExpiry, header.mBroadcastID);
				}
				else
				{
					callback.onError("Error getting content Info "+result);
				}
			});
			thread.Start();
		}

		void getLicenseInfo(byte[] licenseData, int offset, int length, ElranexDrmCallback c)
		{
			ElranexDrmCallback callback = c;
			byte[] licenseDataArray = getByteArray(licenseData, offset, length);
			Thread thread = new Thread(delegate()
			{
				MK_ElranexDrmLicense license = new MK_ElranexDrmLicense();
				LinkedList<MK_DrmKey> validationList = new LinkedList<MK_DrmKey>();
				// Only the license bytes and their length are given; the other inputs are passed
				// as null or 0, and validationList starts empty.
				int result = DRMExternalApi.MK_ElranexDrmGetLicenseInfo(licenseDataArray, (uint)length, null, 0, null, 0, null, ref license, validationList);
				if(result == MKResult.MK_S_OK)
				{
					string version = license.mMajorVersion.ToString()+"."+license.mMinorVersion.ToString();
					string licenseId = license.mLicenseID.ToString();
					string uid = license.mIDs.mUserID.ToString();
					string did = license.mIDs.mDeviceID.ToString();
					string xid = license.mIDs.mXvalueID.ToString();
					// Both flags are true only when the byte equals 1; any other value, such as 2,
					// gives false.
					callback.onLicenseInfo(version, licenseId, license.mLicenseStart, license.mLicenseExpiry,
						                   uid, did, xid, license.mBroadcastID, license.mPackageID,
						                   license.mContentExpiry, license.mMaxPlaybackCount, 
						                   license.mAutoRenew == 1, license.mDeleteOnExpiry == 1, license.mLicenseType);
				}
				else
				{
					callback.onError("error getting licenseinfo "+result);
				}
			});			
			thread.Start();
		}

		byte[] getByteArray(byte[] buffer, int offset, int length)
		{
			// Copies buffer[offset] through buffer[offset+length-1], so offset 2 and length 3
			// copies indices 2, 3 and 4; an out-of-range index or a negative length throws.
			byte[] copy = new byte[length];
			for(int i = 0; i < length; i++)
			{
				copy[i] = buffer[offset+i];
			}
			return copy;
		}

		public static string getDid()
		{
			// The DeviceName extended property, cast to string, serves as the device identity that
			// init encodes and passes to the key calls.
			return (string)DeviceExtendedProperties.GetValue( "DeviceName" );
		}

		/// <summary>
		/// Reads the function at the given Lua stack index; luaj's checkfunction raises a Lua error
		/// when that argument is not a function.
		/// </summary>
		ElranexDrmCallback checkElranexDrmCallback( LuaState vm, int index )
		{
			LFunction function = vm.checkfunction( index );
			return new ElranexDrmCallback( vm, function );
		}

		/// <summary>
		/// Each on* method queues the wrapped Lua function on sys.schedule, with a status code
		/// first and the payload after, so Lua receives (status, data), or (ERROR, nil, message) on
		/// failure.
		/// </summary>
		class ElranexDrmCallback : ClosureCallback
		{
			public ElranexDrmCallback( LuaState vm, LFunction c )
				: base ( vm, c )
			{
			}

			public void onError( string error )
			{
				sys.schedule.queue( this, LInteger.valueOf( DRM_ERROR ), LNil.NIL, LString.valueOf( error ) );
			}

			public void onInitDrm( byte[] key )
			{
				sys.schedule.queue( this, LInteger.valueOf( DRM_OK ), new LString( key ) );
			}

			public void onNewKey( byte[] key )
			{
				sys.schedule.queue( this, LInteger.valueOf( DRM_NEW_KEY ), new LString( key ) );
			}

			public void onLicenseInfo( string version, string licenseId, 
			                           int beginDate, int expirationDate,
			                           string uid, string did, string xid )
			{
				LTable infoTable = new LTable();
				infoTable.put("version", new LString(version));
				infoTable.put("licenseid", new LString(licenseId));
				infoTable.put("begindate", LInteger.valueOf(beginDate));
				infoTable.put("expirationdate", LInteger.valueOf(expirationDate));
				infoTable.put("uid", new LString(uid));
				infoTable.put("did", new LString(did));
				infoTable.put("xid", new LString(xid));

				try
				{
					sys.schedule.queue(this, LInteger.valueOf(DRM_LICENSE_INFO), infoTable);
				}
				catch (Exception )
				{
				}
			}

			public void onLicenseInfo( string version, string licenseId, 
			                           UInt32 beginDate, UInt32 expirationDate,
			                           string uid, string did, string xid,
			                           UInt32 broadcastId, UInt32 packageId,
			                           UInt32 contentExpiration, UInt32 maxPlaybackCount,
			                           bool autoRenew, bool deteleOnExpiry, byte licenseType)
			{
				LTable infoTable = new LTable();
				infoTable.put("version", new LString(version));
				infoTable.put("licenseid", new LString(licenseId));
				// The UInt32 values are cast to int; in the default unchecked context, values
				// above int.MaxValue wrap to negatives, so 4294967295 becomes -1.
				infoTable.put("begindate", LInteger.valueOf((int)beginDate));
				infoTable.put("expirationdate", LInteger.valueOf((int)expirationDate));
				infoTable.put("uid", new LString(uid));
				infoTable.put("did", new LString(did));
				infoTable.put("xid", new LString(xid));
				infoTable.put("broadcastId", LInteger.valueOf((int)broadcastId));
				infoTable.put("packageId", LInteger.valueOf((int)packageId));
				infoTable.put("contentExpiration", LInteger.valueOf((int)contentExpiration));
				infoTable.put("maxPlaybackCount", LInteger.valueOf((int)maxPlaybackCount));
				infoTable.put("packageId", LInteger.valueOf((int)packageId));
				infoTable.put("autoRenew", LBoolean.valueOf((autoRenew)));
				// Lua scripts read this flag under the key deteleOnExpiry, exactly as spelled
				// here.
				infoTable.put("deteleOnExpiry", LBoolean.valueOf((deteleOnExpiry)));
				infoTable.put("licenseType", LInteger.valueOf((int)licenseType));

				// Any exception thrown while queueing is swallowed, and then the Lua callback is
				// not invoked for this result.
				try
				{
					sys.schedule.queue(this, LInteger.valueOf(DRM_LICENSE_INFO), infoTable);
				}
				catch (Exception )
				{
				}
			}

			public void onContentInfo( string version, string assetId, int expirationDate )
			{
				LTable infoTable = new LTable();
				infoTable.put("version", new LString(version));
				infoTable.put("assetid", new LString(assetId));
				infoTable.put("expirationdate", LInteger.valueOf(expirationDate));
				sys.schedule.queue(this, LInteger.valueOf(DRM_CONTENT_INFO), infoTable);
			}

			/// <summary>
			/// getContentInfo calls this overload, so Lua receives version, assetid, expirationdate
			/// and broadcastId, with the same int cast of UInt32 values as above.
			/// </summary>
			public void onContentInfo( string version, string assetId, UInt32 expirationDate, UInt32 broadcastId )
			{
				LTable infoTable = new LTable();
				infoTable.put("version", new LString(version));
				infoTable.put("assetid", new LString(assetId));
				infoTable.put("expirationdate", LInteger.valueOf((int)expirationDate));
				infoTable.put("broadcastId", LInteger.valueOf((int)broadcastId));
				sys.schedule.queue(this, LInteger.valueOf(DRM_CONTENT_INFO), infoTable);
			}
		}
	}
}
