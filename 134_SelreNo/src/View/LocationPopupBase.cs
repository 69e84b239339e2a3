/*
 * Shared base for popups where the user types a location. It makes sure the app-wide input and
 * history view models exist, resolves typed text through a CManualLocation, and answers the lookup
 * result with a message box or by making it the app's active location. The text "Current Location"
 * is handled apart from the lookup by checking whether geolocation is on and allowed. InitPopup
 * must run before a query, since the result messages read the search text from App.vmInputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SelreNo.ViewModelNamespace;

namespace SelreNo.View
{
    public class LocationPopupBase : UserControl
    {
        /// <summary>
        /// Reused across queries: created by the first locationQuery and reset after that.
        /// setLocation needs it to exist already.
        /// </summary>
        protected CManualLocation m_newLocation;
        protected IPopupParentPage m_ParentPage = null;
        // track user input focus
        protected string m_strInputPrev;
        /// <summary>
        /// Set by isCurrentLocation; true only when current location was asked for and can be used.
        /// </summary>
        protected bool m_bCurrentLocationContine = false;

        public LocationPopupBase()
        {
        }

        public void setParentPage(IPopupParentPage parentPage)
        {
            m_ParentPage = parentPage;
        }

        protected virtual void PageLayoutUpdated(object sender, EventArgs e)
        {
            // Removing itself from LayoutUpdated means this runs for the first layout pass only.
            this.LayoutUpdated -= new EventHandler(this.PageLayoutUpdated);
        }

        protected virtual void InitPopup()
        {
            if (App.vmInputs == null)
            {
                App.vmInputs = new ViewModelInputs();
            }

            if (App.vmHistories == null)
            {
                App.vmHistories = new ViewModelHistories();
                // History is loaded synchronously once, at the moment the history view model is
                // first created.
                App.vmHistories.GetLocationHistory(null);
            }
        }

        protected bool locationQuery(string strNewLocation)
        {
            // Empty text is rejected with a message and false, and no query starts.
            if (strNewLocation.Length == 0)
            {
                MessageBox.Show("Input Error.\r\nPlease enter a search location.", "SelreNo", MessageBoxButton.OK);
                return false;
            }

            if (m_newLocation == null)
            {
                m_newLocation = new CManualLocation(strNewLocation);
            }
            else
            {
                m_newLocation.reset(strNewLocation);
            }

            // Subscribing just before the query and unsubscribing in the callback keeps one
            // handler per query even though the same object is reused.
            m_newLocation.m_locationNameCallabck += ManualLocationNameCallback;
            m_newLocation.StartLocationQuery(strNewLocation);

            return true;
        }

        protected virtual void ManualLocationNameCallback(IEnumerable<MultiLocationItem> locationRecords)
        {
            m_newLocation.m_locationNameCallabck -= ManualLocationNameCallback;

            // Checks run in this order: no match, several matches, then a resolved address. Only
            // the resolved case changes App.m_location.
            if (m_newLocation.isNoMatch())
            {
                MessageBox.Show(string.Format("No location were found for '{0}'.\r\nPlease try another location.", App.vmInputs.inputSearchLocation.UserInput.Trim()
                                                                                                              ), "SelreNo", MessageBoxButton.OK);
                return;
            }
            else if (m_newLocation.isMultiMatch())
            {
                MessageBox.Show(string.Format("We found multiple locations for\r\n'{0}'.\r\nPlease select the correct one or\r\nenter a more specific location.", App.vmInputs.inputSearchLocation.UserInput.Trim()
                                                                                                                                                               ), "SelreNo", MessageBoxButton.OK);
                return;
            }
            else if (m_newLocation.isAddressAvailable())
            {
                App.m_location = m_newLocation;
                return;
            }
            else
            {
                // Null records with none of the outcomes above are reported as a resolution
                // failure; otherwise nothing happens.
                if (locationRecords == null) 
                {
                    MessageBox.Show(
                        string.Format("Location {0} could not be resolved.\r\nPlease check your network connection and try again."
                                        , App.vmInputs.inputSearchLocation.UserInput.Trim())
                        , "Location Resolution Error", MessageBoxButton.OK);
                }
            }
        }

        public void setLocation(MultiLocationItem item)
        {
            m_newLocation.setLocation(item);
        }

        protected bool isCurrentLocation(string strNewLocation)
        {
            // Returns false only for text other than "Current Location" in any case. For that text
            // it returns true even when the location can't be used, and m_bCurrentLocationContine
            // carries that outcome.
            if (!strNewLocation.Equals("Current Location", StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            m_bCurrentLocationContine = true;

            // Example: "current location" with geolocation off calls App.OnGeoLocationOff, clears
            // the flag and returns true.
            if (App.m_currentLocation.isGeoLocationOff())
            {
                App.OnGeoLocationOff();
                m_bCurrentLocationContine = false;
                return true;
            }

            if (!App.userAllowCurrentLocation())
            {
                m_bCurrentLocationContine = false;
            }

            if (m_bCurrentLocationContine)
            {
                App.m_currentLocation.useLastKnownLocation();
            }
            return true;
        }
    }
}
