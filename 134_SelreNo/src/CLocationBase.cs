/*
 * Holds one location as a coordinate pair plus address parts, with a bit set recording which of
 * them are valid. It also supplies what subclasses need to geocode: URLs for the REST locations
 * service, namespace stripping, and element lookup in its XML replies. Display text comes either
 * from the full address or from parts assembled by FormatDisplayAddress, depending on the
 * confidence flag. saveLocation, removeLocation and loadLocation move the same fields through a
 * state dictionary under fixed keys, and loadLocation rebuilds a CCurrentLocation or
 * CManualLocation from them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Device.Location;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Globalization;

namespace SelreNo
{
	public class CLocationBase
	{
		// parameters used when saving state
		private const string m_strTypeKey = "locType";
		/// <summary>
		/// Stores the value of m_bConfidenceHigh.
		/// </summary>
		private const string m_strHighConfidenceKey = "locGPS";
		private const string m_strFullAddrKey = "locFullAddr";
		private const string m_strStreetKey = "locStreet";
		private const string m_strCityKey = "locCity";
		private const string m_strStateKey = "locState";
		private const string m_strZipKey = "locZip";
		private const string m_strLatitudeKey = "locLat";
		private const string m_strLongitudeKey = "locLon";

		// member variables
		protected int m_state;
		/// <summary>
		/// X holds latitude and Y holds longitude, which is the order every Point construction in
		/// this code uses.
		/// </summary>
		protected Point m_ptLocation;
		protected string m_strAddress;
		protected string m_strStreet;
		protected string m_strCity;
		protected string m_strState;
		protected string m_strZip;
		/// <summary>
		/// When true, display text uses the full address and includes the street; when false, it is
		/// rebuilt from city, state and zip.
		/// </summary>
		protected bool m_bConfidenceHigh;

		// shared static variables
		// The setting SELRENO_SERVER (host:port) points the geocoding at its replacement on this machine.
		protected static string m_strHost = "http://" + (Environment.GetEnvironmentVariable("SELRENO_SERVER") ?? "dev.virtualearth.net") + "/REST/v1/Locations/";
		/// <summary>
		/// Appended as the key query parameter to every URL built below.
		/// </summary>
		protected static string m_strBingLocationKey = "YOUR_BING_MAPS_KEY";

		// state bit positions
		protected static int LOCATION_STATE_POINT = 0x00000001;
		/// <summary>
		/// Each flag is a separate bit (one per hex digit), so flags combine with | and are tested
		/// with &amp;, as in POINT | ADDRESS after a successful lookup.
		/// </summary>
		protected static int LOCATION_STATE_ADDRESS = 0x00000010;
		protected static int LOCATION_STATE_OFF = 0x00000100;
		protected static int LOCATION_STATE_NODATA = 0x00001000;
		protected static int LOCATION_STATE_NOMATCH = 0x00010000;
		protected static int LOCATION_STATE_MULTIMATCH = 0x00100000;

		//-------------------------
		// constructor
		public CLocationBase() 
		{
			reset ();
		}

		//-------------------------
		public bool isPointAvailable()
		{
			return ( ( m_state & LOCATION_STATE_POINT ) != 0 );
		}

		//-------------------------
		public Point getPoint()
		{
			return m_ptLocation;
		}

		//-------------------------
		public bool isAddressAvailable()
		{
			return ( ( m_state & LOCATION_STATE_ADDRESS ) != 0 );
		}

		//-------------------------
		public string getAddress()
		{
			return m_strAddress;
		}

		//-------------------------
		virtual public string getDisplayAddress ()
		{
			if ( m_bConfidenceHigh && m_strAddress != null && m_strAddress.Length > 0 )
				return m_strAddress;
			return FormatDisplayAddress ();
		}

		//-------------------------
		public string getStringToYP()
		{
			string strResult = "";
			// The point takes precedence over the address, and with neither available the result
			// is empty. E.g. point (47.5, -122.25) gives "47.5:-122.25" under a culture that uses
			// a period for decimals.
			if (isPointAvailable())
				strResult = String.Format("{0}:{1}", m_ptLocation.X, m_ptLocation.Y);
			else if (isAddressAvailable())
				strResult = getAddress();
			return strResult;
		}

		//-------------------------
		public string getDealsCityState()
		{
			// Empty city and state give just "-".
			return String.Format( "{0}-{1}", m_strCity, m_strState );
		}

		//-------------------------
		public void reset( string strNewAddress = "")
		{
			m_bConfidenceHigh = false;
			m_state = 0;
			m_ptLocation = new Point(0,0);
			// The optional argument lets a caller clear everything while keeping a new address
			// text.
			m_strAddress = strNewAddress;
			m_strStreet = "";
			m_strCity = "";
			m_strState = "";
			m_strZip = "";
		}

		//-------------------------
		private string FormatDisplayAddress()
		{
			string strResult = "";
			// The street only appears with high confidence. With street 1 Main St, city
			// Springfield, state IL and zip 62701 this yields "1 Main St, Springfield, IL 62701",
			// or "Springfield, IL 62701" when confidence is low; a missing zip leaves a trailing
			// space.
			if ( m_bConfidenceHigh && m_strStreet != null && m_strStreet.Length > 0 )
				strResult += m_strStreet + ", ";
			if ( m_strCity != null && m_strCity.Length > 0 )
				strResult += m_strCity + ", ";
			if ( m_strState != null && m_strState.Length > 0 )
				strResult += m_strState + " ";
			if ( m_strZip != null && m_strZip.Length > 0 )
				strResult += m_strZip;
			return strResult;
		}

		//-------------------------
		public int getInternalState()
		{
			return m_state;
		}

		//-------------------------
		public string getStreet()
		{
			return m_strStreet;
		}

		//-------------------------
		public string getCity()
		{
			return m_strCity;
		}

		//-------------------------
		public string getState()
		{
			return m_strState;
		}

		//-------------------------
		public string getZip()
		{
			return m_strZip;
		}

		//-------------------------
		public bool getConfidence()
		{
			return m_bConfidenceHigh;
		}


		//-------------------------
		protected string getPointUrl(Point pt)
		{
			// Invariant culture keeps the decimal separator a period, so the comma between
			// latitude and longitude stays unambiguous, e.g. host + "47.5,-122.25?o=xml&key=" +
			// key.
			string strUrl = m_strHost + pt.X.ToString(CultureInfo.InvariantCulture) + "," + pt.Y.ToString(CultureInfo.InvariantCulture)
				+ "?o=xml&key="
				+ m_strBingLocationKey;
			return strUrl;
		}

		//-------------------------
		protected string getQueryUrl(string strName)
		{
			// strName goes into the path as given. When the app's current location has a point,
			// that point is added as the ul parameter in the same lat,lon form.
			string strUrl = m_strHost + strName
				+ "?o=xml&key="
								+ m_strBingLocationKey
				+ (App.m_currentLocation.isPointAvailable() ?
				  ("&ul=" + App.m_currentLocation.m_ptLocation.X.ToString(CultureInfo.InvariantCulture) + "," + App.m_currentLocation.m_ptLocation.Y.ToString(CultureInfo.InvariantCulture))
				 : "");
			return strUrl;
		}

		//---------------------------
		protected string RemoveTrouble(string strXml)
		{
			string[] arToRemove =
			{
				"xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"",
				"xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"",
				"xmlns=\"http://schemas.microsoft.com/search/local/ws/rest/v1\""
			};
			// Only the first occurrence of each declaration is removed. Without this, LINQ to XML
			// would place elements in the default namespace, and lookups by plain names such as
			// Response would find nothing.
			foreach ( string s in arToRemove )
			{
				int i = strXml.IndexOf( s );
				if ( i >= 0 )
					strXml = strXml.Remove( i, s.Length );
			}
			return strXml;
		}

		//---------------------------
		protected string getJSONElementValue(XElement el, string strDescendants, string strElement)
		{
			// Returns an empty string, not null, for any missing piece. With strDescendants null
			// it reads a direct child of el; otherwise it reads the named child of the first
			// descendant called strDescendants, e.g. (loc, "Point", "Latitude"). If no such
			// descendant exists, First throws InvalidOperationException, which the caller has to
			// handle.
			if ( el == null ) { return ""; }
			string strResult = "";
			if ( strDescendants == null )
			{
				if ( el.Element(strElement) == null  ) { return strResult; }
				strResult = el.Element(strElement).Value;
				if ( strResult == null ) { strResult = ""; }
				return strResult;
			}
			IEnumerable<XElement> elements = el.Descendants(strDescendants);
			if ( elements == null ) { return strResult; }
			if ( elements.First() == null || elements.First().Element(strElement) == null ) { return strResult; }
			strResult = elements.First().Element(strElement).Value;
			if ( strResult == null ) { strResult = ""; }
			return strResult;
		}

		//---------------------------
		public bool saveLocation( System.Collections.Generic.IDictionary<string, object> stateDict )
		{
			bool bSaved = false;
			// The type and confidence keys are written outside the try, so they stay in the
			// dictionary even if a later write fails and false is returned.
			StateUtils.PreserveState(stateDict, m_strTypeKey, this is CCurrentLocation);
			StateUtils.PreserveState(stateDict, m_strHighConfidenceKey, m_bConfidenceHigh);
			try
			{
				// Empty optional fields are removed rather than stored, so values from an earlier
				// save do not survive into the next load.
				if ( m_strAddress != null && m_strAddress.Length > 0 )
					StateUtils.PreserveState(stateDict, m_strFullAddrKey, m_strAddress);
				else
					StateUtils.RemoveState(stateDict, m_strFullAddrKey);
				if ( m_strStreet != null && m_strStreet.Length > 0 )
					StateUtils.PreserveState(stateDict, m_strStreetKey, m_strStreet);
				else
					StateUtils.RemoveState(stateDict, m_strStreetKey);
				StateUtils.PreserveState(stateDict, m_strCityKey, m_strCity);
				StateUtils.PreserveState(stateDict, m_strStateKey, m_strState);
				if ( m_strZip != null && m_strZip.Length > 0 )
					StateUtils.PreserveState(stateDict, m_strZipKey, m_strZip);
				else
					StateUtils.RemoveState(stateDict, m_strZipKey);
				StateUtils.PreserveState(stateDict, m_strLatitudeKey, m_ptLocation.X.ToString());
				StateUtils.PreserveState(stateDict, m_strLongitudeKey, m_ptLocation.Y.ToString());
				bSaved = true;
			}
			catch ( Exception )
			{
			}
			return bSaved;
		}

		//---------------------------
		public void removeLocation(System.Collections.Generic.IDictionary<string, object> stateDict)
		{
			StateUtils.RemoveState(stateDict, m_strTypeKey);
			StateUtils.RemoveState(stateDict, m_strHighConfidenceKey);
			StateUtils.RemoveState(stateDict, m_strFullAddrKey);
			StateUtils.RemoveState(stateDict, m_strStreetKey);
			StateUtils.RemoveState(stateDict, m_strCityKey);
			StateUtils.RemoveState(stateDict, m_strStateKey);
			StateUtils.RemoveState(stateDict, m_strZipKey);
			StateUtils.RemoveState(stateDict, m_strLatitudeKey);
			StateUtils.RemoveState(stateDict, m_strLongitudeKey);
		}

		//---------------------------
		public static CLocationBase loadLocation( System.Collections.Generic.IDictionary<string, object> stateDict )
		{
			// try to get app state location info - if all necessary data present, loadLocation
			try
			{
				// Missing keys fall back to false or empty strings. A stored value of the wrong
				// type makes its cast throw, and the catch then returns null.
				bool bCurrentLocation = (bool)StateUtils.RestoreState(stateDict, m_strTypeKey, false);
				bool bHighConfidence = (bool)StateUtils.RestoreState(stateDict, m_strHighConfidenceKey, false);
				string strFullAddr = (string)StateUtils.RestoreState(stateDict, m_strFullAddrKey, "");
				string strStreet = (string)StateUtils.RestoreState(stateDict, m_strStreetKey, "");
				string strCity = (string)StateUtils.RestoreState(stateDict, m_strCityKey, "");
				string strState = (string)StateUtils.RestoreState(stateDict, m_strStateKey, "");
				string strZip = (string)StateUtils.RestoreState(stateDict, m_strZipKey, "");
				string strLatitude = (string)StateUtils.RestoreState(stateDict, m_strLatitudeKey, "");
				string strLongitude = (string)StateUtils.RestoreState(stateDict, m_strLongitudeKey, "");
				// City, state and both coordinates are required; street, zip and full address may
				// be empty.
				if ( strCity.Length > 0 && strState.Length > 0 &&
					 strLatitude.Length > 0 && strLongitude.Length > 0 )
				{
					CLocationBase loc;
					if ( bCurrentLocation )
						 loc = new CCurrentLocation();
					else
						loc = new CManualLocation();
					loc.setSavedLocation(Convert.ToDouble(strLatitude), Convert.ToDouble(strLongitude), bHighConfidence, strFullAddr, strStreet, strCity, strState, strZip);
					return loc;
				}
			}
			catch ( Exception )
			{
			}
			return null;
		}

		//---------------------------
		public void setSavedLocation(double dLat, double dLon, bool bHighConfidence, string strFullAddr, string strStreet, string strCity, string strState, string strZip)
		{
			// Both bits are set whatever values are passed. A null address or street becomes
			// empty, while city, state and zip are kept exactly as given.
			m_state = LOCATION_STATE_POINT | LOCATION_STATE_ADDRESS;
			m_ptLocation = new Point(dLat, dLon);
			m_bConfidenceHigh = bHighConfidence;
			m_strAddress = strFullAddr;
			if ( m_strAddress == null )
				m_strAddress = "";
			m_strStreet = strStreet;
			if ( m_strStreet == null )
				m_strStreet = "";
			m_strCity = strCity;
			m_strState = strState;
			m_strZip = strZip;
		}
	}
}
