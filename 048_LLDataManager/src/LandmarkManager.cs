using System;
using System.Collections.Generic;
using System.Linq;
using DALVERO;
using System.Device.Location;
using System.Windows;
using Microsoft.Phone.Maps.Services;
using CyvoTro;
using LLFinderAPI;

namespace LLDataManager
{
    /// <summary>
    /// Process-wide cache of the user's saved places, kept as a raw list of TLandmark and as an
    /// observable view model for binding; the two lists are updated separately and can drift apart.
    /// </summary>
    public class LandmarkManager   
    {
        #region delegates
        public event LandmarksReqSuccessNotifierWithObject successCallbackWithObject;
        public LandmarksReqSuccessWithLandmarkNotifier successWithLandmarkCallback;
        public event LandmarksReqSuccessNotifier successCallback;
        public event LandmarksFailWithException failedCallback;
        public LandmarksReqCompleteNotifier completedCallback;
        public LandmarksReqSuccessWithLandmarkNotifier landmarkAddSuccessCallback;
        public LandmarksFailWithException landmarkAddFailCallback;
        public LandmarksReqCompleteNotifier landmarkAddCompleteCallback;
        #endregion

        /// <summary>
        /// Lock object guarding the first creation of the singleton; the volatile field lets the
        /// unlocked check see a fully built instance.
        /// </summary>
        private static object syncRoot = new Object();
        private static volatile LandmarkManager instance;

        #region properties
        private LandmarkItemViewModel passPlace;
        public LandmarkItemViewModel PassPlace
        {
            get { return passPlace; }
            set { passPlace = value; }
        }

        private List<DALVERO.TLandmark> landmarks;

        public List<DALVERO.TLandmark> Landmarks
        {
            get { return landmarks; }
        }

        private DALVERO.LandmarkViewModel lvm;

        public LandmarkViewModel Lvm
        {
            get { return lvm; }
            set { lvm = value; }
        }

        #endregion

