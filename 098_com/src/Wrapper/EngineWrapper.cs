/*
 * Connects an intent-based messaging context to a sync engine launcher. The constructor registers
 * this object for sync actions and works out a device identifier. It tries the cellular IMEI or
 * MEID first, polling for up to two seconds, and otherwise uses a platform id. It then creates the
 * SyncLauncher and stores the identifier and model as preferences. One-way intents arrive in
 * onReceiveIntent and start or stop syncs, clear histories, set preferences or delete log files,
 * while request intents arrive in onRespondIntent, which fills an output intent and returns a
 * status code. The engine reports progress through SendEvent, which turns engine states and result
 * codes into broadcast intents, and Destroy undoes the registrations and disposes the launcher.
 */
using System;

using com.tortatra.basis;
using com.tortatra.service.sync;
using com.tortatra.service.phonebackupClient;
using com.tortatra.tools;

using SyncEngineWrapper;

using Microsoft.Devices;
using Microsoft.Phone.Info;

using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using System.Runtime.InteropServices.WindowsRuntime;
using NativeCellular;

using System.Threading;
using System.Text;
using System.Collections.Generic;
using System.IO.IsolatedStorage;

using PhoneBackupPrefDatabase;

namespace Wrapper
{
	/// <summary>
	/// Acts as the receiver for one-way actions (onReceiveIntent) and the responder for request
	/// actions (onRespondIntent). It is also the engine callback target, because the constructor
	/// passes this to SyncLauncher, whose events come back through SendEvent.
	/// </summary>
	public class EngineWrapper : IIntentReceiver, IIntentResponder, INativeToManagedEngine
	{
		private const string TAG = "EngineWrapper - ";

		/// <summary>
		/// Used for every registration and every broadcast sent from SendEvent.
		/// </summary>
		private Context mContext;
		/// <summary>
		/// Set by registerContentObserver and cleared by unregisterContentObserver, so a second
		/// Destroy, for example an explicit call followed by the finalizer, does not unregister
		/// twice.
		/// </summary>
		private Boolean mRegistered;
		/// <summary>
		/// Null until the end of the constructor and again after Destroy; most intent handlers
		/// check it and do nothing while it is null.
		/// </summary>
		private SyncLauncher mSyncLauncher;

		/// <summary>
		/// Created unsignaled in the constructor; this class neither sets nor waits on it, but it
		/// is protected internal so subclasses or other code in the assembly can.
		/// </summary>
		protected internal System.Threading.ManualResetEvent broadcastAvailable;

		private Cellcore nativeCellular;
		/// <summary>
		/// Filled by nativeCellular_ImeiChangedEventHandler: the IMEI when one is reported,
		/// otherwise the MEID, and null until either is found.
		/// </summary>
		private string mImei;
		/// <summary>
		/// Shared by the sync task started in onReceiveIntent, the STOP_SYNC branch, and SendEvent,
		/// which copies it into the "value" extra of the sync-terminated broadcast.
		/// </summary>
		private bool _isSuspended;

		/// <summary>
		/// Runs Destroy when the object is collected, so registrations and the launcher are
		/// released even without an explicit call; Destroy tolerates repeated calls through
		/// mRegistered and the mSyncLauncher null check.
		/// </summary>
		~EngineWrapper()
		{
			Destroy();
		}

		/// <summary>
		/// Order matters here: intent registration comes first, then device identity, then the
		/// launcher, so handlers that check mSyncLauncher ignore requests that arrive before it is
		/// assigned.
		/// </summary>
		public EngineWrapper(Context a_Context)
		{
			mContext = a_Context;
			registerContentObserver();

			// Manufacturer and model go to SyncLauncher; the model is also stored as the
			// DEVICE_NAME preference.
			string manufacturer = DeviceStatus.DeviceManufacturer;
			string model = DeviceStatus.DeviceName;
			OperatingSystem nativeOS = System.Environment.OSVersion;
			// Major and minor OS version numbers become decimal strings, e.g. version 8.0 gives
			// "8" and "0".
			string MajorVersion = Convert.ToString(nativeOS.Version.Major);
			string MinorVersion = Convert.ToString(nativeOS.Version.Minor);
			// An empty DeviceId marks "no identifier yet" for every check below.
			string DeviceId = ""; // "IMEI+xxx", "devid+xxx").

			// A null result skips all cellular steps, and the platform id fallback is used.
			nativeCellular = Cellcore.Factory(); // static member
			if (nativeCellular != null)
			{
				// Either identifier being non-null is enough to proceed; the handler then prefers
				// a non-empty IMEI over the MEID.
				if (nativeCellular.GetMEID() != null || nativeCellular.GetIMEI() != null)
				{
					// IMEI is immediately available, no need to wait for nativeCellular_ImeiCompletedEventHandler
					nativeCellular_ImeiChangedEventHandler(null, null);
					DeviceId = ConfigurationParameter.GetImeiPrefix() + mImei;
				}
				// InfoCompleted reuses the IMEI handler, so mImei is updated again whenever the
				// cellular layer later finishes reporting its info.
				nativeCellular.ConfigurationChanged += nativeCellular_ConfigurationChangedEventHandler;
				nativeCellular.SubscriberNumbersChanged += nativeCellular_SubscriberNumbersChanged;
				nativeCellular.InfoCompleted += nativeCellular_ImeiChangedEventHandler;

				// Handlers are attached before Initialize, so a completion raised during start-up
				// is not missed.
				nativeCellular.Initialize(); // start
			}

			// if IMEI not available right now => wait up to 2 seconds (do not block permanently in case of nativeCellular error)
			if (DeviceId.Length == 0 && nativeCellular != null)
			{
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				while (DeviceId.Length == 0 && stopwatch.Elapsed < TimeSpan.FromSeconds(2))
				{
					System.Threading.Thread.Sleep(200);
					if (nativeCellular.GetMEID() != null || nativeCellular.GetIMEI() != null)
					{
						nativeCellular_ImeiChangedEventHandler(null, null);
						DeviceId = ConfigurationParameter.GetImeiPrefix() + mImei;
					}
				}
			}
			// if IMEI still not available => use default identifier from native mobile phone platform
			if (DeviceId.Length == 0)
			{
				// Fallback identifier: the dev-id prefix followed by getDeviceUniqueId; on a real
				// device without the property, that returns "" and DeviceId is the prefix alone.
				DeviceId = ConfigurationParameter.GetDevIdPrefix() + getDeviceUniqueId();
			}

			// Passing this as the last argument makes SendEvent the receiver of engine state
			// changes.
			mSyncLauncher = new SyncLauncher(EngineCaller.Phonebackup,
					manufacturer,
					model,
					DeviceId,
					MajorVersion,
					MinorVersion,
					this);
			// Registered under the key "Wrapper"; Destroy removes it with the same key.
			mSyncLauncher.registerObserver("Wrapper", this);

			broadcastAvailable = new System.Threading.ManualResetEvent(false);

			// Persisted so clients can read them back through GET_PREFERENCE with the names
			// "deviceUniqueId" and "deviceName".
			SyncLauncher.SetPreference(PreferenceManagerKeys.DEVICE_UNIQUE_ID, DeviceId);
			SyncLauncher.SetPreference(PreferenceManagerKeys.DEVICE_NAME, model);
		}

