/*
 * Talks to the syndication web service for a phone app. It builds business-search and coupon-deal
 * query URLs carrying the location and tracking ids, downloads them asynchronously, parses the
 * JSON into shared App lists and then fires the caller's delegate. Request, click and impression
 * log entries are queued and posted as form-encoded JSON batches. Each post chains two async
 * callbacks, which signal wait handles so sendAllLogs can block until the request and click sends
 * finish. Visitor id, request id and an original user-agent string live in fields and are
 * persisted through isolated storage or a page state dictionary. Every outbound call carries a
 * composite user agent built from device properties.
 */
using Microsoft.Phone.Info;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Threading;

namespace SelreNo
{
    public class CSyndication
    {
        // The setting SELRENO_SERVER (host:port) points both at the directory's replacement on this machine.
        private static readonly string m_strYPHost = Environment.GetEnvironmentVariable("SELRENO_SERVER") ?? "m.directory.example";

        private static readonly string m_strSyndicationHost = "http://" + (Environment.GetEnvironmentVariable("SELRENO_SERVER") ?? "syndication.directory.example");

        /// <summary>
        /// Sent as api_key on both query URLs and in every log POST body.
        /// </summary>
        private const string m_strAPIKey = "YOUR_API_KEY";
        /// <summary>
        /// Sent as ypc[partner_id] on URLs and log bodies, and as the partnerid line of the
        /// web-view header.
        /// </summary>
        private const string m_strPartnerId = "YOUR_PARTNER_ID";
        /// <summary>
        /// Key under which the visitor GUID is kept in IsolatedStorageSettings, so the same visitor
        /// id is reused on later runs.
        /// </summary>
        private const string m_strVisitorIdKey = "VisitorId";
        /// <summary>
        /// Key for the request id inside the page state dictionary used by loadRequestId and
        /// saveRequestId.
        /// </summary>
        private const string m_strRequestIdKey = "RequestId";
        /// <summary>
        /// Key for the persisted original user-agent string in IsolatedStorageSettings.
        /// </summary>
        private const string m_strOrgUAKey = "UserAgent";

        /// <summary>
        /// Cached composite user agent. It stays null until CreateUserAgent runs with an original
        /// user agent known, so until then getUserAgent rebuilds the string on every call.
        /// </summary>
        private string m_strUserAgent;
        /// <summary>
        /// Null until loaded by LoadOriginalUserAgent or assigned through OriginalUserAgent.
        /// </summary>
        private string m_strOrgUserAgent;
        /// <summary>
        /// Exposed as DetectOriginalUA. LoadOriginalUserAgent sets it to the caller's choice, and
        /// assigning OriginalUserAgent clears it.
        /// </summary>
        private bool m_bDetectOrginalUA;

        /// <summary>
        /// An empty string means the id has not been loaded or generated yet. The getters test
        /// Length, so these fields have to hold a string, never null.
        /// </summary>
        private string m_strVisitorId = "";
        private string m_strRequestId = "";

        /// <summary>
        /// Appended to the user agent as ls=; nothing in this class changes it after
        /// initialization.
        /// </summary>
        private string m_strLoadStatus = "P";

        /// <summary>
        /// Page sizes for deal requests: the first page of a category (offset 0) asks for 4 deals,
        /// and each later page asks for 10.
        /// </summary>
        private const int m_nDealsInitial = 4;
        private const int m_nDealsLimit = 10;
        /// <summary>
        /// Running offset into the deal results. It counts every business returned, with or without
        /// a usable coupon, and is reset by a new category or by an empty result.
        /// </summary>
        private int m_nNumDealsDownloaded = 0;

        public delegate void ListingsDownloadedDelegate();
        /// <summary>
        /// Called with no arguments after a search result has been parsed and appended; it is
        /// skipped when the download or the parse fails.
        /// </summary>
        public ListingsDownloadedDelegate m_listingsDownloadedDelegate;

        public delegate void DealsDownloadedDelegate(object o);
        /// <summary>
        /// Receives the first deal accepted from the page, or null when none qualified.
        /// </summary>
        public DealsDownloadedDelegate m_dealsDownloadedDelegate;

