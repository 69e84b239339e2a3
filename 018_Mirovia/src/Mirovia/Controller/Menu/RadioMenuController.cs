/*
 * Fetches a radio menu from one of three sources chosen by the kind of its URI: the web, an XML
 * file in isolated storage or a settings property. The result is fed through the base class state
 * machine. Load first checks the application-wide cache keyed by URL. A cache hit or a synchronous
 * file or settings load goes straight to DisplayMenu. A web load returns at once, and
 * DownloadMenuCompleted later calls Proceed, which runs Parse on the downloaded text. Parse builds
 * items from the XML and stores a copy of the result in that cache, and generateWebURL builds a
 * menu URL from configured properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Logger.Log;
using Microsoft.Devices;
using Mirovia.Controller.Alerts;
using Mirovia.Radio;
using Mirovia.Radio.Pages;
using Platform;

namespace Mirovia.Controller.Menu
{
    public class RadioMenuController : MenuController
    {
        
        /// <summary>
        /// FAIL and DONE mean the load finished synchronously. ASYNC means a download is running
        /// and its completion handler carries on from there.
        /// </summary>
        protected enum LoadState { FAIL, DONE, ASYNC};
        
        /// <summary>
        /// Raw XML text from the last successful download. Parse reads it, and it is not cleared
        /// afterwards.
        /// </summary>
        protected string mMenuDataToParse;
        /// <summary>
        /// Only one download is tracked; loadFromWeb cancels a running one before starting another.
        /// </summary>
        protected MiroviaWebClient mMenuDownload;

        /// <summary>
        /// When true, a failed load produces an empty, completed menu instead of an alert.
        /// </summary>
        protected bool bIgnoreErrorsOnLoad;
        
        public RadioMenuController()
        {
            bIgnoreErrorsOnLoad = false;
        }
        ~RadioMenuController()
        {
            // Disposes any web client still referenced when the controller is finalized.
            if (mMenuDownload != null)
            {
                mMenuDownload.Dispose();
                mMenuDownload = null;
            }
        }
        
        public RadioMenuController(string title, string url, bool bNewIgnoreErrorsOnLoad = false)
            : base(title,url)
        {
            bIgnoreErrorsOnLoad = bNewIgnoreErrorsOnLoad;
        }

        internal bool IsPROKToAdd()
        {
            if (mMenuItemList == null)
            {
                return false;
            }

            // The PRMaxStationsAllowed property must hold a boxed int or the cast throws. For
            // example, a limit of 10 with 9 items allows one more.
            return mMenuItemList.Count < (int)PropertiesManager.GetProperty("PRMaxStationsAllowed");
        }

        public bool RecentlyPlayedOverMax()
        {
            // Returns true once the count reaches the limit, so a limit of 20 with 20 items gives
            // true. Returns false when the list or the setting is missing.
            object theRecentlyPlayedCount = PropertiesManager.GetProperty("MaxRecentlyPlayedAllowed");
            if (mMenuItemList == null || theRecentlyPlayedCount == null || theRecentlyPlayedCount == (object)"")
            {
                return false;
            }
            return mMenuItemList.Count >= (int)theRecentlyPlayedCount;
        }

        //Method specially built to supportDev/debug switching in-the-field back and forth from the QAid tool
        [Conditional("DEBUG")]
        private void inDebugMode_MorphRootIdsIntoDebugUrls()
        {
            // Calls to this method are dropped unless DEBUG is defined. Each row pairs a root id
            // property with the URL to use in its place.
            string[,] idsMappedToUrls = new string[,] {
                {PropertiesManager.GetProperty("mirovia_root_id_local") as string,
                    PropertiesManager.GetProperty("debugRootIds_UseThisUrlForLocalRadio") as string},
                {PropertiesManager.GetProperty("mirovia_root_id_genre") as string,
                    PropertiesManager.GetProperty("debugRootIds_UseThisUrlForGenreRadio") as string}
            };

            //ok, now find the root ID in our 2D array and replace it with its mapped URI if it exists;
            for (int tableID = 0; tableID < 2; tableID++)
            {
                // Matches only "id=<root id>&", so the id must be followed by another parameter.
                // The whole menu URL is then replaced, and the first matching row wins.
                if (mMenuURL.Contains("id=" + idsMappedToUrls[tableID, 0] + "&"))
                {
                    mMenuURL = idsMappedToUrls[tableID, 1];
                    break;
                }
            }
        }

        /// <summary>
        /// Returns 1 whenever a URL is set, whatever the outcome, and 0 only for a null URL.
        /// </summary>
        public override int Load()
        {
            RadioMenuState = MenuState.Loading;

            {
                if (mMenuURL != null)
                {
                    // A cache hit skips fetching and parsing altogether.
                    mMenuItemList = lookupCachedList(mMenuURL);
                    if (mMenuItemList != null)
                    {
                        RadioMenuState = MenuState.Complete;
                        //We found this list somewhere 
                        DisplayMenu();
                    }
                    else
                    {

                        // URIs that are not HTTP, FILE or SETTINGS keep FAIL and get the
                        // ignore-or-alert handling below.
                        LoadState loadState = LoadState.FAIL;

                        Platform.Platform.UriType type = Platform.Platform.GetUriType(mMenuURL);

                        if (type == Platform.Platform.UriType.HTTP)
                        {
                            Logger.Log.Logger.Log("LoadFromWeb() url=" + mMenuURL);
                            loadState = loadFromWeb();
                        }
                        else if (type == Platform.Platform.UriType.FILE)
                        {
                            loadState = loadFromFile();
                        }
                        else if (type == Platform.Platform.UriType.SETTINGS)
                        {
                            loadState = loadFromSettings();
                        }

                        if (loadState == LoadState.ASYNC)
                        {
                            // DownloadMenuCompleted hides the busy indicator again.
                            Mirovia.Radio.BaseRadioApplication.DisplayBusy();
                        }
                        else if (loadState == LoadState.DONE)
                        {
                            if (RadioMenuState != MenuState.Complete)
                            {//Because we may have set menustate to complete if the menu is already made
                                Proceed();
                            }
                            else
                            {
                                DisplayMenu();
                            }
                        }
                        else if (loadState == LoadState.FAIL && bIgnoreErrorsOnLoad)
                        {
                            // The empty list lets Count report 0 rather than -1 for a menu that
                            // failed to load.
                            mMenuItemList = new List<RadioMenuItem>();
                            loadState = LoadState.DONE;
                            RadioMenuState = MenuState.Complete;
                            DisplayMenu();
                        }
                        else if (loadState == LoadState.FAIL)
                        {
                            displayLoadFailAlert();
                        }

                        return 1;
                    }
                }
                else
                {
                    // Setting Error makes the Proceed call below run Activate, which shows the
                    // network error.
                    RadioMenuState = MenuState.Error;
                    Logger.Log.Logger.Log("Couldnt identify format of url failing");
                    Proceed();
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// If the text is not valid XML, this returns 0, shows nothing and leaves the state at
        /// Parsing, so a later Activate parses the same text again.
        /// </summary>
        public override int Parse()
        {
            if (mMenuDataToParse != null)
            {
                if (mMenuItemList != null)
                {
                    mMenuItemList.Clear();
                }
                else
                {
                    mMenuItemList = new List<RadioMenuItem>();
                }

                bool gotRoot = true;
                XElement root = null;
                try
                {
                    root = XElement.Parse(mMenuDataToParse);
                }
                catch (Exception)
                {
                    gotRoot = false;
                }

                if (gotRoot)
                {
                    // Only direct children of the root are read. A folder element becomes a
                    // submenu and a content element a station; any other element name is ignored.
                    IEnumerable<XElement> childUnknown = root.Elements();
                    
                        foreach (XElement element in childUnknown)
                        {
                            if (element.Name == "folder")
                            {
                                AddFolder(new RadioMenuItem(element, true));
                            }
                            else if (element.Name == "content")
                            {
                                AddStation(new RadioMenuItem(element, false));
                            }
                        } 
                   
                        //Save this so it does not need to be reloaded
                        
                        if (BaseRadioApplication.MenuItemListDictionary.ContainsKey(mMenuURL))
                        {
                            BaseRadioApplication.MenuItemListDictionary.Remove(mMenuURL);
                        }
                        BaseRadioApplication.MenuItemListDictionary.Add(mMenuURL, new List<RadioMenuItem>(mMenuItemList));
                        DisplayMenu();
                    return 1;
                }
            }
            else
            {
                // Frame 0 is Parse itself, so the error is tagged with this class and method.
                StackFrame stackFrame = new StackTrace().GetFrame(0);

                BaseRadioApplication.DisplayError("Failed to Download Menu Try Again Later",
                    true, stackFrame.GetMethod().DeclaringType.Name, stackFrame.GetMethod().Name, null);
                return 0;
            }

            return 0;
        }


        /// <summary>
        /// Subclasses can override these hooks to handle items as they are parsed. Here both simply
        /// append in document order.
        /// </summary>
        protected virtual void AddFolder(RadioMenuItem submenu)
        {
            mMenuItemList.Add(submenu);
        }

        protected virtual void AddStation(RadioMenuItem station)
        {
            mMenuItemList.Add(station);
        }

        /// <summary>
        /// Expects a file as WriteToFile writes it: an XmlSerializer List&lt;RadioMenuItem&gt;.
        /// CanDeserialize only checks the root element. A document that passes that check but fails
        /// later throws InvalidOperationException, which becomes FAIL.
        /// </summary>
        protected LoadState loadFromFile()
        {
            if (mMenuURL != null)
            {
                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                if (isf != null)
                {
                    string fileName = Platform.Platform.GetValueFromURI(mMenuURL, "file://");
                    if (fileName != null && fileName.Length > 0 && isf.FileExists(fileName))
                    {
                        try
                        {
                            IsolatedStorageFileStream stream = isf.OpenFile(fileName, FileMode.Open);
                            if (stream != null)
                            {

                                XmlReader xr = XmlReader.Create(stream);

                                XmlSerializer serializer = new XmlSerializer(typeof(System.Collections.Generic.List<RadioMenuItem>));
                                
                                //Always try to deserialize if we see something we get confused by returning true or not
                                if (serializer.CanDeserialize(xr)) 
                                {
                                    List<RadioMenuItem> menuItemList = serializer.Deserialize(xr) as List<RadioMenuItem>;
                                    if (menuItemList != null)
                                    {
                                        mMenuItemList = menuItemList;
                                        // Setting Complete here makes Load call DisplayMenu rather
                                        // than Proceed.
                                        RadioMenuState = MenuState.Complete;
                                        stream.Close();
                                        return LoadState.DONE;
                                    }
                                }
                                else 
                                {
                                    Logger.Log.Logger.Log("Can't Serialize");
                                }
                                stream.Close();
                            }
                        }
                        catch (FileNotFoundException)
                        {
                            return LoadState.FAIL;
                        }
                        catch (InvalidOperationException)
                        {
                            return LoadState.FAIL;
                        }
                    }
                    else
                    {
                        return LoadState.FAIL;
                    }
                }
            }
            return LoadState.FAIL;
        }

        protected LoadState loadFromSettings()
        {
            if (mMenuURL != null)
            {
                int index = 11; //Should be settings//://
                string fileName = mMenuURL.Substring(index);
                if (fileName != null && fileName.Length > 0)
                {
                    // The property must hold a List<RadioMenuItem>; any other type yields null and
                    // FAIL.
                    mMenuItemList = PropertiesManager.GetProperty(fileName) as List<RadioMenuItem>;
                    if (mMenuItemList != null)
                    {
                        RadioMenuState = MenuState.Complete;
                        return LoadState.DONE;
                    }
                }
            }
            
            return LoadState.FAIL;
        }

        protected LoadState loadFromWeb()
        {
            //Cancel previous ones
            if (mMenuDownload != null)
            {
                if (mMenuDownload.IsBusy)
                {
                    // The handler is detached before cancelling so that the cancelled download
                    // does not run DownloadMenuCompleted for the new load.
                    mMenuDownload.DownloadStringCompleted -= DownloadMenuCompleted;
                    mMenuDownload.CancelAsync();
                    mMenuDownload.Dispose();
                    mMenuDownload = null;
                }
                else
                {
                    // An idle client is dropped without Dispose.
                    mMenuDownload = null;
                }
            }

            mMenuDownload = Platform.Platform.getWebClient();
            if (mMenuDownload != null)
            {
                mMenuDownload.DownloadStringCompleted += DownloadMenuCompleted;

                // mMenuURL must be an absolute URI here, or the Uri constructor throws.
                mMenuDownload.DownloadStringAsync(new Uri(mMenuURL));
                return LoadState.ASYNC;
            }
            else
            {
                Logger.Log.Logger.Log("mMenuDownload failed to get new webclient");
                return LoadState.FAIL;
            }
        }
        private void DownloadMenuCompleted(Object sender, DownloadStringCompletedEventArgs e)
        {
            Logger.Log.Logger.Log("MenuPage DownloadMenuCompleted");
            BaseRadioApplication.HideBusy();
            // A plain cancellation returns quietly. A cancellation flagged as a timeout is treated
            // as an error below.
            if (e.Cancelled && mMenuDownload != null && !mMenuDownload.IsTimedOut)
            {
                Logger.Log.Logger.Log("Menu Download Canceled");
                return;
            }

            if ((e.Error != null) || (e.Cancelled && mMenuDownload != null && mMenuDownload.IsTimedOut))
            {
                // Proceed keeps the Error state, and its Activate shows the network error.
                RadioMenuState = MenuState.Error;
            }
            else
            {
                // Proceed then moves Loading to Parsing, and Activate runs Parse on this text.
                mMenuDataToParse = e.Result;
            }
          
            Proceed(); //Try to parse response and save it
            
        }  
        private static void displayLoadFailAlert()
        {
            // Shows a one-button alert with the MenuFailedText property; its OK button closes it
            // through HideAlert.
            BaseRadioApplication.DisplayAlert(new Alert()
            {
                Message = PropertiesManager.GetProperty("MenuFailedText") as string,
                Title = "Menu Error",
                LeftButtonHandler = HideAlert,
                RightButtonHandler = null,
                LeftButtonText = "OK",
                RightButtonText = null
            });
        }

        private static void HideAlert(Object sender, RoutedEventArgs e)
	    {
            BaseRadioApplication.HideAlert();
	}

        /// <summary>
        /// Fills menu_url_template by position: {0} server, {1} path, {2} root id, {3} MiroViaID,
        /// {4} profile id, {5} extra parameters. Returns null when the template is missing or
        /// malformed.
        /// </summary>
        public static String generateWebURL(String rootID)
        {
            string serverName = Platform.Platform.ContentServerUrl;
            string pathRoot = PropertiesManager.GetProperty("MenuPath") as string;
            string profileID = string.Empty;

            string outboundParamsYouWant = PropertiesManager.GetProperty("menu_url_extra_parameters") as string;

            string menuURLTemplate = PropertiesManager.GetProperty("menu_url_template") as string;

            if (Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator) //So switching on device or sim here instead of the target since PC does not have phone, 3G, WiFi, or Bluetooth
            {
                profileID = PropertiesManager.GetProperty("profile_id_sim") as string; //THe WebServer looks up the user name so this has to exist on web server or sim user will just get defaults
                }
            else
                {
                profileID = PropertiesManager.GetProperty("profile_id") as string; //Same thing, this will be user or webserver default
                }

            try
            {
                // String.Format writes null arguments as empty text, so a missing property other
                // than the template still yields a URL. A null template throws
                // ArgumentNullException, and a placeholder beyond {5} or a stray brace throws
                // FormatException; both give null.
                string url = String.Format(menuURLTemplate, serverName, pathRoot, rootID, Platform.Platform.MiroViaID, profileID, outboundParamsYouWant);
                return url;

            }
            catch (ArgumentNullException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }

        }        
  
    }
}
