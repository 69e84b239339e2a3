using System;
using System.Collections.Generic;
using com.tortatra.basis;

namespace com.tortatra.http
{
    /// <summary>
    /// Constant values for ITransportParams.getTransportMode and the authentication scheme. The
    /// values are compared as plain ints, so they must keep their numbers once they have been
    /// stored or shared.
    /// </summary>
    public struct ITransportParams_Fields
    {
        /** Mode : all */
        public const int TRANSFERT_MODE_ALL = 0;

        /** Mode : wifi only */
        public const int TRANSFERT_MODE_WIFI_ONLY = 1;

        /** Mode : cellular only */
        public const int TRANSFERT_MODE_CELLULAR_ONLY = 2;

        /// <summary>
        /// No credentials are sent with requests.
        /// </summary>
        public const int AUTHENTICATION_NONE = 0;

        /// <summary>
        /// HTTP Basic authentication, which sends the credentials with the request itself.
        /// </summary>
        public const int AUTHENTICATION_BASIC = 1;

        /// <summary>
        /// HTTP Digest authentication, which answers a challenge from the server with a hash.
        /// </summary>
        public const int AUTHENTICATION_DIGEST = 2;
    }

    /// <summary>
    /// Settings for one HTTP exchange together with its hooks. Size limits and the connection
    /// timeout come in a cellular value and a wifi value, so the caller has to pick the one that
    /// matches the active link. The hooks are meant to be called in order: setupRequest,
    /// setupAuthentication, setCookies, then setupResponse with the status code, and saveCookies
    /// afterwards so cookies that were received are kept. ResponseHeaders can be set, so the
    /// implementation holds the state of the last response, and one instance should not be shared
    /// by requests running at the same time.
    /// </summary>
    public interface ITransportParams
    {
        /**
         * Force POST method
         */
        bool ForcePOST { get; }

        /**
         * Force PUT method
         */
        bool ForcePUT { get; }

        /**
         * Get headers
         */
        Dictionary<string, string> getHeaders();

        /**
         * Get max size
         */
        int getMaxSize();

        /**
         * Get max size in wifi
         */
        int getMaxSizeWifi();

        /**
         * Get connection retries
         */
        int getConnectionRetries();

        /**
         * Get the socket timeout
         * 
         * @return the socket timeout
         */
        int getSocketTimeout();

        /**
         * Get the connection timeout
         * 
         * @return the connection timeout
         */
        int getConnectionTimeout();

        /**
         * Get the connection timeout in wifi
         * 
         * @return the connection timeout in wifi
         */
        int getConnectionTimeoutWifi();

        /**
         * Get the retry delay
         * 
         * @return the retry delay
         */
        int getRetryDelay();

        /**
         * Get the proxy management enabled
         *
         * @return the proxy management enabled
         */
        bool isProxyManagementEnabled();

        /**
         * Are cookies enabled?
         */
        bool areCookiesEnabled();

        /**
         * Is compression enabled?
         */
        bool isCompressionEnabled();

        /**
         * Get content-type
         */
        String getContentType();

        /**
         * Server can send empty response ?
         */
        bool allowsEmptyResponse();

        /**
         * Headers are mandatory ?
         */
        bool requireResponseHeaders();

        /**
         * Get transport mode (wifi only, cellular only, both...)
         */
        int getTransportMode();

        /**
         * Allow to retry now ?
         * 
         * @param aContext
         * @param aClient
         */
        bool allowRetryNow(Context aContext, Object aClient);

        /**
         * Load cookies
         * 
         * @param aContext
         */
        void loadCookies(Context aContext);

        /**
         * Setup request
         * 
         * @param aContext
         * @param aUrl
         */
        void setupRequest(Context aContext, string aUrl);

        /**
         * Setup the response
         * 
         * @param aContext
         * @param aClient
         * @param aStatusCode
         */
        void setupResponse(Context aContext, Object aClient, int aStatusCode);

        /**
         * Setup the authentication
         * 
         * @param aContext
         * @param aClient
         */
        void setupAuthentication(Context aContext, Object aClient);

        /**
         * Save cookies
         * 
         * @param aContext
         */
        void saveCookies(Context aContext);

        /**
         * Set cookies
         * 
         * @param aContext
         * @param aClient
         */
        void setCookies(Context aContext, Object aClient);

        /**
         * Get response code
         */
        int ResponseCode { get; }

        /**
         * Gets the value of get ResponseHeaders
         * 
         * @return the response headers
         */
        Dictionary<string, string> ResponseHeaders { get; set; }

        /**
         * Gets the user agent
         * 
         * @return the user agent
         */
        string getUserAgent();

        /**
         * Get the maximum number of authentication attempts
         */
        int getMaxAuthAttempts();
    }
}
