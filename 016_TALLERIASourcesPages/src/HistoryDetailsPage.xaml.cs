/*
 * Shows one entry of the sync history. The page reads an index from its navigation query and asks
 * the sync service to fill an Intent with that entry's extras. It then writes the date, time,
 * status, size and duration into text fields. Per-database counters arrive as extras whose keys
 * end in a database index; they are gathered into DatabaseDetails objects, one slot per reported
 * database, and contacts entries are placed in the panorama. When the service returns a nonzero
 * code, the content panel is hidden instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Text;

using com.tortatra.service;
using com.tortatra.service.phonebackupClient;
using com.tortatra.service.sync;
using com.tortatra.basis;

using Logging;

namespace TALLERIA.Sources.Pages
{
    /// <summary>
    /// To make DatabaseDetails variable accessible
    /// </summary>
    public class DatabaseDetails
    {
        /// <summary>
        /// All values are strings converted from Intent extras. A property stays null when the
        /// history has no key for that database index, and Header2 is set only for contacts
        /// entries.
        /// </summary>
        public string Header2 { get; set; }
        public string DatabaseName { get; set; }
        public string ClientAdded { get; set; }
        public string ClientUpdated { get; set; }
        public string ClientDeleted { get; set; }
        public string ServerAdded { get; set; }
        public string ServerUpdated { get; set; }
        public string ServerDeleted { get; set; }

        /// <summary>
        /// Every property starts null, which lets the display loop test DatabaseName for null to
        /// skip databases whose id never arrived.
        /// </summary>
        public DatabaseDetails()
        {
            Header2 = null;
            DatabaseName = null;
            ClientAdded = null;
            ClientUpdated = null;
            ClientDeleted = null;
            ServerAdded = null;
            ServerUpdated = null;
            ServerDeleted = null;
        }
    }

    public partial class HistoryDetailsPage : PhoneApplicationPage
    {
        private const string TAG = "HistoryDetailsPage - ";

        /// <summary>
        /// Query-string key carrying the history position; a navigation URI ending in ?index=3
        /// leads to displayHistory(3).
        /// </summary>
        public const string HISTORY_INDEX = "index";

        /// <summary>
        /// Client taken from the App at construction and passed to the sync service for every
        /// history lookup.
        /// </summary>
        private IPhonebackupClient mClient;

        public HistoryDetailsPage()
        {
            App currentApp = (App)Application.Current;
            mClient = currentApp.Client;
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string selectedIndex;
            if (NavigationContext.QueryString.TryGetValue(HISTORY_INDEX, out selectedIndex))
            {
                // Int32.Parse throws FormatException on a non-numeric value, and nothing in this
                // method catches it. A missing key skips the display entirely.
                int i = Int32.Parse(selectedIndex);
                displayHistory(i);
            }
            base.OnNavigatedTo(e);
        }

        public void displayHistory(int index)
        {
            // getSyncHistory fills this Intent's extras with the entry at index. The code treats a
            // return of 0 as success and any other value as failure.
            Intent i = new Intent(SyncCoreServices.ACTION_GET_SYNC_HISTORY);
            int error = PhonebackupSyncCoreServices.getSyncHistory(mClient, i, index);
            if (error == 0)
            {
                ContentPanel.Visibility = Visibility.Visible;

                // The extras dictionary is captured here and scanned later for the per-database
                // keys.
                Dictionary<string, object> parameter = i.Parameters;

                // Date and Time 
                DateTime date = new DateTime(i.getLongExtra("SyncHistoryDate", 0L));
                // The stored value is read as DateTime ticks; "d" and "t" give the short date and
                // short time of the current culture.
                HistoryDate.Text = date.ToString("d");
                ValueTime.Text = date.ToString("t");
                i.removeExtra("SyncHistoryDate");

                // Error code
                int status = i.getIntExtra("SyncHistoryError", 0);
                i.removeExtra("SyncHistoryError");
                ValueStatus.Text = IXNOTIAAppResources.TextResources.SyncLogCodeLabel;
                // The numeric code is appended to the label; status 8197, for example, shows the
                // label followed by 8197.
                ValueStatus.Text += status.ToString();

                // Status
                ValueStatus1.Text = "";
                // Each listed code selects one localized status text, and 8214 and 0 share the
                // success text. Any unlisted code, for example 9000, uses the generic failure text
                // formatted with that code.
                switch (status)
                {
                    case 8214: 
                    case 0:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_succed;
                        break;
                    case 8239:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_stopped_no_change;
                        break;
                    case 8197:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_stopped;
                        break;
                    case 8227:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_low_battery;
                        break;
                    case 8238:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_daily_nb_reached;
                        break;
                    case 8216:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_network_roaming;
                        break;
                    case 8217:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_network_wifi;
                        break;
                    case 8221:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_sim_swap_forbidden;
                        break;
                    case 8225:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_partial_sync;
                        break;
                    case 8229:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_token_expired;
                        break;
                    case 8209:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_bad_authentication;
                        break;
                    case 8210:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_unknown_device;
                        break;
                    case 8215:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_new_critical_version;
                        break;
                    case 8194:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_internal;
                        break;
                    case 8195:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_not_enough_memory;
                        break;
                    case 8196:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_communication;
                        break;
                    case 8198:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_information_missing;
                        break;
                    case 8199:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_bad_request;
                        break;
                    case 8200:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_command_failed;
                        break;
                    case 8201:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_database_not_found;
                        break;
                    case 8202:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_login_missing;
                        break;
                    case 8203:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_pwd_missing;
                        break;
                    case 8204:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_url_missing;
                        break;
                    case 8205:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_bad_url;
                        break;
                    case 8206:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_forbidden;
                        break;
                    case 8207:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_no_revision_date;
                        break;
                    case 8208:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_user_deactivated;
                        break;
                    case 8211:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_no_response;
                        break;
                    case 8212:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_database_client_full;
                        break;
                    case 8213:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_server;
                        break;
                    case 8219:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_sync_already_started;
                        break;
                    case 8220:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_roaming_not_allowed;
                        break;
                    case 8222:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_skipped_files;
                        break;
                    case 8223:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_not_allowed;
                        break;
                    case 8224:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_database_server_full;
                        break;
                    case 8226:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_service_unavailable;
                        break;
                    case 8228:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_not_initialized;
                        break;
                    case 8230:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_wifi_auth_requested;
                        break;
                    case 8231:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_gateway_timeout;
                        break;
                    case 8232:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_cookie_expired;
                        break;
                    case 8218:
                    case 8233:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_http_communication;
                        break;
                    case 8234:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_ssl_peer_unverified;
                        break;
                    case 8235:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_precondition_failed;
                        break;
                    case 8236:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_calendar_not_selected;
                        break;
                    case 8237:
                        ValueStatus1.Text += IXNOTIAAppResources.TextResources.HistoryDetails_page_status_calendar_not_available;
                        break;
                    default:
                        ValueStatus1.Text += string.Format(IXNOTIAAppResources.TextResources.HistoryDetails_page_status_fails_with_error, status);
                        break;
                }

                // On status 0 the code line is cleared so success shows only its text. 8214 keeps
                // its code line.
                if (status == 0)
                {
                    ValueStatus.Text = "";
                }

                // Size
                int size = i.getIntExtra("SyncHistorySize", 0);
                i.removeExtra("SyncHistorySize");
                StringBuilder builder = new StringBuilder();
                // Integer division truncates and the limits are strict. 1,500,000 gives 1 with the
                // mega suffix, 2048 gives 2 kilo, exactly 1024 stays 1024 with the octet suffix,
                // and zero or a negative size leaves the field empty.
                if (size > 1048576)
                {
                    builder.Append((size / 1048576) + IXNOTIAAppResources.TextResources.HistoryDetails_page_size_mega);
                }
                else if (size > 1024)
                {
                    builder.Append((size / 1024) + IXNOTIAAppResources.TextResources.HistoryDetails_page_size_kilo);
                }
                else if (size > 0)
                {
                    builder.Append(size + IXNOTIAAppResources.TextResources.HistoryDetails_page_size_octet);
                }
                ValueSize.Text = builder.ToString();

                // Duration
                long longDate = i.getLongExtra("SyncHistoryDuration", 0);
                i.removeExtra("SyncHistoryDuration");
                // The duration ticks are treated as a time of day, so only hours, minutes and
                // seconds show. A 25-hour duration wraps to 01:00:00.
                DateTime date2 = new DateTime(longDate);
                builder = new StringBuilder();
                builder.Append(date2.ToString("HH"));
                builder.Append(":");
                builder.Append(date2.ToString("mm"));
                builder.Append(":");
                // An all-zero time shows 00:00:01, so a sub-second or zero duration reads as one
                // second. An exact 24-hour duration shows 00:00:01 as well.
                if (date2.Hour == 0 && date2.Minute == 0 && date2.Second == 0)
                {
                    builder.Append("01");
                }
                else
                {
                    builder.Append(date2.ToString("ss"));
                }
                // Each duration string ends with a trailing space.
                builder.Append(" ");

                ValueDuration.Text = builder.ToString();

                // DATABASES DETAILS

                int dbNumber = i.getIntExtra("SyncHistoryDbNumber", 0);
                List<DatabaseDetails> databaseList = new List<DatabaseDetails>();
                // The list is pre-filled so the index parsed from a key suffix can address its
                // slot directly. The number of slots equals dbNumber, which is 0 when the extra is
                // absent.
                for (int j = 0; j < dbNumber; j++)
                {
                    databaseList.Add(new DatabaseDetails());
                }

                // Dictionary order is not fixed, but each key sets its own field, so order only
                // matters for the last-error text. Each suffix must parse as an integer below
                // dbNumber; otherwise Convert or ElementAt throws, and nothing here catches it.
                foreach (KeyValuePair<string, object> pair in parameter)
                {
                    String Key = pair.Key;

                    if (Key.StartsWith("SyncHistoryClientAdded"))
                    {
                        // The key SyncHistoryClientAdded0 gives idb 0, so its value goes to the
                        // first slot.
                        int idb = Convert.ToInt32(Key.Substring("SyncHistoryClientAdded".Length));
                        databaseList.ElementAt(idb).ClientAdded = Convert.ToString(pair.Value);
                    }
                    else if (Key.StartsWith("SyncHistoryClientUpdated"))
                    {
                        int idb = Convert.ToInt32(Key.Substring("SyncHistoryClientUpdated".Length));
                        databaseList.ElementAt(idb).ClientUpdated = Convert.ToString(pair.Value);
                    }
                    else if (Key.StartsWith("SyncHistoryClientDeleted"))
                    {
                        int idb = Convert.ToInt32(Key.Substring("SyncHistoryClientDeleted".Length));
                        databaseList.ElementAt(idb).ClientDeleted = Convert.ToString(pair.Value);
                    }
                    else if (Key.StartsWith("SyncHistoryServerAdded"))
                    {
                        int idb = Convert.ToInt32(Key.Substring("SyncHistoryServerAdded".Length));
                        databaseList.ElementAt(idb).ServerAdded = Convert.ToString(pair.Value);
                    }
                    else if (Key.StartsWith("SyncHistoryServerUpdated"))
                    {
                        int idb = Convert.ToInt32(Key.Substring("SyncHistoryServerUpdated".Length));
                        databaseList.ElementAt(idb).ServerUpdated = Convert.ToString(pair.Value);
                    }
                    else if (Key.StartsWith("SyncHistoryServerDeleted"))
                    {
                        int idb = Convert.ToInt32(Key.Substring("SyncHistoryServerDeleted".Length));
                        databaseList.ElementAt(idb).ServerDeleted = Convert.ToString(pair.Value);
                    }
                    else if (Key.StartsWith("SyncHistoryDbId"))
                    {
                        // SyncHistoryDbNumber does not start with this prefix, so the count key
                        // never reaches this branch.
                        int idb = Convert.ToInt32(Key.Substring("SyncHistoryDbId".Length));
                        int dbname = Convert.ToInt32(pair.Value);

                        // Id 2 sets both the name and Header2 to the contacts title. Any other id
                        // gets the unknown title and leaves Header2 null, so it never passes the
                        // contacts filter below.
                        if (dbname == 2)
                        {
                            // "Contacts"
                            databaseList.ElementAt(idb).DatabaseName = IXNOTIAAppResources.TextResources.SyncLogTitleContact;
                            databaseList.ElementAt(idb).Header2 = IXNOTIAAppResources.TextResources.SyncLogTitleContact;
                        }
                        else
                        {
                            // unknown
                            databaseList.ElementAt(idb).DatabaseName = IXNOTIAAppResources.TextResources.SyncLogTitleUnknown;
                        }
                    }
                    else if (Key.StartsWith("SyncHistoryLastError"))
                    {
                        // Only these two codes replace the whole status text set above; any other
                        // last-error code leaves it unchanged.
                        int error_code = Convert.ToInt32(pair.Value);
                        switch (error_code)
                        {
                            case 8212:
                                ValueStatus1.Text = IXNOTIAAppResources.TextResources.HistoryDetails_page_status_database_client_full;
                                break;
                            case 8224:
                                ValueStatus1.Text = IXNOTIAAppResources.TextResources.HistoryDetails_page_status_database_server_full;
                                break;
                        }
                    }
                }

                // Only entries named with the contacts title are shown. The panorama must already
                // hold at least one item or nothing is added.
                foreach (DatabaseDetails details in databaseList)
                {
                    if (details.DatabaseName != null && details.DatabaseName.CompareTo(IXNOTIAAppResources.TextResources.SyncLogTitleContact) == 0)
                    {
                        try
                        {
                            if (LogPanorama.Items.Count > 0)
                            {
                                // With two or more items, the last one is removed before adding.
                                // Items [A, B] become [A, details], and [A] becomes [A, details].
                                // Several contacts entries therefore replace each other, leaving
                                // the last one.
                                if (LogPanorama.Items.Count() > 1)
                                {
                                    LogPanorama.Items.Remove(LogPanorama.Items[LogPanorama.Items.Count - 1]);
                                }
                                LogPanorama.Items.Add(details);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure while changing the panorama is only logged, and the loop
                            // moves on to the next entry.
                            Log.e(TAG + "displayHistory : " + e.Message);
                        }
                    }
                   
                }
            }
            else
            {
                // On a nonzero service result no field is filled, and the whole content panel is
                // hidden.
                ContentPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The page is opened only from the logs page, so Back is left to the default back
        /// navigation, which returns to it; the logs page rebuilds its list when shown again.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
        }
    }
}
