/*
 * Fetches location history through NetworkManager and turns it into per-asset view models for the
 * UI, held in a process-wide singleton that is created on first use. GetHistory requests one
 * asset's locates. On success, GetHistoryResult stores them and UpdateHistoryModel adds each
 * locate to its asset's HistoryViewModelCommon, then passes the whole list to successCallback.
 * GetEveryAssetsHistory requests every asset at once; GetAllHistoryResult splits that reply by
 * asset, and SortHistoryData groups each asset's locates into per-day HistoryViewModels padded to
 * seven days and hands them to successCallbackWithID. The public delegate fields must be set
 * before a reply arrives for results or errors to reach callers. The remaining methods format
 * addresses, times and icon paths, and look up items by unique id or by position.
 */
using System;
using System.Collections.Generic;
using DALVERO;
using LLFinderAPI;
using CyvoTro;
using System.Device.Location;

namespace LLDataManager
{
    public class HistoryManager
    {
        /// <summary>
        /// Instance reads this without the lock on its fast path; volatile keeps that unlocked read
        /// from seeing a stale reference. ClearInstance sets it back to null.
        /// </summary>
        private static volatile HistoryManager instance;
        private static object syncRoot = new Object();

        /// <summary>
        /// Passed unchanged to HistoryViewModelCommon.AddHistoryLocate for every locate that
        /// UpdateHistoryModel adds.
        /// </summary>
        public Func<HistoryItemViewModel, int> timeSector;
        /// <summary>
        /// Invoked with the full historyModelCommon list after each single-asset reply; if it is
        /// null, results are stored but no caller is told.
        /// </summary>
        public HistoryReqSuccessNotifier successCallback;
        /// <summary>
        /// Invoked once per asset by SortHistoryData during an all-assets reply, with that asset's
        /// day list and id.
        /// </summary>
        public HistoryReqSuccessNotifierWithID successCallbackWithID;
        /// <summary>
        /// Receives the exception from a failed single-asset request; the all-assets request never
        /// calls it.
        /// </summary>
        public HistoryReqFailWithException failedWithExceptionCallback;
        /// <summary>
        /// Raised when a single-asset request reports completion, separately from the success and
        /// failure handlers.
        /// </summary>
        public HistoryReqCompleted historyReqCompleted;
        /// <summary>
        /// Holds the request body most recently built by GetHistory or GetEveryAssetsHistory; each
        /// call overwrites it.
        /// </summary>
        private string json;
        public TAuthToken sessionToken;
        private List<HistoryViewModel> listHVM;
        private List<TLocationEventSuccess> listRawHistoryData;
        private TLocationEventSuccess locateResult;
        private HistoryCollectionModel hcm;
        /// <summary>
        /// Per-asset outcome of the last single-asset request. A missing entry means no failure is
        /// recorded, and false means the request failed; GetHistoryFailed writes entries and
        /// GetHistory removes them.
        /// </summary>
        private Dictionary<long, bool> histWebReqStatus;
        /// <summary>
        /// Holds one HistoryViewModelCommon per asset id, created on demand by
        /// GetHistoryViewModelById. Entries persist across requests, so later locates are added to
        /// the existing models.
        /// </summary>
        private List<HistoryViewModelCommon> historyModelCommon;
        private Dictionary<long, HistoryCollectionModel> hcmDictionary;
        public List<HistoryViewModel> ListHVM
        {
            get { return listHVM; }
            set { listHVM = value; }
        }
        public List<TLocationEventSuccess> ListRawHistoryData
        {
            get { return listRawHistoryData; }
            set { listRawHistoryData = value; }
        }
        public TLocationEventSuccess LocateResult
        {
            get { return locateResult; }
            set { locateResult = value; }
        }
        public HistoryCollectionModel Hcm
        {
            get { return hcm; }
            set { hcm = value; }
        }
        public Dictionary<long, bool> HistWebReqStatus
        {
            get { return histWebReqStatus; }
            set { histWebReqStatus = value; }
        }

