/*
 * Keeps a sorted in-memory list of building bounding boxes, loaded from a remote index file and
 * cached in isolated storage together with the server's Last-Modified date. BeginGetIndex chooses
 * a path from that stored date. With a date and a connection, it fetches headers and downloads
 * only when the server copy is newer. Offline, it reads the cache. With no date, it downloads
 * after a delay and retries a limited number of times. Successful paths end by raising
 * GetIndexCompleted, after which BuildingsBinarySearch can answer area queries. The work runs in
 * asynchronous callbacks and timer callbacks.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Net;
using Nokia.Maps.OneWorld.Venue.Dto;
using Nokia.Maps.OneWorld.Venue.Helpers;

namespace Nokia.Maps.OneWorld.Venue.Service
{
    /// <summary>
    /// Manager of all building boxes index file
    /// </summary>
    internal class BuildingsIndexManager
    {
        /// <summary>
        /// The date is stored apart from the index itself; GetIndexLastModifiedDate creates the
        /// VenueBld folder when this file is absent.
        /// </summary>
        private const string IndexLastModDateFileName = "VenueBld/index_lmd.json";
        /// <summary>
        /// Used both as the URI template's {0} argument and as the cache file name through
        /// FileFullName, so the remote and local names stay tied.
        /// </summary>
        private const string IndexFileName = "index_bb"; // !IMPORTANT don't change its name

        /// <summary>
        /// Limits delayed retries when no cached index exists: one initial attempt plus up to three
        /// retries, each 10 seconds apart.
        /// </summary>
        private const int IndexCallsMaxCount = 3;

        private readonly string indexUri;

        /// <summary>
        /// One-shot timer; BeginDelayLoading disposes it when it fires.
        /// </summary>
        private Timer indexFileTimer;
        /// <summary>
        /// Never reset, so the retry budget is spent once per instance.
        /// </summary>
        private int indexCallsCount;

        /// <summary>
        /// Null until a load succeeds; kept sorted by BuildingBox.Compare so the binary search can
        /// work on it.
        /// </summary>
        private List<BuildingBox> buildingBoxes;
        /// <summary>
        /// DateTime.MinValue means no index has been cached yet.
        /// </summary>
        private DateTime lastModifiedDate;

        /// <summary>
        /// Constructor of BuildingManager - index file manager
        /// </summary>
        /// <param name="indexUriTemplate">Uri template of index service</param>
        public BuildingsIndexManager(string indexUriTemplate)
        {
            indexUri = string.Format(indexUriTemplate, IndexFileName);

            // Reading the stored date here also creates the VenueBld folder on first run.
            lastModifiedDate = GetIndexLastModifiedDate();
        }

        /// <summary>
        /// The sender argument is the cache file name, and the bool tells whether a new file was
        /// just downloaded.
        /// </summary>
        public event EventHandler<bool> GetIndexCompleted;

        public static string FileFullName
        {
            get
            {
                return string.Format("{0}.json", IndexFileName);
            }
        }

        public bool IsInitialized
        {
            get
            {
                // True once deserialization produced a list, even an empty one.
                return (buildingBoxes != null);
            }
        }

        private static bool IsOnline
        {
            get
            {
                return NetworkConnectivityService.Current.CurrentNetworkMode == NetworkConnectivityService.NetworkMode.Online;
            }
        }

        private DateTime LastModifiedDate
        {
            get { return lastModifiedDate; }
            set
            {
                lastModifiedDate = value;
                // Each assignment is also written to storage; write failures are swallowed, so
                // memory and disk can disagree.
                SetLastModifiedDate(value);
            }
        }

        private bool IsIndexExist
        {
            get
            {
                // Existence is judged by the stored date, not by checking that the cache file is
                // present.
                return LastModifiedDate != DateTime.MinValue;
            }
        }

        /// <summary>
        /// Method for asynchrounous index file getting
        /// </summary>
        public void BeginGetIndex()
        {
            if (IsIndexExist)
            {
                if (IsOnline)
                {
                    BeginCheckForUpdate();
                }
                else
                {
                    // Offline loading using file from cache to avoid erros at HTTP request
                    InitializeBuildingBoxesFromCache();

                    OnGetIndexCompleted(newIndexFile: false);
                }
            }
            else
            {
                // Load a file after a delay because the possibility that user will quickly change a position is hight
                indexFileTimer = new Timer(a => BeginDelayLoading(), null, 3000, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Building boxes search method which use large index file.
        /// Use binary search and located search result is connected sequence in list of index begin and after located result
        /// </summary>
        /// <param name="max">Maximum of coordinates of search area</param>
        /// <param name="min">Minimum of coordinates of search area</param>
        /// <returns>List of located</returns>
        public List<BuildingBox> BuildingsBinarySearch(GeoCoordinate max, GeoCoordinate min)
        {
            if (buildingBoxes == null)
            {
                // Null here means the index is not loaded yet.
                return null;
            }
            // The corners are (max lat, min lon) and (min lat, max lon); for max (52.6, 13.5) and
            // min (52.4, 13.3) they are [52.6, 13.3] and [52.4, 13.5].
            var searchBox = new BuildingBox
			{
				BoundingPoints = new List<double[]> 
				{ 
					new[] { max.Latitude, min.Longitude }, 
					new[] { min.Latitude, max.Longitude } 
				}
			};

            // Returns the index of some box the latitude comparer counts as equal, or a negative
            // value when none matches. Which equal box it returns is not fixed, so neighbours are
            // scanned in both directions.
            var buildingsIndex = buildingBoxes.BinarySearch(searchBox, new BuildingBoxLatitudeComparer());

            var res = new List<BuildingBox>();
            if (buildingsIndex >= 0)
            {
                // Search buildings in previous tiles
                CheckPreviosBoxes(searchBox, buildingsIndex, res);

                //Search buildings in next tiles
                if (buildingsIndex < buildingBoxes.Count - 1)
                {
                    // Starts one past the found index, because CheckPreviosBoxes already examined
                    // the found box itself.
                    CheckNextBoxes(searchBox, buildingsIndex + 1, res);
                }
            }

            if (res.Count > 0)
            {
                return res;
            }
            // Callers get null both before initialization and when nothing matches.
            return null;
        }

        private void BeginCheckForUpdate()
        {
            var indexRequest = (HttpWebRequest)WebRequest.Create(indexUri);
            // Only headers are requested here; the callback decides whether a full download is
            // needed.
            ServiceHelper.BeginGetHeadersResponce(indexRequest, CheckForUpdateCallback, indexRequest);
        }

        private void CheckForUpdateCallback(IAsyncResult ar)
        {
            var indexRequest = (HttpWebRequest)ar.AsyncState;

            try
            {
                using (var response = (HttpWebResponse)indexRequest.EndGetResponse(ar))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var lastEditString = response.Headers["Last-Modified"];

                        DateTime lastEditDate;
                        // Downloads only when the header parses and is newer; a missing or
                        // unparsable header falls through to the cache.
                        if (DateTime.TryParse(lastEditString, out lastEditDate) && LastModifiedDate < lastEditDate)
                        {
                            BeginLoading();
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Request errors also reach this point; the cached file is used whenever a date is
            // stored.
            if (LastModifiedDate != DateTime.MinValue)
            {
                // Use from cache
                InitializeBuildingBoxesFromCache();

                OnGetIndexCompleted(newIndexFile: false);
            }
        }

        private void BeginLoading()
        {
            var indexRequest = (HttpWebRequest)WebRequest.Create(indexUri);
            // Fetches the compressed index; LoadingCallback unpacks it through
            // ServiceHelper.GetZippedResponseStream.
            ServiceHelper.BeginGetZippedResponce(indexRequest, LoadingCallback, indexRequest);
        }

        private void LoadingCallback(IAsyncResult ar)
        {
            var indexRequest = (HttpWebRequest)ar.AsyncState;
            var newIndexLoaded = false;

            try
            {
                using (var response = (HttpWebResponse)indexRequest.EndGetResponse(ar))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var lastEditString = response.Headers["Last-Modified"];

                        DateTime lastEditDate;
                        // Content without a parsable Last-Modified header is discarded, since
                        // there would be no date to store with it.
                        if (DateTime.TryParse(lastEditString, out lastEditDate))
                        {
                            using (var s = ServiceHelper.GetZippedResponseStream(response))
                            using (var ms = new MemoryStream())
                            {
                                // The decompressed stream is first read whole into memory and
                                // parsed there, so the cache file is only replaced by content
                                // that arrived complete and could be parsed.
                                s.CopyTo(ms);
                                // Rewind after copying so deserialization reads from the start.
                                ms.Position = 0;

                                InitializeBuildingBoxes(ms);

                                // A null list means parsing failed; the cache file and stored date
                                // are then left untouched.
                                if (buildingBoxes != null)
                                {
                                    // ToArray returns the whole buffer regardless of the current
                                    // position.
                                    var bytes = ms.ToArray();
                                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                                    using (var file = store.OpenFile(FileFullName, FileMode.Create))
                                    {
                                        // FileMode.Create has truncated any older cache, so this
                                        // write replaces it completely.
                                        file.Write(bytes, 0, bytes.Length);
                                    }

                                    // The date is stored only after the file is written; if the
                                    // write throws, the old date stays.
                                    LastModifiedDate = lastEditDate;
                                    newIndexLoaded = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            if (LastModifiedDate != DateTime.MinValue)
            {
                if (!newIndexLoaded)
                {
                    // Reloading from cache also replaces a null list left behind by a failed
                    // parse.
                    InitializeBuildingBoxesFromCache();
                }

                OnGetIndexCompleted(newIndexFile: newIndexLoaded);
            }
            else
            {
                // Reached only with no cache and a failed download; once the retry limit is
                // reached, GetIndexCompleted is never raised.
                if(indexCallsCount < IndexCallsMaxCount)
                {
                    indexCallsCount++;
                    indexFileTimer = new Timer(a => BeginDelayLoading(), null, 10000, Timeout.Infinite);
                }
            }
        }

        private void BeginDelayLoading(object state = null)
        {
            // The timer is one-shot, so disposing it inside its own callback ends it. When
            // offline, no load starts and no further retry is scheduled.
            indexFileTimer.Dispose();
            if (IsOnline)
            {
                BeginLoading();
            }
        }

        private void OnGetIndexCompleted(bool newIndexFile = false)
        {
            if (GetIndexCompleted != null)
            {
                GetIndexCompleted(FileFullName, newIndexFile);
            }
        }

        private void InitializeBuildingBoxes(Stream stream)
        {
            // A null result leaves buildingBoxes null, and SortBuildingsBoxes allows for that.
            buildingBoxes = ServiceHelper.SafelyDeserializeJson<List<BuildingBox>>(stream);

            SortBuildingsBoxes();
        }

        private void InitializeBuildingBoxesFromCache()
        {
            buildingBoxes = ServiceHelper.LoadFromJsonFile<List<BuildingBox>>(FileFullName);

            SortBuildingsBoxes();
        }

        private void SortBuildingsBoxes()
        {
            if (buildingBoxes != null)
            {
                // This order must agree with BuildingBoxLatitudeComparer, or the binary search can
                // miss matching boxes.
                buildingBoxes.Sort(BuildingBox.Compare);
            }
        }

        private void CheckNextBoxes(BuildingBox searchBox, int index, List<BuildingBox> searchResult)
        {
            // Walks forward while latitudes compare equal, adding boxes whose longitudes also
            // match. It stops at the first latitude mismatch or at the end of the list, which
            // relies on matches forming one contiguous run.
            var isInSector = true;
            var currentIndex = index;
            while (isInSector)
            {
                var curentBox = buildingBoxes[currentIndex];
				if (BuildingBox.CompareLatitudes(searchBox, curentBox) == 0)
				{
					if (searchBox.CompareLongitudes(curentBox))
					{
						searchResult.Add(curentBox);
					}

					if (currentIndex < buildingBoxes.Count - 1)
					{
						currentIndex++;
					}
					else
					{
						isInSector = false;
					}
				}
                else
                {
                    isInSector = false;
                }
            }
        }

        private void CheckPreviosBoxes(BuildingBox searchBox, int index, List<BuildingBox> searchResult)
        {
            // Same scan as CheckNextBoxes, but walks backward from the found index and includes
            // it.
            var isInSector = true;
            var currentIndex = index;
            while (isInSector)
            {
                var curentBox = buildingBoxes[currentIndex];
				if (BuildingBox.CompareLatitudes(searchBox, curentBox) == 0)
				{
					if (searchBox.CompareLongitudes(curentBox))
					{
						searchResult.Add(curentBox);
					}

					if (currentIndex > 0)
					{
						currentIndex--;
					}
					else
					{
						isInSector = false;
					}
				}
				else
				{
					isInSector = false;
				}
			}
        }

        #region Last modification date cache handlers
        // Separate method because only a little information is necessary to read and it is better to avoid full deserialize of whole file

        private DateTime GetIndexLastModifiedDate()
        {
            // Any storage or parse failure yields DateTime.MinValue, which is treated as no index
            // and leads to a fresh download.
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(IndexLastModDateFileName))
                    {
                        using (var file = store.OpenFile(IndexLastModDateFileName, FileMode.Open))
                        {
                            var result = ServiceHelper.DeserializeJson<DateTime>(file);
                            return result;
                        }
                    }
                    // Ensures the VenueBld folder exists before the date is first saved into it.
                    if(!store.DirectoryExists("VenueBld"))
                    {
                        store.CreateDirectory("VenueBld");
                    }
                }
            }
            catch (Exception)
            {
                // ignored                    
            }
            return DateTime.MinValue;
        }

        private void SetLastModifiedDate(DateTime newLastModifiedDate)
        {
            // Failures are swallowed; lastModifiedDate in memory is already updated either way.
            try
            {
                var jsonStream = ServiceHelper.SerializeJson(newLastModifiedDate);
                ServiceHelper.SaveToJsonFile(jsonStream, IndexLastModDateFileName);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #endregion
    }
}