		/// <summary>
		/// On the emulator this returns "manufacturer-name"; on a device it returns the Base64 form
		/// of the DeviceUniqueId bytes (e.g. bytes 1,2,3 give "AQID"), or "" when the property is
		/// not available.
		/// </summary>
		private String getDeviceUniqueId()
		{
			string DeviceId = "";
			if (Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(DeviceStatus.DeviceManufacturer);
				sb.Append("-");
				sb.Append(DeviceStatus.DeviceName);
				DeviceId = sb.ToString();
			}
			else
			{
				object uniqueId;
				byte[] uniqueIdByte = null;
				if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out uniqueId))
				{
					uniqueIdByte = (byte[])uniqueId;
					DeviceId = System.Convert.ToBase64String(uniqueIdByte);
				}
			}
			return DeviceId;
		}

		/// <summary>
		/// Cellular handlers are detached first, then the observer is removed and the launcher
		/// disposed. Setting the launcher to null makes a second call skip that part and makes
		/// later intents fall into the null checks.
		/// </summary>
		public void Destroy()
		{
			unregisterContentObserver();
			if (nativeCellular != null)
			{
				nativeCellular.ConfigurationChanged -= nativeCellular_ConfigurationChangedEventHandler;
				nativeCellular.SubscriberNumbersChanged -= nativeCellular_SubscriberNumbersChanged;
				nativeCellular.InfoCompleted -= nativeCellular_ImeiChangedEventHandler;
			}
			if (mSyncLauncher != null)
			{
				// wait for end of engine execution thread
				mSyncLauncher.unregisterObserver("Wrapper");
				mSyncLauncher.Dispose();
				mSyncLauncher = null;
			}
		}

		/// <summary>
		/// Six one-way actions share one filter and all reach onReceiveIntent. Eight request
		/// actions are registered one by one and reach onRespondIntent. Declared virtual so a
		/// subclass can change the set.
		/// </summary>
		protected internal virtual void registerContentObserver()
		{
			IntentFilter filter = new IntentFilter(SyncCoreServices.ACTION_START_SYNC);
			filter.AddAction(SyncCoreServices.ACTION_STOP_SYNC);
			filter.AddAction(SyncCoreServices.ACTION_SET_PREFERENCE);
			filter.AddAction(SyncCoreServices.ACTION_CLEAN_SYNC_HISTORY);
			filter.AddAction(SyncCoreServices.ACTION_CLEAN_WBXML_LOGS);
			filter.AddAction(SyncCoreServices.ACTION_CLEAN_SERVICE);

			mContext.registerIntentReceiver(this, filter);

			mContext.registerIntentResponder(this, SyncCoreServices.ACTION_GET_SYNC_HISTORY);
			mContext.registerIntentResponder(this, SyncCoreServices.ACTION_GET_SYNC_HISTORY_DATES);
			mContext.registerIntentResponder(this, SyncCoreServices.ACTION_GET_SYNC_ACCOUNT);
			mContext.registerIntentResponder(this, SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);
			mContext.registerIntentResponder(this, SyncCoreServices.ACTION_IS_SYNC_STARTED);
			mContext.registerIntentResponder(this, SyncCoreServices.ACTION_GET_PREFERENCE);
			mContext.registerIntentResponder(this, SyncCoreServices.ACTION_GET_NATIVE_PREFERENCE);
			mContext.registerIntentResponder(this, SyncCoreServices.ACTION_GET_CONFIGURATION_PARAMETER);

			mRegistered = true;
		}

		/// <summary>
		/// A single unregisterIntentReceiver call removes the receiver for every action in the
		/// filter; responders are removed action by action.
		/// </summary>
		private void unregisterContentObserver()
		{
			if (mRegistered)
			{
				mContext.unregisterIntentReceiver(this);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_GET_SYNC_HISTORY);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_GET_SYNC_HISTORY_DATES);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_GET_SYNC_ACCOUNT);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_IS_SYNC_STARTED);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_GET_PREFERENCE);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_GET_NATIVE_PREFERENCE);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_CLEAN_SERVICE);
				mContext.unregisterIntentResponder(this, SyncCoreServices.ACTION_GET_CONFIGURATION_PARAMETER);

				mRegistered = false;
			}
		}

		/// <summary>
		/// Compares names without regard to case, e.g. "BACKUPMODE" gives ENGINE_BACKUP_MODE. An
		/// unknown name gives 0, which both callers treat as failure; a null name throws at the
		/// first Equals call.
		/// </summary>
		private PreferenceManagerKeys getPreferenceKey(string a_Key)
		{
			PreferenceManagerKeys prefKey = 0;
			if (a_Key.Equals("firstLaunch", StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.FIRST_LAUNCH;
			}
			else if (a_Key.Equals("TermsAndConditions", StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.TC_ACCEPTED;
			}
			else if (a_Key.Equals("backupmode", StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.ENGINE_BACKUP_MODE;
			}
			else if (a_Key.Equals("deviceUniqueId", StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.DEVICE_UNIQUE_ID;
			}
			else if (a_Key.Equals("deviceName", StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.DEVICE_NAME;
			}
			else if (a_Key.Equals(IPreferenceManager.PREFS_SRV_SIM_NUMBER, StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.ENGINE_SUBSCRIBER_NUMBER;
			}
			else if (a_Key.Equals("forceslowsync", StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.FORCE_SLOW_SYNC;
			}
			else if (a_Key.Equals("activateDebugMenu", StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.DEBUG_MENU_ACTIVATED;
			}
			else if (a_Key.Equals("cptsuspendba", StringComparison.OrdinalIgnoreCase))
			{
				prefKey = PreferenceManagerKeys.CPT_SUSPEND_BA;
			}
            else if (a_Key.Equals("DoChangeAutoSync", StringComparison.OrdinalIgnoreCase))
            {
                prefKey = PreferenceManagerKeys.DO_CHANGE_AUTO_SYNC;
            }
            return prefKey;
		}

		/// <summary>
		/// Dispatches on the action string; each sync-related branch does nothing when the launcher
		/// is null, and unknown actions fall through to the return.
		/// </summary>
		public void onReceiveIntent(Intent a_Intent)
		{
			if (a_Intent.getAction().Equals(SyncCoreServices.ACTION_START_SYNC))
			{
				if (mSyncLauncher != null)
				{
					// Read databases and force slow sync (extra client full sync capability)

					Task.Factory.StartNew(() =>
					{
						string[] databaseUri = null;
						int[] syncMode = null;

						// "stopifnochange" defaults to false and is passed to the first startSync
						// call.
						bool keepOnChangeMode = a_Intent.getBooleanExtra("stopifnochange", false);
						bool bForceSlowSync = false;

						// Forced slow sync is on only when the stored text is exactly "1"; the
						// default "False" and also "True" leave it off.
						string setting = SyncLauncher.GetPreference(PreferenceManagerKeys.FORCE_SLOW_SYNC, "False");
						if (setting != null && setting.CompareTo("1") == 0)
						{
							bForceSlowSync = true;
						}

						ConfigurationDatabase[] confDatabases = ConfigurationParameter.GetDatabasesConf();

						// Each entry selects one configured database: 2 picks ADDRESSBOOK and
						// 262144 picks MEDIA, the same values GetDatabaseId returns. Other values
						// are logged and skipped. A missing array leaves databaseUri and syncMode
						// null for startSync.
						int[] DatabaseMask = a_Intent.getIntArrayExtra("databases");
						if (DatabaseMask != null)
						{
							int i = 0;
							string[] tmpDatabaseUri = new string[DatabaseMask.Length];
							int[] tmpSyncMode = new int[DatabaseMask.Length];
							foreach (int mask in DatabaseMask)
							{
								switch (mask)
								{
									case 2:
										// Only the first configuration with the wanted id is used;
										// the inner break leaves the foreach and the outer break
										// leaves the switch.
										foreach (ConfigurationDatabase conf in confDatabases)
										{
											if (conf.GetDatabaseId() == ConfigurationDatabaseId.ADDRESSBOOK)
											{
												tmpDatabaseUri[i] = conf.GetDatabaseName();
												// When forced, the configured mode is converted by
												// SyncLauncher.ToSlowMode instead of being used as
												// is.
												if (bForceSlowSync)
													tmpSyncMode[i] = SyncLauncher.ToSlowMode(conf.GetDatabaseSyncMode());
												else
													tmpSyncMode[i] = conf.GetDatabaseSyncMode();
												i++;
												break;
											}
										}
										break;
									case 262144:
										foreach (ConfigurationDatabase conf in confDatabases)
										{
											if (conf.GetDatabaseId() == ConfigurationDatabaseId.MEDIA)
											{
												tmpDatabaseUri[i] = conf.GetDatabaseName();
												if (bForceSlowSync)
													tmpSyncMode[i] = SyncLauncher.ToSlowMode(conf.GetDatabaseSyncMode());
												else
													tmpSyncMode[i] = conf.GetDatabaseSyncMode();
												i++;
												break;
											}
										}
										break;
									default:
										Log.e(TAG + "onReceiveIntent : Unknown database");
										break;
								} // switch mask
							} // foreach

							// Trims the arrays to the matched count. Masks {2, 99, 262144} fill 2
							// of 3 slots and are copied into two-element arrays; when every mask
							// matched, the temporary arrays are used directly. Repeated masks such
							// as {2, 2} give repeated entries.
							if (i == tmpDatabaseUri.Length)
							{
								databaseUri = tmpDatabaseUri;
								syncMode = tmpSyncMode;
							}
							else
							{
								databaseUri = new string[i];
								syncMode = new int[i];
								for (int j = 0; j < i; j++)
								{
									databaseUri[j] = tmpDatabaseUri[j];
									syncMode[j] = tmpSyncMode[j];
								}
							}
						}
                        // The suspension state is read before starting. When the last sync was
                        // suspended, a second startSync follows with keepOnChangeMode true. Until
                        // that point the flag stays true, so a result broadcast sent in between
                        // reports value true.
                        _isSuspended = mSyncLauncher.wasLastSyncSuspended();
						mSyncLauncher.startSync(databaseUri, syncMode, keepOnChangeMode);

                        // Test if previous sync was suspended and resume it.
                        if (_isSuspended == true)
                        {
                            _isSuspended = false;
							mSyncLauncher.startSync(databaseUri, syncMode, true);
						}

					});
				} // if mSyncLauncher != null
			}
			else if (a_Intent.getAction().Equals(SyncCoreServices.ACTION_STOP_SYNC))
			{
				if (mSyncLauncher != null)
				{
					// "closeconnection" defaults to false. Clearing the flag here means that a
					// start task still inside its first startSync sees false and skips the resume
					// call.
					bool boolExtra = a_Intent.getBooleanExtra("closeconnection", false);
                    _isSuspended = false;
					mSyncLauncher.StopSync(boolExtra, true);
				}
			}
			else if (a_Intent.getAction().Equals(SyncCoreServices.ACTION_CLEAN_SYNC_HISTORY))
			{
				if (mSyncLauncher != null)
				{
					mSyncLauncher.resetHistories();
				}
			}
			else if (a_Intent.getAction().Equals(SyncCoreServices.ACTION_CLEAN_SERVICE))
			{
				if (mSyncLauncher != null)
				{
					mSyncLauncher.CleanService();
				}
			}
			else if (a_Intent.getAction().Equals(SyncCoreServices.ACTION_SET_PREFERENCE))
			{
				if (mSyncLauncher != null)
				{
					string prefValue = null;
					// The value is turned into text by exact type match: true gives "True" and the
					// Int32 5 gives "5". Any other type, such as double, or a missing value leaves
					// prefValue null, and nothing is stored.
					Object extra = a_Intent.getExtra("PreferenceValue", null);
					if (extra != null)
					{
						if (extra.GetType() == System.Type.GetType("System.Boolean"))
						{
							prefValue = System.Convert.ToString(extra);
						}
						else if (extra.GetType() == System.Type.GetType("System.Int16"))
						{
							prefValue = System.Convert.ToString(extra);
						}
						else if (extra.GetType() == System.Type.GetType("System.Int32"))
						{
							prefValue = System.Convert.ToString(extra);
						}
						else if (extra.GetType() == System.Type.GetType("System.Int64"))
						{
							prefValue = System.Convert.ToString(extra);
						}
						else if (extra.GetType() == System.Type.GetType("System.String"))
						{
							prefValue = (string)extra;
						}
					}

					// An unknown name is logged as a failure; a known name without a usable value
					// is skipped without a log entry.
					PreferenceManagerKeys prefKey = getPreferenceKey(a_Intent.getStringExtra("PreferenceName"));
					if (prefKey != 0)
					{
						if (prefValue != null)
						{
							SyncLauncher.SetPreference(prefKey, prefValue);
						}
					}
					else
					{
						Log.e(TAG + "onReceiveIntent : ACTION_SET_PREFERENCE fails");
					}
				} // if !=null
			}
			else if (a_Intent.getAction().Equals(SyncCoreServices.ACTION_CLEAN_WBXML_LOGS))
			{
				// Read Data\WBXMLLogs directory
				IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
				try
				{

					String path = System.IO.Path.Combine("data", "WBXMLLogs");
					//Delete files
					if (store.DirectoryExists(path))
					{
						string pattern = System.IO.Path.Combine(path, "*.*");
						// GetFileNames returns bare names, so each one is combined with the
						// directory again before deleting.
						String[] fileList = store.GetFileNames(pattern);
						foreach (String file in fileList)
						{
							String filename = System.IO.Path.Combine(path, file);
							store.DeleteFile(filename);
						}
					}
				}
				catch (IsolatedStorageException e)
				{
					Log.e(TAG + "onReceiveIntent : ACTION_CLEAN_WBXML_LOGS fails" + e.Message);
				}
				finally
				{
					if (store != null)
					{
						store.Dispose();
					}
				}
			}

			return;
		}

		private void nativeCellular_ConfigurationChangedEventHandler(object __param0, object __param1)
		{
			nativeCellular.GetConfigurationAsString();
		}

		private void nativeCellular_SubscriberNumbersChanged(object __param0, object __param1)
		{
			nativeCellular.GetSubscriberNumbers();
		}

		/// <summary>
		/// A non-empty IMEI always overwrites mImei; a MEID is used only when nothing is stored
		/// yet. For example, MEID "A" is stored, a later IMEI "B" replaces it, and a later MEID
		/// alone leaves "B". The constructor also calls this directly with null arguments, which
		/// are not used.
		/// </summary>
		private void nativeCellular_ImeiChangedEventHandler(object __param0, object __param1)
		{
			String imei = nativeCellular.GetIMEI();
			String meid = nativeCellular.GetMEID();
			if (imei != null && imei.Length > 0)
			{
				mImei = imei;
			}
			else if (meid != null && meid.Length > 0)
			{
				if (mImei == null || mImei.Length == 0)
				{
					mImei = meid;
				}
			}
		}

		/// <summary>
		/// Returns 0 on success and 1 on failure for handled actions; an action not listed here
		/// leaves the result at -1.
		/// </summary>
		public int onRespondIntent(Intent a_InIntent, Intent a_OutIntent)
		{
			int ret = -1;
			if (a_InIntent.getAction().Equals(SyncCoreServices.ACTION_GET_SYNC_HISTORY))
			{
				// Ids come 1-based from the dates response: SyncHistoryId 3 reads index 2, while 0
				// or a missing extra (-1) gives a negative index and result 1.
				int mask = a_InIntent.getIntExtra("SyncHistoryId", -1);
				int HistoryId = mask - 1; // The begin of Histories items index is '1' (see ACTION_GET_SYNC_HISTORY_DATES). Native engine start at '0'
				if (HistoryId >= 0)
				{
					DateTimeOffset[] historiesDates = null;
					mSyncLauncher.getHistoriesDates(out historiesDates);
					if (historiesDates != null)
					{
						if (HistoryId < historiesDates.Length)
						{
							DateTimeOffset a_Date = historiesDates[HistoryId];
							int[] errorCode;
							int historyError, historySize, nbDatabases;
							long syncDuration;
							string[] scopesUsed;
							long[] added;
							long[] clientAdded;
							long[] clientUpdated;
							long[] clientDeleted;
							long[] serverUpdated;
							long[] serverDeleted;

							// Details are looked up by the date found at that index, so the index
							// only picks the key.
							mSyncLauncher.getHistoryDetails(a_Date, out nbDatabases, out historyError, out historySize, out syncDuration, out scopesUsed, out errorCode, out clientAdded, out clientUpdated,
								out clientDeleted, out added, out serverUpdated, out serverDeleted);

							// The date is sent as UtcTicks, 100-nanosecond units since 0001-01-01
							// UTC.
							a_OutIntent.putExtra("SyncHistoryDate", a_Date.UtcTicks);
							a_OutIntent.putExtra("SyncHistoryError", ConvertToReturnCode(historyError));
							a_OutIntent.putExtra("SyncHistorySize", historySize);
							// Multiplying by 10,000,000 and dividing by 1000 scales by 10,000; for
							// example 1500 becomes 15,000,000.
							a_OutIntent.putExtra("SyncHistoryDuration", (syncDuration * 10 * 1000 * 1000) / 1000); // 100 nanosecond

							a_OutIntent.putExtra("SyncHistoryDbNumber", nbDatabases);
							// Per-database extras are suffixed with a 0-based index, e.g.
							// SyncHistoryDbId0 and SyncHistoryClientAdded0. Scope names go through
							// GetDatabaseId and error codes through ConvertToReturnCode, so
							// clients see the same ids and codes as in live broadcasts.
							int databaseId = 0;
							for (int idx = 0; idx < nbDatabases; idx++)
							{
								a_OutIntent.putExtra("SyncHistoryDbId" + databaseId, GetDatabaseId(Convert.ToString(scopesUsed.GetValue(idx))));
								a_OutIntent.putExtra("SyncHistoryLastError" + databaseId, ConvertToReturnCode(Convert.ToInt64(errorCode.GetValue(idx))));

								a_OutIntent.putExtra("SyncHistoryClientAdded" + databaseId, clientAdded.GetValue(idx));
								a_OutIntent.putExtra("SyncHistoryClientUpdated" + databaseId, clientUpdated.GetValue(idx));
								a_OutIntent.putExtra("SyncHistoryClientDeleted" + databaseId, clientDeleted.GetValue(idx));
								a_OutIntent.putExtra("SyncHistoryServerAdded" + databaseId, added.GetValue(idx));
								a_OutIntent.putExtra("SyncHistoryServerUpdated" + databaseId, serverUpdated.GetValue(idx));
								a_OutIntent.putExtra("SyncHistoryServerDeleted" + databaseId, serverDeleted.GetValue(idx));
								databaseId++;
							}

							ret = 0;
						} // if HistoryId
						else
						{
							ret = 1;
						}
					}
					else
					{
						ret = 1;
					} // if historiesDates !=null
				} // if mask
				else
				{
					ret = 1;
				}
			} // if ACTION_GET_SYNC_HISTORY

			else if (a_InIntent.getAction().Equals(SyncCoreServices.ACTION_GET_SYNC_HISTORY_DATES))
			{
				if (mSyncLauncher != null)
				{
					DateTimeOffset[] historiesDates;
					mSyncLauncher.getHistoriesDates(out historiesDates);
					// Numbering starts at 1, matching the decrement done by
					// ACTION_GET_SYNC_HISTORY; two dates give SyncHistoryId1, SyncHistoryDate1,
					// SyncHistoryId2 and SyncHistoryDate2. An empty or null list returns 1.
					int id = 1; // Begin of histories index
					if (historiesDates != null)
					{
						if (historiesDates.Length != 0)
						{
							foreach (DateTimeOffset date in historiesDates)
							{
								a_OutIntent.putExtra("SyncHistoryId" + id, System.Convert.ToString(id));
								a_OutIntent.putExtra("SyncHistoryDate" + id, date.UtcTicks);
								id++;
							} // for
							ret = 0;
						}
						else
						{
							ret = 1;
						}
					}
					else
					{
						ret = 1;
					} // if historiesDates !=null ok
				}
				else
				{
					ret = 1;
				} // SyncLauncher != null
			}

			else if (a_InIntent.getAction().Equals(SyncCoreServices.ACTION_GET_SYNC_ACCOUNT))
			{
				// The out action is set before the null check, so it is echoed even when the
				// request fails; the key "SyncAccontPassword" has the same spelling as in the set
				// branch.
				a_OutIntent.setAction(a_InIntent.getAction());

				if (mSyncLauncher != null)
				{
					a_OutIntent.putExtra("SyncAccountLogin", mSyncLauncher.GetLogin());
					a_OutIntent.putExtra("SyncAccontPassword", mSyncLauncher.GetPassword());
					a_OutIntent.putExtra("SyncAccountUrl3g", mSyncLauncher.GetServerUrl3G());
					a_OutIntent.putExtra("SyncAccountUrlWifi", mSyncLauncher.GetServerUrlWifi());
					ret = 0;
				}
				else
				{
					ret = 1;
				} // SyncLauncher != null
			}
			else if (a_InIntent.getAction().Equals(SyncCoreServices.ACTION_SET_SYNC_ACCOUNT))
			{
				a_OutIntent.setAction(a_InIntent.getAction());
				if (mSyncLauncher != null)
				{
					// Walks every extra and applies only the four account keys, ignoring the rest;
					// each value is cast to string, so a non-string value throws
					// InvalidCastException. The result is 0 even when no key matched.
					Dictionary<string, Object> extras = a_InIntent.Parameters;
					foreach (var data in extras)
					{
						switch (data.Key)
						{
							case "SyncAccountLogin":
								mSyncLauncher.SetLogin(((string)data.Value));
								break;
							case "SyncAccontPassword":
								mSyncLauncher.SetPassword(((string)data.Value));
								break;
							case "SyncAccountUrl3g":
								mSyncLauncher.SetServerUrl3G(((string)data.Value));
								break;
							case "SyncAccountUrlWifi":
								mSyncLauncher.SetServerUrlWifi(((string)data.Value));
								break;
						} // switch
					}
					ret = 0;
				}
				else
				{
					ret = 1;
				} // SyncLauncher != null
			}
			else if (a_InIntent.getAction().Equals(SyncCoreServices.ACTION_IS_SYNC_STARTED))
			{
				a_OutIntent.setAction(a_InIntent.getAction());
				// Reports IsProcessing of the launcher as the "syncStarted" extra.
				a_OutIntent.putExtra("syncStarted", (mSyncLauncher.IsProcessing()));
				ret = 0;
			}
			else if (a_InIntent.getAction().Equals(SyncCoreServices.ACTION_GET_PREFERENCE)
				|| a_InIntent.getAction().Equals(SyncCoreServices.ACTION_GET_NATIVE_PREFERENCE))
			{
				// Both preference actions are handled the same way. The type of
				// PreferenceDefaultValue sets both the default's text and the type of the returned
				// PreferenceValue: an Int32 default 5 looks up with "5", and a stored "12" comes
				// back as the int 12. Stored text that does not parse throws FormatException.
				PreferenceManagerKeys prefKey = getPreferenceKey(a_InIntent.getStringExtra("PreferenceName"));
				if (prefKey != 0)
				{
					string prefValue = null;
					// A missing default, an unsupported default type or an unknown name returns 1
					// at once, and the out action is set only when a default is present.
					Object defaultValue = a_InIntent.getExtra("PreferenceDefaultValue", null);
					if (defaultValue != null)
					{
						a_OutIntent.setAction(a_InIntent.getAction());
						if (defaultValue.GetType() == System.Type.GetType("System.Boolean"))
						{
							prefValue = System.Convert.ToString(defaultValue);
							string data = SyncLauncher.GetPreference(prefKey, prefValue);
							a_OutIntent.putExtra("PreferenceValue", System.Convert.ToBoolean(data));
						}
						else if (defaultValue.GetType() == System.Type.GetType("System.Int16"))
						{
							prefValue = System.Convert.ToString(defaultValue);
							string data = SyncLauncher.GetPreference(prefKey, prefValue);
							a_OutIntent.putExtra("PreferenceValue", System.Convert.ToInt16(data));
						}
						else if (defaultValue.GetType() == System.Type.GetType("System.Int32"))
						{
							prefValue = System.Convert.ToString(defaultValue);
							string data = SyncLauncher.GetPreference(prefKey, prefValue);
							a_OutIntent.putExtra("PreferenceValue", System.Convert.ToInt32(data));
						}
						else if (defaultValue.GetType() == System.Type.GetType("System.Int64"))
						{
							prefValue = System.Convert.ToString(defaultValue);
							string data = SyncLauncher.GetPreference(prefKey, prefValue);
							a_OutIntent.putExtra("PreferenceValue", System.Convert.ToInt64(data));
						}
						else if (defaultValue.GetType() == System.Type.GetType("System.String"))
						{
							prefValue = (string)defaultValue;
							string data = SyncLauncher.GetPreference(prefKey, prefValue);
							a_OutIntent.putExtra("PreferenceValue", data);
						}
						else
						{
							return 1;
						} // if Boolean, if Int16, if Int32, if Int64, if String, else error
						ret = 0;
					}
					else
					{
						return 1;
					} // if defaultValue != null
				}
				else
				{
					Log.e(TAG + "onRespondIntent : ACTION_GET_PREFERENCE fails");
					return 1;
				} // if prefKey != 0
			}
			else if (a_InIntent.getAction().Equals(SyncCoreServices.ACTION_GET_CONFIGURATION_PARAMETER))
			{
				// The parameter is chosen by an int extra with default 0. A key not in the switch
				// adds no value extra but still returns 0.
				ConfigurationParameterKeys confParamKey = (ConfigurationParameterKeys)a_InIntent.getIntExtra("ConfigurationParameterName", 0);
				a_OutIntent.setAction(a_InIntent.getAction());

				switch (confParamKey)
				{
					case ConfigurationParameterKeys.LOG_HTTP_PACKET:
						a_OutIntent.putExtra("ConfigurationParameterValue", ConfigurationParameter.LogHttpPackets());
						break;
					case ConfigurationParameterKeys.FIRST_VERSION_BACKGROUND_CLIENT:
						a_OutIntent.putExtra("ConfigurationParameterValue", ConfigurationParameter.firstVersionBackgroundClient());
						break;
					case ConfigurationParameterKeys.SYNC_URL:
						a_OutIntent.putExtra("ConfigurationParameterValue", ConfigurationParameter.GetUrl());
						break;
					case ConfigurationParameterKeys.SYNC_URL_WIFI:
						a_OutIntent.putExtra("ConfigurationParameterValue", ConfigurationParameter.GetUrlWifi());
						break;
				} // switch
				ret = 0;
			} // if ACTION_GET_CONFIGURATION_PARAMETER

			return ret;
		}

		/// <summary>
		/// Reverses the mask mapping used by START_SYNC: a configured database name, compared
		/// without case, gives 262144 for MEDIA or 2 for ADDRESSBOOK. A name match with any other
		/// id keeps the search going, and no match returns 0.
		/// </summary>
		public long GetDatabaseId(string a_dbName)
		{
			long ret = 0;

			ConfigurationDatabase[] configurationDB = ConfigurationParameter.GetDatabasesConf();
			foreach (ConfigurationDatabase confDB in configurationDB)
			{
				string dbName = confDB.GetDatabaseName();
				if (string.Compare(dbName, a_dbName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					switch (confDB.GetDatabaseId())
					{
						case ConfigurationDatabaseId.MEDIA:
							ret = 262144;
							break;
						case ConfigurationDatabaseId.ADDRESSBOOK:
							ret = 2;
							break;
					}
					if (ret != 0)
					{
						break;
					}; // if database found, quit
				} // if dbName found
			} // foreach () in configurationDB
			return ret;
		}

		/**
		 * Convert a SyncML return code to a ReturnCode value
		 * @param a_ErrorCode SyncML return code
		 * @return ReturnCode value
		 */
		public int ConvertToReturnCode(long a_ErrorCode)
		{
			// Several inputs share one output, e.g. 401 and 407 both give 8209, and -1, 100 and
			// 101 give 8197. Zero stays 0, and any code not listed, such as 402, gives 8194.
			int result = 0;

			switch (a_ErrorCode)
			{
				case 0:
					result = 0;
					break;
				case 10:
					result = 8215;
					break;
				case 20:
				case 30:
					result = 8225;
					break;

				case -1:
				case 100:
				case 101:
					result = 8197;
					break;
				case 104:
					result = 8239;
					break;

				case 401:
				case 407:
					result = 8209;
					break;
				case 403:
					result = 8206;
					break;
				case 404:
					result = 8211;
					break;
				case 406:
					result = 8210;
					break;

				case 420:
					result = 8224;
					break;

				case 425:
					result = 8208;
					break;

				case 500:
					result = 8200;
					break;
				case 503:
					result = 8226;
					break;

				case 511:
					result = 8213;
					break;

				case 601:
					result = 8220;
					break;
				case 602:
					result = 8221;
					break;

				case -5:
					result = 8218;
					break;

				case -12:
					result = 8205;
					break;

				case -403:
					result = 8230;
					break;

				case -50:
				case -401:
				case -404:
				case -408:
				case -417:
				case -500:
				case -502:
				case -503:
				case -504:
					result = 8233;
					break;

				case 8192:
					result = 8217;
					break;

				default:
					result = 8194;
					break;
			}
			return result;
		}

		/// <summary>
		/// Called by the engine for each state change. States 26, 27, 18 and 28 each send their own
		/// broadcast and return early. The other states are mapped to a syncstate value in an
		/// ACTION_SYNC_STATE broadcast, and states with no mapping send nothing.
		/// </summary>
		public void SendEvent(int a_SMCommand, int a_nSyncState, string a_sParam1, string a_sParam2, string a_sParam3, long a_lParam1, long a_lParam2, long a_lParam3, long a_lParam4, long a_llParam1, long a_llParam2)
		{
			int syncState = -1; // default value if ignored C command

			if (a_nSyncState == 26) // SYNC_YET_RETAINED
			{
				Intent intent1 = new Intent(SyncCoreServices.ACTION_ENGINE_YET_RETAINED);
				mContext.sendBroadcast(intent1);
				return;
			}
			if (a_nSyncState == 27) // SYNC_RELEASED
			{
				Intent intent1 = new Intent(SyncCoreServices.ACTION_ENGINE_RELEASED);
				mContext.sendBroadcast(intent1);
				return;
			}

			// Carries both the converted result code and the current suspension flag from
			// onReceiveIntent.
			if (a_nSyncState == 18) // SYNC_BROADCAST_RESULT
			{
				Intent intent1 = new Intent(SyncCoreServices.ACTION_SYNC_TERMINATED);
				int returnCode = ConvertToReturnCode(a_lParam1);
				intent1.putExtra("syncretcode", returnCode);
				intent1.putExtra("value", _isSuspended);
				mContext.sendBroadcast(intent1);
				return;
			}

			if (a_nSyncState == 28) // SYNC_CANNOT_START
			{
				Intent intent1 = new Intent(SyncCoreServices.ACTION_SYNC_CANNOT_START);
				int returnCode = ConvertToReturnCode(a_lParam1);
				intent1.putExtra("syncretcode", returnCode);
				mContext.sendBroadcast(intent1);
				return;
			}

			// Created before the switch so the cases can add extras to it; it is only sent when a
			// case assigned a state.
			Intent intent = new Intent(SyncCoreServices.ACTION_SYNC_STATE);
			switch (a_nSyncState)
			{
				// A sync start also sends a separate ACTION_SYNC_STARTED broadcast, before the
				// state broadcast with syncstate 0.
				case 1: // SYNC_OPEN_CONNECTION
					syncState = 0;
					Intent intent2 = new Intent(SyncCoreServices.ACTION_SYNC_STARTED);
					mContext.sendBroadcast(intent2);
					break;

				case 2: // SYNC_CONNECT_SERVER
					syncState = 1;
					break;

				case 4: // SYNC_SEND_START_SESSION
					syncState = 2;
					break;

				case 5: // SYNC_SEND_MAP_ITEM
					syncState = 21;
					break;

				case 6: // SYNC_RECEIVED_STATUS_OR_CHAL
					syncState = 18;
					break;

				// States 16 and 14 both map to syncstate 6.
				case 16: // SYNC_SLOWSYNC_END_STATUS
					syncState = 6;
					break;

				// Receive progress: item count, size and a database id resolved from the name in
				// a_sParam3.
				case 8: // SYNC_RECEIVE_SYNC_DATA
					syncState = 12;
					intent.putExtra("itemcount", a_lParam3);
					intent.putExtra("size", a_llParam2);
					long receivedDbId = GetDatabaseId(a_sParam3);
					intent.putExtra("databaseid", receivedDbId);
					break;

				case 9: // SYNC_SEND_SYNC_DATA
					syncState = 4;
					// A null item name is sent as "", so the extra is always present.
					if (null != a_sParam2)
					{
						intent.putExtra("itemname", a_sParam2);
					}
					else
					{
						intent.putExtra("itemname", "");
					}
					intent.putExtra("currentitem", a_lParam2);
					intent.putExtra("currentsize", a_llParam1);
					intent.putExtra("size", a_llParam2);
					intent.putExtra("itemcount", a_lParam3);
					long database = GetDatabaseId(a_sParam3);
					intent.putExtra("databaseid", database);
					break;

				// one database has ended its exchange
				case 12:
					syncState = 13;
					intent.putExtra("itemcount", a_lParam3);
					intent.putExtra("size", a_llParam2);
					long dbId = GetDatabaseId(a_sParam3);
					intent.putExtra("databaseid", dbId);
					break;

				case 13:
					syncState = 5;
					if (null != a_sParam2)
					{
						intent.putExtra("itemname", a_sParam2);
					}
					else
					{
						intent.putExtra("itemname", "");
					}
					intent.putExtra("currentitem", a_lParam2);
					intent.putExtra("currentsize", a_llParam1);
					intent.putExtra("size", a_llParam2);
					intent.putExtra("itemcount", a_lParam3);
					long dbName = GetDatabaseId(a_sParam3);
					intent.putExtra("databaseid", dbName);
					break;

				case 14: // SYNC_FIRSTSYNC_END_STATUS
					syncState = 6;
					break;

				case 15: // SYNC_SLOWSYNC_END_MAP
					syncState = 7;
					// Besides broadcasting syncstate 7, this state updates the stored suspend
					// state with the value 2.
					PhoneBackupPrefDatabase.FlagStateManager.updateSyncSuspendState(2);
					break;

				case 17: // SYNC_SEND_END_SESSION
					syncState = 14;
					break;

				case 18: // SYNC_BROADCAST_RESULT
					syncState = 17;
					break;

				// Unused SYNCML states
				case 0: // SYNC_OPEN_DATABASE
					break;
				case 19: // SYNC_CGEN_DATA
					break;
				case 20: // SYNC_INFO_NB_SERVER_UPDATE
					break;
				case 21: // SYNC_FAILED
					break;
				case 22: // SYNC_CLIENT_ADD_ITEM
					break;
				case 23: // SYNC_CLIENT_REP_ITEM
					break;
				case 24: // SYNC_CLIENT_DEL_ITEM
					break;
				case 25: // SYNC_CLEAR_ITEM_LIST
					break;
			}

			// Unmapped states fall through with -1 and produce no ACTION_SYNC_STATE broadcast.
			if (syncState != -1)
			{
				intent.putExtra("syncstate", syncState);
				mContext.sendBroadcast(intent);
			}
			return;
		}
	}
}
