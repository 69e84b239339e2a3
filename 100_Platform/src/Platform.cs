/*
 * Static helpers that hold the server addresses and the stored user ID, report whether the phone
 * has a network and of what kind, sort address strings by their scheme prefix, and build web
 * clients preloaded with headers describing the device, carrier, app version and session. Settings
 * come from PropertiesManager, so setURLs, MiroViaID and the carrier lookup yield values only once
 * PropertiesManager.Instance exists; before that GetProperty returns null. The network type lives
 * in one shared static field written by both IsWifi and a background worker, and reads of it give
 * Unknown while that worker runs.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Reflection;

using System.Net;
using Logger.Log;
using System.ComponentModel;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Devices;

namespace Platform
{
	/// <summary>
	/// Where the platform stores data like the Radio Url
	/// </summary>
    public class Platform
    {
		/// <summary>
		/// GetUriType matches these scheme prefixes ignoring case, and GetValueFromURI strips one
		/// of them by its length.
		/// </summary>
		public const string HTTPPrefix = "http://";
		public const string FILEPrefix = "file://";
		public const string SETTINGPrefix = "settings://";
		public const string FMTUNERPrefix = "fm://";


		public static string RadioServerUrl
		{
			get;
			set;
		}

		public static string ContentServerUrl
		{
			get;
			set;
		}

		public static string PersonalServerUrl
		{
			get;
			set;
		}

		// retrieve and initialize the production personalization URL to be hit
	    public static void setURLs() {
			// Each lookup yields the stored setting or, failing that, the resource value. A key
			// found in neither gives an empty string, and a value that is not a string gives null
			// through the as cast.
			PersonalServerUrl = PropertiesManager.GetProperty("PersonalRadioUrl") as string;
		    ContentServerUrl = PropertiesManager.GetProperty("content_server_url") as string;
		    RadioServerUrl = PropertiesManager.GetProperty("radio_server_url") as string;
		}

		public static PhoneApplicationFrame RootFrame { get; set; }

		/// <summary>
		/// Reads and writes the persisted MSPOTID setting. The getter turns the empty string that
		/// PropertiesManager returns for a missing key into null.
		/// </summary>
		public static string MiroViaID
		{
			get
			{
				string id = PropertiesManager.GetProperty("MSPOTID") as string;
				if (id != null && id.Length > 0 ) {
					return id;
                }
				return null;
			}
			set
			{
				string key = PropertiesManager.GetProperty("MSPOTID") as string;
                // Writing the value already stored is skipped, so an unchanged ID causes no
                // settings write. A null value is ignored, so the ID cannot be cleared through
                // this setter.
                if (key != null && key.CompareTo(value) == 0)
                {
                    return;    
                }

				if (value != null)
					PropertiesManager.SetProperty("MSPOTID", value);
			}
		}

		//Version
		public static string Version
		{ 
			get
			{
				Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
				string[] AssemblyFullname = assem.FullName.Split(new string[] { "," }, StringSplitOptions.None);
				AssemblyFullname = AssemblyFullname[1].Split(new string[] { "=" }, StringSplitOptions.None);
				Version VersionNumber = new Version(AssemblyFullname[1]);
				 
				if (VersionNumber != null)
				{
					return VersionNumber.ToString();
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Sent as the X_UP_SUBNO header only when running in the emulator.
		/// </summary>
		static private string subno = "DemoSubscriberSim";
		/// <summary>
		/// Read once when the type initialises. If PropertiesManager had no instance yet, this is
		/// null, and getWebClient retries the lookup for as long as it stays empty.
		/// </summary>
		static private string carrier_name = PropertiesManager.GetProperty("carrier_name") as string;
		
		/// <summary>
		/// Ticks taken when the class is first used, so every client built during one run carries
		/// the same X_MIROVIA_SESSION value.
		/// </summary>
		static private string sessionId = DateTime.Now.Ticks.ToString();

		//Returns true when the phone is tethered via USB cable back to a PC or a vehicle interface
		public static bool IsTethered()
		{
			return (NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
		}

		/// <summary>
		/// When set, IsWifi signals its verdict by vibration: 500 ms for WiFi, 3000 ms for Ethernet
		/// and 50 ms for anything else.
		/// </summary>
		public static bool bDebugVibrate_WifiMorseCode= false;  //provides vibration indicators for the network state on the Phone

		public static bool IsWifi { get {

				Microsoft.Devices.VibrateController vib = Microsoft.Devices.VibrateController.Default;

				if (Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator) {
					Logger.Log.Logger.Log("IsWifi: True.  (Microsoft.Devices.DeviceType.Emulator)");
					return true;  //For the emulator we will always return true for Wifi
				}

				// Stores the fresh reading in the shared field. Reading it back returns Unknown
				// whenever the background worker is running, and that also leads into the wait
				// below.
				CurrentNetworkType = NetworkInterface.NetworkInterfaceType;

				//if the NetworkType return NetworkInterfaceType.Unknown, then give it some time... sleep for 5 seconds
				if (CurrentNetworkType == NetworkInterfaceType.Unknown) {
					Logger.Log.Logger.Log("IsWifi: zzzz(5000).   (NetworkInterfaceType.Unknown)");
					// Blocks the calling thread for five seconds, then reads once more. If the
					// type is still unknown, it falls through to the cellular branch and the
					// property returns false.
					System.Threading.Thread.Sleep(5000);
					CurrentNetworkType = NetworkInterface.NetworkInterfaceType;
				}


				if (CurrentNetworkType == NetworkInterfaceType.Wireless80211) {
					Logger.Log.Logger.Log("IsWifi: True.   (Wireless80211)");
					if (bDebugVibrate_WifiMorseCode)
					{
                        vib.Start(TimeSpan.FromMilliseconds(500));  //wifi
					}
					return true;
				}

			
				else if (CurrentNetworkType == NetworkInterfaceType.Ethernet) {
					// A tethered Ethernet link is reported as WiFi, so callers treat it as a
					// non-cellular connection.
					Logger.Log.Logger.Log("IsWifi: True.   (Ethernet/PC Tethered via USB)");
					if ( bDebugVibrate_WifiMorseCode)
					{
						 vib.Start( TimeSpan.FromMilliseconds(3000));  //tethered
					}
					return true;
					
                } else {
					// Every other type, including None and a still-unknown type, reaches this
					// branch and is logged as cellular.
					Logger.Log.Logger.Log("IsWifi: False.  (Cellular Data)");
					if ( bDebugVibrate_WifiMorseCode)
					{
						vib.Start(TimeSpan.FromMilliseconds(50));  //cellular
					}
                }

				return false;
			} 
		}


		public static bool IsConnected
		{
			get
			{
				try
				{
                    // Any exception from the availability check is logged and reported as not
                    // connected, so callers only ever see true or false.
                    return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                }
				catch (Exception e)
				{
                    Logger.Log.Logger.LogException(e);
                    return false;
				}
			}
		}

		/// <summary>
		/// Returns null when no network is available, so callers must check for that. Otherwise the
		/// client carries identifying headers, and the ID header is added only when a non-empty ID
		/// is stored.
		/// </summary>
		public static MiroviaWebClient getWebClient()
		{
			if (!IsConnected)
			{
				Logger.Log.Logger.Log("[Network]Network is Unavailable, unable to create webclient!");
				return null;
			}
            
			MiroviaWebClient client = new MiroviaWebClient();
			if (client == null)
			{
				Logger.Log.Logger.Log("[Network]Failure creating webclient!");
				return null;
			}
			
			string MSPOTID = MiroViaID;
			if (!string.IsNullOrEmpty(MSPOTID))
			{
				Logger.Log.Logger.Log("Mirovia ID is " + MSPOTID);
				client.Headers["X_MIROVIA_ID"] = MSPOTID;
			}

			// A missing manufacturer leaves the OS header as just the platform text, and a missing
			// model name is sent as "SIM".
			string manufacturer = Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceManufacturer") as string;
			string model = Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceName") as string;
			client.Headers["X_MIROVIA_LANGUAGE"] = CultureInfo.CurrentCulture.Name;
			client.Headers["X_MIROVIA_OS_VER"] = "Windows Phone 7 " + (!string.IsNullOrEmpty(manufacturer) ? manufacturer : string.Empty) ;
			client.Headers["X_MIROVIA_VER"] = Version;
			client.Headers["X_MIROVIA_MODEL"] = !string.IsNullOrEmpty(model) ? model : "SIM";
			if (string.IsNullOrEmpty(carrier_name))
			{
				carrier_name = PropertiesManager.GetProperty("carrier_name") as string;
			}
			client.Headers["X_MIROVIA_CARRIER"] = carrier_name;

			byte[] hardwareid = null;
			object data;
			// DeviceUniqueId is read only when present. Without it, the hardware ID header is sent
			// as an empty string.
			if (Microsoft.Phone.Info.DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out data))
			{
				hardwareid = (byte[])data;
			}

			client.Headers["X_MIROVIA_SESSION"] = sessionId;
            string hid = string.Empty;
            if (hardwareid != null)
            {
                // Each byte becomes two uppercase hex digits, e.g. bytes 0x0A and 0xFF give
                // "0AFF".
                foreach( byte b in hardwareid )
                {
                    hid += b.ToString("X2");
                }
            }
			client.Headers["X_MIROVIA_HARDWARE_ID"] = hid.Trim();

			if (isSimulator)
			{
				client.Headers["X_UP_SUBNO"] = subno;
			}
			return client;
		}

		/// <summary>
		/// Calls to this method are removed from builds without the DEBUG symbol. Only headers
		/// whose value is non-null are logged.
		/// </summary>
		[Conditional("DEBUG")]
		public static void printHeaders(WebClient wc)
		{
			if (wc.ResponseHeaders == null) return;

			for (int i=0; i < wc.ResponseHeaders.Count; i++)
			{
				string key = wc.ResponseHeaders.AllKeys[i];
				string value = wc.ResponseHeaders[key];
				if (value != null)
				{
					Logger.Log.Logger.Log("Header [" + key + "]=" + value);
				}
			}		    
		}

		/// <summary>
		/// Calls are removed from non-DEBUG builds. When present, it attaches the two logging
		/// handlers below to the client's progress and read-completion events.
		/// </summary>
		[Conditional( "DEBUG" )] 
		private static void registerNetworkDebuggingHandlers(MiroviaWebClient wc)
		{
			wc.DownloadProgressChanged  += new DownloadProgressChangedEventHandler(downloadChanged);
			wc.OpenReadCompleted += new OpenReadCompletedEventHandler(openStreamCompleted);
		}

		public static void downloadChanged(Object o, DownloadProgressChangedEventArgs args)
		{
			Logger.Log.Logger.Log(o + " Dlchanged " + args.BytesReceived + " " + args.ProgressPercentage + "%");
		}

		public static void openStreamCompleted(Object o, OpenReadCompletedEventArgs args)
		{
			Logger.Log.Logger.Log(o + " OpenStreamCompleted");		
		}

		public enum UriType
		{
			NONE,
			HTTP,
			FILE,
			SETTINGS,
			FMTUNER
		}

		public static UriType GetUriType(string uri)
		{
			if (uri == null || uri.Equals(string.Empty))
				return UriType.NONE;

			if (uri.StartsWith(HTTPPrefix, StringComparison.CurrentCultureIgnoreCase))
			{
				return UriType.HTTP;
			} 
			else if (uri.StartsWith(FILEPrefix, StringComparison.CurrentCultureIgnoreCase))
			{
				return UriType.FILE;
			} 
			else if (uri.StartsWith(SETTINGPrefix, StringComparison.CurrentCultureIgnoreCase))
			{
				return UriType.SETTINGS;
			} 
			else if (uri.StartsWith(FMTUNERPrefix, StringComparison.CurrentCultureIgnoreCase))
			{
				return UriType.FMTUNER;
			}
			else
			{
				return UriType.NONE;
			}
		}

		public static UriType GetUriType(Uri newUri)
		{
			if (newUri != null)
			{
				// Compares the Uri's string form, and a null Uri gives NONE just as an empty
				// string does.
				return GetUriType(newUri.ToString());
			} 
			else 
			{
				return UriType.NONE;
			}
		}

		/// <summary>
		/// Gets the value part from the URI
		/// </summary>
		/// <param name="uri">The URI.</param>
		/// <param name="prefix">The URI prefix.</param>
		public static string GetValueFromURI(string uri, string prefix)
		{
			if (uri != null && prefix != null)
			{
				int prefLen = prefix.Length;

				string value = null;
				// Only if we have a valid string with the prefix
				if (uri.Length > prefLen) {
					value = uri.Substring(prefLen);

					return value;
				} 
				else 
				{
					return value;
				}
			} 
			else 
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the stored value cast to TValue, or defaultValue when the key is absent. A
		/// stored value of another type makes the cast throw InvalidCastException, and a null state
		/// throws on ContainsKey.
		/// </summary>
		public static TValue TryGetValue<TValue>(
		  System.Collections.Generic.IDictionary<string, object> state,
		  string key, TValue defaultValue)
		{
			if (state.ContainsKey(key))
			{
				return (TValue)state[key];
			}
			return defaultValue;
		}

		private static BackgroundWorker NetworkTypeWorker
		{
			get
			{
				// Created on first access with both handlers attached once, so repeated access
				// never adds duplicate handlers.
				if (_NetworkTypeWorker == null)
				{
					_NetworkTypeWorker = new BackgroundWorker();
					_NetworkTypeWorker.DoWork += Worker_DoWork;
					_NetworkTypeWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
				}

				return _NetworkTypeWorker;
			}
		}

		private static BackgroundWorker _NetworkTypeWorker = null;

		public static void UpdateNetworkTypeAsync()
		{
			// RunWorkerAsync throws if the worker is already running, so a refresh requested while
			// one is in progress is dropped.
			if (!NetworkTypeWorker.IsBusy)
			{
				NetworkTypeWorker.RunWorkerAsync();
			}
		}

		private static void Worker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on a background thread, so the network-type query does not block the caller.
			CurrentNetworkType = NetworkInterface.NetworkInterfaceType;
		}

		private static void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Gets or sets the CurrentNetworkType
		/// </summary>
		public static NetworkInterfaceType CurrentNetworkType
		{
			// Callers such as IsWifi see Unknown until the refresh completes, even when the field
			// already holds a known type.
			get
			{
				// if we are busy return the unknown value.
				if (NetworkTypeWorker.IsBusy) {
					return NetworkInterfaceType.Unknown;
				}
				return _CurrentNetworkType;
			}
			set
			{
				_CurrentNetworkType = value;
			}
		}

		private static NetworkInterfaceType _CurrentNetworkType = NetworkInterfaceType.Unknown;

		public static bool isSimulator
		{
			get
			{
                // True only in the emulator; a real device or any other device type gives false.
                switch (Microsoft.Devices.Environment.DeviceType)
                {
                    case DeviceType.Device:
                        return false;

                    case DeviceType.Emulator:
                        return true;

                    default:
                        return false;
                }
			}
		}
    }
}
