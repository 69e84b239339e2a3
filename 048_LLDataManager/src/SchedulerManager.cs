using System;
using System.Collections.Generic;
using CyvoTro;
using DALVERO;
using LLFinderAPI;

namespace LLDataManager
{
    /// <summary>
    /// Singleton that keeps the account's scheduled checks (is a member at a place at a time) and
    /// one view model of them per member; callers set the callback fields before each request.
    /// </summary>
    public sealed class SchedulerManager
    {
        private static volatile SchedulerManager instance;
        private static object syncRoot = new Object();

        public SchedulerReqSuccessNotifier successCallback;
        public SchedulerReqFailWithException failedCallback;
        public SchedulerUpdateDelegate scheduleUpdateDelegate;

        private List<ScheduleViewModel> scheduleViewModels = new List<ScheduleViewModel>();

        public List<TScheduleCheck> ScheduleList { get; private set; }

        private SchedulerManager()
        {
            ScheduleList = new List<TScheduleCheck>();
        }

        public static SchedulerManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new SchedulerManager();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Sends a request with the session token first. On success the list is changed as the
        /// request asks, the view models are built again, and the page's callback and the update
        /// notifier run.
        /// </summary>
        private void Send(string method, string args, Type resultType, Action<object> change)
        {
            NetworkRequest request = new NetworkRequest("alert", method, "[ " + AccountManager.Instance.getSessionToken() + args + " ]", resultType);
            NetWorkRequestSuccessWithObject done = (req, result) =>
            {
                change(result);
                BuildViewModels();
                if (successCallback != null)
                    successCallback();
                if (scheduleUpdateDelegate != null)
                    scheduleUpdateDelegate();
            };
            request.networkReqSuccessWithObjectCallback = done;
            request.networkReqSuccessWithStringCallback = (req, result) => done(req, result);
            request.networkReqFailedCallback = (req, ee) =>
            {
                if (failedCallback != null)
                    failedCallback(ee);
            };
            request.networkReqCompleteCallback = req => NetworkManager.Instance.RemoveNetworkRequest(req);
            NetworkManager.Instance.AddNetworkRequest(request, true);
        }

        public void GetSchedules()
        {
            Send("getScheduleChecks", "", typeof(List<TScheduleCheck>), result => ScheduleList = (List<TScheduleCheck>)result);
        }

        public void CreateSchedule(long assetId, long landmarkId, List<string> daysToFire, int timeToFire, bool notifyParentViaEmail,
            bool notifyParentViaSMS, bool notifyThirdPartyViaEmail, string thirdPartyEmail, string direction)
        {
            TScheduleCheck check = new TScheduleCheck
            {
                assetId = assetId,
                landmarkId = landmarkId,
                daysToFire = daysToFire,
                timeToFire = timeToFire,
                notifyParentViaEmail = notifyParentViaEmail,
                notifyParentViaSMS = notifyParentViaSMS,
                notifyThirdPartyViaEmail = notifyThirdPartyViaEmail,
                thirdPartyEmail = thirdPartyEmail,
                direction = direction,
                timezone = AccountManager.Instance.Timezone
            };
            Send("addScheduleCheck", ", " + JSONService.toJSON(check), typeof(TScheduleCheck), result => ScheduleList.Add((TScheduleCheck)result));
        }

        public void UpdateSchedule(TScheduleCheck check)
        {
            Send("updateScheduleCheck", ", " + JSONService.toJSON(check), null, result => TScheduleCheck.MargeScheduleCheck(check, GetScheduleById(check.id)));
        }

        public void DeleteSchedule(long scheduleId)
        {
            Send("deleteScheduleCheck", ", " + scheduleId, null, result => ScheduleList.RemoveAll(check => check.id == scheduleId));
        }

        public TScheduleCheck GetScheduleById(long scheduleId)
        {
            return ScheduleList.Find(check => check.id == scheduleId);
        }

        public bool IsScheduleViewModelForID(long assetId)
        {
            return GetScheduleViewModelById(assetId) != null;
        }

        public ScheduleViewModel GetScheduleViewModelById(long assetId)
        {
            return scheduleViewModels.Find(model => model.assetID == assetId);
        }

        /// <summary>One view model per member that has checks, each row named by its place.</summary>
        private void BuildViewModels()
        {
            List<ScheduleViewModel> models = new List<ScheduleViewModel>();
            foreach (TScheduleCheck check in ScheduleList)
            {
                ScheduleViewModel model = models.Find(m => m.assetID == check.assetId);
                if (model == null)
                {
                    model = new ScheduleViewModel(check.assetId);
                    models.Add(model);
                }
                model.AddSchedule(check, LandmarkManager.Instance.GetLandmarkNameById);
            }
            scheduleViewModels = models;
        }

        /// <summary>Drops the singleton (at sign-out); the next Instance starts with no checks.</summary>
        public void ClearInstance()
        {
            successCallback = null;
            failedCallback = null;
            scheduleUpdateDelegate = null;
            instance = null;
        }
    }
}