        //----------------------------------------------------
        // background thread for logging
        //----------------------------------------------------
        public class LoggingSendingState
        {
            /// <summary>
            /// Carries one POST through both async callbacks: the request to complete, the encoded
            /// body to write, and an optional event to signal when the send is done.
            /// </summary>
            public HttpWebRequest webRequest;
            public string strLoggingBody;
            public AutoResetEvent waitObject;
        }
        /// <summary>
        /// Index 0 is signalled when a request-log send ends and index 1 when a click-log send
        /// ends. Both start unsignalled, and being auto-reset, they clear again when the wait in
        /// sendAllLogs releases.
        /// </summary>
        AutoResetEvent[] m_waitHandles = { new AutoResetEvent(false), new AutoResetEvent(false) };

        //----------------------------------------------------
        // logging
        //----------------------------------------------------
        enum enumLoggingType { LoggingRequest, LoggingClick, LoggingImpression };
        /// <summary>
        /// Pending log batches, where each inner list holds one entry's key/value pairs. Null means
        /// nothing is queued, and sendLogs sets a list back to null once its batch has been handed
        /// off.
        /// </summary>
        private List<List<KeyValuePair<string, string>>> m_requestLogList = null;
        private List<List<KeyValuePair<string, string>>> m_clickLogList = null;
        private List<List<KeyValuePair<string, string>>> m_impressionLogList = null;

        /// <summary>
        /// Flush thresholds: request and click entries go out as soon as one is queued, while
        /// impressions go out once four have gathered.
        /// </summary>
        private const int m_nMaxRequestEntry = 1;
        private const int m_nMaxClickEntry = 1;
        private const int m_nMaxImpressionEntry = 4;

        /*
         * Constructor
         */
        public CSyndication()
        {
        }

