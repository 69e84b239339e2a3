/*
 * Base class for view models that call the web service: SendRequest numbers each RequestInfo,
 * stores it in a pending dictionary and starts an HTTP call through a lazily created handler whose
 * response and error events route back here. A successful response is removed from the pending
 * list and passed to the subclass's HandleResponse; failed requests are resent up to a limit,
 * except login and registration, then reported through HandleErrorResponse. When nothing is
 * pending the handler is unhooked and dropped, and a timestamp drives NeedUpdate for five-minute
 * refreshes. It also picks thumbnail URLs by size and orientation.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Valraria.InfraStructure.Utilities;
using Valraria.Constants;
using System.Collections.Generic;
using System.Windows;
using Valraria.Model.DataContracts;

namespace Valraria.ViewModel
{
    public abstract class RequestBase : ViewModelBase
    {
        /// <summary>
        /// Compared with RequestInfo.Counter before resending; starting from a counter of 0, a
        /// request is resent three times, four attempts in all, before the failure is reported.
        /// </summary>
        private const int maxSendTrials = 3;
        private const int updateInterval = 5; // Minutes
        /// <summary>
        /// Landscape width bands used below: medium covers 200 up to 640, large 640 up to 1280.
        /// </summary>
        private const int smallWidth = 100;
        private const int mediumWidth = 200;
        private const int largeWidth = 640;
        private const int xLargeWidth = 1280;
        private const int portraitSmall = 30;
        private const int portraitMedium = 75;
        private const int portraitLarge = 100;
        private const int portraitXlarge = 300;
        public delegate void RequestHandler(int pendingRequestCount);
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "Legacy code")]
        public event RequestHandler PendingRequestChanged;
        private ValrariaServiceRequestResponse requestHandler;
        /// <summary>
        /// Maps request ids to their RequestInfo while a response is outstanding; its count is what
        /// PendingRequestChanged reports and what decides when the handler is released.
        /// </summary>
        private Dictionary<int, RequestInfo> waitingResponseList;
        /// <summary>
        /// Only ever increments, so ids stay unique across handler instances, and 0 means no
        /// request has been sent from this instance yet.
        /// </summary>
        private int requestId;

        /// <summary>
        /// Starts at construction time; NeedUpdate ignores it until the first request has been
        /// sent.
        /// </summary>
        private DateTime lastUpdate = DateTime.Now;
        protected int syncCount;

        public int SyncCount
        {
            get
            {
                return syncCount;
            }
            set
            {
                if (syncCount != value)
                {
                    syncCount = value;
                    RaisePropertyChanged("SyncCount");
                }
            }
        }

        public enum ThumbnailSize
        {
            Small,
            Medium,
            Large,
            XLarge
        }

        public enum ThumbnailOrientation
        {
            Portrait,
            Landscape
        }

        protected RequestBase()
        {
            // Listens for string messages sent with the "user_changed" token and passes them to
            // OnUserChanged, which subclasses override.
            Messenger.Default.Register<string>(this, "user_changed", OnUserChanged);
            waitingResponseList = new Dictionary<int, RequestInfo>();
        }

        public virtual void OnUserChanged(string message)
        {
            // Override in subclasses
        }

        public override void Cleanup()
        {
            // Unhooks the handler's events; pending entries stay in the list, and a later
            // SendRequest creates a new handler.
            removeHttpHandler();
            base.Cleanup();
        }

        public virtual void Tombstoning()
        {
            // Override in subclasses
        }

        public virtual void Revived()
        {
            NeedTombstone = false;
        }

        public virtual void Activated()
        {
            // Override in subclasses
        }

        public bool NeedTombstone { get; set; }

        /// <summary>
        /// Sends a request and keeps track of the response.
        /// </summary>
        /// <param name="info">The RequestInfo object that contains the call parameters.</param>
        protected void SendRequest(RequestInfo info)
        {
            // Created on demand because the handler is dropped whenever the pending list empties.
            if (requestHandler == null)
            {
                createHttpHandler();
            }

            requestId++;
            waitingResponseList.Add(requestId, info);

            // GET uses the short overload; any other method sends an empty body with the given
            // verb.
            if (info.HttpMethod == "GET")
            {
                requestHandler.InitiateHttpWebRequest(info.Url, requestId);
            }
            else
            {
                requestHandler.InitiateHttpWebRequest(info.Url, "", info.HttpMethod, requestId);
            }
        }

        protected virtual void OnChanged()
        {
            if (PendingRequestChanged != null)
            {
                // Reports the count after the finished request has been removed.
                PendingRequestChanged(waitingResponseList.Count);
            }
        }

        /// <summary>
        /// Handles the server response.
        /// </summary>
        /// <param name="strResponse">The string data returned from the server.</param>
        /// <param name="info">Additional info on the original request.</param>
        protected abstract void HandleResponse(string strResponse, RequestInfo info);

        /// <summary>
        /// Returns the desired thumbnail for a video based on the most common thubmnail sizes.
        /// </summary>
        /// <param name="size">The size of the thumbnail to be returned.</param>
        /// <param name="list">The list of thumbnails.</param>
        /// <returns>The string URL of the desired thumbail.</returns>
        protected string getThumbnailInList(ThumbnailSize size, List<ThumbnailItem> list, ThumbnailOrientation orientation = ThumbnailOrientation.Landscape)
        {
            // An empty list returns an empty string instead of indexing into it.
            if (list.Count <= 0)
            {
                return string.Empty;
            }
            // Sorts the caller's list in place using the items' own comparison, so the caller sees
            // the reordered list; Small and the default case take the first item, XLarge the last.
            list.Sort();
            switch (size)
            {
                case ThumbnailSize.Small:
                    return list[0].Content;
                case ThumbnailSize.Medium:
                    if (orientation == ThumbnailOrientation.Landscape)
                    {
                        return getDesiredSize(mediumWidth, largeWidth, list);
                    }
                    else
                    {
                        return getDesiredSize(portraitMedium, portraitLarge, list);
                    }
                case ThumbnailSize.Large:
                    if (orientation == ThumbnailOrientation.Landscape)
                    {
                        return getDesiredSize(largeWidth, xLargeWidth, list);
                    }
                    else
                    {
                        return getDesiredSize(portraitLarge, portraitXlarge, list);
                    }
                case ThumbnailSize.XLarge:
                    return list[list.Count - 1].Content;
                default:
                    return list[0].Content;
            }
        }

        /// <summary>
        /// Returns the first item, in sorted order, whose width lies in [min, max), else the first
        /// item; for example with widths 100, 200 and 640 a landscape Medium request returns the
        /// 200 item, while widths 100 and 1280 give no match and return the 100 item.
        /// </summary>
        private string getDesiredSize(int min, int max, List<ThumbnailItem> list)
        {
            foreach (ThumbnailItem item in list)
            {
                if (item.Width >= min && item.Width < max)
                {
                    return item.Content;
                }
            }
            return list[0].Content;
        }

        /// <summary>
        /// Gets a value indicating whether the data needs to be updated.
        /// </summary>
        protected bool NeedUpdate
        {
            get
            {
                // Nothing has been requested from this instance yet, so data is always needed.
                if (requestId == 0)
                {
                    return true;
                }
                // Strictly more than five minutes; lastUpdate moves only when the pending list
                // drains after a response, or through ResetLastUpdate.
                if ((DateTime.Now - lastUpdate).TotalMinutes > updateInterval) // Last update is 5 min ago
                {
                    return true;
                }
                return false;
            }
        }

        private void createHttpHandler()
        {
            requestHandler = new ValrariaServiceRequestResponse();
            requestHandler.ResponseReceived += request_ResponseReceived;
            requestHandler.ErrorOccured += requestHandler_ErrorOccured;
        }

        private void removeHttpHandler()
        {
            if (requestHandler == null)
            {
                return;
            }

            requestHandler.ResponseReceived -= request_ResponseReceived;
            requestHandler.ErrorOccured -= requestHandler_ErrorOccured;
            requestHandler = null;
        }

        /// <summary>
        /// Static, so the ten-second throttle on the data-connection warning is shared by all view
        /// models.
        /// </summary>
        private static DateTimeOffset _nextNetworkWarning = DateTimeOffset.MinValue;

        /// <summary>
        /// Handles the event when a response is returned from the server.
        /// </summary>
        /// <param name="strResponse">The string value that was returned by the server,</param>
        private void request_ResponseReceived(string strResponse, int id)
        {
            // An empty response drops the request without calling HandleResponse or OnChanged, so
            // the subclass never hears about it.
            if (!string.IsNullOrEmpty(strResponse))
            {
                RequestInfo info = null;
                if (waitingResponseList.ContainsKey(id))
                {
                    waitingResponseList.TryGetValue(id, out info);
                    waitingResponseList.Remove(id);
                    HandleResponse(strResponse, info);
                    OnChanged();
                }
            }
            else
            {
                waitingResponseList.Remove(id);
            }
            // Once nothing is pending the handler is released and lastUpdate set, so the timestamp
            // marks when a batch of requests finished.
            if (waitingResponseList.Count == 0)
            {
                removeHttpHandler();
                setTimeStamp();
            }
        }

        private void requestHandler_ErrorOccured(string strResponse, int id)
        {
            Logging.Instance.PrintToAppErrorLog(string.Format(System.Globalization.CultureInfo.InvariantCulture, "RequestBase::requestHandler_ErrorOccured strResponse: {0} id: {1}", strResponse, id));
            if (waitingResponseList.ContainsKey(id))
            {
                RequestInfo info = null;
                if (waitingResponseList.TryGetValue(id, out info))
                {
                    // Login and registration failures are reported at once with no resend.
                    if (info.MessageType == RequestInfo.RequestType.Login || info.MessageType == RequestInfo.RequestType.Registration)
                    {
                        removeResponseFromPendingList(id);
                        HandleErrorResponse(info);
                        OnChanged();
                        return;
                    }
                    else
                    {
                        if (info.Counter < maxSendTrials)
                        {
                            // The resend gets a new id from SendRequest after the old id is
                            // removed; OnChanged is not raised because the pending count stays the
                            // same.
                            info.Counter += 1;
                            removeResponseFromPendingList(id);
                            SendRequest(info);
                            return;
                        }
                        else
                        {
                            removeResponseFromPendingList(id);
                            HandleErrorResponse(info);
                            OnChanged();
                        }
                    }
                }
            }
            // Reached after a final failure or for an unknown id; a resend returned earlier
            // because it keeps the list non-empty, and errors never update lastUpdate.
            if (waitingResponseList.Count == 0)
            {
                removeHttpHandler();
            }
        }

        private void removeResponseFromPendingList(int id)
        {
            try
            {
                if (waitingResponseList.ContainsKey(id))
                {
                    waitingResponseList.Remove(id);
                }
            }
            catch (Exception)
            {
            }
        }

        private void showErrorNote(RequestInfo info)
        {
            switch (info.MessageType)
            {
                case RequestInfo.RequestType.Login:
                    ErrorMessages.ShowNote(Resources.Localization.AppResources.ERROR_LOGIN_CAPTION, Resources.Localization.AppResources.ERROR_LOGIN_MESSAGE);
                    break;
                case RequestInfo.RequestType.Registration:
                    ErrorMessages.ShowNote(Resources.Localization.AppResources.ERROR_SIGNUP_CAPTION, Resources.Localization.AppResources.ERROR_SIGNUP_MESSAGE);
                    break;
                default:
                    // Other failures show the data-connection note at most once every ten seconds,
                    // across all instances.
                    if (DateTimeOffset.Now > _nextNetworkWarning)
                    {
                        _nextNetworkWarning = DateTimeOffset.Now.AddSeconds(10);
                        ErrorMessages.ShowNote(Resources.Localization.AppResources.ERROR_DATACONNECTION_CAPTION, Resources.Localization.AppResources.ERROR_DATACONNECTION_MESSAGE);
                    }
                    break;
            }
        }

        private void setTimeStamp()
        {
            lastUpdate = DateTime.Now;
        }

        protected virtual void HandleErrorResponse(RequestInfo info)
        {
            showErrorNote(info);
        }

        /// <summary>
        /// Moves lastUpdate five minutes back so NeedUpdate turns true as soon as any further time
        /// passes.
        /// </summary>
        protected void ResetLastUpdate()
        {
            lastUpdate = DateTime.Now.AddMinutes(-updateInterval);
        }

        protected int PendingRequestCount()
        {
            return waitingResponseList.Count;
        }
    }
}