        #region Singleton instance

        
        public static LandmarkManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Second check under the lock so two threads racing past the first check
                        // still build only one instance.
                        if (instance == null)
                            instance = new LandmarkManager();
                    }
                }

                return instance;
            }
        }

        private LandmarkManager()
        {
	        lvm = new LandmarkViewModel();
	        landmarks = new List<DALVERO.TLandmark>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Function to get the local landmark from the cached list of landmarks.
        /// </summary>
        /// <param name="landmarkId"></param>
        /// <returns></returns>
        public DALVERO.TLandmark getLandmarkById(long landmarkId)
        {
            // Zero is treated as "no landmark", so it returns null without scanning the list.
            if (landmarkId == 0)
                return null;

            foreach (TLandmark landmark in landmarks)
            {
                if (landmark.id == landmarkId)
                    return landmark;
            }

            return null;
        }

        /// <summary>
        /// Function to get the local landmark from the cached list of 
        /// observable landmarks.
        /// </summary>
        /// <param name="landmarkId"></param>
        /// <returns></returns>
        public DALVERO.LandmarkItemViewModel getLandmarkItemById(long landmarkId)
        {
            // Zero is treated as "no landmark" here as well, matching getLandmarkById.
            if (landmarkId == 0)
                return null;

            foreach (LandmarkItemViewModel landmark in lvm.Items)
            {
                if (landmark.ID == landmarkId)
                    return landmark;
            }

            return null;
        }

        public List<string> GetLandmarksListAsString()
        {
            List<String> names = new List<String>();

            foreach (TLandmark landmark in landmarks)
            {
                names.Add(landmark.name);
            }

            return names;
        }

        /// <summary>
        /// This fucntion will return the landmark name by the given id
        /// when found. If not found it returns a null value.
        /// </summary>
        /// <param name="landmarkId"></param>
        /// <returns></returns>
        public string GetLandmarkNameById(long landmarkId)
        {
            TLandmark landmark = getLandmarkById(landmarkId);
            if (landmark != null)
                return landmark.name;

            return null;
        }

        /// <summary>
        /// If the landmark is found within the list, it returns the proper id. Otherwise
        /// -1 is returned.
        /// </summary>
        /// <param name="placeName"></param>
        /// <returns></returns>
        public long GetLandmarkIdByName(String placeName)
        {
            // Exact, case-sensitive match; with duplicate names the first in list order wins. A
            // landmark with a null name throws here.
            foreach (TLandmark landmark in landmarks)
            {
                if (landmark.name.Equals(placeName))
                    return landmark.id;
            }
            // -1 rather than 0 for "not found", because 0 is already the "no landmark" id in the
            // lookups above.
            return -1;
        }

        /// <summary>
        /// Returns the fiirst landmark names in the stack or a null value if there is none.
        /// </summary>
        /// <returns></returns>
        public string GetFirstLandmarkName()
        {
            string name = null;

            if (landmarks.Count > 0)
            {
                name = landmarks[0].name;
            }

            return name;
        }


        #endregion

        #region landmark Request.

        /// <summary>
        /// Sends a GetLandmark request to the server.
        /// </summary>
        public void GetLandmarks()
        {
            // Creates the parameters strings from the arguments
            string parameters = "[" + AccountManager.Instance.getSessionToken() + "]";
            // Gets the instance
            NetworkManager net = NetworkManager.Instance;

            // Creates a new network request
            NetworkRequest request = new NetworkRequest("landmark", "getLandmarks",
                parameters, typeof(List<TLandmark>));

            // Results arrive through these callbacks once the queued request runs, so the cache is
            // stale until LandmarksGetSuccessWithObject replaces it.
            request.networkReqSuccessWithObjectCallback = LandmarksGetSuccessWithObject;
            request.networkReqFailedCallback = LandmarksGetFailed;
            request.networkReqCompleteCallback = LandmarksGetCompleteCallback;

            // Add the request into the queue
            net.AddNetworkRequest(request, true);
        }

        /// <summary>
        /// Callback function when the get landmarks request has completed.
        /// </summary>
        /// <param name="request"></param>
        void LandmarksGetCompleteCallback(NetworkRequest request)
        {
            // Every request path removes its finished request from the network queue in its
            // complete callback; dropping this call leaves it queued.
            NetworkManager.Instance.RemoveNetworkRequest(request);
        }

        /// <summary>
        /// Event Fired to indicate that the phone has succesfully sent the 
        /// request off to the server.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="landmarks"></param>
        void LandmarksGetSuccessWithObject(NetworkRequest request, object landmarks)
        {
            // Replaces the whole cached list with the server's copy, so local additions not yet on
            // the server are discarded. A null result throws at the loop below.
            this.landmarks = (List<DALVERO.TLandmark>)landmarks;
            List<string> names = new List<string>();
            List<long> ids = new List<long>();
            List<TLongLat> geo = new List<TLongLat>();
            List<TAddress> address = new List<TAddress>();
            foreach (TLandmark widget in Landmarks)
            {
                // Only true on the first pass if lvm was set to null through the Lvm setter; the
                // lists are still empty then, so clearing them drops nothing.
                if (lvm == null)
                {
                    lvm = new LandmarkViewModel();
                    names.Clear();
                    ids.Clear();
                    geo.Clear();
                    address.Clear();
                }


                names.Add(widget.name);
                ids.Add(widget.id);
                geo.Add(widget.location);
                address.Add(widget.address);

                
            }
            // The four lists stay parallel: index i of each belongs to the same landmark, e.g.
            // names[2], ids[2], geo[2] and address[2].
            lvm.setItems(names, ids, geo, address);
            // Listeners get the view model, not the raw list; an empty server list still notifies
            // with an empty model.
            if (successCallbackWithObject != null)
            {
                successCallbackWithObject(lvm);
            }
        }

        /// <summary>
        /// Event Fired to indicate that the phone failed to sent the 
        /// request off to the server.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="exception"></param>
        void LandmarksGetFailed(NetworkRequest request, Exception exception)
        {
            if (failedCallback != null)
            {
                failedCallback(exception);
            }
        }

        //---------------------------------

        /// <summary>
        /// Sends a updatelandmark request to the server with the give paramenter 
        /// data.
        /// </summary>
        /// <param name="landmark"></param>
        public void UpdateLandmark(DALVERO.TLandmark landmark)
        {
            // Creates the parameters strings from the arguments
            string parameters = "[" + AccountManager.Instance.getSessionToken() + "," + JSONService.toJSON(landmark) + "]";
            // Gets the instance
            NetworkManager net = NetworkManager.Instance;

            // Creates a new network request
            NetworkRequest request = new NetworkRequest("landmark", "updateLandmark",
                parameters, null);
            // Tag carries the landmark id so the callbacks can tell which item the request was
            // for.
            request.Tag = landmark.id;
            request.networkReqSuccessWithStringCallback = LandmarkUpdateSuccessWithObject;
            request.networkReqFailedCallback = LandmarkUpdateGetFailed;
            request.networkReqCompleteCallback = LandmarkUpdateCompleteCallback;

            // Add the request into the queue
            net.AddNetworkRequest(request, true);
        }

        /// <summary>
        /// Callback function when the update landmark request has completed.
        /// </summary>
        /// <param name="request"></param>
        void LandmarkUpdateCompleteCallback(NetworkRequest request)
        {
            NetworkManager.Instance.RemoveNetworkRequest(request);
        }

        /// <summary>
        /// Event Fired to indicate that the phone has succesfully sent the 
        /// request off to the server.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="landmark"></param>
        void LandmarkUpdateSuccessWithObject(NetworkRequest request, string landmark)
        {
            // The local list is not changed on update success; callers are expected to call
            // ReplaceLandmarkWithId themselves.
            if (successCallback != null)
            {
                successCallback();
            }
        }

        /// <summary>
        /// Event Fired to indicate that the phone failed to sent the 
        /// request off to the server.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="exception"></param>
        void LandmarkUpdateGetFailed(NetworkRequest request, Exception exception)
        {
            if (failedCallback != null)
            {
                failedCallback(exception);
            }
        }
        // server landmark update methodes

        //---------------------------------

        /// <summary>
        /// Searches through the local stack of landmarks and finds the landmark that contains
        /// the id. It removes it then inserts the updatedLandmark in the same place it found the 
        /// original.
        /// </summary>
        /// <param name="updatedLandmark"></param>
        public void ReplaceLandmarkWithId(TLandmark updatedLandmark)
        {
            // Replaces in place so list order and indexes stay the same; only the first id match
            // is replaced, and an unknown id changes nothing.
            for (int i = 0; i < landmarks.Count; i++)
            {
                TLandmark landmark = landmarks[i];
                if (landmark.id == updatedLandmark.id)
                {
                    // Removing and then returning right away keeps the loop index valid after the
                    // list is changed.
                    landmarks.Remove(landmark);
                    landmarks.Insert(i, updatedLandmark);
                    return;
                }
            }
        }
        /// <summary>
        /// Searches through the local stack of landmarks and finds the landmark that contains
        /// the id. It removes it then inserts the updatedLandmark in the same place it found the 
        /// original.
        /// </summary>
        /// <param name="updatedLandmark"></param>
        public void ReplaceLandmarkWithIdInObservableList(LandmarkItemViewModel updatedLandmark)
        {
            // Same in-place replacement for the bound list, so the UI sees a remove followed by an
            // insert at the same index.
            for (int i = 0; i < lvm.Items.Count; i++)
            {
                LandmarkItemViewModel landmark = lvm.Items[i];
                if (landmark.ID == updatedLandmark.ID)
                {
                    lvm.Items.Remove(landmark);
                    lvm.Items.Insert(i, updatedLandmark);
                    return;
                }
            }
        }

        // server landmark addition and deletion methodes

        //---------------------------------

        /// <summary>
        /// Sends an add landmark request to the server with the give paramenter 
        /// data.
        /// </summary>
        /// <param name="lonlat"></param>
        /// <param name="address"></param>
        /// <param name="name"></param>
        public void AddLandmark( TLongLat lonlat, TAddress address, String name)
        {
            // Creates the parameters strings from the arguments
            string parameters = "[" + AccountManager.Instance.getSessionToken() + "," + JSONService.toJSON(lonlat) + "," +
                JSONService.toJSON(address) + "," + JSONService.toJSON(name) + "]";
            // Gets the instance
            NetworkManager net = NetworkManager.Instance;

            // Creates a new network request
            NetworkRequest request = new NetworkRequest("landmark", "addLandmark",
                parameters, typeof(TLandmark));

            request.networkReqSuccessWithObjectCallback = LandmarkAddSuccessWithObject;
            request.networkReqFailedCallback = LandmarkAddFailed;
            request.networkReqCompleteCallback = LandmarkAddCompleteCallback;

            // Add the request into the queue
            net.AddNetworkRequest(request, true);
        }

        /// <summary>
        /// Callback function when the add landmark request has completed.
        /// </summary>
        /// <param name="request"></param>
        void LandmarkAddCompleteCallback(NetworkRequest request)
        {
            // The request is removed from the queue before the add-complete listener runs.
            NetworkManager.Instance.RemoveNetworkRequest(request);
            if (landmarkAddCompleteCallback != null)
            {
                landmarkAddCompleteCallback();
            }

        }

        /// <summary>
        /// Event Fired to indicate that the phone has succesfully sent the 
        /// request off to the server.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="landmark"></param>
        void LandmarkAddSuccessWithObject(NetworkRequest request, object landmark)
        {
            // Only a result that really is a TLandmark is cached; listeners are still called, with
            // null, when the cast fails.
            TLandmark temp = landmark as TLandmark;
            if (temp != null)
                landmarks.Add(temp);
            if (landmarkAddSuccessCallback != null)
            {
                landmarkAddSuccessCallback(temp);
            }
        }

        /// <summary>
        /// Event Fired to indicate that the phone failed to sent the 
        /// request off to the server.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="exception"></param>
        void LandmarkAddFailed(NetworkRequest request, Exception exception)
        {
            if (landmarkAddFailCallback != null)
            {
                landmarkAddFailCallback(exception);
            }
        }

        //---------------------------------

        /// <summary>
        /// Sends a delete landmark request to the server with the give paramenter 
        /// data.
        /// </summary>
        /// <param name="id"></param>
        public void DeleteLandmark(long id)
        {
            // Creates the parameters strings from the arguments
            string parameters = "[" + AccountManager.Instance.getSessionToken() + "," + id  +"]";
            // Gets the instance
            NetworkManager net = NetworkManager.Instance;

            // Creates a new network request
            NetworkRequest request = new NetworkRequest("landmark", "deleteLandmark",
                parameters, null);
            request.Tag = id;
            request.networkReqSuccessWithStringCallback = LandmarkDeleteSuccessWithObject;
            request.networkReqFailedCallback = LandmarkDeleteGetFailed;
            request.networkReqCompleteCallback = LandmarkDeleteCompleteCallback;

            // Add the request into the queue
            net.AddNetworkRequest(request, true);
        }

        /// <summary>
        /// Callback function when the delete landmark request has completed.
        /// </summary>
        /// <param name="request"></param>
        void LandmarkDeleteCompleteCallback(NetworkRequest request)
        {
            NetworkManager.Instance.RemoveNetworkRequest(request);

        }

        /// <summary>
        /// Event Fired to indicate that the phone has succesfully sent the 
        /// request off to the server.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="landmark"></param>
        void LandmarkDeleteSuccessWithObject(NetworkRequest request, object landmark)
        {
            // Refreshes the schedules first because removing a place changes what the schedules
            // show; this runs even if the local removal below finds nothing.
            RefreshSchedules();

            if (landmarks != null && landmarks.Count > 0)
            {
                // Tag was set to a long id in DeleteLandmark, so the boxed value unboxes to long
                // here. The observable list is not touched and must be updated by the caller.
                RemoveLandmarkWithId(request.Tag);
            }

            // Listeners get the server's string reply through the object-typed callback shared
            // with GetLandmarks, not a view model.
            if (successCallbackWithObject != null)
            {
                successCallbackWithObject(landmark);
            }

        }

        /// <summary>
        /// You call this method to refresh the schedules. When you refresh the 
        /// schedules it causes a notification to go out that the schedules have changed, this 
        /// indrectly causes the landmark to be refreshed visually to the user.
        /// </summary>
        private void RefreshSchedules()
        {
            // Handlers are added for each refresh and taken off again when it succeeds or fails; a
            // refresh that never finishes leaves them attached.
            SchedulerManager.Instance.successCallback += RefreshScheduleSccuessResult;
            SchedulerManager.Instance.failedCallback += RefreshFailedScheduleResult;
            SchedulerManager.Instance.GetSchedules();
        }

        /// <summary>
        /// Event Fired to indicate that the phone failed to sent the 
        /// request off to the server.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="exception"></param>
        void LandmarkDeleteGetFailed(NetworkRequest request, Exception exception)
        {
            if (failedCallback != null)
            {
                failedCallback(exception);
            }
        }

        /// <summary>
        /// This method is used as a delegate to nofify of the success result of
        /// the refresh to the user. 
        /// </summary>
        public void RefreshScheduleSccuessResult()
        {
            // Detaching on success keeps later schedule loads from calling back into this manager.
            RemoveScheduleDelegate();
        }

        /// <summary>
        /// This metnhod is usded as a delegate to notify of the failure reason of
        /// why the refresh failed.
        /// </summary>
        /// <param name="ee"></param>
        public void RefreshFailedScheduleResult(Exception ee)
        {
            RemoveScheduleDelegate();
        }

        /// <summary>
        /// This methodes job is to remove the async delgates from the instance. It removes
        /// the success and failure instances.
        /// </summary>
        public void RemoveScheduleDelegate()
        {
            SchedulerManager.Instance.successCallback -= RefreshScheduleSccuessResult;
            SchedulerManager.Instance.failedCallback -= RefreshFailedScheduleResult;
        }

        /// <summary>
        /// Removes the landmark from the local list.
        /// </summary>
        /// <param name="p"></param>
        private void RemoveLandmarkWithId(long p)
        {
            // Breaks right after Remove, because changing the list while foreach continues would
            // throw.
            foreach (TLandmark landmark in landmarks)
            {
                if (landmark.id == p)
                {
                    landmarks.Remove(landmark);
                    break;
                }
            }
        }
        /// <summary>
        /// Removes the landmark from the observable list and notifies the UI of changes.
        /// </summary>
        /// <param name="p"></param>
        public void RemoveLandmarkWithIdFromObservableList(long p)
        {
            // Same early break as RemoveLandmarkWithId, for the bound collection.
            foreach (LandmarkItemViewModel landmark in lvm.Items)
            {
                if (landmark.ID == p)
                {
                    lvm.Items.Remove(landmark);
                    break;
                }
            }
        }

        
        // server landmark addition and deletion methodes

        public void ClearInstance()
        {
            // Resets the singleton so the next Instance access builds a fresh, empty cache. The
            // add callbacks and successCallbackWithObject are not cleared, and this object keeps
            // its lists.
            successCallback = null;
            failedCallback = null;
            successWithLandmarkCallback = null;
            instance = null;
        }

        public LandmarkItemViewModel GetlandmarkItemByUniqueId(String uniqueId)
        {
            // Empty or missing items give null, the same as no match.
            if (this.Lvm.Items == null || this.Lvm.Items.Count <= 0)
                return null;

            foreach (LandmarkItemViewModel item in this.Lvm.Items)
            {
                if (item.UniqueId == uniqueId)
                    return item;
            }

            return null;
        }


        #endregion
    }
}
