/*
 * Sends geocoding, postal-code lookup and reverse-geocoding requests to the server's geo service
 * through the shared NetworkManager and hands the results back through callback fields. Each
 * public call builds a JSON array of parameters, creates a NetworkRequest naming the service,
 * method and expected result type, wires three private handlers and queues the request. The
 * handlers forward the result or exception to successCallback or failedCallback, and the
 * completion handlers remove the request from NetworkManager. All three request kinds share the
 * same two callback fields, so a caller sets them before starting a request. A request still in
 * flight reports to whatever callbacks are set when it finishes.
 */
using DALVERO;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using LLFinderAPI;
using CyvoTro;
using static CyvoTro.Constants;
using Windows.Devices.Geolocation;

namespace LLDataManager
{
    public class GeocodeManager
    {
        private static volatile GeocodeManager instance;
        private static object syncRoot = new Object();
        /// <summary>
        /// Receives the deserialized result as an object whose runtime type depends on the request:
        /// List&lt;GeocodeResult&gt; for Geocode, TLongLat for GetCoordForZipcode and TAddress for
        /// ReverseGeocode.
        /// </summary>
        public GeocodeReqSuccessNotifier successCallback;
        public GeocodeReqFailWithException failedCallback;
        /// <summary>
        /// Invoked only when a Geocode request completes; the other two request kinds never call
        /// it.
        /// </summary>
        public GeocodeReqCompleteCallback completedCallback;
        /// <summary>
        /// Backing field of IsFromSignUp; nothing else in this class reads it.
        /// </summary>
        public bool fromSignUP;

        /// <summary>
        /// Created lazily with double-checked locking on syncRoot; the volatile field lets the
        /// unlocked first check see a fully built object.
        /// </summary>
        public static GeocodeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new GeocodeManager();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// The parameters go as a two-element array: the session token followed by the address
        /// serialized to JSON.
        /// </summary>
        public void Geocode(TAddress address) 
        {
            string paramsString = "[" + AccountManager.Instance.getSessionToken() + "," + JSONService.toJSON(address) + "]";

            NetworkManager networkManager = NetworkManager.Instance;
            NetworkRequest request = new NetworkRequest("geo", "geocode", paramsString, typeof(List<GeocodeResult>));

            request.networkReqSuccessWithObjectCallback = this.GeocodeSuccessWithObject;
            request.networkReqFailedCallback = this.GeocodeFailed;
            request.networkReqCompleteCallback = this.GeocodeCompleteCallback;

            networkManager.AddNetworkRequest(request, true);
        }

        /// <summary>
        /// Removes the finished request from NetworkManager, then notifies completedCallback if one
        /// is set.
        /// </summary>
        private void GeocodeCompleteCallback(NetworkRequest request) 
        {
            NetworkManager.Instance.RemoveNetworkRequest(request);

            if (completedCallback != null) {
                completedCallback();
            }
        }

        /// <summary>
        /// Passes the result on unchanged, as the object deserialized to the
        /// List&lt;GeocodeResult&gt; type given to the request.
        /// </summary>
        private void GeocodeSuccessWithObject(NetworkRequest request, object geocodeResult) 
        {
            if (successCallback != null) {
                successCallback(geocodeResult);
            }
        }

        private void GeocodeFailed(NetworkRequest request, Exception e) 
        {
            if (failedCallback != null) {
                failedCallback(e);
            }
        }

        public void GetCoordForZipcode(string zipcode) 
        {
            // The postal code is serialized as a JSON string into the array and, unlike the other
            // requests, sent without a session token.
            string paramsString = "[" + JSONService.toJSON(zipcode ?? "") + "]";

            NetworkManager networkManager = NetworkManager.Instance;
            // TLongLat is the expected result type, so successCallback receives a coordinate for
            // this request.
            NetworkRequest request = new NetworkRequest("geo", "getCoordForZipcode", paramsString, typeof(TLongLat));

            request.networkReqSuccessWithObjectCallback = this.CoordForZipcodeSuccessWithObject;
            request.networkReqFailedCallback = this.CoordForZipcodeFailed;
            request.networkReqCompleteCallback = this.CoordForZipcodeCompleteCallback;

            networkManager.AddNetworkRequest(request, true);
        }

        /// <summary>
        /// Removes the request but, unlike the Geocode completion, does not call completedCallback.
        /// </summary>
        private void CoordForZipcodeCompleteCallback(NetworkRequest request) 
        {
            NetworkManager.Instance.RemoveNetworkRequest(request);
        }

        private void CoordForZipcodeSuccessWithObject(NetworkRequest request, object latLong) 
        {
            if (successCallback != null) {
                successCallback(latLong);
            }
        }

        private void CoordForZipcodeFailed(NetworkRequest request, Exception e) 
        {
            if (failedCallback != null) {
                failedCallback(e);
            }
        }

        /// <summary>
        /// Uses the same token-plus-JSON parameter layout as Geocode, with the coordinate
        /// serialized in place of the address; the answer is deserialized as TAddress.
        /// </summary>
        public void ReverseGeocode(TLongLat coord) 
        {
            string paramsString = "[" + AccountManager.Instance.getSessionToken() + "," + JSONService.toJSON(coord) + "]";

            NetworkManager networkManager = NetworkManager.Instance;
            NetworkRequest request = new NetworkRequest("geo", "reverseGeocode", paramsString, typeof(TAddress));

            request.networkReqSuccessWithObjectCallback = this.ReverseGeocodeSuccessWithObject;
            request.networkReqFailedCallback = this.ReverseGeocodeFailed;
            request.networkReqCompleteCallback = this.ReverseGeocodeCompleteCallback;

            networkManager.AddNetworkRequest(request, true);
        }

        private void ReverseGeocodeCompleteCallback(NetworkRequest request) 
        {
            NetworkManager.Instance.RemoveNetworkRequest(request);
        }

        private void ReverseGeocodeSuccessWithObject(NetworkRequest request, object address) 
        {
            if (successCallback != null) {
                successCallback(address);
            }
        }

        private void ReverseGeocodeFailed(NetworkRequest request, Exception e) 
        {
            if (failedCallback != null) {
                failedCallback(e);
            }
        }

        /// <summary>
        /// Only stored here; no method in this class reads or sets it.
        /// </summary>
        public Geoposition CurrentPosition { get; set; }

        public bool IsFromSignUp { 
            get { return fromSignUP; } 
            set { fromSignUP = value; }
        }

        /// <summary>
        /// Clears the success and failure callbacks and drops the singleton, so the next Instance
        /// access creates a fresh manager. Requests already queued still call this old object's
        /// handlers, which now find both callbacks null.
        /// </summary>
        public void ClearInstance()
        {
            successCallback = null;
            failedCallback = null;
            
            instance = null;
        }
    }
}
