/*
 * Turns a position reported by location services into a US street address by reverse-geocoding it
 * through the REST locations service set up in CLocationBase. setLocation must store a position
 * first, because aquireDisplayNameFromBing, Timestamp and the completion handler all read it.
 * ConvertToName builds the point URL and starts an asynchronous download. Its handler parses the
 * XML reply into the inherited address fields and state bits, falls back to the bare coordinates
 * when no usable result arrives, and then calls the delegate registered with setDelegate; cleanUp
 * and the finalizer clear that delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Device.Location;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using System.Linq;
using System.Globalization;

namespace SelreNo
{
	public class CDetectedLocation : CLocationBase
	{
		/// <summary>
		/// Horizontal accuracy in meters at or under which a street-level result is trusted even
		/// when the service did not rate it High.
		/// </summary>
		static int STREET_ADDRESS_ACCURACY_METERS = 350;

		//-------------
		// member variables
		private GeoPosition<GeoCoordinate> m_loc;
		private bool m_bGPS;
		private NameConvertedDelegate m_nameConvertedDelegate;

		//-------------
		public delegate void NameConvertedDelegate();

		//-------------------------
		// constructor
		public CDetectedLocation() : base()
		{
		}

		//-------------------------
		~CDetectedLocation()
		{
			cleanUp();
		}

		//-------------------------
		public void setDelegate(NameConvertedDelegate nameConvertedDelegate)
		{
			m_nameConvertedDelegate = nameConvertedDelegate;
		}

		//-------------------------
		public DateTimeOffset Timestamp { get { return m_loc.Timestamp; } }

		//-------------------------
		public void setLocation(GeoPosition<GeoCoordinate> pos, bool bGPSLocation)
		{
			m_loc = pos;
			m_bGPS = bGPSLocation;
		}

		//--------------------------
		// on app startup, Location Services will send location, which we then need to convert to a name
		// and update the Current Location in the Settings pane.
		// Note that this can ALSO happen when user turns GPS on/off in their phone's settings
		public void aquireDisplayNameFromBing()
		{
			// Only the address bit is checked, so a point-only fallback left by an earlier failed
			// lookup still allows a new request.
			if ((m_state & LOCATION_STATE_ADDRESS) != 0)
				return; // if we already have this address, just ignore this call
			ConvertToName( new Point(m_loc.Location.Latitude, m_loc.Location.Longitude));
		}

		//-------------------------
		protected void ConvertToName( Point pt )
		{
			string strUrl = getPointUrl( pt );

			WebClient lookUp = new WebClient();
			lookUp.DownloadStringCompleted += ( s, e ) =>
			{
				bool bFoundValid = false;
				try
				{
					// Reading e.Result throws when the download failed, and First below throws
					// when no Response element exists; both land in the catch. Namespaces are
					// stripped first so the unqualified element names can match.
					string strRet = RemoveTrouble( e.Result );
					XDocument xdoc = XDocument.Parse( strRet );
					IEnumerable<XElement> responseElements = xdoc.Descendants("Response");
					if ( responseElements != null )
					{
						XElement codeElement = responseElements.First().Element("StatusCode");
						if ( codeElement != null )
						{
							string strStatus = codeElement.Value;
							if ( strStatus.Equals("200") )      //SUCCESS
							{
								IEnumerable<XElement> locElements = from el in xdoc.Descendants("Location")
																				where getJSONElementValue(el, "Address", "CountryRegion").Equals("United States")
																				select el;

								System.Collections.Generic.IEnumerable<MultiLocationItem> list =
									from em1 in locElements
									select new MultiLocationItem() {
										bConfidenceHigh				= (getJSONElementValue(em1, null, "Confidence").Equals("High") ? true : false),
										Latitude							= getJSONElementValue(em1, "Point", "Latitude"),
										Longitude							= getJSONElementValue(em1, "Point", "Longitude"),
										Name									= getJSONElementValue(em1, "Address", "FormattedAddress"),
										Street								= getJSONElementValue(em1, "Address", "AddressLine"),
										City									= getJSONElementValue(em1, "Address", "Locality"),
										State									= getJSONElementValue(em1, "Address", "AdminDistrict"),
										Zip										= getJSONElementValue(em1, "Address", "PostalCode")
									};
								int nReturned = 0;
								bFoundValid = false;
								// The first US result is always taken, and each later one replaces
								// it only if rated High, so the last High result wins. For Medium,
								// High, High the third is kept; with none High the first stays.
								foreach (MultiLocationItem mLoc in list)
								{
									// use HIGH CONFIDENCE location only...
									if (!bFoundValid || mLoc.bConfidenceHigh)
									{
										bFoundValid = true;
										m_ptLocation	= new Point( Convert.ToDouble(mLoc.Latitude, CultureInfo.InvariantCulture), 
																			  Convert.ToDouble(mLoc.Longitude, CultureInfo.InvariantCulture) );
										m_strAddress	= mLoc.Name;
										m_strStreet		= mLoc.Street;
										m_strCity			= mLoc.City;
										m_strState		= mLoc.State;
										m_strZip			= mLoc.Zip;
										m_state				= LOCATION_STATE_POINT | LOCATION_STATE_ADDRESS;

										// if it's a high-confidence GPS location, we'll treat as high-confidence
										if ( m_strStreet != null && m_strStreet.Length > 0 )
										{
											if ( mLoc.bConfidenceHigh )
												m_bConfidenceHigh = true;
											else if ( m_loc.Location.HorizontalAccuracy <= STREET_ADDRESS_ACCURACY_METERS )
												m_bConfidenceHigh = true;
										}
									}
									nReturned++;
								}
							}
						}
					}
				}
				catch ( Exception )
				{
					// just treat this as no match
					m_state = LOCATION_STATE_NOMATCH;
				}
				// This fallback overwrites the NOMATCH set by the catch unless a result had
				// already been accepted. It keeps the raw coordinates with high confidence, so
				// getDisplayAddress shows the placeholder text rather than an empty formatted
				// address.
				if (!bFoundValid)
				{
					m_bConfidenceHigh = true;
					if (m_loc != null)
						m_ptLocation = new Point(m_loc.Location.Latitude, m_loc.Location.Longitude);
					m_state = LOCATION_STATE_POINT;
					m_strAddress = "Current location...";
				}
				// Runs after success and failure alike, so the listener can refresh in either
				// case.
				if ( m_nameConvertedDelegate != null )
					m_nameConvertedDelegate();
			};        
			lookUp.DownloadStringAsync( new Uri( strUrl, UriKind.Absolute)); // kick off the call
		}

		//-------------------------
		override public string getDisplayAddress ()
		{
			string strAddr = base.getDisplayAddress ();
			// Empty only when no high-confidence address exists and FormatDisplayAddress finds no
			// street, city, state or zip.
			if ( strAddr.Length == 0)
				return "Current Location...";
			return strAddr; 
		}

		//-------------------------
		// mostly user to clear out delegates that are Settings-page-specific when we end the app
		public void cleanUp()
		{
			m_nameConvertedDelegate = null;
		}

	}
}
