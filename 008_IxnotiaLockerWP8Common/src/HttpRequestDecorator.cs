/*
 * Prepares outgoing HttpWebRequest objects through one shared instance that is created on first
 * access. Each method changes one aspect of the given request, such as headers, redirect handling,
 * length or buffering, and none of them sends it. Callers apply the steps they need before writing
 * the body.
 */
using System;
namespace Ixnotia.Locker.WP8.Common
{
    public class HttpRequestDecorator : Ixnotia.Locker.Interfaces.IHttpRequestDecorator
    {
        private static HttpRequestDecorator _instance;
        public static HttpRequestDecorator Instance
        {
            get
            {
                if (_instance == null) _instance = new HttpRequestDecorator();
                return _instance;
            }
        }

        private HttpRequestDecorator() { }


        public void DisableAutoRedirect(System.Net.HttpWebRequest httpWebRequest)
        {
            httpWebRequest.AllowAutoRedirect = false;
        }


        public void SetUserAgent(System.Net.HttpWebRequest httpWebRequest)
        {
            // The user agent from the registered settings goes out twice: under the standard
            // header and again under a custom header.
            httpWebRequest.Headers["user-agent"] = ServiceLocator.Get<Interfaces.ILockerSettings>().UserAgent;
            httpWebRequest.Headers["locker-user-agent"] = ServiceLocator.Get<Interfaces.ILockerSettings>().UserAgent;
        }


        public void SetEasyUploadHeader(System.Net.HttpWebRequest httpWebRequest)
        {
            var headerVal = "";

            // If reading the setting throws, headerVal stays empty and the header is left off
            // instead of failing the request.
            try {
                var setting = Ixnotia.Locker.WP8.Common.UserSettings.EasyUploadEnabled;
                headerVal = setting.ToString().ToLower();
            } catch (Exception ex) {}

            if (headerVal != "")
            {
                // A true setting produces "Locker-Custom: EasyUploadSetting true".
                httpWebRequest.Headers["Locker-Custom"] = "EasyUploadSetting " + Ixnotia.Locker.WP8.Common.UserSettings.EasyUploadEnabled.ToString().ToLower();
            }
        }


        public void SetDateHeader(System.Net.HttpWebRequest httpWebRequest, DateTime date)
        {
            // The backslash keeps M from being read as the month, so "GMT" goes out literally. Day
            // and month names follow the invariant culture.
            httpWebRequest.Headers["Date"] = date.ToUniversalTime().ToString("ddd, dd MMM yyyy HH:mm:ss G\\MT", System.Globalization.CultureInfo.InvariantCulture);
        }


        public void SetContentLength(System.Net.HttpWebRequest httpWebRequest, long contentLength)
        {
            httpWebRequest.ContentLength = contentLength;
        }


        /// <summary>
        /// With buffering off, HttpWebRequest needs the body length in advance, so SetContentLength
        /// has to be called before the body is written.
        /// </summary>
        public void DisableWriteBuffering(System.Net.HttpWebRequest httpWebRequest)
        {
            httpWebRequest.AllowWriteStreamBuffering = false;
        }
    }
}