        /// <summary>
        /// Returns true when the asset's last request has not failed, and also when it was never
        /// requested or is still pending, because only failures leave an entry.
        /// </summary>
        public bool IsHistWebReqScucess(long assetId)
        {
            bool status = true;
            if (HistWebReqStatus.ContainsKey(assetId))
            {
                status = HistWebReqStatus[assetId];
            }

            return status;
        }
        public List<HistoryViewModelCommon> HistoryModelCommon
        {
            get { return historyModelCommon; }
            set { historyModelCommon = value; }
        }
        public Dictionary<long, HistoryCollectionModel> HcmDictionary
        {
            get { return hcmDictionary; }
            set { hcmDictionary = value; }
        }

        public static HistoryManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the singleton exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new HistoryManager();
                        }
                    }
                }
                return instance;
            }
        }

        private String bgColor = "";
        /// <summary>
        /// Private, so instances come only from Instance; a new manager starts with empty per-asset
        /// models, an empty day list and no recorded failures.
        /// </summary>
        private HistoryManager()
        {
            this.json = null;
            if (this.Hcm == null)
            {
                this.Hcm = new HistoryCollectionModel();
            }
            if (this.historyModelCommon == null)
            {
                this.historyModelCommon = new List<HistoryViewModelCommon>();
            } 
            this.listHVM = new List<HistoryViewModel>();
            HistWebReqStatus = new Dictionary<long, bool>();
        }

        public String getSessionToken()
        {
            // Serializes this manager's sessionToken with JSONService; the request bodies built
            // here use AccountManager's token instead.
            return JSONService.toJSON(this.sessionToken);
        }

        public void GetHistory(int history_days, long assetId)
        {
            // Clears any earlier failure for this asset, so IsHistWebReqScucess reports true while
            // the new request is pending.
            this.HistWebReqStatus.Remove(assetId);
            // Zero days falls back to a default of seven.
            if (history_days == 0)
                history_days = 7;
            DateTime today = DateTime.Today;
            // The range covers history_days calendar days ending today. With 7 days and today as
            // day D, prev is D-7+1 = D-6 at midnight and next is D+1 at midnight, so the query
            // spans D-6 through the end of D.
            DateTime prev = today.AddDays(-1 * history_days);
            prev = prev.AddDays(1);
            DateTime next = today.AddDays(1);
            // Positional JSON array of session token, asset id, start and end as sortable "s"
            // timestamps, then 100. The token string is inserted as-is, so it must already be
            // valid JSON for the body to parse.
            this.json = "[ " + AccountManager.Instance.getSessionToken() + ", " + assetId + ", " + "\"" + prev.ToString("s") + "\", " +"\"" + next.ToString("s") + "\", " + "100 ]";
            string url = this.json;

            // The type argument tells the request what to convert the reply into, and
            // GetHistoryResult casts convertedObject back to that same list type.
            NetworkRequest request = new NetworkRequest("history", "getLocationHistoryForAsset",
                                                        url, typeof(List<TLocationEventSuccess>));
            request.networkReqSuccessWithObjectCallback += GetHistoryResult;
            request.networkReqFailedCallback += GetHistoryFailed;
            request.networkReqCompleteCallback += GetHistoryReqComplete;
            // The asset id travels on the request so the result and failure handlers know which
            // asset it was for, even when the reply is empty.
            request.Tag = assetId;
            NetworkManager.Instance.AddNetworkRequest(request, true);

        }

        private void GetHistoryResult(NetworkRequest request, Object convertedObject)
        {
            List<TLocationEventSuccess> success = (List<TLocationEventSuccess>)convertedObject;
            // Overwrites the shared raw list, so only the most recent reply is kept.
            listRawHistoryData = success;
            UpdateHistoryModel(request.Tag); 
        }

        private void UpdateHistoryModel(long assetId)
        {
            // An empty reply still creates this asset's model and builds its group list, so the UI
            // gets an entry for it. A non-empty reply instead finds models through each locate's
            // own assetId.
            if (listRawHistoryData.Count == 0)
            {
                HistoryViewModelCommon commonModel = GetHistoryViewModelById(assetId, true);
                commonModel.CreateGroupList();
            }
            
            foreach (var res in listRawHistoryData)
            {
                // Looks up the model by the locate's assetId rather than the requested id, and
                // creates it if it is missing.
                HistoryViewModelCommon hvm = GetHistoryViewModelById(res.assetId, true);
                ItemViewModel assetViewModel = AssetsManager.Instance.GetItemViewModelByID(res.assetId);
                // A locate whose asset has no view model in AssetsManager is skipped.
                if (assetViewModel == null)
                    continue;
                // Gives a nearby landmark's name if there is one, otherwise a formatted address,
                // or "unknown address".
                String accuracy = GetLocateDescription(res.result);
                hvm.AddHistoryLocate(res, assetViewModel.LLColor, accuracy, timeSector);
            }

            // Runs even when every locate was skipped, and passes every asset's model, not just
            // the ones this request touched.
            if (successCallback != null)
                successCallback(this.historyModelCommon);
        }

        /// <summary>
        /// Linear search by asset id that returns the first match. On a miss it returns null
        /// without createModel; with createModel it appends a new model and returns it, so repeated
        /// calls here add no second model for the same id.
        /// </summary>
        public HistoryViewModelCommon GetHistoryViewModelById(long assetId, bool createModel = false)
        {
            HistoryViewModelCommon hvm = null;

            foreach (var temp in this.historyModelCommon)
            {
                if (assetId == temp.assetID)
                {
                    return temp;
                }
            }
            if (createModel == true)
            {
                hvm = new HistoryViewModelCommon(assetId);
                this.historyModelCommon.Add(hvm);
            }
            return hvm;
        }

        /// <summary>
        /// Groups locates into one HistoryViewModel per day, assuming the input is already ordered
        /// by day. Locates without coordinates are skipped. The day lists are reused and cleared
        /// between groups, so setItems must take what it needs before they are cleared. Each call
        /// starts a new listHVM, so the list handed to the callback keeps its asset's days.
        /// </summary>
        private void SortHistoryData(List<TLocationEventSuccess> success, long assetId)
        {
            this.listHVM = new List<HistoryViewModel>();
            // A null or empty list skips grouping and leaves listHVM empty, so the padding loop
            // below produces seven empty days.
            if (success != null && success.Count > 0)
            {
                DateTime pivot = DateTime.MinValue;

                if (success.Count > 0)
                {
                    pivot = success[0].DateRecorded;
                }
                

                HistoryViewModel hvm = new HistoryViewModel();
                // The first group's day name and date come from the first locate, whether or not
                // that locate has coordinates.
                hvm.Day = Util.GetComparitiveDayOfWeek(pivot.DayOfWeek);
                hvm.Tag = 0;
                hvm.Date = pivot;
                List<string> titles = new List<string>();
                List<long> assetIds = new List<long>();
                List<string> locateDescriptionList = new List<string>();
                List<DateTime> dateRecorded = new List<DateTime>();
                List<string> links = new List<string>();
                List<string> iamges = new List<string>();
                List<TLongLat> location = new List<TLongLat>();
                List<TAccuracy> accuracyList = new List<TAccuracy>();
                List<LLColorBrush> color = new List<LLColorBrush>();

                foreach (TLocationEventSuccess res in success)
                {
                    // Locates without longLat are skipped entirely; if none have coordinates, the
                    // first group is still added with empty lists.
                    if (res.result.longLat != null)
                    {
                        DateTime hist = res.DateRecorded;
                        // A day change is detected by DayOfYear alone, so each day's locates must
                        // be contiguous in the input; returning to an earlier day starts another
                        // group.
                        if (hist.DayOfYear != pivot.DayOfYear)
                        {

                            // Closes the finished group with its locate count as header and the
                            // day that pivot still holds, before pivot moves to the new locate's
                            // day.
                            hvm.setItems(titles, locateDescriptionList, dateRecorded, links, iamges, location, accuracyList, color, assetIds);
                            hvm.Header_title = hvm.Items.Count;
                            hvm.Date = pivot;
                            listHVM.Add(hvm);
                            pivot = res.DateRecorded;

                            hvm = null;
                        }

                        if (hvm == null)
                        {
                            hvm = new HistoryViewModel();
                            hvm.Day = Util.GetComparitiveDayOfWeek(pivot.DayOfWeek);
                            // A new group's tag is its index in listHVM.
                            hvm.Tag = this.listHVM.Count;
                            titles.Clear();
                            locateDescriptionList.Clear();
                            dateRecorded.Clear();
                            links.Clear();
                            iamges.Clear();
                            location.Clear();
                            accuracyList.Clear();
                            color.Clear();
                            assetIds.Clear();
                        }

                        titles.Add(res.assetName);
                        assetIds.Add(res.assetId);
                        locateDescriptionList.Add(GetLocateDescription(res.result));
                        dateRecorded.Add(res.DateRecorded);
                        // Every locate gets a placeholder link and the success icon for the
                        // current background.
                        links.Add("Dummy URL");
                        iamges.Add(HistoryManager.Instance.getIconPath(true));
                        location.Add(res.result.longLat);
                        accuracyList.Add(res.result.accuracy);

                        ItemViewModel ivm = AssetsManager.Instance.GetItemViewModelByID(res.assetId);
                        // A color is added only when the asset has a view model, so color can be
                        // shorter than the other lists handed to setItems.
                        if (ivm != null)
                        {
                            color.Add(ivm.LLColor);
                        }
                        
                    }

                }
                hvm.setItems(titles, locateDescriptionList, dateRecorded, links, iamges, location, accuracyList, color, assetIds);
                hvm.Header_title = hvm.Items.Count;
                hvm.Date = pivot;
                listHVM.Add(hvm);

            }

            // Pads the list to the last seven days, assuming listHVM is ordered newest day first.
            // Example: groups for today and two days ago give a match at i=0 (tag 0), then at i=1
            // a mismatch that inserts an empty yesterday, then a match at i=2; i=3 to 6 are
            // appended empty, for seven entries in all.
            for (int i = 0; i < 7; i ++)
            {
                // DateTime.Now is read again on every pass, and days are again compared by
                // DayOfYear only.
                DateTime today = DateTime.Now;
                today = today.AddDays(-i);
                if (listHVM.Count > i)
                {
                    DateTime chs = listHVM[i].Date;
                    if (today.DayOfYear != chs.DayOfYear)
                    {
                        // Placeholder days get a day name and tag but no Date and no items.
                        HistoryViewModel hvm = new HistoryViewModel();
                        hvm.Day = Util.GetComparitiveDayOfWeek(today.DayOfWeek);
                        hvm.Tag = i;
                        listHVM.Insert(i, hvm);
                        today = today.AddDays(-1);
                    }
                    else
                    {
                        listHVM[i].Tag = i;
                    }
                }
                else
                {
                    HistoryViewModel hvm = new HistoryViewModel();
                    hvm.Day = Util.GetComparitiveDayOfWeek(today.DayOfWeek);
                    hvm.Tag = i;
                    listHVM.Insert(i, hvm);
                    today = today.AddDays(-1);
                }
                
               
            }

            // Each asset's days reach the with-ID callback under its id.
            if (this.successCallbackWithID != null && assetId != 0)
            {
                this.successCallbackWithID(this.listHVM, assetId);
            }
        }

        private void GetHistoryFailed(NetworkRequest request, Exception ee)
        {
            // Records the failure under the asset id carried in Tag; this is where an entry
            // becomes false.
            this.HistWebReqStatus[request.Tag] = false;
            if (this.failedWithExceptionCallback != null)
                this.failedWithExceptionCallback(ee);
        }

        private void GetHistoryReqComplete(NetworkRequest request)
        {
            if (this.historyReqCompleted != null)
                this.historyReqCompleted();
        }

        public void GetEveryAssetsHistory(int history_days)
        {
            // Uses the same day range and default as GetHistory, but the body has no asset id and
            // the server method returns locates for all assets.
            if (history_days == 0)                 history_days = 7;             DateTime today = DateTime.Today;         
            DateTime prev = today.AddDays(-1 * history_days);         
            prev = prev.AddDays(1);           
            DateTime next = today.AddDays(1);             
            this.json = "[ " + AccountManager.Instance.getSessionToken() + ", " + 
                "\"" + prev.ToString("s") + "\", " +"\"" + next.ToString("s") + "\", " + "100 ]";
            String url = this.json;              
            NetworkRequest request = new NetworkRequest("history", "getLocationHistory",
                url, typeof(List<TLocationEventSuccess>));             
            request.networkReqSuccessWithObjectCallback += GetAllHistoryResult;
            // The failure and completion handlers here are empty, so a failed all-assets request
            // updates no status and calls no callback.
            request.networkReqFailedCallback += GetAllHistoryFailed;
            request.networkReqCompleteCallback += GetAllHistoryReqComplete;             NetworkManager.Instance.AddNetworkRequest(request, true);
        }

        private void GetAllHistoryResult(NetworkRequest request, Object convertedObject)
        {
            // One list per known asset, keyed by its id, each filtered from the combined response.
            // Assets with no locates still give an empty list, which SortHistoryData turns into
            // seven empty day slots.
            Dictionary<long, List<TLocationEventSuccess>> eachAssetHistory = new Dictionary<long, List<TLocationEventSuccess>>();
            List<TLocationEventSuccess> success = (List<TLocationEventSuccess>)convertedObject;
            List<TLocationEventSuccess> historyOfOneAsset = null;
            // Locates for assets missing from AssetsManager.AssetList are dropped. FindAll keeps
            // the reply's order within each asset, which SortHistoryData's day grouping depends
            // on.
            foreach (var asset in AssetsManager.Instance.AssetList)
            {
                historyOfOneAsset = success.FindAll(eventSuccess => eventSuccess.assetId == asset.id); 
                eachAssetHistory[asset.id] = historyOfOneAsset;
            }

            if (eachAssetHistory.Count > 0)
            {
                foreach (var history in eachAssetHistory)
                {
                    // Each call hands its asset's days to the callback; after the loop listHVM
                    // holds the last asset's days.
                    SortHistoryData(history.Value, history.Key);
                }
            }
        }

        private void GetAllHistoryFailed(NetworkRequest request, Exception ee)
        {
            
        }
        private void GetAllHistoryReqComplete(NetworkRequest request)
        {
        }

        public String getIconPath(bool success)
        {
            // Uses the dark-background icon only when bgColor is exactly #FF000000. For example,
            // success on black gives Images/HistImg.png, and failure on any other background gives
            // Images/HistFail.lightbg.png.
            if (this.bgColor.ToString() == "#FF000000")
                return "Images/Hist" + (success ? "Img" : "Fail") + ".png";
            else
                return "Images/Hist" + (success ? "Img" : "Fail") + ".lightbg.png";
        }

        /// <summary>
        /// Extracts the time of day without seconds from the current culture's DateTime.ToString.
        /// It assumes a space between date and time and a colon before the seconds.
        /// </summary>
        public String formatDate(DateTime date)
        {
            String strDate = date.ToString();
            int pos = strDate.IndexOf(" ");
            String time = strDate.Substring(pos + 1);
            pos = time.LastIndexOf(":");
            String result = time.Substring(0, pos);
            // More than two characters after the seconds' colon means a suffix follows, and only
            // its last two characters are kept. For "2:07:09 PM", pos is 4, the result is "2:07",
            // and 7 < 10 appends "PM". For "14:07:09", pos is 5 and 8 is not < 8, so the result is
            // five spaces plus "14:07".
            if (pos + 3 < time.Length)
            {
                result += " " + time.Substring(time.Length - 2, 2);
            }
            else
            {
                result = "     " + result;
            }

            return result;
        }

        /// <summary>
        /// Builds "was within R yards of &lt;address&gt;" with R from accuracy.majorRadius,
        /// choosing the address form by which of street and city are present. With neither, or with
        /// no address at all, it returns just "unknown address". State and zipcode are not checked,
        /// and a null one concatenates as empty.
        /// </summary>
        public String FormatAddressForMessageBoard(TLocateJobSuccess tJob)
        {
            TAddress addr = tJob.result.reverseGeocodedAddress;
            if (addr == null)
                return "unknown address";

            String addrString = "was within ";
            String locatedAddrString = " yards of ";
            String result = null;

            if (addr.streetaddr == null && addr.city != null)
            {
                result = addr.city + ", " + addr.state + " " + addr.zipcode;
                return addrString + tJob.result.accuracy.majorRadius + locatedAddrString + result;
            }

            if (addr.streetaddr != null && addr.city == null)
            {
                result = addr.streetaddr + ", " + addr.state + " " + addr.zipcode;
                return addrString + tJob.result.accuracy.majorRadius + locatedAddrString + result;
            }

            if (addr.streetaddr == null && addr.city == null)
            {
                result = "unknown address";
                return result;
            }
            result = addr.streetaddr + ", " + addr.city + ", " + addr.state + " " + addr.zipcode;
            return addrString + tJob.result.accuracy.majorRadius + locatedAddrString + result;
        }

        /// <summary>
        /// Order of preference: "unknown address" when there is no reverse-geocoded address, then
        /// the nearest landmark's name, then DTOUtil's two-line address.
        /// </summary>
        public String GetLocateDescription(TLocateData loc)
        {
            String result = null;
            if (loc.reverseGeocodedAddress == null)
            {
                return result = "unknown address";
            }

            // Landmark matching runs only for locates that have a reverse-geocoded address.
            String matchPoint = HasLandmarkNearBy(loc);
            if (matchPoint != null)
            {
                return matchPoint;
            }

            if (loc.reverseGeocodedAddress == null)
            {
                result = "unknown address";
            }
            else
            {
                result = DTOUtil.formatTwoLineAddress(loc.reverseGeocodedAddress);
            }
            return result;
        }

        /// <summary>
        /// Walks dayList from the end and returns the UniqueID of the first other item whose
        /// accuracy circle contains coordinate. The circle has radius majorRadius around the item's
        /// location; uid excludes the caller's own item, and -1 means no item matched.
        /// </summary>
        public long GetUniqueIdContainingCoordinate(GeoCoordinate coordinate, List<HistoryItemViewModel> dayList, long uid)
        {
            for (int i = dayList.Count - 1; i >= 0; i--)
            {
                HistoryItemViewModel item = dayList[i];
                if (item != null && item.UniqueID != uid)
                {
                    double threshold = item.Accuracy.majorRadius;
                    try
                    {
                        GeoCoordinate tempCatch = new GeoCoordinate();
                        // An ArgumentOutOfRangeException here, such as a latitude outside -90..90
                        // rejected by the GeoCoordinate setter, skips only that item and the
                        // search continues.
                        tempCatch.Latitude = CyvoTro.MapUtils.GetDoubleFromLatAndLog(item.Location.latitude);
                        tempCatch.Longitude = CyvoTro.MapUtils.GetDoubleFromLatAndLog(item.Location.longitude);
                        if (CyvoTro.MapUtils.IsGeoGeoCoordinateWithinCircle(coordinate, tempCatch, threshold))
                        {
                            return item.UniqueID;
                        }
                    }
                    catch (ArgumentOutOfRangeException e) { }
                }
            }
            return -1;
        }

        /// <summary>
        /// Handles the same cases as FormatAddressForMessageBoard but returns only the address,
        /// with a line break after the street.
        /// </summary>
        public String FormatAddress(TLocateData loc)
        {
            TAddress addr = loc.reverseGeocodedAddress;
            if (addr == null)
                return "unknown address";

            String result = null;
            if (addr.streetaddr == null && addr.city != null)
            {
                result = addr.city + ", " + addr.state + " " + addr.zipcode;
                return result;
            }

            if (addr.streetaddr != null && addr.city == null)
            {
                result = addr.streetaddr + "\n" + addr.state + " " + addr.zipcode;
                return result;
            }

            if (addr.streetaddr == null && addr.city == null)
            {
                result = "unknown address";
                return result;
            }
            result = addr.streetaddr + "\n" + addr.city + ", " + addr.state + " " + addr.zipcode;
            return result;
        }

        /// <summary>
        /// Returns the name of the nearest landmark among those strictly closer than
        /// Constants.DistanceThreshold. It returns null when there are no landmarks or none is that
        /// close; on equal distances the earlier landmark wins.
        /// </summary>
        public String HasLandmarkNearBy(TLocateData loc)
        {
            if (LandmarkManager.Instance.Landmarks == null)
            {
                return null;
            }
            double min = Constants.DistanceThreshold;
            TLandmark pointMatch = null;
            String matchPoint = null;
            double distance;

            foreach (TLandmark landmark in LandmarkManager.Instance.Landmarks)
            {
                distance = CalculateDistance(loc, landmark);
                if (distance < min)
                {
                    min = distance;
                    pointMatch = landmark;
                }
            }

            if (pointMatch != null && min < Constants.DistanceThreshold)
            {
                matchPoint = pointMatch.name;
            }
            return matchPoint;
        }

        /// <summary>
        /// Computes great-circle distance in metres with GeoCoordinate.GetDistanceTo. Any
        /// exception, including a null longLat or an out-of-range coordinate, leaves the result at
        /// 0, which HasLandmarkNearBy treats as closer than any positive threshold.
        /// </summary>
        private static double CalculateDistance(TLocateData loc, TLandmark landmark)
        {
            double distance = 0;
            try
            {

                GeoCoordinate pCoordinate =
                    new GeoCoordinate(
                        CyvoTro.MapUtils.GetDoubleFromLatAndLog(loc.longLat.latitude),
                        CyvoTro.MapUtils.GetDoubleFromLatAndLog(loc.longLat.longitude),
                        0.0);
                GeoCoordinate lCoordinate =
                    new GeoCoordinate(
                        CyvoTro.MapUtils.GetDoubleFromLatAndLog(landmark.location.latitude),
                        CyvoTro.MapUtils.GetDoubleFromLatAndLog(landmark.location.longitude),
                        0.0);

                distance = pCoordinate.GetDistanceTo(lCoordinate);
            }
            catch (Exception e)
            {
            }

            return distance;
        }

        /// <summary>
        /// Clears three callbacks and drops the singleton, so the next Instance call builds a fresh
        /// manager with empty data. successCallbackWithID and timeSector stay set on this object,
        /// and pending requests still hold handlers bound to it.
        /// </summary>
        public void ClearInstance()
        {
            this.successCallback = null;
            this.failedWithExceptionCallback = null;
            this.historyReqCompleted = null;
            instance = null;
        }

        /// <summary>
        /// Linear search of one day's items that returns the first item with the id, or null;
        /// dayList must not be null.
        /// </summary>
        public HistoryItemViewModel GetHistoryItemForId(long uniqueId, List<HistoryItemViewModel> dayList)
        {
            foreach (HistoryItemViewModel item in dayList)
            {
                if (item.UniqueID == uniqueId)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Searches every asset's model in list order and returns the first item with the id, or
        /// null. The loop variable shares the field's name, but the collection expression still
        /// reads the field.
        /// </summary>
        public HistoryItemViewModel GetHistoryItemModelByUniqueId(long uniqueId)
        {
           foreach(var historyModelCommon in historyModelCommon)
           {
               foreach(var item in historyModelCommon.Items)
               {
                   if(uniqueId == item.UniqueID)
                   {
                       return item;
                   }
               }
           }

            return null;
        }

    }
}