        /*
         * Search SERP
         */
        public void Search(string strTerm)
        {
            string strUrl = FormSearchUrl(strTerm);

            // Each call gets its own WebClient and completion handler, so overlapping searches
            // finish independently.
            WebClient   wc = new WebClient();
            wc.Headers["User-Agent"] = getUserAgent(); 
            // Cancelled or failed downloads are dropped silently, and parse exceptions are
            // swallowed, so in either case m_listingsDownloadedDelegate simply never fires.
            wc.DownloadStringCompleted += (s, e) =>
            {
                if (!e.Cancelled && e.Error == null)
                {
                    string strData = e.Result.ToString();

                    try
                    {
                        ParseSERPData(strData);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
            wc.DownloadStringAsync(new System.Uri(strUrl));
        }

        private string FormSearchUrl(string strTerm)
        {
            string strUrl = m_strSyndicationHost + "/v2/businesses?";
            // The term is percent-escaped. The point's X is sent as lat and its Y as lon, both
            // formatted with the invariant culture so the decimal separator is a dot under any
            // locale.
            strUrl += "search_term=" + System.Uri.EscapeDataString(strTerm);
            strUrl += "&lat=" + App.m_location.getPoint().X.ToString(CultureInfo.InvariantCulture) + "&lon=" + App.m_location.getPoint().Y.ToString(CultureInfo.InvariantCulture);
            strUrl += "&format=json";
            strUrl += "&api_key=" + m_strAPIKey;

            // The tracking parameter names contain square brackets, so the names are
            // percent-escaped as well as the values.
            strUrl += "&" + System.Uri.EscapeDataString("ypc[partner_id]") + "=" + System.Uri.EscapeDataString(getPartnerId());
            strUrl += "&" + System.Uri.EscapeDataString("ypc[visitor]") + "=" + System.Uri.EscapeDataString(getVisitorId());
            strUrl += "&" + System.Uri.EscapeDataString("ypc[request_id]") + "=" + System.Uri.EscapeDataString(getRequestId());

            return strUrl;
        }

        private void ParseSERPData(string strData)
        {
            // JObject.Parse throws on malformed JSON, and the catch in Search absorbs it.
            JObject jsonData = JObject.Parse(strData);

            // the query result is array with key 'business'
            var businesses = from serp in (JArray)jsonData["businesses"]
                             select new CSERPListing
                             {
                                 // The LINQ query is deferred: these casts run only when
                                 // App.AppendBusinessSERP enumerates the sequence, so any
                                 // exception from a missing or mistyped field is raised during
                                 // that call.
                                 ListingID = (string)serp["listing_id"],
                                 Name = (string)serp["name"],
                                 StreetAddress = (string)serp["address"],
                                 City = (string)serp["city"],
                                 Zip = (string)serp["zip"],
                                 Distance = (double)serp["distance"],
                                 Rating = (double)serp["average_rating"]
                             };

            // append deep copy of the new list
            App.AppendBusinessSERP(businesses);

            // Listeners are told only after the new listings have been handed to App.
            if (m_listingsDownloadedDelegate != null)
            {
                m_listingsDownloadedDelegate();
            }
        }

        /*
         * Search HotDeals
         */
        public void SearchDeals(string strCategory, bool bNewCategory)
        {
            // A new category restarts paging at offset 0, which also makes ParseDealData replace
            // the list rather than append to it.
            if (bNewCategory)
            {
                m_nNumDealsDownloaded = 0;
            }

            // The offset is read now, but the counter only moves when a response is parsed, so a
            // second call made before the first reply arrives reuses the same offset.
            string strUrl = FormDealUrl(strCategory, m_nNumDealsDownloaded);

            WebClient wc = new WebClient();
            wc.Headers["User-Agent"] = getUserAgent();
            // As with Search, failed or cancelled downloads are ignored and no delegate is called.
            wc.DownloadStringCompleted += (s, e) =>
            {
                if (!e.Cancelled && e.Error == null)
                {
                    string strData = e.Result.ToString();

                    ParseDealData(strData);
                }
            };
            wc.DownloadStringAsync(new System.Uri(strUrl));
        }

        private string FormDealUrl(string strCategory, int nOffset)
        {
            string strUrl = m_strSyndicationHost + "/v2/businesses?";
            // The COUPON refinement limits results to businesses that offer coupons.
            strUrl += "category[]=" + System.Uri.EscapeDataString(strCategory);
            strUrl += "&refinements[features]=COUPON";
            // For example, offset 0 gives limit=4; after a first reply of 4 businesses the next
            // call sends offset=4 with limit=10, and the one after that sends offset=14.
            strUrl += "&limit=" + (nOffset == 0 ? m_nDealsInitial : m_nDealsLimit);
            strUrl += "&offset=" + nOffset;
            strUrl += "&lat=" + App.m_location.getPoint().X.ToString(CultureInfo.InvariantCulture) + "&lon=" + App.m_location.getPoint().Y.ToString(CultureInfo.InvariantCulture);
            strUrl += "&prof=yp30";
            strUrl += "&format=json";
            strUrl += "&api_key=" + m_strAPIKey;

            // Reads the constant directly; this is the same value getPartnerId returns.
            strUrl += "&" + System.Uri.EscapeDataString("ypc[partner_id]") + "=" + System.Uri.EscapeDataString(m_strPartnerId);
            strUrl += "&" + System.Uri.EscapeDataString("ypc[visitor]") + "=" + System.Uri.EscapeDataString(getVisitorId());
            strUrl += "&" + System.Uri.EscapeDataString("ypc[request_id]") + "=" + System.Uri.EscapeDataString(getRequestId());
            strUrl += "&" + System.Uri.EscapeDataString("ypc[page_id]") + "=100";

            return strUrl;
        }

        private void ParseDealData(string strData)
        {
            try
            {
                JObject jsonData = JObject.Parse(strData);

                // A missing total_available makes this cast fail, and the whole parse is abandoned
                // in the catch without calling the delegate.
                int nTotalDealsAvailable = (int)jsonData["total_available"];
                bool bNewDeals = true;
                // Decided before the counter advances: the first page replaces the shared list,
                // and later pages append to it.
                if (m_nNumDealsDownloaded > 0)
                {
                    bNewDeals = false;
                }
                // The total is stored on the shared list even when no deal on the page is
                // accepted.
                App.m_hotDealsList.TotalAvailable = nTotalDealsAvailable;

                HotDealsItem firstDeal = null;
                if (nTotalDealsAvailable > 0)
                {
                    List<HotDealsItem> deals = new List<HotDealsItem>();

                    var dealBusinesses = from serp in (JArray)jsonData["businesses"]
                                         select serp;
                    foreach (var serp in dealBusinesses)
                    {
                        // Only the first coupon of each business is used. Businesses with no
                        // coupons array, or an empty one, are skipped but still counted toward the
                        // offset.
                        JArray nCoupons = (JArray)serp["coupons"];
                        if (nCoupons != null && nCoupons.Count > 0)
                        {
                            HotDealsItem newItem = new HotDealsItem
                            {
                                ListingID = (string)serp["listing_id"],
                                Name = (string)serp["name"],
                                Title = (string)nCoupons[0]["coupon_title"],
                                Distance = (double)serp["distance"],
                                CouponID = (string)nCoupons[0]["id"],
                                Impression_Data = (JObject)serp["impression_data"]
                            };
                            // A deal is kept only when all five of these fields were present;
                            // Distance is a double and is not tested here.
                            if (newItem.ListingID != null && newItem.Name != null &&
                                newItem.Title != null && newItem.CouponID != null && newItem.Impression_Data != null)
                            {
                                // The coupon title arrives HTML-encoded, so an entity such as
                                // &amp; becomes & here.
                                newItem.Title = HttpUtility.HtmlDecode(newItem.Title);

                                deals.Add(newItem);
                                if (firstDeal == null)
                                {
                                    firstDeal = newItem;
                                }
                            }
                        }
                    }
                    // Advances by the number of businesses in the response, not by the deals kept,
                    // so the next offset follows the server's own paging. Count() enumerates the
                    // JArray again to get this.
                    m_nNumDealsDownloaded += dealBusinesses.Count();

                    if (bNewDeals)
                    {
                        // The second argument is the raw business count, which can exceed
                        // deals.Count when some businesses were filtered out.
                        App.m_hotDealsList.ReplaceDeals(deals, dealBusinesses.Count());
                    }
                    else
                    {
                        App.m_hotDealsList.AppendDeals(deals, dealBusinesses.Count());
                    }
                }
                else
                {
                    // An empty result resets paging to offset 0. The list is still replaced or
                    // appended with nothing, so its state reflects the empty reply.
                    m_nNumDealsDownloaded = 0;
                    if (bNewDeals)
                    {
                        App.m_hotDealsList.ReplaceDeals(null, 0);
                    }
                    else
                    {
                        App.m_hotDealsList.AppendDeals(null, 0);
                    }
                }

                // Fires after any successful parse, even with no deals. An exception anywhere
                // above skips it.
                if (m_dealsDownloadedDelegate != null)
                {
                    m_dealsDownloadedDelegate(firstDeal);
                }
            }
            catch (Exception)
            {
            }
        }

        /*
         * Send logging Request Logging when the response page is shown
         */
        public void submitRequestLog(int pageId, int nSearchView=-1, int nSearchType=-1, string strSearchTerm="")
        {
            // create the parameter list from response
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            // These keys become JSON member names in sendToServer, where page_id, search_type_id
            // and search_view are written as bare numbers and every other value is quoted.
            parameters.Add(new KeyValuePair<string, string>("timestamp", getDateTime(false)));
            parameters.Add(new KeyValuePair<string, string>("page_id", pageId.ToString()));
            // The default of -1 means a value was not supplied. For example, pageId 3 with
            // nSearchView 0 yields timestamp, page_id, request_id and search_view in that order.
            if (nSearchView >= 0 || nSearchType >= 0)
            {
                // Takes the id through the shared App.m_syndication instance rather than through
                // this object.
                parameters.Add(new KeyValuePair<string, string>("request_id", App.m_syndication.getRequestId()));
            }
            if (nSearchType >= 0)
            {
                parameters.Add(new KeyValuePair<string, string>("search_type_id", nSearchType.ToString()));
            }
            if (nSearchView >= 0)
            {
                parameters.Add(new KeyValuePair<string, string>("search_view", nSearchView.ToString()));
            }
            // The empty default leaves search_term out of the entry.
            if (strSearchTerm.Length > 0)
            {
                parameters.Add(new KeyValuePair<string, string>("search_term", strSearchTerm));
            }

            // add parameter list to queue for later sending
            if (m_requestLogList == null)
            {
                m_requestLogList = new List<List<KeyValuePair<string, string>>>();
            }
            // With a threshold of 1, every request entry is posted as soon as it is queued.
            m_requestLogList.Add(parameters);
            // send all request logging in the queue
            if (m_requestLogList.Count >= m_nMaxRequestEntry)
            {
                sendLogs(enumLoggingType.LoggingRequest);
            }
        }


        /*
         * Send Click Logging
         */
        public void submitClickLog(string clickId, string impressionId="", string listingId="")
        {
            // form parameters in logging list
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("timestamp", getDateTime(false)));
            parameters.Add(new KeyValuePair<string, string>("click_id", clickId));
            // Empty impression or listing ids are left out; a listing id is sent under the key id.
            if (impressionId.Length > 0)
            {
                parameters.Add(new KeyValuePair<string, string>("impression_id", impressionId));
            }
            if (listingId.Length > 0)
            {
                parameters.Add(new KeyValuePair<string, string>("id", listingId));
            }

            // add parameter list to queue for later sending
            if (m_clickLogList == null)
            {
                m_clickLogList = new List<List<KeyValuePair<string, string>>>();
            }
            m_clickLogList.Add(parameters);
            // send all click logging in the queue
            if (m_clickLogList.Count >= m_nMaxClickEntry)
            {
                sendLogs(enumLoggingType.LoggingClick);
            }
        }

        /*
         * Send business impression logs
         */
        public void submitBusinessImpressionLog(string strImpressions)
        {
            // form parameters in logging list
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("timestamp", getDateTime(true)));
            // impression_data is inserted unquoted by sendToServer, so the caller must pass text
            // that is already valid JSON.
            parameters.Add(new KeyValuePair<string, string>("impression_data", strImpressions));

            // add parameter list to queue for later sending
            if (m_impressionLogList == null)
            {
                m_impressionLogList = new List<List<KeyValuePair<string, string>>>();
            }
            m_impressionLogList.Add(parameters);
            // send all impression logging in the queue
            if (m_impressionLogList.Count >= m_nMaxImpressionEntry)
            {
                sendLogs(enumLoggingType.LoggingImpression);
            }
        }

        /// <summary>
        /// Flushes every non-empty queue, then blocks the calling thread until the request and
        /// click POSTs have completed or failed.
        /// </summary>
        public void sendAllLogs()
        {
            if (m_requestLogList != null)
            {
                sendLogs(enumLoggingType.LoggingRequest);
            }
            else
            {
                // With nothing queued no send will signal this handle, so it is set here instead.
                m_waitHandles[0].Set();
            }
            if (m_clickLogList != null)
            {
                sendLogs(enumLoggingType.LoggingClick);
            }
            else
            {
                m_waitHandles[1].Set();
            }
            if (m_impressionLogList != null)
            {
                sendLogs(enumLoggingType.LoggingImpression);
            }

            // Blocks until both the request and click sends signal. Only those two queues have
            // wait handles, so impression sends are never waited for. If either queue was empty
            // and nothing was sent, its handle is set directly so the wait does not block on it.
            WaitHandle.WaitAll(m_waitHandles);
        }

        private string getDateTime(bool bImpressionLogging)
        {
            // The local time is converted to UTC, so timestamps do not depend on the device's time
            // zone.
            DateTime localDateTime = DateTime.Now;
            DateTime utcDateTime = TimeZoneInfo.ConvertTime(localDateTime, TimeZoneInfo.Utc);

            // the short date/time format is used for all logging types
            bImpressionLogging = true;

            string strDateTime;
            if(bImpressionLogging)
            {
                // The components are not zero-padded, so a month of 3, an hour of 9 and a minute
                // of 5 print as 3, 9 and 5.
                strDateTime = string.Format("{0}-{1}-{2} {3}:{4}:{5}",
                    utcDateTime.Year, utcDateTime.Month, utcDateTime.Day,
                    utcDateTime.Hour, utcDateTime.Minute, utcDateTime.Second);
            }
            else
            {
                strDateTime = string.Format("{0} {1} {2} {3}:{4}:{5} {6} {7}",
                    utcDateTime.DayOfWeek, utcDateTime.Month, utcDateTime.Day,
                    utcDateTime.Hour, utcDateTime.Minute, utcDateTime.Second,
                    TimeZoneInfo.Utc.BaseUtcOffset, utcDateTime.Year);
            }

            return strDateTime;
        }

        private void sendLogs(enumLoggingType enumType)
        {
            // sendToServer builds the whole body string before it returns, so nulling the queue
            // right afterwards cannot alter a POST already in flight.
            switch (enumType)
            {
                case enumLoggingType.LoggingRequest:
                    sendToServer("log_requests", "requests", m_requestLogList, m_waitHandles[0]);
                    m_requestLogList = null;
                    break;
                case enumLoggingType.LoggingClick:
                    sendToServer("log_clicks", "clicks", m_clickLogList, m_waitHandles[1]);
                    m_clickLogList = null;
                    break;
                case enumLoggingType.LoggingImpression:
                    // No wait handle is passed here, so nothing ever waits for impression sends.
                    sendToServer("log_impressions", "impressions", m_impressionLogList);
                    m_impressionLogList = null;
                    break;
            }
        }

        private void sendToServer(string strUri, string loggingType, List<List<KeyValuePair<string, string>>> logList,
            AutoResetEvent waitObject=null)
        {
            // form logging body by filling logging list
            string strLoggingList = "";
            // Each queued entry becomes one JSON object; for example, a click entry with timestamp
            // and click_id becomes {"timestamp":"...","click_id":"..."}.
            foreach (List<KeyValuePair<string, string>> parameters in logList)
            {
                string strLoggingSingleItem = "";
                foreach (KeyValuePair<string, string> kp in parameters)
                {
                    if (strLoggingSingleItem.Length > 0)
                    {
                        strLoggingSingleItem += "\x002C";
                    }

                    strLoggingSingleItem += "\x0022" + kp.Key + "\x0022:";
                    // impression_data is already JSON text and the next three keys hold numbers,
                    // so their values are written without quotes.
                    if (kp.Key.Equals("impression_data"))
                    {
                        strLoggingSingleItem += kp.Value;
                    }
                    else if(kp.Key.Equals("search_view") || kp.Key.Equals("search_type_id")
                        || kp.Key.Equals("page_id"))
                    {
                        strLoggingSingleItem += kp.Value;
                    }
                    else
                    {
                        strLoggingSingleItem += "\x0022" + kp.Value + "\x0022";
                    }
                }

                if (strLoggingList.Length > 0)
                {
                    strLoggingList += "\x002C";
                }
                // Objects are joined with commas, and the joined text is wrapped in square
                // brackets below to form a JSON array.
                strLoggingList += "\x007B" + strLoggingSingleItem + "\x007D";
            }

            string strLoggingBody = "format=json";
            strLoggingBody += "&api_key=" + m_strAPIKey;
            strLoggingBody += "&" + System.Uri.EscapeDataString("ypc[visitor]") + "=" + System.Uri.EscapeDataString(getVisitorId());
            strLoggingBody += "&" + System.Uri.EscapeDataString("ypc[request_id]") + "=" + System.Uri.EscapeDataString(getRequestId());
            strLoggingBody += "&" + System.Uri.EscapeDataString("ypc[partner_id]") + "=" + System.Uri.EscapeDataString(m_strPartnerId);
            // The array goes under the field named by loggingType (requests, clicks or
            // impressions) and is percent-escaped as a whole to fit the form encoding.
            strLoggingBody += "&" + loggingType + "=" + System.Uri.EscapeDataString("[" + strLoggingList + "]");

            // send a logging json to server
            strUri = m_strSyndicationHost + "/v1/logger/" + strUri;
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(strUri);
            webRequest.UserAgent = getUserAgent();
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded";

            // Set request state
            LoggingSendingState requestState = new LoggingSendingState();
            requestState.webRequest = webRequest;
            requestState.strLoggingBody = strLoggingBody;
            requestState.waitObject = waitObject;

            // post stream
            webRequest.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), requestState);
        }

