using lanmeVo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using Cysarex.Mobile.Analytics;

namespace telneLia.ViewModel
{
    public class LorvoTix
    {
        // various type of event to send to CysaRex
        public static string WT_CONTENT_GROUP_LOGIN = "Login"; // content group to take notice of login event. 
        public static int WT_PAGE_VIEW = 1;
        public static int WT_LINK_CLICK = 2;
        public static int WT_ACTION_EVENT = 3;

        public enum CysaRexEvents
        {
            WT_PAGE_VIEW = 0,
            WT_LINK_CLICK = 1,
            WT_ACTION_EVENT = 2,
        }

        //
        // process CysaRex OnScreenView event - page view
        // eventPath - CysaRex Event Path assigned to actual event
        // pid - CysaRex ID
        // pageName - page name
        //
        public void WtOnScreenView(string eventPath, string pid, string pageName)
        {

            // add custom parameters
            Dictionary<string, string> viewCustomParams = WtCommonCustomData(eventPath, pid, pageName, null);

            WtSendEvent(eventPath, pageName, "view", viewCustomParams, WT_CONTENT_GROUP_LOGIN, CysaRexEvents.WT_PAGE_VIEW);
        }


        //
        // process CysaRex OnButtonClick event
        // eventPath - CysaRex Event Path assigned to actual event
        // pid - CysaRex ID
        // pageName - page name
        // dcsRef - page the event originated
        //
        public void WtOnButtonClick(string eventPath, string pid, string pageName, string dcsRef, string linkLoc, string linkName)
        {

            // The common dictionary already holds dcsuri, wtPID, wtPN, dcsref and the fixed app
            // keys. Dictionary.Add throws ArgumentException on a duplicate key, and that throw
            // happens here, outside WtSendEvent's try block, so keys added below must never repeat
            // a common key.
            Dictionary<string, string> buttonCustomParams = WtCommonCustomData(eventPath, pid, pageName, dcsRef);

            // add custom parameters
            buttonCustomParams.Add("wtNoHit", "1");
            // Dictionary values may be null, so a null linkLoc or linkName is still added and
            // passed on to the collector.
            buttonCustomParams.Add("wtLinkLoc", linkLoc);
            buttonCustomParams.Add("wtLinkName", linkName);

            WtSendEvent(eventPath, pageName, "linkClick", buttonCustomParams, null, CysaRexEvents.WT_LINK_CLICK);
        }

        //
        // process CysaRex Custom Event triggered event
        // eventPath - CysaRex Event Path assigned to actual event
        // pid - CysaRex ID
        // pageName - page name
        // dcsRef - page the event originated
        // anEvent - event comntaining the reason for this event
        // errorCodes - error codes (cummulative for login and also for suspended ban)
        // wtPasswordSaved - whether user has opted to save password
        // userID - user ID (logind ID)
        //
        public void WtOnCustomEvent(string eventPath, string pid, string pageName, string dcsRef, string anEvent, string errorCodes, string wtPasswordSaved, string userID)
        {

            // Unlike the page view, action events are sent with no content group, and the event
            // name rather than the page name becomes the description.
            Dictionary<string, string> eventCustomParams = WtCommonCustomData(eventPath, pid, pageName, dcsRef);

            // add custom parameters
            eventCustomParams.Add("wtNoHit", "1");

            if (userID != null)
            {
                // The key is always present: the user ID when given, otherwise an empty string.
                eventCustomParams.Add("wtInputPreloginUserID", userID.ToString());
            }
            else
            {
                eventCustomParams.Add("wtInputPreloginUserID", "");
            }

            if (wtPasswordSaved != null)
            {
                eventCustomParams.Add("wtPasswordSaved", wtPasswordSaved);
            }

            // Success and status keys are added only when an event name exists. With a null
            // anEvent, neither wtEvent nor the status pair is sent.
            if (anEvent != null)
            {
                eventCustomParams.Add("wtEvent", anEvent);


                // "-1" and any other non-null code produce the same pair (failure flag "0", code
                // as given). A null code is the only success case, reported as flag "1" with
                // status "0".
                if (errorCodes != null && errorCodes.Equals("-1"))
                {
                    eventCustomParams.Add("wtSuccessFlag", "0");
                    eventCustomParams.Add("wtStatusCode", "-1");
                }
                else
                {
                    if (errorCodes != null)
                    {
                        eventCustomParams.Add("wtSuccessFlag", "0");
                        eventCustomParams.Add("wtStatusCode", errorCodes);
                    }
                    else
                    {
                        eventCustomParams.Add("wtSuccessFlag", "1");
                        eventCustomParams.Add("wtStatusCode", "0");
                    }
                }
            }
            // anEvent is the description here, so a null anEvent sends an action event with no
            // description.
            WtSendEvent(eventPath, anEvent, null, eventCustomParams, null, CysaRexEvents.WT_ACTION_EVENT);
        }

