/*
 * Stores cache entries in the application's isolated-storage settings, with each value kept as a
 * byte array under its key. Reads and writes change the in-memory settings directly under a lock
 * on the settings object. Persisting and asynchronous reads run on one background thread that the
 * constructor starts. On each pass that thread first runs queued background operations one at a
 * time in FIFO order. Once none are left and a save has been requested, it saves once and reports
 * the result to every callback collected since the previous save. Callers that pass a notification
 * get null back and receive their result later on that thread.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Phone.Net.NetworkInformation;
using System.Threading;

using org.luaj.vm;
using com.prirovel.client.luaj;

namespace com.prirovel.client.sys.cache {
	public class FileCache : Cache {
		
		public delegate void CacheBackgroundOpDelegate();
		public delegate void CacheSaveCompletedDelegate();
		
		private static bool DEBUG = false;
    	private const string DIRNAME = "csicache";
    	/// <summary>
    	/// Pause in milliseconds before each save. A new queued operation or save request signals
    	/// hasWorkEvent and ends the pause early.
    	/// </summary>
    	private const int DELAY_BEFORE_SAVING = 200; // ms
    	
    	private Thread thread;
    	/// <summary>
    	/// Set whenever work is queued. Run resets it at the top of each pass under the same lock
    	/// that guards the queues, so a request made after the reset leaves it signalled and the
    	/// later wait does not miss it.
    	/// </summary>
    	private ManualResetEvent hasWorkEvent;
    	/// <summary>
    	/// Raised by queueDelayedSave and consumed by Run, so several requests made before the
    	/// thread gets to them produce a single save.
    	/// </summary>
    	private bool needssave;
    	private List<CacheBackgroundOpDelegate> backgroundops;
    	/// <summary>
    	/// Callbacks waiting for the next save. Each one is called exactly once, with either
    	/// onCachePersist or onCacheError.
    	/// </summary>
    	private List<CacheNotification> onsavecallbacks;
    	
    	private static void DBG_OUT (string level, string op, object msg, object e) {
    	}

		private static string toFilename(string key) {
			return DIRNAME + "/" + key;
		}
		
		/// <summary>
		/// Starts the scheduler thread immediately. It is a background thread, so it does not keep
		/// the process alive.
		/// </summary>
		public FileCache() {
			hasWorkEvent = new ManualResetEvent(false);
			needssave = false;
			backgroundops = new List<CacheBackgroundOpDelegate>();
			onsavecallbacks = new List<CacheNotification>();
			thread = new Thread( Run );
			thread.Name = "Schedule";
			thread.IsBackground = true;
			thread.Start();
		}
		
		// --embedded scheduler-----------------------
		// provide a background thread to handle saving and other long tasks
		// the scheduler it has 2 duties: perform user cache operations that need to happen on  a
		// background thread, and persist the state of the application cache.
		private IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;
		/// <summary>
		/// Never returns. A pass that runs a background operation restarts the loop at once, so
		/// every queued operation runs before any pending save is handled.
		/// </summary>
		public void Run() {
			while (true) {
				
				CacheBackgroundOpDelegate backgroundop = null;
				lock (this) {
					// The reset happens before the queue is checked and inside the lock. Any
					// enqueue after this point sets the event again, so the wait at the end of
					// this pass returns instead of sleeping.
					hasWorkEvent.Reset();
					if (backgroundops.Count>0) {
						backgroundop = backgroundops[0];
						backgroundops.RemoveAt(0);
					}
				}
				if (backgroundop != null) {
					if (DEBUG) DBG_OUT("DEBUG", "run", "found background event", backgroundop);
					try {
						backgroundop();
						// Restarts the loop whether the operation succeeds or throws. An exception
						// from one operation is swallowed, so the thread and the remaining queue
						// keep going.
						continue;
					} catch (Exception e) {
						if (DEBUG) DBG_OUT("ERROR", "run", "background op", e);
						continue;
					}
				}
				
				
				CacheNotification[] callbacks = null;
				lock (this) {
					// The flag is cleared and the callbacks are snapshotted under the lock.
					// Requests that arrive while the save is running start a fresh round with
					// their own save.
					if (needssave) {
						needssave = false;
						callbacks = new CacheNotification[onsavecallbacks.Count];
						onsavecallbacks.CopyTo(callbacks);
						onsavecallbacks.Clear();
					}
				}
				if (callbacks != null) {
					if (DEBUG) DBG_OUT("DEBUG", "run", "found onsave callbacks", callbacks.Length);
					hasWorkEvent.WaitOne(DELAY_BEFORE_SAVING);
					String error = null;
					try {
						if (DEBUG) DBG_OUT("DEBUG", "run", "saving user settings", "-");
						// Locks the same object that put, clear and the readers lock, so the
						// settings do not change in the middle of Save.
						lock (userSettings) {
							userSettings.Save();
						}
					} catch (Exception e) {
						error = e.ToString();
						if (DEBUG) DBG_OUT("ERROR", "run", "save error", e);
					}
					// Every callback from the snapshot is told the same outcome. An exception
					// thrown by one callback does not stop the others from being called.
					foreach (CacheNotification cb in callbacks) {
						try {
							if (error!=null) cb.onCacheError(error);
							else cb.onCachePersist();
						} catch (Exception e) {
							if (DEBUG) DBG_OUT("ERROR", "run", "onsave error", e);
						}
					}
					
				} else {
					if (DEBUG) DBG_OUT("DEBUG", "run", "nothign to do, waiting", "-");
					// Sleeps until queueBackgroundOp or queueDelayedSave sets the event.
					hasWorkEvent.WaitOne();
				}
			}	
		}
		
		private void queueBackgroundOp( CacheBackgroundOpDelegate backgroundop ) {
			if(DEBUG) DBG_OUT("DEBUG", "queue", "background-op", backgroundop);
			lock (this) {
				backgroundops.Add(backgroundop);
				hasWorkEvent.Set();
			}
		}
		
		/// <summary>
		/// A null callback still requests a save; it just adds nothing to the callback list.
		/// </summary>
		private void queueDelayedSave( CacheNotification onsavecallback ) {
			if(DEBUG) DBG_OUT("DEBUG", "queue", "onsavecallback", onsavecallback);
			lock (this) {
				if (onsavecallback != null)
					onsavecallbacks.Add( onsavecallback );
				needssave = true;
				hasWorkEvent.Set();
			}
		}
		
		// --interface--------------------------------

		public string[] keys(CacheNotification notification) {
			CacheBackgroundOpDelegate backgroundop = null;
			if(DEBUG) DBG_OUT("INFO","keys","listing keys",null);
			if (notification!=null) {
				if(DEBUG) DBG_OUT("INFO","keys","async-queueing","-");
				if (backgroundop==null)
					backgroundop = ()=>{
						if(DEBUG) DBG_OUT("INFO","keys","async-getting","-");
						string[] keys = syncKeys();
						notification.onCacheKeys(keys);
					};
				queueBackgroundOp( backgroundop );
				// With a notification, the key list is delivered later through onCacheKeys on the
				// scheduler thread, and the caller gets null here.
				return null;
			} else {
				if(DEBUG) DBG_OUT("INFO","keys","sync-getting","-");
				return syncKeys();
			}
		}
		
		private string[] syncKeys() {
			string[] keys;
			lock (userSettings) {
				// The array is sized and filled under one lock, so the count and the copied keys
				// agree.
				keys = new string[userSettings.Count];
				userSettings.Keys.CopyTo(keys,0);
			}
			return keys;
		}
		
		public ByteSegment getValu(string key, CacheNotification notification) {
			CacheBackgroundOpDelegate backgroundop = null;
			if (notification!=null) {
				if(DEBUG) DBG_OUT("INFO","get","async-queueing",key);
				if (backgroundop==null)
					backgroundop = ()=>{
						if(DEBUG) DBG_OUT("INFO","get","async-getting",key);
						ByteSegment result = syncGetValue( key );
						notification.onCacheGet( key, result );
					};
				queueBackgroundOp( backgroundop );
				// The value, or null when the key is missing, arrives through onCacheGet on the
				// scheduler thread.
				return null;
			} else {
				if(DEBUG) DBG_OUT("INFO","get","sync-getting",key);
				return syncGetValue( key );
			}
		}
		
		/// <summary>
		/// Returns null for a missing key and also for a stored value that is not a byte array;
		/// otherwise it wraps the array in a ByteSegment.
		/// </summary>
		private ByteSegment syncGetValue(string key) {
			Object v = null;
			lock (userSettings) {
				if (userSettings.Contains(key))
					v = userSettings[key];
			}
			byte[] b = v as byte[];
			if (b==null)
				return null;
			else
				return new ByteSegment( b );
		}

		/// <summary>
		/// A null value removes the key. For example, put("a", null, null) when "a" is absent
		/// changes nothing and queues no save. With a notification, a save is still queued so that
		/// the callback gets answered.
		/// </summary>
		public void put(string key, ByteSegment val, CacheNotification notification){
			if(DEBUG) DBG_OUT("INFO","put","putting",key);
			bool delaysave = true;
			lock (userSettings) {
				if (val==null) {
					if (userSettings.Contains(key))
						userSettings.Remove(key);
					else
						delaysave = false;
				} else {
					userSettings[key] = val.asByteArray();
				}
			}
			if (notification !=null || delaysave)
				queueDelayedSave(notification);
		}

		public void clear(CacheNotification notification) {
			if(DEBUG) DBG_OUT("INFO","clear","clearing",null);
			lock (userSettings) {
				userSettings.Clear();
			}
			queueDelayedSave(notification);
		}

		/// <summary>
		/// Returns 1 when the key is present, and -1 when it is absent or the lookup throws.
		/// MemCache reports 0 for a present key instead.
		/// </summary>
		public int status( string key ) {
			int retValue = -1;
			try {
				lock (userSettings) {
					if (userSettings.Contains(key))
						retValue = 1;
				}	
			} catch (Exception e) {
				DBG_OUT("WARN","status", e, key);
			}
			return retValue;
		}

		public int avail() {
			try {
				IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
				// Converts the free space to KB by integer division, so the result is truncated.
				// For example, 5,000,000 bytes gives 4882.
				return (int) ( store.AvailableFreeSpace / 1024 );
			} 
			catch (System.Security.SecurityException e) {
				throw new System.IO.IOException("permission denied",e);
			}
			catch (System.Exception e) {
				throw new System.IO.IOException("not implemented",e);
			}
		}

		/// <summary>
		/// Gives the byte length of the stored array, and 0 when the key is missing or isolated
		/// storage throws.
		/// </summary>
		public long filesize(string key) {
			try {
				byte[] b;
				if (userSettings.TryGetValue(key, out b))
					return b.Length;
				else
					return 0;
			} catch (IsolatedStorageException) {
				return 0;
			}
		}
		
	}
}