        // post json request to server
        private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            // The callback is static, so all its data comes through the state object.
            LoggingSendingState state = (LoggingSendingState)asynchronousResult.AsyncState;
            HttpWebRequest request = state.webRequest;

            try
            {
                // End the operation
                Stream postStream = request.EndGetRequestStream(asynchronousResult);

                string strLoggingBody = state.strLoggingBody;

                // Convert the string into a byte array.
                byte[] strLoggingByteArray = System.Text.Encoding.UTF8.GetBytes(strLoggingBody);

                // Write to the request stream.
                postStream.Write(strLoggingByteArray, 0, strLoggingBody.Length);
                postStream.Close();

                // Start the asynchronous operation to get the response
                request.BeginGetResponse(new AsyncCallback(GetResponseCallback), state);
            }
            catch (Exception)
            {
                // signal that sending is finished
                if (state.waitObject != null)
                {
                    state.waitObject.Set();
                }
            }
        }

        // get response from server
        private static void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            LoggingSendingState state = (LoggingSendingState)asynchronousResult.AsyncState;
            HttpWebRequest request = state.webRequest;
            // The handle is read up front so it can be set whatever happens below.
            AutoResetEvent notifyObject = state.waitObject;

            // End the operation
            if (request.HaveResponse)
            {
                try
                {
                    HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                    Stream streamResponse = response.GetResponseStream();

                    StreamReader streamRead = new StreamReader(streamResponse);
                    // The body is read to the end and discarded; only the completion of the send
                    // matters.
                    streamRead.ReadToEnd();
                    streamResponse.Close();
                    streamRead.Close();

                    // Release the response object resources.
                    response.Close();
                }
                catch (Exception)
                {
                }
            }

            // signal that sending is finished
            if (notifyObject != null)
            {
                notifyObject.Set();
            }
        }


        /*
         * Header part
         */
        private string CreateUserAgent()
        {
            string strSDKver = GetVersionInfo(true);

            // The result is a chain of key=value pairs joined by semicolons. dev and devm both
            // carry the device name, and the screen sizes and capability flags are fixed text.
            string strUA = "label=ypmobapp";
            strUA += ";anv=SelreNo" + strSDKver;
            strUA += ";os=" + Environment.OSVersion;
            strUA += ";dev=" + DeviceExtendedProperties.GetValue("DeviceName");
            strUA += ";devm=" + DeviceExtendedProperties.GetValue("DeviceName");
            strUA += ";man=" + DeviceExtendedProperties.GetValue("DeviceManufacturer");
            strUA += ";brw=Microsoft Internet Explorer";
            strUA += ";shwd=800x480";
            strUA += ";shwa=800x480";
            strUA += ";cs=yes";
            strUA += ";is=yes";
            strUA += ";as=yes";
            strUA += ";vs=yes";
            strUA += ";jss=yes";

            if (m_strLoadStatus.Length > 0)
            {
                strUA += ";ls=" + m_strLoadStatus;
            }

            // append original User Agent
            if (m_strOrgUserAgent != null)
            {
                // The original user agent is appended last, wrapped in @#@[ and ]@#@ markers.
                strUA += String.Format(";ua=@#@[{0}]@#@", m_strOrgUserAgent);
            }

            // The string is cached only once the original user agent is known, so an earlier call
            // does not freeze a composite that lacks it.
            if(m_strOrgUserAgent!=null)
                m_strUserAgent = strUA;

            return strUA;
        }

        public string GetVersionInfo(bool bNumberOnly)
        {
            // Assembly.FullName reads "Name, Version=a.b.c.d, Culture=..., PublicKeyToken=...", so
            // splitting on commas leaves " Version=a.b.c.d", with a leading space, at index 1.
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] assemblyparts = asm.FullName.Split(new char[] { ',' });

            if (bNumberOnly)
            {
                // Skipping the nine characters of " Version=" leaves "a.b.c.d".
                return assemblyparts[1].Substring(9);
            }

            // Otherwise the method returns " Version a.b.c.d", keeping the leading space.
            return assemblyparts[1].Replace('=', ' ');
        }

        public string getYPHost()
        {
            return m_strYPHost;
        }

        public string getPartnerId()
        {
            return m_strPartnerId;
        }

        public string getVisitorId()
        {
            // Storage is consulted only once per instance; after that the cached field is
            // returned.
            if (m_strVisitorId.Length == 0)
            {
                // App.m_appSettingsLock serializes access to ApplicationSettings with any other
                // code that takes the same lock.
                lock (App.m_appSettingsLock)
                {
                    IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
                    if (appSettings.Contains(m_strVisitorIdKey))
                    {
                        m_strVisitorId = (string)appSettings[m_strVisitorIdKey];
                    }
                    else
                    {
                        // On first use a fresh GUID is created and written into the settings, so
                        // later runs read it back.
                        m_strVisitorId = Guid.NewGuid().ToString();
                        appSettings[m_strVisitorIdKey] = m_strVisitorId;
                    }
                }
            }

            return m_strVisitorId;
        }

        public string getRequestId()
        {
            // no duplicated guid
            if (m_strRequestId.Length == 0)
            {
                // The id is generated once and then reused by every URL and log body until
                // setRequestId or loadRequestId replaces it.
                m_strRequestId = Guid.NewGuid().ToString();
            }

            return m_strRequestId;
        }

        public void setRequestId(string strNewRequestId)
        {
            // Passing an empty string makes the next getRequestId call generate a fresh GUID.
            m_strRequestId = strNewRequestId;
        }

        public void loadRequestId(IDictionary<string, object> stateDict)
        {
            // A missing key restores an empty string, which is replaced by a new GUID, so the id
            // is never empty after loading.
            m_strRequestId = (string)StateUtils.RestoreState(stateDict, m_strRequestIdKey, "");
            if (m_strRequestId.Length == 0)
            {
                m_strRequestId = Guid.NewGuid().ToString();
            }
        }

        public void saveRequestId(IDictionary<string, object> stateDict)
        {
            // An empty id is not written into the state dictionary.
            if (m_strRequestId.Length > 0)
            {
                StateUtils.PreserveState(stateDict, m_strRequestIdKey, m_strRequestId);
            }
        }


        private string getUserAgent()
        {
            // Null means nothing is cached yet, so the string is rebuilt on this call.
            if (m_strUserAgent == null)
            {
                return CreateUserAgent();
            }

            return m_strUserAgent;
        }

        public string getWBCustomHeader()
        {
            // create web view custom header
            string strCustomHeader = "MOBYP_LAYOUT: 3\r\n";
            // Each header line ends in CRLF, so further lines can be appended directly.
            strCustomHeader += "MOBYP_NAVBOTTOM: 0\r\n";
            strCustomHeader += "MOBYP_FOOTER: 0\r\n";
            strCustomHeader += "MOBYP_PROMO: 0\r\n";
            strCustomHeader += String.Format("partnerid: {0}\r\n", m_strPartnerId);

            // add page_location
            if (App.m_location != null && App.m_location.isAddressAvailable())
            {
                strCustomHeader += String.Format("Page-Location: {0}\r\n", App.m_location.getDisplayAddress());
            }

            return strCustomHeader;
        }

        public void LoadOriginalUserAgent(bool bDetectAgain)
        {
            // load from db
            if (m_strOrgUserAgent == null)
            {
                lock (App.m_appSettingsLock)
                {
                    IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
                    if (appSettings.Contains(m_strOrgUAKey))
                    {
                        m_strOrgUserAgent = (string)appSettings[m_strOrgUAKey];
                    }
                }
            }

            // The flag is set to the argument whether or not a stored value was found.
            m_bDetectOrginalUA = bDetectAgain;
        }

        public bool DetectOriginalUA
        {
            get { return m_bDetectOrginalUA; }
        }

        public string OriginalUserAgent
        {
            get { return m_strOrgUserAgent; }
            // The new value is persisted and the flag cleared, but a composite user agent already
            // cached in m_strUserAgent is not rebuilt here, so getUserAgent keeps returning it.
            set
            {
                m_strOrgUserAgent = value;
                lock (App.m_appSettingsLock)
                {
                    IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
                    appSettings[m_strOrgUAKey] = m_strOrgUserAgent;
                }
                m_bDetectOrginalUA = false;
            }
        }
    }
}