        /// <summary>
        /// Same as WtOnCustomEvent but with no wtInputPreloginUserID key, and it tags the login as
        /// CTN type with the given wtLoginCTN value.
        /// </summary>
        public void WtOnGoPhoneEvent(string eventPath, string pid, string pageName, string dcsRef, string anEvent, string errorCodes, string wtPasswordSaved, string wtLoginCTN)
        {

            Dictionary<string, string> eventCustomParams = WtCommonCustomData(eventPath, pid, pageName, dcsRef);

            // add custom parameters
            eventCustomParams.Add("wtNoHit", "1");

            if (wtPasswordSaved != null)
            {
                eventCustomParams.Add("wtPasswordSaved", wtPasswordSaved);
            }

            if (anEvent != null)
            {
                eventCustomParams.Add("wtEvent", anEvent);
                // These two keys are added only together with wtEvent. A null wtLoginCTN is still
                // added, as a null value.
                eventCustomParams.Add("wtLoginType", "CTN");
                eventCustomParams.Add("wtCTN", wtLoginCTN);

                if (errorCodes != null && errorCodes.Equals("-1"))
                {
                    eventCustomParams.Add("wtSuccessFlag", "0");
                    eventCustomParams.Add("wtStatusCode", "-1");
                }
                else
                {
                    if (errorCodes != null)
                    {
                        eventCustomParams.Add("wtSuccessFlag", "0");
                        eventCustomParams.Add("wtStatusCode", errorCodes);
                    }
                    else
                    {
                        eventCustomParams.Add("wtSuccessFlag", "1");
                        eventCustomParams.Add("wtStatusCode", "0");
                    }
                }
            }

            WtSendEvent(eventPath, anEvent, null, eventCustomParams, null, CysaRexEvents.WT_ACTION_EVENT);
        }

        //
        // send an event to CysaRex with additional events, if any, as specified in the customData parameters
        // eventPath - CysaRex Event Path assigned to actual event
        // eventDescr - event description - pass page name if it is a Page View type of event
        // eventType - for screen view, set it to "view", else for button else null
        // customData - dictionary containing various key/value pairs required for various types of events
        // contentGroup - for login screen view, set it to LorvoTix.WT_CONTENT_GROUP_LOGIN else null;
        // wtEvent - various type of events - WT_PAGE_VIEW, WT_LINK_CLICK, WT_ACTION_EVENT
        public void WtSendEvent(string eventPath, string eventDescr, string eventType, Dictionary<string, string> customData, string contentGroup, CysaRexEvents wtEvent)
        {
            // Analytics failures must never reach the caller, so any exception from the collector
            // is logged and swallowed.
            try
            {
                // Any enum value outside the three cases falls through silently and nothing is
                // sent.
                switch (wtEvent)
                {
                    case CysaRexEvents.WT_PAGE_VIEW:
                        WTDataCollector.Instance.ScreenView(eventPath, eventDescr, eventType, customData, contentGroup);
                        break;
                    case CysaRexEvents.WT_LINK_CLICK:
                        WTDataCollector.Instance.ButtonClick(eventPath, eventDescr, eventType, customData);
                        break;
                    case CysaRexEvents.WT_ACTION_EVENT:
                        WTDataCollector.Instance.CustomEvent(eventPath, eventDescr, customData);
                        break;
                }
            }
            // if any exception occured while sending info to CysaRex - just ignore it.
            catch (Exception ex)
            {
                lanmeVoDebug.WriteLine("LorvoTix -> wtSendEvent: Web Trends Exception during login " + ex.Message);
            }


        }

