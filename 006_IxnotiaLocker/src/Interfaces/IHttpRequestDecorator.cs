/*
 * Contract whose methods each change one setting of a given HttpWebRequest: auto-redirect, Date
 * header, content length, write buffering, user agent, and an upload header.
 */
using System;
using System.Net;

namespace Ixnotia.Locker.Interfaces
{
    public interface IHttpRequestDecorator 
    {
        void DisableAutoRedirect(HttpWebRequest httpWebRequest);

        void SetDateHeader(HttpWebRequest httpWebRequest, DateTime date);

        void SetContentLength(HttpWebRequest httpWebRequest, long contentLength);

        void DisableWriteBuffering(HttpWebRequest httpWebRequest);

        void SetUserAgent(HttpWebRequest httpWebRequest);

        void SetEasyUploadHeader(HttpWebRequest httpWebRequest);
    }
}
