/*
 * Implements Device for a Windows Phone app. It reads app, hardware, memory and network details
 * from platform APIs, opens browser and marketplace tasks, vibrates, and turns network-address
 * changes into network events on the WinmoEvent it was given. Battery, signal, mode and keyboard
 * queries return fixed answers. The network methods share static state: getActiveInterface stores
 * the matched interface in activeInterface, and getNetClass, getNetLevel and networks read that
 * field after calling it, so the last lookup decides what they see. Several protected identifiers
 * come from the device unique id; the rest go through comint and are null while it is null.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using System.Windows.Resources;
using System.Xml;
using System.Linq;
using Microsoft.Devices;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using System.Runtime.InteropServices;

using org.luaj.vm;
using org.luaj.platform;
using com.prirovel.client.sys.evnt;


namespace com.prirovel.client.sys.device
{
	public class SimpleDevice : Device
	{
		/// <summary>
		/// Receives a network event whenever the platform reports an address change.
		/// </summary>
		private WinmoEvent evnt;
		private ISample comint;
		/// <summary>
		/// Reset to "unknown" on every interface lookup.
		/// </summary>
		public static string networkLevel;
		
		/// <summary>
		/// Subscribes to the framework's address-change event, so every change reaches
		/// evnt.postNetworkEvent through OnNetworkChange.
		/// </summary>
		public SimpleDevice(WinmoEvent evnt) {
			this.evnt = evnt;
			System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged +=
                new System.Net.NetworkInformation.NetworkAddressChangedEventHandler(OnNetworkChange);
			
			loadHybridDll();
		}
		
        /// <summary>
        /// Battery and signal are reported as -1, and airplane and silent modes as false, whatever
        /// the device state.
        /// </summary>
        public virtual int BatteryLevel { 
            get { return -1; }
        }

        public virtual int SignalStrength { 
            get { return -1; }
        }

        public virtual bool AirplaneModeOn { 
            get { return false; }
        }

        public virtual bool SilentModeOn { 
            get { return false; }
        }

        public virtual String AppName { 
            get { 
		        String name = CSharpPlatform.entry.FullName;
        		int index = name.IndexOf(',');
        		if (index != -1 ) {
	        		return name.Substring(0, index);
		        }
				return null;
			}
		}
		
		public virtual String AppVersion { 
			get {
				String version = CSharpPlatform.entry.FullName;
				version = version.Split(',')[1];
				version = version.Split('=')[1];
				object[] attributes = CSharpPlatform.entry.GetCustomAttributes(typeof(winphone_csi_lib.ChangelistAttribute), false);
    			foreach (winphone_csi_lib.ChangelistAttribute cl in attributes) {
					version = version + "." + cl.ChangeList;
		   	 	}
				return version;
			}
		}
		
		public virtual String Firmware { 
			get {
				String firmware = null;
				firmware = DeviceStatus.DeviceFirmwareVersion;
				return firmware;
			}
		}

        /// <summary>
        /// Returns the device name whenever it is set. The manufacturer is used only when the name
        /// is null.
        /// </summary>
        public virtual String Hardware { 
			get {
				String manufacturer = null, name = null;
				manufacturer = DeviceStatus.DeviceManufacturer;
				name = DeviceStatus.DeviceName;
				if (manufacturer == null && name == null) return null;
				if (manufacturer == null) return name;
				if (name == null) return manufacturer;
				return name;
			}
		}

        public virtual String Manufacturer { 
			get {
				String manufacturer = null;
				manufacturer = DeviceStatus.DeviceManufacturer;
				return manufacturer;
			}
		}

        /// <summary>
        /// Reads the app manifest from the app package through XmlXapResolver and returns the
        /// ProductID attribute of the first App element. If no App element is found, it throws
        /// FormatException.
        /// </summary>
        public virtual String AppId { 
			get {
				String productId = null;
				String fn = "WMAppManifest.xml";
				String node = "App";
            	XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = new XmlXapResolver();
                using (XmlReader r = XmlReader.Create(fn, settings))
                {
                    r.ReadToDescendant(node);
                    if (!r.IsStartElement()) throw new FormatException(fn + " is missing" + node);
  
	                productId = r.GetAttribute("ProductID");
                }
				return productId;
			}
		}
		
		//
		// Device Interface
		//
           
		public virtual int isBatteryCharging() {
			return -1;
		}
		
		/// <summary>
		/// The options are not read, and the method returns true once the task is shown. new Uri
		/// throws UriFormatException for a malformed or relative url.
		/// </summary>
		public virtual bool openBrowser( string url, NetOptions options ) {
			WebBrowserTask wbt = new WebBrowserTask();
			wbt.Uri = new Uri(url);
			wbt.Show();
			return true;
		}
		
		public virtual String showKeyboard( bool show ) {
			return "not implemented";
		}
		
		/// <summary>
		/// Sets outPrompted[0] to true whenever the array has room; level is not read. The unique
		/// id is Base64-encoded and its last character dropped. For a 20-byte id, the 28-character
		/// text ends in one '=' pad, so the result has 27 characters. Field 5 returns the first 15
		/// of those characters, and 6 and 12 return all of them. Fields 0, 1 and 4 go through
		/// comint; 2, 3 and 8 return fixed strings; any other field gives null.
		/// </summary>
		public String getProtectedData( int field, int level, bool[] outPrompted ){
			if (outPrompted != null && outPrompted.Length > 0) {
				outPrompted[0] = true;
			}
			String rawId = null;
			Object idObj = null;
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out idObj)) {
                rawId = Convert.ToBase64String((byte[])idObj);
            }
            if (rawId != null) {
            	rawId = rawId.Remove(rawId.Length - 1);
            }
            switch ( field ) {
            	case 0: return getMDN();
            	case 1: return getNAI();
            	case 2: return "winphone-esn";
            	case 3: return "winphone-meid";
            	case 4: return getIMSI();
            	case 5:	return rawId == null ? null : rawId.Substring(0,15);
            	case 6: return rawId;
            	case 12: return rawId;
            	//Extended Properties
            	case 8: return "winphone-enable-wifi";
            	default: return null;
            }
		}
		
		/// <summary>
		/// Grants every requested permission: the result has one true per entry. prompted and level
		/// are not read.
		/// </summary>
		public bool[] getProtectedData(int[] permissions, bool[] prompted, int level) {
    		int pSize = permissions.Length;
			bool[] authorizations = new bool[pSize];
			for (int i=0; i < pSize; i++) {
				authorizations[i] = true;
			}
			return authorizations;
		}
				
		private void OnNetworkChange(object sender, EventArgs e) {
            evnt.postNetworkEvent();
		}
		
		
		/// <summary>
		/// Result of the most recent getActiveInterface call, shared by every static network
		/// method.
		/// </summary>
		public static NetworkInterfaceInfo activeInterface = null;
		
		/// <summary>
		/// Walks the interface list, checking Current before each MoveNext, and stops at the first
		/// interface of the requested type. If none matches, activeInterface stays null.
		/// </summary>
		public static void getActiveInterface(NetworkInterfaceType currentNetworkType)
        {
			        
            activeInterface = null;
            networkLevel = "unknown";

            NetworkInterfaceList interfaceList = new NetworkInterfaceList();

            do
            {
                if ( interfaceList.Current.InterfaceType == currentNetworkType ) {
                    activeInterface = interfaceList.Current;
                    return;
                }
            } while (interfaceList.MoveNext());
        }

        /// <summary>
        /// Maps the interface type to an index into NetworkInfo.networkClasses: GSM 0, CDMA 1,
        /// Wi-Fi 2, Ethernet 4. Any other type, or no matching interface, gives -1.
        /// </summary>
        public static int getNetClass(NetworkInterfaceType currentNetworkType)
        {
            getActiveInterface(currentNetworkType);

            if (activeInterface == null)
            {
                return -1;
            }

            int network_type = -1;
            if (activeInterface.InterfaceType == NetworkInterfaceType.MobileBroadbandGsm)
            {
                network_type = 0;
            }
            else if (activeInterface.InterfaceType == NetworkInterfaceType.MobileBroadbandCdma)
            {
                network_type = 1;
            }
            else if (activeInterface.InterfaceType == NetworkInterfaceType.Wireless80211)
            {
                network_type = 2;
            }
            else if (activeInterface.InterfaceType == NetworkInterfaceType.Ethernet)
            {
                network_type = 4;
            }

            return network_type;
        }

        /// <summary>
        /// Maps the subtype to a level: 1xRTT and GPRS give 0, EDGE and EVDO give 1, EVDV gives 2,
        /// HSPA gives 5. 3G gives 2 on GSM and 1 on CDMA. Anything else, or no matching interface,
        /// gives -1.
        /// </summary>
        public static int getNetLevel(NetworkInterfaceType currentNetworkType)
        {

            getActiveInterface(currentNetworkType);

            if (activeInterface==null)
            {
                return -1;
            }

            int network_type = -1;

                if (activeInterface.InterfaceSubtype == NetworkInterfaceSubType.Cellular_1XRTT)
                {
                    network_type = 0;
                }
                else if (activeInterface.InterfaceSubtype == NetworkInterfaceSubType.Cellular_3G)
                {
                    if (activeInterface.InterfaceType == NetworkInterfaceType.MobileBroadbandGsm)
                    {
                        network_type = 2;
                    }
                    else if (activeInterface.InterfaceType == NetworkInterfaceType.MobileBroadbandCdma)
                    {
                        network_type = 1;
                    }
                }
                else if (activeInterface.InterfaceSubtype == NetworkInterfaceSubType.Cellular_EDGE)
                {
                    network_type = 1;
                }
                else if (activeInterface.InterfaceSubtype == NetworkInterfaceSubType.Cellular_EVDO)
                {
                    network_type = 1;
                }
                else if (activeInterface.InterfaceSubtype == NetworkInterfaceSubType.Cellular_EVDV)
                {
                    network_type = 2;
                }
                else if (activeInterface.InterfaceSubtype == NetworkInterfaceSubType.Cellular_GPRS)
                {
                    network_type = 0;
                }
                else if (activeInterface.InterfaceSubtype == NetworkInterfaceSubType.Cellular_HSPA)
                {
                    network_type = 5;
                }

            return network_type;
        }

	    public static String getNetClassName()
	    {
	        NetworkInterfaceType networkType = NetworkInterface.NetworkInterfaceType;
	        int network_type = getNetClass(networkType);
	
	        if (network_type >= 0)
	        {
                networkType = NetworkInterface.NetworkInterfaceType;
                return NetworkInfo.networkClasses[network_type];
	        }
	
	        return "unknown";
	    }



	    /// <summary>
	    /// Chooses the CDMA or GSM level table from the current interface type. For example, GSM
	    /// with HSPA gives level 5, which returns gsmLevels[5]. Other types, and negative levels,
	    /// give "unknown".
	    /// </summary>
	    public static String getNetLevelName()
	    {
        	NetworkInterfaceType networkType = NetworkInterface.NetworkInterfaceType;
	        int network_level = getNetLevel(networkType);
	
	        if (network_level >= 0)
	        {
                networkType = NetworkInterface.NetworkInterfaceType;

                if (networkType == NetworkInterfaceType.MobileBroadbandCdma)
                {
                	return NetworkInfo.cdmaLevels[network_level];
                }
                 if (networkType == NetworkInterfaceType.MobileBroadbandGsm)
                {
                	return NetworkInfo.gsmLevels[network_level];
                }
	        }
	
	        return "unknown";
	    }

        /// <summary>
        /// Always returns a single entry marked active. getNetLevel runs the last lookup, so the
        /// roaming check uses the interface it found; isRoaming is set only when that interface
        /// matches the current type.
        /// </summary>
        public virtual NetworkInfo[] networks() {
            long t0 = DateTime.Now.Ticks;
            NetworkInterfaceType networkType = NetworkInterface.NetworkInterfaceType;
            NetworkInfo info = null;
            NetworkInfo [] ret = new NetworkInfo[1];
            info = new NetworkInfo();
            info.active = true;
            info.netClass = getNetClass(networkType);
        	info.netLevel = getNetLevel(networkType);
        	if ((activeInterface != null) && (activeInterface.InterfaceType == networkType)) {
        		info.isRoaming = (activeInterface.Characteristics == NetworkCharacteristics.Roaming); 
        	}
        	ret[0] = info;
            long t1 = DateTime.Now.Ticks;
            TimeSpan diff = new TimeSpan( t1 - t0 );
            return ret;
		}
		
		public virtual void vibrate(int duration) {
			VibrateController vc = VibrateController.Default;
        	// The duration is taken in milliseconds.
        	vc.Start(TimeSpan.FromMilliseconds(duration));
		}

	    /// <summary>
	    /// Drive 11 maps to the current directory, and every other value gives null.
	    /// </summary>
	    public virtual String getPath(int drive) {
	    	switch (drive) {
	    		case 11:
	    			return ".";
	    		case 10:
	    			return null;
	    		default: return null;
	    	}
		}
		
		/// <summary>
		/// A non-empty url must parse as a GUID. Any failure, including one from building or
		/// showing the task, is rethrown as LuaErrorException with the same message. When doUpgrade
		/// is false, the task is built but not shown. A null or empty url skips the GUID check.
		/// </summary>
		public virtual void upgrade(bool doUpgrade, Callback callback, String url) {
			try {
				if (!String.IsNullOrEmpty(url))
				{
					try
					{ 
						new System.Guid(url); 
					}
					catch (Exception) {
						throw new LuaErrorException("Bad Upgrade Request: " + url);
					}
				}
				MarketplaceDetailTask mdt = new MarketplaceDetailTask();

				mdt.ContentType = MarketplaceContentType.Applications;
				mdt.ContentIdentifier = url;

				if (doUpgrade) {
					mdt.Show();
				}
			} catch {
				throw new LuaErrorException("Bad Upgrade Request: " + url);
			}
		}
		
		/**
		 * Get the total memory of the device
		 *
		 * @return the total, converted from bytes to KB
		 */
		public long getTotalMemory()
		{
			long totalAvailable = 0;
			totalAvailable = DeviceStatus.DeviceTotalMemory;
			return totalAvailable/1024;
		}

		/// <summary>
		/// Subtracts this app's current memory use in KB from the device total in KB. For example,
		/// 524288 KB total minus 20,971,520 bytes (20480 KB) gives 503808.
		/// </summary>
		public long getAvailMemory()
		{
			long totalAvailable = getTotalMemory();
			long totalUsed = 0;
			totalUsed = DeviceStatus.ApplicationCurrentMemoryUsage;
		    return totalAvailable - totalUsed/1024;
		}
		
		/**
		 * Return the device IMSI
		 */
		private String getIMSI() {
			if (comint == null) return null;
			return comint.GetIMSI();
		}
		
		/**
		 * Return the device MDN(PhoneNumber)
		 */
		private String getMDN() {
			if (comint == null) return null;
			return comint.GetMobileNumber();
		}
		
		/**
		 * Return the device NAI
		 */
		private String getNAI() {
			if (comint == null) return null;
			// Asks for the NAI in two steps. The first call uses a 30-byte buffer. A return of 0
			// means the call is repeated with a buffer of the size reported in pcbNAI. A positive
			// return decodes pcbNAI bytes as UTF-8, and a negative one leaves the result null.
			uint pcbNAI = 30;
			byte[] data = new byte[pcbNAI];
			String nai = null;
			int rc = comint.GetNAI(ref data[0], ref pcbNAI);
            if (rc > -1) {
                if (rc == 0) {
                    data = new byte[pcbNAI];
                    rc = comint.GetNAI(ref data[0], ref pcbNAI);
                }
                if (rc > 0) {
                    nai = Encoding.UTF8.GetString(data, 0, (int)pcbNAI);
                }
        	}
            return nai;
		}
		
		/// <summary>
		/// Parses a constant GUID string and discards the result, ignoring any exception.
		/// </summary>
		private void loadHybridDll() {
			try {
				new Guid("0a81498e-e097-43bb-b47e-a0e234537bfe");
			} catch (Exception) {
			}						
		}
	}		
}
