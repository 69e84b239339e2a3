/*
 * Runs the locate workflow for each asset through a lazily created singleton. LocateAsset or
 * RelocateAsset starts a latency record, prepares the asset's entry in locatingList and sends
 * requestLocation; the pending reply is stored and followed at once by a
 * checkLocationRequestStatus poll. Each poll reply is classified by its text. A pending reply
 * restarts a per-asset DispatcherTimer, kept in timerList, that sends the next poll; a success or
 * completion reply removes that timer and raises the matching callback. A separate timeout path
 * through AssetLocatingTOHelper flags a still-pending job, so later replies are refused and routed
 * to failedTimeOutCallback. Timer creation, start, stop and removal are posted to the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using CyvoTro;
using DALVERO;
using System.Windows;
using System.Windows.Threading;
using LLFinderAPI;
using Microsoft.Phone.Controls;
using System.Device.Location;


namespace LLDataManager
{
    public sealed class AssetsLocatingManager
    {
        /// <summary>
        /// volatile, so the double-checked lock in Instance hands other threads a fully built
        /// object.
        /// </summary>
        private static volatile AssetsLocatingManager instance;
        /// <summary>
        /// Holds at most one TimerDelay per asset, looked up by pendingJob.assetId; each entry's
        /// timer sends the next status poll.
        /// </summary>
        public List<TimerDelay> timerList = new List<TimerDelay>();
        public AssetsLocatingReqNotifier successCallback;
        public AssetsLocatingReqNotifier failedCallback;
        public AssetsLocatingReqNotifier webReqStartCallback;
        public AssetsLocatingReqNotifier webRequestNotSent;
        public AssetsLocatingReqNotifier failedTimeOutCallback;
        /// <summary>
        /// Raised only by RelocateNotifier; ClearInstance does not reset it.
        /// </summary>
        public AssetsLocatingReqNotifier triggerRelocatingDelegate;
        public AssetsLocatingWebExceptionThrown webExceptionThrownFrmServer;
        public AssetsLocatingWebExceptionThrownWithId webExceptionThrownFrmServerWithId;
        /// <summary>
        /// Receives the time recorded for the asset (null if there is no record) and the asset id
        /// when a locate ends.
        /// </summary>
        public AssetsLocateLatency assetsLocateLatency;
        /// <summary>
        /// Asset ids flagged by NetworkFailedForAssetID; the Contains guard keeps each id in the
        /// list at most once, so one Remove clears it.
        /// </summary>
        List<long> networkFailedFoAssetID;
        /// <summary>
        /// One TLocatedJob per asset id; AddLocateJob skips ids that are already present.
        /// </summary>
        private List<TLocatedJob> locatingList;
        private List<LocateLatency> latencyInfo;
        private AssetLocatingTOHelper locatingTimeOutHelper;

        public void NetworkFailedForAssetID(long assetId)
        {
            if (!IsNetworkFailedForAssetID(assetId))
            {
                networkFailedFoAssetID.Add(assetId);
            }
        }

        public void RemoveNetworkFailedForAssetID(long assetId)
        {
            networkFailedFoAssetID.Remove(assetId);
        }

        public bool IsNetworkFailedForAssetID(long assetId)
        {
            return networkFailedFoAssetID.Contains(assetId);
        }

        private static object syncRoot = new Object();
        
        /// <summary>
        /// The getter recreates an empty list after a null was set, so callers of the property
        /// never see null; methods that use the field directly bypass this.
        /// </summary>
        public List<TLocatedJob> LocatingList
        {
            get
            {
                if (locatingList == null)
                {
                    locatingList = new List<TLocatedJob>();
                }
                return locatingList;
            }
            set
            {
                locatingList = value;
            }
        }

        public List<LocateLatency> LatencyInfo
        {
            get
            {
                return latencyInfo;
            }
            set
            {
                latencyInfo = value;
            }
        }

        /// <summary>
        /// Replaces any earlier record for the asset, so the next GetLocateLatency for this asset
        /// reads the record made here.
        /// </summary>
        public void AddLocateLatency(long assetId)
        {
            RemoveLocateLatency(assetId);
            LocateLatency locateLatency = new LocateLatency();
            locateLatency.assetId = assetId;
            LatencyInfo.Add(locateLatency);
        }

        /// <summary>
        /// Removing inside the foreach works only because the loop breaks at once; without the
        /// break, the next step of the enumerator would throw InvalidOperationException.
        /// </summary>
        public void RemoveLocateLatency(long assetId)
        {
            foreach (LocateLatency latency in LatencyInfo)
            {
                if (latency.assetId == assetId)
                {
                    LatencyInfo.Remove(latency);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null when the asset has no record; callers pass that null on to
        /// assetsLocateLatency unchanged.
        /// </summary>
        public TimeSpan? GetLocateLatency(long assetId)
        {
            foreach (LocateLatency latency in LatencyInfo)
            {
                if (latency.assetId == assetId)
                {
                    return latency.GetLatencyTime();
                }
            }
            return null;
        }

        public AssetLocatingTOHelper LocatingTimeOutHelper
        {
            get { return locatingTimeOutHelper; }
            set { locatingTimeOutHelper = value; }
        }        

        /// <summary>
        /// Private, so Instance is the only way to obtain the manager.
        /// </summary>
        AssetsLocatingManager()
        {
            locatingList = new List<TLocatedJob>();
            latencyInfo = new List<LocateLatency>();
            locatingTimeOutHelper = new AssetLocatingTOHelper();
            networkFailedFoAssetID = new List<long>();
        }

        /// <summary>
        /// The outer check skips the lock once the manager exists, and the inner check stops two
        /// threads that both saw null from building two managers. After ClearInstance sets instance
        /// to null, the next access builds a new manager with empty lists.
        /// </summary>
        public static AssetsLocatingManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new AssetsLocatingManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Sends the first request for an asset. The parameters are a bracketed list of the session
        /// token and the asset id, e.g. "[ tok, 42 ]", and the reply is deserialized as
        /// TLocateJobPending. Tag holds the asset id, so AssetLocatingFailed can find the job.
        /// </summary>
        public void StartLocatingAsset(long assetId)
        {
            TAsset asset = AssetsManager.Instance.GetAssetById(assetId);
            string param = "[ " + AccountManager.Instance.getSessionToken() 
                + ", " + assetId + " ]";
            NetworkRequest networkReq = new NetworkRequest(
                "location"
                , "requestLocation"
                , param, typeof(TLocateJobPending));
            networkReq.networkReqSuccessWithObjectCallback +=
                this.AssetLocatingResult;
            networkReq.networkReqFailedCallback += this.AssetLocatingFailed;
            networkReq.networkReqCompleteCallback += 
                this.AssetLocatingComplete;
            networkReq.Tag = assetId;
            NetworkManager.Instance.AddNetworkRequest(networkReq, true);
        }

        /// <summary>
        /// Stores the pending reply on the asset's entry and sends the first status poll right away
        /// instead of waiting for the delay timer.
        /// </summary>
        public void AssetLocatingResult(NetworkRequest req, Object value)
        {                   
            TLocateJobPending returnValue = (TLocateJobPending) value;

            UpdateLocatingJob(returnValue.assetId, returnValue);
            RetryLocatingAsset(returnValue);
        }

        /// <summary>
        /// Creates the asset's delay timer when the first pending reply arrives, or otherwise swaps
        /// in the newer pending job. The timer is created stopped and only StartTimerForJob starts
        /// it. The Tick handler looks the TimerDelay up again by asset id, so each poll uses the
        /// latest job stored by the else branch and not the jp captured when the timer was made.
        /// </summary>
        private void UpdatePendingJob(TLocateJobPending jp)
        {
            // Check if Job already exists
            if (!IsTimerForJobID(jp.assetId))
            {                      
                var timer = new DispatcherTimer();
                // The interval is Constants.ASSET_LOCATING_NEXT_CALL_DELAY seconds (TimeSpan takes
                // hours, minutes, seconds).
                timer.Interval = new TimeSpan(0, 0, Constants.ASSET_LOCATING_NEXT_CALL_DELAY);
                TimerDelay timerDelay = new TimerDelay();
                timerList.Add(timerDelay);
                timerDelay.timer = timer;
                timerDelay.pendingJob = jp;
                timer.Tick += (s, args) => {
                    TimerDelay timerDelayNow = GetTimerDelay(jp.assetId);
                    this.RetryLocatingAsset(timerDelayNow.pendingJob);
                };                
            } 
            else
            {
                // Update Original Job
                TimerDelay timerDelay = GetTimerDelay(jp.assetId);
                timerDelay.pendingJob = jp;
            }                        
        }

        /// <summary>
        /// Keeps work on timerList and the DispatcherTimer on the UI thread; because it is posted
        /// before StartTimerForJobID, the timer exists when the start runs.
        /// </summary>
        private void UpdatePendingJobForTimer(TLocateJobPending jp)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                this.UpdatePendingJob(jp);
            });
        }

        /// <summary>
        /// Does nothing if the asset has no timer, for example after RemoveTimerDelayFromList.
        /// </summary>
        private void StartTimerForJob(Int64 assetId)
        {
            TimerDelay timerDelay = GetTimerDelay(assetId);
            if (timerDelay != null)
            {
                timerDelay.timer.Start();
            }
        }

        private void StartTimerForJobID(Int64 assetId)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                StartTimerForJob(assetId);
            });
        }

        private void StopTimerForJob(Int64 assetId)
        {
            TimerDelay timerDelay = GetTimerDelay(assetId);
            if (timerDelay != null)
            {
                timerDelay.timer.Stop();
            }
        }

        private void StopTimerForJobID(Int64 assetId)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                StopTimerForJob(assetId);
            });
        }

        /// <summary>
        /// Matches on each entry's pendingJob.assetId, so every entry must hold a pending job;
        /// UpdatePendingJob sets one before it returns.
        /// </summary>
        private bool IsTimerForJobID(Int64 assetId)
        {
            foreach (TimerDelay timerDelay in timerList)
            {
                if (timerDelay.pendingJob.assetId == assetId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first match, or null if there is none.
        /// </summary>
        private TimerDelay GetTimerDelay(Int64 assetId)
        {
            foreach (TimerDelay timerDelay in timerList)
            {
                if (timerDelay.pendingJob.assetId == assetId)
                {
                    return timerDelay;
                }
            }
            return null;
        }

        /// <summary>
        /// Stops the timer before dropping it, so no later Tick sends a poll for a job that has
        /// finished.
        /// </summary>
        public void RemoveTimerDelayFromList(Int64 assetId)
        {
            TimerDelay timerDelay = GetTimerDelay(assetId);
            if (timerDelay != null)
            {
                timerDelay.timer.Stop();
                timerDelay.timer = null;
                timerList.Remove(timerDelay);                
            }            
        }

        private void RemoveTimerDelayInstance(Int64 assetId)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                RemoveTimerDelayFromList(assetId);
            });            
        }

        /// <summary>
        /// Failure handler for requestLocation, also called by RetryAssetLocatingFailed. It removes
        /// the job, reports and clears the latency, then passes the exception and asset id on. Tag
        /// must hold a boxed Int64, or the unboxing casts throw.
        /// </summary>
        public void AssetLocatingFailed(NetworkRequest req, Exception ee)
        {
            RemoveLocatedJob((Int64)req.Tag);
            if (assetsLocateLatency != null)
            {
                assetsLocateLatency((TimeSpan?)GetLocateLatency((Int64)req.Tag), (Int64)req.Tag);
            }
            RemoveLocateLatency((Int64)req.Tag);
            if (webExceptionThrownFrmServerWithId != null)
            {
                webExceptionThrownFrmServerWithId(ee, (Int64)req.Tag);                
            }

        }

        /// <summary>
        /// Unsubscribes all three handlers and removes the request from NetworkManager, so the
        /// finished request no longer calls back into this manager.
        /// </summary>
        public void AssetLocatingComplete(NetworkRequest req)
        {            
            req.networkReqSuccessWithObjectCallback -= this.AssetLocatingResult;
            req.networkReqFailedCallback -= this.AssetLocatingFailed;
            req.networkReqCompleteCallback -= this.AssetLocatingComplete;

            NetworkManager.Instance.RemoveNetworkRequest(req);
        }

        /// <summary>
        /// Polls checkLocationRequestStatus with the job id serialized to JSON; the raw string
        /// reply goes to RetryAssetLocatingResult. The asset's timer is stopped through the
        /// dispatcher once the poll is queued, and it starts again only if the reply is still
        /// pending.
        /// </summary>
        public void RetryLocatingAsset(TLocateJobPending jp)
        {
            string param = "[ " + AccountManager.Instance.getSessionToken()
                + ", " + CyvoTro.JSONService.toJSON(jp.jobId) + " ]";
            NetworkRequest networkReq = new NetworkRequest(
                "location"
                , "checkLocationRequestStatus"
                , param, null);
            networkReq.networkReqSuccessWithStringCallback +=
                this.RetryAssetLocatingResult;
            networkReq.networkReqFailedCallback += this.RetryAssetLocatingFailed;
            networkReq.networkReqCompleteCallback +=
                this.RetryAssetLocatingComplete;
            networkReq.Tag = jp.assetId;
            NetworkManager.Instance.AddNetworkRequest(networkReq, true);

            // Stop Timer after Start of Next Request
            this.StopTimerForJobID(jp.assetId);
        }

        /// <summary>
        /// Classifies the reply by text, in this order: a null result means still pending, then
        /// success true means located, then completed true means finished without a location. A
        /// reply that matches none of these does nothing. Each match is exact, including the spaces
        /// around the colon.
        /// </summary>
        public void RetryAssetLocatingResult(NetworkRequest req, String netResults)
        {
            if (netResults.IndexOf("\"result\" : null") != -1)
            {
                TLocateJobPending returnValue = (TLocateJobPending)CyvoTro.JSONService.fromJSON(netResults, typeof(TLocateJobPending));

                // false means the entry was removed or flagged by LocatingTimeExpire, so polling
                // stops and the timeout failure path runs instead.
                if (UpdateLocatingJob(returnValue.assetId, returnValue))
                {                
                    // The update is posted before the start, so by the time StartTimerForJob runs
                    // the timer exists and holds this reply's job.
                    UpdatePendingJobForTimer(returnValue);
                    StartTimerForJobID(returnValue.assetId);
                }
                else
                {
                    AssetLocatingTOFailed(returnValue.assetId);
                    RemoveTimerDelayInstance(returnValue.assetId);
                }
            }
            else if (netResults.IndexOf("\"success\" : true") != -1)
            {
                TLocateJobSuccess returnValue = (TLocateJobSuccess)CyvoTro.JSONService.fromJSON(netResults, typeof(TLocateJobSuccess));
                // The delay timer is removed whether or not the reply is accepted.
                RemoveTimerDelayInstance(returnValue.assetId);
                if (UpdateLocatingJob(returnValue.assetId, returnValue))
                {
                    // Clearing the saved earlier success leaves this result as the only one that
                    // CompareTo and GetAssetIdContainingCoordinate use for this asset.
                    this.GetLocatedResultById(returnValue.assetId).previousSuccessLocateJob = null;
                    this.GetLocatedResultById(returnValue.assetId).phoneNumber = AssetsManager.Instance.GetAssetPhonebyId(returnValue.assetId);
                    var coordinate = returnValue.result.longLat;                    
                    // Saves the time and coordinates of this fix, then writes the whole
                    // locatingList to storage before sorting it.
                    LocalStorageManager.GetLocalStorage().SetLastLocatedTime(DateTime.Now,returnValue.assetId, coordinate.latitude,coordinate.longitude);
                    LocalStorageManager.GetLocalStorage().SerializeLocatedResult(AssetsLocatingManager.Instance.LocatingList);
                    
                    // Sorting uses TLocatedJob.CompareTo: entries with a larger majorRadius come
                    // first, and entries with no success at all go last.
                    this.LocatingList.Sort();
                    if (successCallback != null)
                    {
                        successCallback(returnValue.assetId);
                    }
                }
                else
                {
                    AssetLocatingTOFailed(returnValue.assetId);
                }
                // The latency is reported and cleared even when the reply was refused.
                if (assetsLocateLatency != null)
                {
                    assetsLocateLatency((TimeSpan?)GetLocateLatency(returnValue.assetId), returnValue.assetId);
                }
                RemoveLocateLatency(returnValue.assetId);
            }
            else if (netResults.IndexOf("\"completed\" : true") != -1)
            {
                // A finished job without success is parsed as TLocateJobFailure, which
                // GetLocatingJobStatus reports as HAS_FAILD.
                TLocateJobFailure returnValue = (TLocateJobFailure)CyvoTro.JSONService.fromJSON(netResults, typeof(TLocateJobFailure));
                RemoveTimerDelayInstance(returnValue.assetId);
                if (UpdateLocatingJob(returnValue.assetId, returnValue))
                {
                    this.GetLocatedResultById(returnValue.assetId).previousSuccessLocateJob = null;
                    if (failedCallback != null)
                    {
                        failedCallback(returnValue.assetId);
                    }
                }
                else
                {
                    AssetLocatingTOFailed(returnValue.assetId);
                }
                if (assetsLocateLatency != null)
                {
                    assetsLocateLatency((TimeSpan?)GetLocateLatency(returnValue.assetId), returnValue.assetId);
                }
                RemoveLocateLatency(returnValue.assetId);
            }
        }

        /// <summary>
        /// Passes the raw Tag to webExceptionThrownFrmServer, then runs the same cleanup as a
        /// failed first request.
        /// </summary>
        public void RetryAssetLocatingFailed(NetworkRequest req, Exception ee)
        {
            if (webExceptionThrownFrmServer != null)
            {
                webExceptionThrownFrmServer(ee, req.Tag);
            }
            AssetLocatingFailed(req, ee);
            if (assetsLocateLatency != null)
            {
                assetsLocateLatency((TimeSpan?)GetLocateLatency((Int64)req.Tag), (Int64)req.Tag);
            }
            RemoveLocateLatency((Int64)req.Tag);
        }

        /// <summary>
        /// Mirrors AssetLocatingComplete for the polling handlers.
        /// </summary>
        public void RetryAssetLocatingComplete(NetworkRequest req)
        {
            req.networkReqSuccessWithStringCallback -= this.RetryAssetLocatingResult;
            req.networkReqFailedCallback -= this.RetryAssetLocatingFailed;
            req.networkReqCompleteCallback -= this.RetryAssetLocatingComplete;

            NetworkManager.Instance.RemoveNetworkRequest(req);
        }

        /// <summary>
        /// Matches only entries whose current locateJob is a success, so an entry that is
        /// relocating (locateJob null) is skipped even if it has an earlier success.
        /// </summary>
        public TLocateJobSuccess GetSuccessLocatedResultById(Int64 assetId)
        {
            if (locatingList != null)
            {
                foreach (TLocatedJob job in this.locatingList)
                {
                    if (job.locateJob is TLocateJobSuccess)
                    {
                        if (job.assetId == assetId)
                        {
                            return (TLocateJobSuccess)job.locateJob;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// phoneNumber is set only in the success branch of RetryAssetLocatingResult, so an entry
        /// that has never succeeded keeps whatever value it was given elsewhere.
        /// </summary>
        public TLocateJobSuccess GetSuccessLocatedResultByPhoneNumber(String phoneNumber)
        {
            if (locatingList != null)
            {
                foreach (TLocatedJob job in this.locatingList)
                {
                    if (job.locateJob is TLocateJobSuccess)
                    {
                        if (job.phoneNumber == phoneNumber)
                        {
                            return (TLocateJobSuccess)job.locateJob;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the success saved by SetSuccessJobAsPrevious while a relocate runs; it becomes
        /// null once a new success or failure reply clears it.
        /// </summary>
        public TLocateJobSuccess GetSuccessPreLocatedResultById(Int64 assetId)
        {
            if (locatingList != null)
            {
                foreach (TLocatedJob job in this.locatingList)
                {
                    if (job.previousSuccessLocateJob != null)
                    {
                        if (job.assetId == assetId)
                        {
                            return job.previousSuccessLocateJob;
                        }
                    }
                }
            }
            return null;
        }

        public TLocatedJob GetLocatedResultById(Int64 assetId)
        {
            if (locatingList != null)
            {
                foreach (TLocatedJob job in this.locatingList)
                {
                    if (job.assetId == assetId)
                    {
                        return job;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetLocatedResultById; neither checks the job's state or its timeout flag.
        /// </summary>
        public TLocatedJob GetLocatingJobById(Int64 assetId)
        {
            if (locatingList != null)
            {
                foreach (TLocatedJob job in this.locatingList)
                {
                    if (job.assetId == assetId)
                    {
                        return job;
                    }
                }
            }
            return null;
        }

        public void RelocateNotifier(Int64 assetId)
        {
            if (triggerRelocatingDelegate != null)
            {
                triggerRelocatingDelegate(assetId);
            }
        }

        /// <summary>
        /// Keeps the existing entry: a current success moves into previousSuccessLocateJob and
        /// locateJob becomes null, so the status reads START_LOCATING and the old fix stays usable
        /// until the new reply arrives.
        /// </summary>
        public void RelocateAsset(long assetId)
        {
            AddLocateLatency(assetId);
            this.SetSuccessJobAsPrevious(assetId);            
            if (webReqStartCallback != null)
            {                
                webReqStartCallback(assetId);
            }
            this.StartLocatingAsset(assetId);
        }

        /// <summary>
        /// Adds an empty entry (status START_LOCATING) unless one already exists for the asset,
        /// then sends the first request.
        /// </summary>
        public void LocateAsset(long assetId)
        {
            AddLocateLatency(assetId);          
            this.AddLocateJob(assetId);
            if (webReqStartCallback != null)
            {
                webReqStartCallback(assetId);
            }
            this.StartLocatingAsset(assetId);
        }

        /// <summary>
        /// The first entry for the asset decides the result. An entry whose locateJob is some other
        /// subtype returns nothing here, so the search moves on and ends in NOT_FOUND if nothing
        /// else matches.
        /// </summary>
        public TLocatedStatus GetLocatingJobStatus(Int64 assetId)
        {
            if (locatingList == null)
            {
                locatingList = new List<TLocatedJob>();
            }
            
            foreach (TLocatedJob job in locatingList)
            {
                if (job.assetId == assetId)
                {
                    if (job.locateJob != null)
                    {
                        if (job.locateJob is TLocateJobSuccess)
                        {
                            return TLocatedStatus.HAS_LOCATED;
                        }
                        else if (job.locateJob is TLocateJobPending)
                        {
                            return TLocatedStatus.BEING_LOCATED;
                        }
                        else if (job.locateJob is TLocateJobFailure)
                        {
                            return TLocatedStatus.HAS_FAILD;
                        }
                    }
                    else
                    {
                        return TLocatedStatus.START_LOCATING;
                    }
                }
            }
            return TLocatedStatus.NOT_FOUND;
        }

        /// <summary>
        /// The break right after Remove is required; continuing the foreach after changing the list
        /// would throw.
        /// </summary>
        public void RemoveLocatedJob(Int64 assetId)
        {
            foreach (TLocatedJob job in locatingList)
            {
                if (assetId == job.assetId)
                {
                    locatingList.Remove(job);
                    break;
                }
            }
        }

        /// <summary>
        /// True if any entry holds a locateJob that is not completed; entries with no locateJob yet
        /// don't count.
        /// </summary>
        public bool IsAssetLocatingInProgress()
        {
            foreach (TLocatedJob job in locatingList)
            {
                if (job != null && job.locateJob != null)
                {
                    if (!job.locateJob.@completed && !job.locateJob.completed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A new entry starts with no locateJob, a tapCount of zero and the timeout flag cleared;
        /// nothing is added when the field is null.
        /// </summary>
        private void AddLocateJob(long assetId)
        {
            if (locatingList != null)
            {
                foreach (TLocatedJob job in locatingList)
                {
                    if (job.assetId == assetId)
                    {                        
                        return;
                    }
                }
                TLocatedJob newJob = new TLocatedJob(); 
                newJob.IsTimeOutExceptionThrown = false;
                newJob.assetId = assetId;
                newJob.tapCount = 0;
                newJob.locateJob = null;
                locatingList.Add(newJob);
            }
        }

        /// <summary>
        /// Writes the reply onto the first entry for the asset that the timeout path hasn't
        /// flagged; false tells the caller the entry is gone or timed out.
        /// </summary>
        private bool UpdateLocatingJob(Int64 assetId, TLocateJob locateJob)
        {
            foreach (TLocatedJob job in locatingList)
            {
                if ((!job.IsTimeOutExceptionThrown) && (job.assetId == assetId))
                { 
                    job.locateJob = locateJob;
                    return true;                    
                }
            }
            return false;
        }

        /// <summary>
        /// Only a success is moved into previousSuccessLocateJob; a pending or failed job is left
        /// as it is.
        /// </summary>
        private void SetSuccessJobAsPrevious(long assetId)
        {
            foreach (TLocatedJob job in locatingList)
            {
                if (job.assetId == assetId)
                {
                    if (job.locateJob is TLocateJobSuccess)
                    {
                        job.previousSuccessLocateJob = job.locateJob as TLocateJobSuccess;
                        job.locateJob = null;
                    }                    
                }
            }
        }

        /// <summary>
        /// Drops the first entry for the same asset (the break keeps the removal valid) and appends
        /// the new entry at the end.
        /// </summary>
        private void AddLocatedSuccessJob(TLocatedJob newJob)
        {
            foreach (TLocatedJob job in locatingList)
            {
                if (job.assetId == newJob.assetId)
                {
                    locatingList.Remove(job);
                    break;
                }
            }
            locatingList.Add(newJob);
        }

        /// <summary>
        /// The entry is removed before listeners run, so GetLocatingJobStatus returns NOT_FOUND
        /// inside failedTimeOutCallback.
        /// </summary>
        public void AssetLocatingTOFailed(Int64 assetId)
        {
            this.RemoveLocatedJob(assetId);
            if (failedTimeOutCallback != null)
            {
                failedTimeOutCallback(assetId);
            }
            if (assetsLocateLatency != null)
            {
                assetsLocateLatency((TimeSpan?)GetLocateLatency(assetId), assetId);
            }
            RemoveLocateLatency(assetId);
        }

        /// <summary>
        /// Starts the timeout clock for an asset; when the timer ticks, the helper finds the asset
        /// and calls LocatingTimeExpire.
        /// </summary>
        public void AddLocatingTOInfo(DispatcherTimer timer, Int64 assetId)
        {
            timer.Tick += this.locatingTimeOutHelper.TimerExpire;
            locatingTimeOutHelper.timerExpireDelegate += this.LocatingTimeExpire;
            locatingTimeOutHelper.AddLocatingTOInfo(timer, assetId);
            timer.Start();
        }

        /// <summary>
        /// Only sets the flag; the entry stays until UpdateLocatingJob refuses the next status
        /// reply and AssetLocatingTOFailed removes it.
        /// </summary>
        public void ResetAssetLocatingForAssetId(Int64 assetId)
        {
            TLocatedJob job = this.GetLocatingJobById(assetId);
            if (job != null)
            {
                job.IsTimeOutExceptionThrown = true;
            }
        }

        /// <summary>
        /// Flags only jobs that are still pending; a job that has already succeeded or failed keeps
        /// its result when the timeout fires.
        /// </summary>
        public void LocatingTimeExpire(Int64 assetId)
        {
            TLocatedStatus status = this.GetLocatingJobStatus(assetId);
            if (status == TLocatedStatus.BEING_LOCATED)
            {
                this.ResetAssetLocatingForAssetId(assetId);
            }
        }

        /// <summary>
        /// Drops the listeners and the singleton reference; the next access to Instance builds a
        /// new manager.
        /// </summary>
        public void ClearInstance()
        {
            this.successCallback = null;
            this.failedCallback = null;
            this.webReqStartCallback = null;
            this.webRequestNotSent = null;
            this.failedTimeOutCallback = null;
            this.webExceptionThrownFrmServer = null;
            this.webExceptionThrownFrmServerWithId = null;
            this.LocatingTimeOutHelper.timerExpireDelegate = null;
            instance = null;
        }

        /// <summary>
        /// Get the first asset id whose successful locating result, 
        /// pre/post overlaps with the 'coordinate' and is not the given 
        /// 'selectedId'.
        /// </summary>
        /// <returns>first assetId found; otherwise -1</returns>
        public Int64 GetAssetIdContainingCoordinate(GeoCoordinate coordinate, 
            Int64 selectedId)
        {
            // Since the latest positions are at the end of locating results,
            // begin search from the end; this is to give most updated status
            for (int i = this.locatingList.Count - 1; i >= 0; i--)            
            {
                // For each entry, the current success is used, or the one saved during a relocate
                // if there is none.
                TLocatedJob job = locatingList[i]; 
                TLocateJobSuccess successResult = job.locateJob as TLocateJobSuccess;
                if (successResult == null)
                {
                    successResult = job.previousSuccessLocateJob;
                }
                if (successResult != null && 
                    successResult.assetId != selectedId)
                {
                    // Check if imported coordinates and location circle overlap
                    double locateRadius = successResult.result.accuracy.majorRadius;
                    // GeoCoordinate throws ArgumentOutOfRangeException for a latitude or longitude
                    // out of range; that entry is skipped and the search goes on.
                    try
                    {
                        GeoCoordinate locateCenter = new GeoCoordinate();
                        locateCenter.Latitude =
                            MapUtils.GetDoubleFromLatAndLog(
                                successResult.result.longLat.latitude);
                        locateCenter.Longitude =
                            MapUtils.GetDoubleFromLatAndLog(
                                successResult.result.longLat.longitude);
                        if (MapUtils.IsGeoGeoCoordinateWithinCircle(coordinate,
                            locateCenter, locateRadius))
                        {
                            // The returned id comes from the success result, not from the entry's
                            // own assetId.
                            return successResult.assetId;
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                }
            }
            return -1;
        }
    }
}