        //
        // these event related key/values are common to most events
        // eventPath - CysaRex Event Path assigned to actual event
        // pid - CysaRex Page ID
        // pageName - CysaRex page name
        // dcsRef - page from where user is calling this event
        public Dictionary<string, string> WtCommonCustomData(string eventPath, string pid, string pageName, string dcsRef)
        {
            Dictionary<string, string> commonCustomData = new Dictionary<string, string>();

            if (eventPath != null)
            {
                // add dcsuri/ wtEventPath to custom parameters
                commonCustomData.Add("dcsuri", eventPath);
            }

            // Page ID and page name are added only as a pair; if either is null, neither key is
            // sent.
            if (pid != null && pageName != null)
            {
                // add CysaRex - wtPID, wtPN key/values
                commonCustomData.Add("wtPID", pid);
                commonCustomData.Add("wtPN", pageName);
            }

            if (dcsRef != null)
            {
                // add dcsRef parameters
                dcsRef = webServiceURL.DSS_PREFIX + "/lanmevo" + dcsRef;
                commonCustomData.Add("dcsref", dcsRef);
            }

            commonCustomData.Add("wtLoginSource", "native");
            commonCustomData.Add("wtAppEntry", "DSS_APP");
            commonCustomData.Add("wtAppVer", webServiceURL.APP_VERSION);
            commonCustomData.Add("wtFlowCode", "DSS");
            commonCustomData.Add("dcssip", webServiceURL.CYSAREX_DCSSIP);
            // Screen resolution is built from the content host's actual size, such as "480x800".
            // This reads Application.Current, so the method needs a running application.
            commonCustomData.Add("WT.sr", Application.Current.Host.Content.ActualWidth + "x" + Application.Current.Host.Content.ActualHeight);

            commonCustomData.Add("wtOSVer", Environment.OSVersion.Version.ToString());
            // Any culture whose name starts with "es" (for example "es-MX") reports "ES"; every
            // other culture reports "EN".
            if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("es", StringComparison.OrdinalIgnoreCase))
            {
                commonCustomData.Add("wtLanguage", "ES");
            }
            else
            {
                commonCustomData.Add("wtLanguage", "EN");
            }

            // Adds the whole hours of the local base UTC offset, as 130's collector sends WT.tz; daylight saving
            // adjustments are not applied because BaseUtcOffset is used.
            commonCustomData.Add("WT.tz", TimeZoneInfo.Local.BaseUtcOffset.Hours.ToString(CultureInfo.InvariantCulture));

            // 'wtUserAgnet' -> dcsua parameter
            // IXNOTIA.mobilemyaccount (Windows 8.0.10211.106; Samsung; DM-P702M; ) Mobile
            string dcsua = "IXNOTIA.mobilemyaccount (Windows ";
            // GetValue returns object; the ToString call assumes the property exists on the
            // device.
            dcsua += Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceFirmwareVersion").ToString();
            dcsua += "; ";
            dcsua += DeviceInfo.GetDeviceManufacturer();
            dcsua += "; ";
            dcsua += DeviceInfo.GetDeviceName();
            dcsua += "; ";
            dcsua += " ";
            dcsua += "; ) Mobile ";
            commonCustomData.Add("dcsua", dcsua);

            return commonCustomData;
        }
    }
}
