using System;
using com.tortatra.basis;

namespace com.tortatra.http
{
    /// <summary>
    /// Keeps HTTP cookies for a Context and copies them to and from a client; the client is typed
    /// as Object, so each implementation has to know the concrete type it receives. Cookies held in
    /// memory are lost unless serializeCookies is called, and deserializeCookies restores them.
    /// </summary>
    public interface ICookiesManager
    {
        /**
         * Add Cookie
         * 
         * @param aContext
         * @param aUrl
         * @param a_Name
         * @param a_Value
         */
        void addCookie(Context aContext, string aUrl, string a_Name, string a_Value);

        /**
         * Remove Cookie
         * 
         * @param aContext
         * @param a_Name
         * @return true if removed
         */
        bool removeCookie(Context aContext, string a_Name);

        /**
         * Remove all cookies
         * 
         * @param aContext
         * @param aClient
         */
        void removeAllCookies(Context aContext, Object aClient);

        /**
         * Serialize cookies
         * 
         * @param aContext
         */
        void serializeCookies(Context aContext);

        /**
         * Deserialize Cookies
         * 
         * @param aContext
         */
        void deserializeCookies(Context aContext);

        /**
         * Get cookies
         * 
         * @param aContext
         * @param aClient
         */
        void getCookies(Context aContext, Object aClient);

        /**
         * Set cookies
         * 
         * @param aContext
         * @param aClient
         */
        void setCookies(Context aContext, Object aClient);
    }
}
