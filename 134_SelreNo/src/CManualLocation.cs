using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using NortaVik;
using SelreNo.Base;
using SelreNo.ValvaTia;
using System.Text.RegularExpressions;

namespace SelreNo
{
    // GeoCode multiple match uses inputs:
    //  http://dev.virtualearth.net/REST/v1/locations/
    //   * A string to be geocoded.
    //   * A query string input parameter to provide the query with additional 
    //      information such as address or region of the world to improve the 
    //        performance of the query.
    public class CManualLocation : CLocationBase
    {
        public CManualLocation()
        {
        }
        public CManualLocation(string strNewLocation)
        {
            m_strAddress = strNewLocation;
        }

        static CManualLocation()
        {
        }

        public delegate void ManualLocationReady();
        public static ManualLocationReady m_manualLocationReady;

        public delegate void LocationNameDelegate(IEnumerable<MultiLocationItem> locationRecords);
        public LocationNameDelegate m_locationNameCallabck;

        private List<MultiLocationItem> m_multiLocationRecords;
        private string m_strUserInput;

        /// <summary>
        /// Resets the state and address, then downloads the geocode result asynchronously. The
        /// callback always receives the list, which can be null.
        /// </summary>
        public void StartLocationQuery(string strInput)
        {
            m_strUserInput = strInput;
            m_state = 0;
            m_strAddress = "";
            string geoUrl = getQueryUrl(strInput);
            WebClient wclBing = new WebClient();
            wclBing.DownloadStringCompleted +=
                new DownloadStringCompletedEventHandler((object o, DownloadStringCompletedEventArgs e) =>
                    {
                        // Cleared first, so a failed download or parse reaches the callback as
                        // null, with the state left at 0 from the reset.
                        m_multiLocationRecords = null;
                        try
                        {
                            String strResult = RemoveTrouble(e.Result);
                            XDocument doc = XDocument.Parse(strResult);
                            // Only United States results are kept, because filtering happens after
                            // the response arrives.
                            var records = from address in doc.Descendants("Location")
                                          where getJSONElementValue(address, "Address", "CountryRegion").Equals("United States")  //bing open search doesn't support country filter yet
                                          select new MultiLocationItem
                                          {
                                              bConfidenceHigh = (getJSONElementValue(address, null, "Confidence").Equals("High") ? true : false),
                                              Latitude = getJSONElementValue(address, "Point", "Latitude"),
                                              Longitude = getJSONElementValue(address, "Point", "Longitude"),
                                              Name = (getJSONElementValue(address, null, "EntityType").Equals("AdminDivision2") ?
                                                   getJSONElementValue(address, "Address", "FormattedAddress") + getJSONElementValue(address, "Address", "AdminDistrict")
                                                                                                                : getJSONElementValue(address, "Address", "FormattedAddress")), //for cities like Alabaster, keep Alabaster, AL
                                              Street = getJSONElementValue(address, "Address", "AddressLine"),
                                              City = getJSONElementValue(address, "Address", "Locality"),
                                              State = getJSONElementValue(address, "Address", "AdminDistrict"),
                                              Zip = getJSONElementValue(address, "Address", "PostalCode"),
                                          };

                            // make sure to have unique records
                            IEnumerable<MultiLocationItem> matches = records.Distinct();
                            bool bSupportedCity = false;
                            // Input that starts with "Santa Rosa" or "SantaRosa" and ends with
                            // "ca" narrows the results to Santa Rosa, CA only.
                            if (App.vmInputs.inputSearchLocation.UserInput.StartsWith("Santa Rosa", StringComparison.OrdinalIgnoreCase) || App.vmInputs.inputSearchLocation.UserInput.StartsWith("SantaRosa", StringComparison.OrdinalIgnoreCase))
                            {
                                if (App.vmInputs.inputSearchLocation.UserInput.EndsWith("ca", StringComparison.OrdinalIgnoreCase))
                                {   // exceptional case where there is ambiguity
                                    bSupportedCity = true;
                                }
                            }
                            m_multiLocationRecords = new List<MultiLocationItem>();
                            foreach (var match in matches)
                            {
                                if (bSupportedCity)
                                {
                                    if (match.City.Equals("Santa Rosa") && match.State.Equals("CA"))
                                    {   // do not even show other matches for this city of the directory service
                                        m_multiLocationRecords.Add(match);
                                    }
                                }
                                else
                                {   // keep every match
                                    m_multiLocationRecords.Add(match);
                                }
                            }

                            // More than one match only sets MULTIMATCH and leaves the point and
                            // address alone; the caller chooses one and then calls setLocation.
                            int nLocatedPlaces = m_multiLocationRecords.Count();
                            if (nLocatedPlaces > 1)
                            {
                                m_state = CLocationBase.LOCATION_STATE_MULTIMATCH;
                            }
                            else if (nLocatedPlaces == 1)
                            {   // we have a match
                                var location = m_multiLocationRecords.ElementAt(0);
                                m_bConfidenceHigh = location.bConfidenceHigh;
                                m_ptLocation = new Point(Convert.ToDouble(location.Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(location.Longitude, CultureInfo.InvariantCulture));
                                m_strAddress = ConstructAddress(location);
                                m_strStreet = location.Street;
                                m_strCity = location.City;
                                m_strState = location.State;
                                m_strZip = location.Zip;
                                m_state = CLocationBase.LOCATION_STATE_POINT | CLocationBase.LOCATION_STATE_ADDRESS;
                            }
                            else if (nLocatedPlaces < 1)
                            {
                                m_state = CLocationBase.LOCATION_STATE_NOMATCH;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        if (m_locationNameCallabck != null)
                        {
                            // multiMatch/noMatch isn't even worth a error dialog, just let caller to handle everything
                            m_locationNameCallabck(m_multiLocationRecords);
                        }
                    }
                );
            wclBing.DownloadStringAsync(new Uri(geoUrl, UriKind.Absolute));            
        }

        /// <summary>
        /// Fills the location from the match the user picked and marks it as both point and
        /// address. Unlike a single match, the street is not copied.
        /// </summary>
        public void setLocation(MultiLocationItem selectedLocation)
        {
            m_bConfidenceHigh = selectedLocation.bConfidenceHigh;
            m_ptLocation = new Point(Convert.ToDouble(selectedLocation.Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(selectedLocation.Longitude, CultureInfo.InvariantCulture));
            m_strCity = selectedLocation.City;
            m_strState = selectedLocation.State;
            m_strZip = selectedLocation.Zip;
            m_strAddress = ConstructAddress(selectedLocation);
            m_state = CLocationBase.LOCATION_STATE_POINT | CLocationBase.LOCATION_STATE_ADDRESS;
            // ## this is a cleanup operation, location record isn't needed anymore
            m_multiLocationRecords = null;
        }

        private string ConstructAddress(MultiLocationItem selectedLocation)
        {
            //  user inputs taken from out of box searchbox should mostly taken care of
            //      address, neighborhood, city, state and zip
            //      state could be full name
            //      if only a zip code is given, there will be more than one match so it's not an issue
            string[] arrAddress = selectedLocation.Name.Split(',');
            // Names with at most two comma parts are checked for a leading part made only of
            // digits and spaces, which means a zip code was given.
            if (arrAddress.Length <= 2)
            {
                // state zip consists of two parts
                //  if we have a zip code only, take care of manipulating result for better user experience of location input
                Regex regEx = new Regex(@"^[0-9\s]+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                MatchCollection mc = regEx.Matches(arrAddress[0]);
                if (mc.Count > 0)
                {   // take Fairfield, CA, 94533 for instance
                    // For example, city Fairfield, state CA and zip 94533 give "Fairfield CA,
                    // 94533".
                    return string.Format("{0} {1}, {2}", selectedLocation.City, selectedLocation.State, selectedLocation.Zip);
                }

            }
            return selectedLocation.Name;
        }

        /// <summary>
        /// True once a query has answered: one match, several or none; a failed download leaves the state at 0.
        /// </summary>
        public bool isValid()
        {
            return m_state != 0;
        }

        public bool isNoMatch()
        {
            return ((m_state & CLocationBase.LOCATION_STATE_NOMATCH) != 0);
        }

        public bool isMultiMatch()
        {
            return ((m_state & CLocationBase.LOCATION_STATE_MULTIMATCH) != 0);
        }

    }
}
