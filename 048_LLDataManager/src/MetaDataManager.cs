using System;
using System.Linq;
using LLFinderAPI;
using CyvoTro;
using DALVERO;

namespace LLDataManager
{
    /// <summary>
    /// Singleton that fetches server page links by page type; only one pair of listener delegates
    /// is held, so two requests in flight report to the same listeners.
    /// </summary>
    public class MetaDataManager
    {
        private static object syncRoot = new Object();
        private static volatile MetaDataManager instance;

        public static MetaDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new MetaDataManager();
                    }
                }

                return instance;
            }
        }

        MetaDataManager()
        {
            
        }

        #region Callback delegates
        public GetUrlSuccess  getUrlSuccessDelegate;
        #endregion

        #region Callback delegates
        public GetUrlFailed getUrlFailedDelegate;

        #endregion

        public void GetCancelAccountUrl()
        {
            this.GetURL("CANCEL");
        }

        public void GetTermOfServiceUrl()
        {
            this.GetURL("TOS");
        }

        private void GetURL(string pageType)
        {
            // Creates the parameters strings from the arguments
            string parameters = "[\"" + pageType + "\"]";

            // Creates a new network request
            NetworkRequest request = new NetworkRequest("meta", "getInformationUrl",
                parameters, typeof(string));

            // Adds the callback methodes
            request.networkReqSuccessWithObjectCallback += new NetWorkRequestSuccessWithObject(GetUrlSuccess);
            request.networkReqFailedCallback += new NetWorkRequestFailed(GetUrlFailed);
            request.networkReqCompleteCallback += new NetWorkRequestSuccess(GetUrlComplete);

            // Add the request into the queue
            NetworkManager.Instance.AddNetworkRequest(request, true);
        }

        /// <summary>
        /// Handles the delegate when the url request updates the
        /// success callback.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="result"></param>
        private void GetUrlSuccess(NetworkRequest request, object result)
        {
            // The result is handed over as a string; a non-string result arrives as null.
            if (getUrlSuccessDelegate != null)
            {
                getUrlSuccessDelegate(result as string);
            }
        }

        /// <summary>
        /// Handles the delegate when the url request updates
        /// the failed callback.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="exception"></param>
        private void GetUrlFailed(NetworkRequest request, Exception exception)
        {
            if (getUrlFailedDelegate != null)
            {
                getUrlFailedDelegate(exception);
            }
        }

        /// <summary>
        /// Handles the delegate when the url request updates
        /// the complete callback.
        /// </summary>
        /// <param name="request"></param>
        private void GetUrlComplete(NetworkRequest request)
        {
            // Removes the following callback events from the url request.
            request.networkReqSuccessWithStringCallback -= new NetWorkRequestSuccessWithString(GetUrlSuccess);
            // Unsubscribing with fresh delegate instances works because delegate removal compares
            // target and method, not the instance.
            request.networkReqFailedCallback -= new NetWorkRequestFailed(GetUrlFailed);
            request.networkReqCompleteCallback -= new NetWorkRequestSuccess(GetUrlComplete);

            // Removes the network request from the queue
            NetworkManager.Instance.RemoveNetworkRequest(request);
        }

        public void ClearInstance()
        {
            // Listeners are cleared along with the singleton so a new instance starts with none.
            getUrlSuccessDelegate = null;
            getUrlFailedDelegate = null;
            instance = null; 

        }

    }
}
