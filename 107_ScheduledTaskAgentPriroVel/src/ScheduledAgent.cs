/*
 * Refreshes pinned Start tiles with TV schedule images as a background task. On each run OnInvoke
 * walks the active tiles. The first tile gets a random live channel: first the channel lineup is
 * fetched, then that channel's day of programs. Every other tile fetches the day of programs for
 * the channel id in its own navigation query. Each program-list callback finds the program airing
 * now and the one after it, renders them on the UI dispatcher into a 173-pixel JPEG in isolated
 * storage, and sets that as the tile's back image. A static counter tracks pending requests across
 * these chains.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using System.Windows.Media;
using System.IO.IsolatedStorage;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Threading;

using System.Xml;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace ScheduledTaskAgentPriroVel
{
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// One schedule entry deserialized from the program-list JSON; the derived properties below
        /// read StartTime as whole seconds and Duration as minutes.
        /// </summary>
        public class ProgramGuide
        {
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("startTime")]
            public long StartTime { get; set; }
            [JsonProperty("duration")]
            public int Duration { get; set; }
            public DateTime StartDateTime
            {
                get {
                    // Multiplies seconds by 10,000,000 to get 100-ns ticks and adds the tick count
                    // of the Unix epoch; e.g. StartTime 3,600 gives one hour after the epoch.
                    // ToLocalTime treats this unspecified-kind value as UTC and shifts it to the
                    // device zone, so it compares directly with DateTime.Now in the callbacks.
                    DateTime ret = new DateTime(StartTime * 10000000 + 621355968000000000);
                    return ret.ToLocalTime();
                
                }
    
            }
            /// <summary>
            /// Duration is taken as minutes: a local start of 20:00 with Duration 30 gives an end
            /// of 20:30.
            /// </summary>
            public DateTime EndDateTime
            {
                get
                {
                    return StartDateTime.AddMinutes(Duration);

                }

            }
            [JsonProperty("programId")]
            public string ProgramId { get; set; }
            [JsonProperty("externalProgramId")]
            public string ExternalProgramId { get; set; }
            [JsonProperty("stationId")]
            public string StationId { get; set; }
            [JsonProperty("stationName")]
            public string StationName { get; set; }
            [JsonProperty("callsign")]
            public string Callsign { get; set; }
            [JsonProperty("genreList")]
            public String[] GenreList { get; set; }
            [JsonProperty("originalAirDate")]
            public string OriginalAirDate { get; set; }

        }
        /// <summary>
        /// One channel entry from the lineup JSON; HasProgramData is kept as text and compared to
        /// "true"/"True", and InventoryId is the id placed in the program-list URL.
        /// </summary>
        public class LiveChannel
        {
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("hasProgramData")]
            public string HasProgramData { get; set; }
            [JsonProperty("inventoryId")]
            public string InventoryId { get; set; }
            [JsonProperty("mediaClass")]
            public string MediaClass { get; set; }
            [JsonProperty("stationId")]
            public string StationId { get; set; }

        }
        /// <summary>
        /// Values parsed from a tile's navigation query by getTileData; every field starts as "",
        /// so a key absent from the query leaves "", which callers treat as not set.
        /// </summary>
        public class TileData {
            public string title = "";
            public string id = "";
            public string live ="";
            public string backgroundColorString = "";

        }

        
        /// <summary>
        /// Process-wide guard so only the first constructed agent subscribes the
        /// unhandled-exception handler; volatile so the write is seen across threads.
        /// </summary>
        static volatile bool _classInitialized;
        private PeriodicTask periodicTask;

        private string _backgroundAgentName = "PriroVel Background Task";
        
        private string _description = "This background agent updates the program data on PriroVel tiles that have been pinned to Start. ";
        /// <summary>
        /// Default endpoint set. OnInvoke may replace these three fields with the alternate set
        /// below, and GetProgramGuide reads them afterwards, so the switch has to happen while the
        /// first tile is handled, before any other tile.
        /// </summary>
        private string host = "http://carrier-a.rest.example/";
        private string urlForGuideLineup ="guide/v3/lineup/carrier-a/prirovel_3pg/4.0/tv-live.json";
        private string urlForProgramGuide = "guide/v3/program/carrier-a/prirovel_3pg/4.0/";

        /// <summary>
        /// Alternate endpoint set, copied over the defaults when the manifest's publisher matches.
        /// </summary>
        private string host_ixnotia = "http://carrier-b.rest.example/";
        private string urlForGuideLineup_ixnotia = "guide/v3/lineup/carrier-b/prirovel/4.0/tv-live.json";
        private string urlForProgramGuide_ixnotia = "guide/v3/program/carrier-b/prirovel/4.0/";

        /// <summary>
        /// Holds the panel last rendered for the first tile; replaced on each call to
        /// buildPrimaryTileImage.
        /// </summary>
        private StackPanel tilePrimaryStackPanel = null;
        /// <summary>
        /// First tile from ShellTile.ActiveTiles, saved by OnInvoke; buildPrimaryTileImage updates
        /// this tile rather than the one passed to it.
        /// </summary>
        private ShellTile primaryshellTile = null;

        public ScheduledAgent()
        {
            if (!_classInitialized)
            {
                // Set before the dispatcher call so a second construction skips subscribing even
                // if the delegate has not run yet.
                _classInitialized = true;
                // Subscribe to the managed exception handler
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    // Runs on the UI dispatcher, the thread on which Application.Current is
                    // accessed here.
                    Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
                });
            }
        }

        // Code to execute on Unhandled Exceptions
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Only debugging behavior: e.Handled is never set, so without a debugger the exception
            // stays unhandled.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// Count of web requests still in flight across all tiles. Every BeginGetResponse is
        /// preceded by an increment, and each callback's finally block decrements it. The two
        /// program-list callbacks call NotifyComplete once the count is back at zero.
        /// </summary>
        private static int _httpOutstandingCount = 0;

        /// <summary>
        /// Entry point for each scheduled run. Tiles are handled in ActiveTiles order: the first
        /// becomes the primary tile and starts the lineup request chain, while each other tile
        /// starts its own program-list request. The method returns as soon as the requests are
        /// started; completion is reported from the callbacks.
        /// </summary>
        protected override void OnInvoke(ScheduledTask task)
        {
            bool _isFirstTile = true;

            //for each tile
            foreach (ShellTile shellTile in ShellTile.ActiveTiles)
            {
                if (_isFirstTile == true)
                {
                    // buildPrimaryTileImage later updates this tile through the field, not through
                    // the request state.
                    primaryshellTile = shellTile;
                    _isFirstTile = false;



                    //***********get publisher
                    string publisher = null;
                    string xapFile = "WMAppManifest.xml";
                    string appTag = "App";
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // XmlXapResolver lets the reader open WMAppManifest.xml from inside the
                    // installed app package.
                    settings.XmlResolver = new XmlXapResolver();
                    using (XmlReader xr = XmlReader.Create(xapFile, settings))
                    {
                        // Moves to the first App element; only its Publisher attribute decides
                        // anything below.
                        xr.ReadToDescendant(appTag);
                        string productID = xr.GetAttribute("ProductID");
                        string title = xr.GetAttribute("Title");
                        string author = xr.GetAttribute("Author");
                        publisher = xr.GetAttribute("Publisher");
                    }
                    // Throws if publisher is null. The check matches the publisher's name
                    // case-sensitively and switches all three endpoints together.
                    if (publisher.StartsWith("Ixnotia", StringComparison.Ordinal))
                    {
                        host = host_ixnotia;
                        urlForGuideLineup = urlForGuideLineup_ixnotia;
                        urlForProgramGuide = urlForProgramGuide_ixnotia;
                    }

                    // Built after the endpoint switch so the lineup request goes to the chosen
                    // host.
                    string url = host + urlForGuideLineup;


                    Uri uri = new Uri(url);
                    HttpWebRequest httpRequest = null;
                    HttpWebResponse httpResponse = null;
                    try
                    {
                        httpRequest = (HttpWebRequest)HttpWebRequest.Create(uri);
                        httpRequest.UseDefaultCredentials = true;
                        httpRequest.Method = "Get";


                        // The request and the tile travel in the async state, so
                        // GuideLineupResponseReceived can end the call and knows which tile it
                        // serves.
                        RequestState requestState = new RequestState();
                        requestState.httpRequest = httpRequest;
                        requestState.shellTile = shellTile;
                        
                        // Incremented before the call so a callback that finishes quickly cannot
                        // see zero too early; the WebException catch below undoes it when the call
                        // fails to start.
                        _httpOutstandingCount++;
                        httpRequest.BeginGetResponse(GuideLineupResponseReceived, requestState);


                    }
                    catch (WebException we)
                    {
                        // No callback will arrive, so the increment is undone. The error details
                        // read below are not passed on, so this tile simply gets no update on this
                        // run.
                        _httpOutstandingCount--;
                        // Connection error
                        if (we.Status.ToString() == "Timeout" || (we.Response == null))
                        {
                            string e = we.Message;
                        }
                        else
                        {
                            HttpWebResponse webResponse = (HttpWebResponse)we.Response;

                            string a = webResponse.StatusDescription.ToString();
                            string b = webResponse.StatusCode.ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        string b = e.Message;
                    }
                    finally
                    {

                        if (httpResponse != null)
                        {
                            httpResponse.Close();
                        }
                    }





                }
                else
                {
                    //***************************************
                    //*********not primary tile******************
                    //***************************************
                    GetProgramGuide(shellTile);
                }
            }
            
        }

        /// <summary>
        /// Starts the program-list request for a secondary tile. Only tiles whose query has
        /// Live=True or Live=true and a non-empty Id are fetched; any other tile is skipped without
        /// touching the counter.
        /// </summary>
        private void GetProgramGuide(ShellTile shellTile)
        {
            // Throws if the tile's NavigationUri has no query string (see getTileData), and the
            // exception leaves OnInvoke, since this call is not inside a try.
            TileData tileData = getTileData(shellTile.NavigationUri);



            if (tileData.live == "True" || tileData.live == "true")
            {
                if (tileData.id != "")
                {


                    DateTime dtNow = DateTime.UtcNow;
                    // Subtracting the time of day leaves midnight UTC of today; e.g. at 13:30 UTC
                    // the start is 00:00 of the same day.
                    DateTime dtStart = DateTime.UtcNow - dtNow.TimeOfDay;
                    long timestamp = dtStart.Ticks;
                    // Removes the epoch's tick count and divides by 10,000,000 ticks per second,
                    // giving seconds since the epoch. This is a multiple of 86,400, because the
                    // few ticks between the two UtcNow reads are dropped by the integer division.
                    Int64 unixTimeStamp = (timestamp - 621355968000000000) / 10000000;
                    // The URL is host, program path, the tile's Id, "/", the day-start seconds and
                    // the fixed suffix ".86400.json"; e.g. Id 42 with day-start 864,000 ends in
                    // "42/864000.86400.json".
                    String url = host + urlForProgramGuide + tileData.id + "/" + unixTimeStamp.ToString() + ".86400.json";

                    Uri uri = new Uri(url);
                    HttpWebRequest httpRequest = null;
                    HttpWebResponse httpResponse = null;
                    try
                    {
                        httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                        httpRequest.UseDefaultCredentials = true;
                        httpRequest.Method = "Get";


                        // Same state shape as the lineup request, so ProgramGuideResponseReceived
                        // can recover the tile it must update.
                        RequestState requestState = new RequestState();
                        requestState.httpRequest = httpRequest;
                        requestState.shellTile = shellTile;
                        _httpOutstandingCount++;
                        httpRequest.BeginGetResponse(ProgramGuideResponseReceived, requestState);


                    }
                    catch (WebException we)
                    {
                        _httpOutstandingCount--;
                        // Connection error
                        if (we.Status.ToString() == "Timeout" || (we.Response == null))
                        {
                            String e = we.Message;
                        }
                        else
                        {
                            var webResponse = (HttpWebResponse)we.Response;

                            string a = webResponse.StatusDescription.ToString();
                            string b = webResponse.StatusCode.ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        String b = e.Message;
                    }
                    finally
                    {

                        if (httpResponse != null)
                        {
                            httpResponse.Close();
                        }
                    }



                }

            }


        }


        /// <summary>
        /// Callback for a secondary tile's program list: parses the entries, picks the program
        /// airing now and the next one, and updates that tile's back image. Its finally block is a
        /// completion point: it decrements the shared counter and ends the agent run when nothing
        /// is pending.
        /// </summary>
        protected void ProgramGuideResponseReceived(IAsyncResult asyncResult)
        {

            ShellTile shellTile = null;

            RequestState rs = null;
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;
            Stream stream = null;

            String error = null;
            String message = null;
            try
            {

                rs = (RequestState)asyncResult.AsyncState;
                shellTile = rs.shellTile;

                httpRequest = rs.httpRequest;
                // EndGetResponse throws WebException for failed requests, so those land in the
                // catch below rather than in the status checks.
                httpResponse = (HttpWebResponse)httpRequest.EndGetResponse(asyncResult);
                if (httpResponse == null)
                {
                    error = "httpResponse Failed";
                }
                HttpStatusCode httpStatusCode = httpResponse.StatusCode;
                // A non-OK status is recorded in message, which skips parsing.
                if (httpStatusCode != HttpStatusCode.OK)
                {
                    message = httpStatusCode.ToString();
                }

                if (message == null && error == null)
                {

                    stream = httpResponse.GetResponseStream();

                    StreamReader reader = new StreamReader(stream);
                    // The whole body is read into one string for Json.NET.
                    string json = reader.ReadToEnd();


                    

                    // Expects a JSON array of entries; property names map through the JsonProperty
                    // attributes.
                    List<ProgramGuide> aProgramGuide = JsonConvert.DeserializeObject<List<ProgramGuide>>(json);



                    // Both start as empty entries, so when nothing matches, or the match is the
                    // last entry, the tile is still drawn from placeholder values: a null name and
                    // the epoch shown in local time.
                    ProgramGuide currentProgram = new ProgramGuide();
                    ProgramGuide nextProgram = new ProgramGuide();
                    // Takes the first entry strictly airing now and the entry after it in list
                    // order. E.g. with entries 10:00–10:30, 10:30–11:00 and 11:00–11:30, at 10:40
                    // the second is current and the third next. At exactly 10:30 both comparisons
                    // are strict, so no entry matches.
                    for (int j = 0; j < aProgramGuide.Count; j++)
                    {
                        if (DateTime.Compare(aProgramGuide[j].StartDateTime, DateTime.Now) < 0 && DateTime.Compare(aProgramGuide[j].EndDateTime, DateTime.Now) > 0)
                        {
                            currentProgram = aProgramGuide[j];
                            if (j + 1 < aProgramGuide.Count)
                            {
                                nextProgram = aProgramGuide[j + 1];
                            }
                            else {
                                break;
                            }

                            break;
                        }

                    }

                    string isoFilenameTileImage = "";
                    if (currentProgram != null)
                    {
                        
                        // The bitmap is rendered and the tile updated on the UI dispatcher, which
                        // creates UI elements there. The delegate runs later, after this
                        // callback's finally block has already decremented the counter.
                        Deployment.Current.Dispatcher.BeginInvoke(delegate
                        {

                            // Returns the isolated-storage path of the saved JPEG, which gets the
                            // "isostore:" prefix below to form the back image URI.
                            isoFilenameTileImage = buildTileImage(currentProgram, nextProgram, shellTile);

                            StandardTileData newTileData = new StandardTileData
                            {
                                BackBackgroundImage = new Uri("isostore:" + isoFilenameTileImage, UriKind.Absolute),
                            };


                            // Only the back image is set in the new data; the tile's other
                            // properties are left as they are.
                            shellTile.Update(newTileData);
                        });




                    } 

                }
            }
            catch (WebException we)
            {

                // Connection error
                if (we.Status.ToString() == "Timeout" || (we.Response == null))
                {
                    String e = we.Message;
                }
                else
                {
                    var webResponse = (HttpWebResponse)we.Response;

                    string a = webResponse.StatusDescription.ToString();
                    string b = webResponse.StatusCode.ToString();
                }
            }
            catch (Exception e)
            {
                String b = e.Message;

            }
            finally
            {
                // Runs on success and failure alike, so each finished request is counted once.
                _httpOutstandingCount--;

                if (_httpOutstandingCount == 0)
                {
                    NotifyComplete();
                }

            }

        }


        /// <summary>
        /// Callback for the first tile's lineup: chooses a random channel that has program data,
        /// then starts the program-list request for it. It decrements the counter for its own
        /// request and increments it again for the follow-up. It never calls NotifyComplete itself;
        /// that is left to LiveChannelProgramResponseReceived.
        /// </summary>
        protected void GuideLineupResponseReceived(IAsyncResult asyncResult)
        {

            RequestState rs = null;

            ShellTile shellTile = null;

            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;


            HttpWebRequest httpRequest2 = null;
            HttpWebResponse httpResponse2 = null;

            Stream stream = null;

            String error = null;
            String message = null;

            LiveChannel selectedChannel = null;

            try
            {
                rs = (RequestState)asyncResult.AsyncState;
                shellTile = rs.shellTile;

                httpRequest = rs.httpRequest;
                httpResponse = (HttpWebResponse)httpRequest.EndGetResponse(asyncResult);
                if (httpResponse == null)
                {
                    error = "httpResponse Failed";
                }
                HttpStatusCode httpStatusCode = httpResponse.StatusCode;
                if (httpStatusCode != HttpStatusCode.OK)
                {
                    message = httpStatusCode.ToString();
                }

                if (message == null && error == null)
                {

                    stream = httpResponse.GetResponseStream();

                    StreamReader reader = new StreamReader(stream);
                    string json = reader.ReadToEnd();

                    // Expects a JSON array of channels.
                    List<LiveChannel> allLiveChannels = JsonConvert.DeserializeObject<List<LiveChannel>>(json);


                    List<LiveChannel> lstLiveChannelsWithPrograms = new List<LiveChannel>();

                    foreach (LiveChannel lc in allLiveChannels)
                    {


                        // Only channels whose HasProgramData text is "true" or "True" can be
                        // picked; any other value, including null, is dropped.
                        if (lc.HasProgramData == "true" || lc.HasProgramData =="True")
                        {
                            lstLiveChannelsWithPrograms.Add(lc);
                        }


                    }
                    
                    Random random = new Random();
                    // Next(0, n) returns 0 to n-1. With an empty list the indexing below throws;
                    // the general catch absorbs it and selectedChannel stays null.
                    int RandomNumber = random.Next(0, lstLiveChannelsWithPrograms.Count);


                    // Redraws while the pick has InventoryId "6161", so that channel is never
                    // chosen.
                    while (lstLiveChannelsWithPrograms[RandomNumber].InventoryId == "6161")
                    {
                        RandomNumber = random.Next(0, lstLiveChannelsWithPrograms.Count);
                    }
                     selectedChannel = lstLiveChannelsWithPrograms[RandomNumber];


                }
            }
            catch (WebException we)
            {

                // Connection error
                if (we.Status.ToString() == "Timeout" || (we.Response == null))
                {
                    String e = we.Message;
                }
                else
                {
                    var webResponse = (HttpWebResponse)we.Response;

                    string a = webResponse.StatusDescription.ToString();
                    string b = webResponse.StatusCode.ToString();
                }
            }
            catch (Exception e)
            {
                String b = e.Message;

            }
            finally
            {
                // Counts the lineup request as finished before the follow-up starts; the
                // follow-up's increment below raises the count again.
                _httpOutstandingCount--;

            }



            // Same day-start seconds as in GetProgramGuide.
            DateTime dtNow = DateTime.UtcNow;
            DateTime dtStart = DateTime.UtcNow - dtNow.TimeOfDay;

            long timestamp = dtStart.Ticks;
            Int64 unixTimeStamp = (timestamp - 621355968000000000) / 10000000;

            try
            {
                // A null selectedChannel, left by any failure above, makes this line throw; the
                // general catch absorbs it and no program request starts for the first tile.
                String url2 = host + urlForProgramGuide + selectedChannel.InventoryId + "/" + unixTimeStamp.ToString() + ".86400.json";

                Uri uri2 = new Uri(url2);

                httpRequest2 = (HttpWebRequest)WebRequest.Create(uri2);
                httpRequest2.UseDefaultCredentials = true;
                httpRequest2.Method = "Get";


                // Also carries the chosen channel so its display name can be drawn on the primary
                // tile image.
                LiveChannelRequestState liveChannelRequestState = new LiveChannelRequestState();
                liveChannelRequestState.httpRequest = httpRequest2;
                liveChannelRequestState.shellTile = shellTile;
                liveChannelRequestState.liveChannel = selectedChannel;
                _httpOutstandingCount++;
                httpRequest2.BeginGetResponse(LiveChannelProgramResponseReceived, liveChannelRequestState);


            }
            catch (WebException we)
            {
                _httpOutstandingCount--;
                // Connection error
                if (we.Status.ToString() == "Timeout" || (we.Response == null))
                {
                    String e = we.Message;
                }
                else
                {
                    var webResponse = (HttpWebResponse)we.Response;

                    string a = webResponse.StatusDescription.ToString();
                    string b = webResponse.StatusCode.ToString();
                }
            }
            catch (Exception e)
            {
                String b = e.Message;
            }
            finally
            {

                if (httpResponse2 != null)
                {
                    httpResponse2.Close();
                }
            }

        }

        /// <summary>
        /// Callback for the chosen channel's program list. It parses the list and picks now and
        /// next as ProgramGuideResponseReceived does, but draws the primary tile image with the
        /// channel name. Like that callback, it ends the run when the counter reaches zero.
        /// </summary>
        protected void LiveChannelProgramResponseReceived(IAsyncResult asyncResult)
        {

            ShellTile shellTile = null;
            LiveChannel selectedChannel = null;

            LiveChannelRequestState rs = null;
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;
            Stream stream = null;

            String error = null;
            String message = null;
            try
            {

                rs = (LiveChannelRequestState)asyncResult.AsyncState;
                shellTile = rs.shellTile;
                selectedChannel = rs.liveChannel;

                httpRequest = rs.httpRequest;
                httpResponse = (HttpWebResponse)httpRequest.EndGetResponse(asyncResult);
                if (httpResponse == null)
                {
                    error = "httpResponse Failed";
                }
                HttpStatusCode httpStatusCode = httpResponse.StatusCode;
                if (httpStatusCode != HttpStatusCode.OK)
                {
                    message = httpStatusCode.ToString();
                }

                if (message == null && error == null)
                {

                    stream = httpResponse.GetResponseStream();

                    StreamReader reader = new StreamReader(stream);
                    string json = reader.ReadToEnd();




                    List<ProgramGuide> aProgramGuide = JsonConvert.DeserializeObject<List<ProgramGuide>>(json);



                    // Placeholders as in ProgramGuideResponseReceived: unmatched slots render with
                    // a null name and the epoch time.
                    ProgramGuide currentProgram = new ProgramGuide();
                    ProgramGuide nextProgram = new ProgramGuide();
                    // First entry airing strictly now, plus the next one in list order.
                    for (int j = 0; j < aProgramGuide.Count; j++)
                    {
                        if (DateTime.Compare(aProgramGuide[j].StartDateTime, DateTime.Now) < 0 && DateTime.Compare(aProgramGuide[j].EndDateTime, DateTime.Now) > 0)
                        {
                            currentProgram = aProgramGuide[j];
                            if (j + 1 < aProgramGuide.Count)
                            {
                                nextProgram = aProgramGuide[j + 1];
                            }
                            else
                            {
                                break;
                            }

                            break;
                        }

                    }


                    if (currentProgram != null)
                    {
                        
                        Deployment.Current.Dispatcher.BeginInvoke(delegate
                        {

                            

                            // buildPrimaryTileImage saves the image and updates the tile itself,
                            // so nothing is returned here.
                            buildPrimaryTileImage(selectedChannel, currentProgram, nextProgram, shellTile);
                            



                        });




                    } 

                }
            }
            catch (WebException we)
            {

                // Connection error
                if (we.Status.ToString() == "Timeout" || (we.Response == null))
                {
                    String e = we.Message;
                }
                else
                {
                    var webResponse = (HttpWebResponse)we.Response;

                    string a = webResponse.StatusDescription.ToString();
                    string b = webResponse.StatusCode.ToString();
                }
            }
            catch (Exception e)
            {
                String b = e.Message;

            }
            finally
            {
                // Whichever program-list callback brings the counter to zero reports the run
                // finished.
                _httpOutstandingCount--;

                if (_httpOutstandingCount == 0)
                {
                    NotifyComplete();
                }

            }

        }





        /// <summary>
        /// Renders the current and next program into a 173×173 panel, saves it as a JPEG named
        /// after the current program's station, and returns that path. The background comes from
        /// the tile's BackgroundColor query value, or is gray when that is absent. It must run on
        /// the UI thread because it creates UI elements.
        /// </summary>
        private string buildTileImage(ProgramGuide currentProgram, ProgramGuide nextProgram, ShellTile shellTile)
        {
            SolidColorBrush fourColorForeground = new SolidColorBrush(System.Windows.Media.Colors.White);
            SolidColorBrush fourColorRosMadder = new SolidColorBrush(new System.Windows.Media.Color() { R = 232, G = 22, B = 139, A = 255 });
            SolidColorBrush fourColorGray = new SolidColorBrush(new System.Windows.Media.Color() { R = 128, G = 128, B = 128, A = 255 });
            SolidColorBrush fourColorTooPoppy = new SolidColorBrush(new System.Windows.Media.Color() { R = 142, G = 196, B = 73, A = 255 });
            SolidColorBrush fourColorBaliHai = new SolidColorBrush(new System.Windows.Media.Color() { R = 21, G = 141, B = 166, A = 255 });


            // primary tile background
            SolidColorBrush primaryTileBackgroundBrush;

            TileData tileData = getTileData(shellTile.NavigationUri);

            // A missing key leaves ""; a present value must be four comma-separated byte values,
            // in the form convertColorToBrush parses.
            if (tileData.backgroundColorString == "")
            {
                primaryTileBackgroundBrush = fourColorGray;
            }
            else
            {
                primaryTileBackgroundBrush = convertColorToBrush(tileData.backgroundColorString);
            }
                
            

        









            StackPanel tilePanel = new StackPanel()
            {
                Height = 173,
                Width = 173,
                Orientation = Orientation.Vertical,
                Background = primaryTileBackgroundBrush,
            };






            // First line is the current program's time range in the device's short time format,
            // e.g. "8:00 PM - 8:30 PM".
            TextBlock textBlock1 = new TextBlock
            {

                Text = currentProgram.StartDateTime.ToShortTimeString() + " - " + currentProgram.EndDateTime.ToShortTimeString(),
                Margin = new Thickness(6, 6, 6, 0),
                FontSize = 16,
                TextWrapping = TextWrapping.NoWrap,
                FontWeight = FontWeights.Bold,
                Foreground = fourColorForeground


            };

            tilePanel.Children.Add(textBlock1);

            // MaxHeight 60 caps how far the wrapped current title can grow, keeping room in the
            // 173-pixel panel for the next program.
            TextBlock textBlock2 = new TextBlock
            {

                Text = currentProgram.Name,
                Margin = new Thickness(18, 0, 6, 0),
                FontSize = 18,
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeights.Normal,
                Foreground = fourColorForeground,
                MaxHeight = 60

            };

            tilePanel.Children.Add(textBlock2);



            TextBlock textBlock3 = new TextBlock
            {

                Text = nextProgram.StartDateTime.ToShortTimeString() + " - " + nextProgram.EndDateTime.ToShortTimeString(),
                Margin = new Thickness(6, 6, 6, 0),
                FontSize = 16,
                TextWrapping = TextWrapping.NoWrap,
                FontWeight = FontWeights.Bold,
                Foreground = fourColorForeground


            };

            tilePanel.Children.Add(textBlock3);

            // No MaxHeight here; anything past 173 pixels falls outside the saved image.
            TextBlock textBlock4 = new TextBlock
            {

                Text = nextProgram.Name,
                Margin = new Thickness(18, 0, 6, 6),
                FontSize = 18,
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeights.Normal,
                Foreground = fourColorForeground

            };

            tilePanel.Children.Add(textBlock4);



            // The panel is not in the visual tree, so it is laid out explicitly at 173×173 before
            // the bitmap renders it.
            tilePanel.Arrange(new Rect(0, 0, 173, 173));

            WriteableBitmap bitmap = new WriteableBitmap(tilePanel, null);
            string path = "";
            try
            {

                // One file per station name, so tiles for the same station share and overwrite one
                // image.
                path = "/Shared/ShellContent/" + currentProgram.StationName + ".jpg";
                // Characters stripped from the path; "/" is not in the list, so the folder part
                // survives.
                char[] invalid = new char[] { ':', '*', '?', '"', '<', '>', '|', '\n', ' ' };
                // Deletes one offending character per pass; e.g. station "News: 24 Live" becomes
                // "/Shared/ShellContent/News24Live.jpg", and a null StationName yields
                // "/Shared/ShellContent/.jpg".
                while (path.IndexOfAny(invalid) >= 0)
                {
                    int index = path.IndexOfAny(invalid);
                    String temp = path;

                    path = temp.Substring(0, index);
                    path += temp.Substring(index + 1, temp.Length - index - 1);
                }


                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Files under /Shared/ShellContent are the ones a Start tile can load through
                    // an isostore: URI; OpenOrCreate writes into the existing file if there is
                    // one.
                    using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream(path, FileMode.OpenOrCreate, FileAccess.Write, isolatedStorage))
                    {
                        // Saved at 173×173 with orientation 0 and quality 100, the highest.
                        bitmap.SaveJpeg(isolatedStorageFileStream, 173, 173, 0, 100);
                    }


                }

            }
            catch (Exception)
            {
            }

            // Any storage failure is swallowed; the path is still returned, or "" if the failure
            // came before it was set.
            return path;


        }

        /// <summary>
        /// Same rendering as buildTileImage, plus a top row with the channel's display name, a
        /// fixed gray background and a fixed file name. It updates the primaryshellTile field, not
        /// the shellTile argument, and swallows any failure, which leaves the tile unchanged.
        /// </summary>
        private void buildPrimaryTileImage(LiveChannel selectedChannel, ProgramGuide currentProgram, ProgramGuide nextProgram, ShellTile shellTile)
        {
            SolidColorBrush fourColorForeground = new SolidColorBrush(System.Windows.Media.Colors.White);
            SolidColorBrush fourColorRosMadder = new SolidColorBrush(new System.Windows.Media.Color() { R = 232, G = 22, B = 139, A = 255 });
            SolidColorBrush fourColorGray = new SolidColorBrush(new System.Windows.Media.Color() { R = 128, G = 128, B = 128, A = 255 });
            SolidColorBrush fourColorTooPoppy = new SolidColorBrush(new System.Windows.Media.Color() { R = 142, G = 196, B = 73, A = 255 });
            SolidColorBrush fourColorBaliHai = new SolidColorBrush(new System.Windows.Media.Color() { R = 21, G = 141, B = 166, A = 255 });


            // primary tile background
            SolidColorBrush primaryTileBackgroundBrush = fourColorGray;

        









            // Kept in a field rather than a local, and replaced on every call.
            tilePrimaryStackPanel = new StackPanel()
            {
                Height = 173,
                Width = 173,
                Orientation = Orientation.Vertical,
                Background = primaryTileBackgroundBrush,
            };




            // Horizontal row at the top that holds the channel name.
            StackPanel topStackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            tilePrimaryStackPanel.Children.Add(topStackPanel);
            


            TextBlock textBlock1 = new TextBlock
            {

                Text = selectedChannel.DisplayName,
                Margin = new Thickness(6, 6, 6, 0),
                FontSize = 12,
                FontWeight = FontWeights.Bold,
                Foreground = fourColorForeground,
                VerticalAlignment = VerticalAlignment.Center
            };

            topStackPanel.Children.Add(textBlock1);


            // Below the channel row the layout matches buildTileImage: current time range and
            // title, then the next program's.
            TextBlock textBlock2 = new TextBlock
            {

                Text = currentProgram.StartDateTime.ToShortTimeString() + " - " + currentProgram.EndDateTime.ToShortTimeString(),
                Margin = new Thickness(6, 6, 6, 0),
                FontSize = 16,
                TextWrapping = TextWrapping.NoWrap,
                FontWeight = FontWeights.Bold,
                Foreground = fourColorForeground


            };

            tilePrimaryStackPanel.Children.Add(textBlock2);

            TextBlock textBlock3 = new TextBlock
            {

                Text = currentProgram.Name,
                Margin = new Thickness(18, 0, 6, 0),
                FontSize = 18,
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeights.Normal,
                Foreground = fourColorForeground,
                MaxHeight = 60

            };

            tilePrimaryStackPanel.Children.Add(textBlock3);



            TextBlock textBlock4 = new TextBlock
            {

                Text = nextProgram.StartDateTime.ToShortTimeString() + " - " + nextProgram.EndDateTime.ToShortTimeString(),
                Margin = new Thickness(6, 6, 6, 0),
                FontSize = 16,
                TextWrapping = TextWrapping.NoWrap,
                FontWeight = FontWeights.Bold,
                Foreground = fourColorForeground


            };

            tilePrimaryStackPanel.Children.Add(textBlock4);

            TextBlock textBlock5 = new TextBlock
            {

                Text = nextProgram.Name,
                Margin = new Thickness(18, 0, 6, 6),
                FontSize = 18,
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeights.Normal,
                Foreground = fourColorForeground

            };

            tilePrimaryStackPanel.Children.Add(textBlock5);



            // Explicit layout for the panel outside the visual tree, as in buildTileImage.
            tilePrimaryStackPanel.Arrange(new Rect(0, 0, 173, 173));

            WriteableBitmap bitmap = new WriteableBitmap(tilePrimaryStackPanel, null);
            string path = "";
            try
            {

               
                // Fixed name, so each run overwrites the same primary image; it has none of the
                // stripped characters, so the loop below removes nothing.
                path = "/Shared/ShellContent/PrimaryTile.jpg";
                char[] invalid = new char[] { ':', '*', '?', '"', '<', '>', '|', '\n', ' ' };
                while (path.IndexOfAny(invalid) >= 0)
                {
                    int index = path.IndexOfAny(invalid);
                    String temp = path;

                    path = temp.Substring(0, index);
                    path += temp.Substring(index + 1, temp.Length - index - 1);
                }


                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream(path, FileMode.OpenOrCreate, FileAccess.Write, isolatedStorage))
                    {
                        bitmap.SaveJpeg(isolatedStorageFileStream, 173, 173, 0, 100);
                    }


                }
                // Sets back title and back content to a single space, replacing whatever back text
                // the tile had.
                StandardTileData newTileData = new StandardTileData
                {
                    BackContent = " ",
                    BackTitle = " ",
                    BackBackgroundImage = new Uri("isostore:" + path, UriKind.Absolute),
                };

                primaryshellTile.Update(newTileData);
            }
            catch (Exception)
            {
            }





        }

        /// <summary>
        /// Parses the tile's navigation query into TileData. The URI must contain "?" or indexing
        /// the split throws. Each "key=value" pair is matched case-sensitively, unknown keys are
        /// ignored, a repeated key keeps its last value, and a known key with no "=" throws. E.g.
        /// "/MainPage.xaml?Id=42&amp;Live=true&amp;BackgroundColor=255,0,128,64" yields id "42",
        /// live "true" and that color string, used as-is without URL decoding.
        /// </summary>
        private TileData getTileData(Uri tileUri)
        {
            TileData tileData = new TileData();
            String [] split1 =  tileUri.ToString().Split('?');

            String[] split2 = split1[1].Split('&');

            foreach (String s in split2)
            {

                String[] split3 = s.Split('=');

                if (split3[0] == "Title")   {
                    tileData.title = split3[1];
                }
                else if (split3[0] == "Id")
                {
                    tileData.id = split3[1];
                }
                else if (split3[0] == "Live")
                {
                    tileData.live = split3[1];
                }
                else if (split3[0] == "BackgroundColor")
                {
                    tileData.backgroundColorString = split3[1];
                }
            }

            return tileData;
        }
        /// <summary>
        /// Parses "A,R,G,B" in that order; e.g. "255,0,128,64" gives an opaque color with R 0, G
        /// 128, B 64. Fewer than four parts throws IndexOutOfRangeException, and a non-numeric part
        /// or one outside 0–255 makes Convert.ToByte throw.
        /// </summary>
        private SolidColorBrush convertColorToBrush(string colorsString) {
            string[] colors = new string[4];
            colors = colorsString.Split(',');

            SolidColorBrush newBrush = new SolidColorBrush(new System.Windows.Media.Color() { A = Convert.ToByte(colors[0]), R = Convert.ToByte(colors[1]), G = Convert.ToByte(colors[2]), B = Convert.ToByte(colors[3]) });
            return newBrush;
        }

    


        /// <summary>
        /// State object passed through BeginGetResponse so the callback can call EndGetResponse on
        /// the same request and update the right tile.
        /// </summary>
        public class RequestState
        {
            // This class stores the State of the request.
            public HttpWebRequest httpRequest;
            public Stream responseStream;
            public ShellTile shellTile;
            public RequestState()
            {
                httpRequest = null;
                responseStream = null;
                shellTile = null;
            }
        }
        /// <summary>
        /// State for the lineup follow-up request: adds the chosen channel, whose name is drawn on
        /// the primary tile's image.
        /// </summary>
        public class LiveChannelRequestState
        {
            // This class stores the State of the request.
            public HttpWebRequest httpRequest;
            public Stream responseStream;
            public ShellTile shellTile;
            public LiveChannel liveChannel;

            public LiveChannelRequestState()
            {
                httpRequest = null;
                responseStream = null;
                shellTile = null;
                liveChannel = null;
            }
        }
        
    }
}
