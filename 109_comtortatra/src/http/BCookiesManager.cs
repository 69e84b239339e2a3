/*
 * Keeps one in-memory table of cookies keyed by name and moves it between HTTP traffic and
 * isolated storage. getCookies replaces the table with the cookies a response carries, and
 * addCookie inserts or replaces single entries. setCookies copies every entry into an outgoing
 * request's cookie container. serializeCookies writes the whole table to the store file, and
 * deserializeCookies merges stored, unexpired cookies back into whatever the table already holds.
 * Wrapping each cookie in SerializableCookie inside a CustomList gives SupportClass one object to
 * write or read.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using com.tortatra.app;
using com.tortatra.basis;

namespace com.tortatra.http
{
    public class BCookiesManager : ICookiesManager
    {

        /// <summary>
        /// Prefix put in front of every log message from this class.
        /// </summary>
        private const string TAG = "BCookiesManager - ";
        public const String FILENAME_COOKIE_STORE = "cookiestore";

        /// <summary>
        /// Only the cookie name is the key, so two cookies with the same name but different domains
        /// or paths share one slot and the last one stored wins.
        /// </summary>
        private Dictionary<string, Cookie> _cookies = new Dictionary<string, Cookie>();


        /// <summary>
        /// Looks only at the in-memory table, using the dictionary's default case-sensitive ordinal
        /// match on the name.
        /// </summary>
        public virtual bool hasCookie(string a_CookieName)
        {
            bool result = _cookies.ContainsKey(a_CookieName);
            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", TAG + "hasCookie " + a_CookieName + ": " + result);
            }

            return result;
        }


        /// <summary>
        /// Returns true only when the name was present. The stored file is untouched until
        /// serializeCookies runs again.
        /// </summary>
        public virtual bool removeCookie(Context aContext, string a_Name)
        {
            bool result = false;
            if (_cookies.ContainsKey(a_Name))
            {
                result = true;
                _cookies.Remove(a_Name);
            }
            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", TAG + "removeCookie " + a_Name + ": " + (result ? "" : "not") + " found.");
            }

            return result;
        }


        /// <summary>
        /// The type check uses exact type equality, so a subclass of HttpWebRequest is not matched.
        /// For a plain HttpWebRequest, the fresh container also drops cookies already attached to
        /// that request.
        /// </summary>
        public virtual void removeAllCookies(Context aContext, object aRequest)
        {
            _cookies.Clear();
            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", TAG + "all cookies removed");
            }

            if (aRequest!= null && aRequest.GetType().Equals(typeof(HttpWebRequest)))
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)aRequest;
                httpWebRequest.CookieContainer = new CookieContainer();
            }
        }


        /// <summary>
        /// Stores a name/value pair as a version 1 cookie whose path is the root path; an
        /// existing cookie of the same name is replaced. The URL must be absolute or the Uri
        /// constructor throws.
        /// </summary>
        public virtual void addCookie(Context aContext, string aUrl, string a_Name, string a_Value)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + "addCookie(): " + a_Name);
            }

            Cookie NewCookie = new Cookie(a_Name, a_Value);
            Uri uri = new Uri(aUrl);
            string host = uri.Host;
            NewCookie.Version = 1;
            // No Domain is set here; setCookies adds the cookie against the request URI, which
            // supplies the domain at that point.
            NewCookie.Path = "/";
            if (_cookies.ContainsKey(a_Name))
            {
                _cookies[a_Name] = NewCookie;
            }
            else
            {
                _cookies.Add(a_Name, NewCookie);
            }
        }

        /// <summary>
        /// A null request does nothing, but any other non-HttpWebRequest object makes the cast
        /// throw. The request's CookieContainer must already exist (for example after
        /// removeAllCookies), or the Add call fails.
        /// </summary>
        public virtual void setCookies(Context aContext, object aRequest)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + "setCookies()");
            }
            HttpWebRequest httpWebRequest = (HttpWebRequest)aRequest;
            if (httpWebRequest != null)
            {
                foreach (KeyValuePair<string, Cookie> pair in _cookies)
                {
                    if (BAppConfig.DEBUG)
                    {
                        Log.d("PHONEBACKUP_SRV", TAG + "setCookies(); add " + pair.Key);
                    }
                    // Each cookie is bound to the request's own URI, so the container sends it to
                    // that host whatever site the cookie first came from.
                    httpWebRequest.CookieContainer.Add(httpWebRequest.RequestUri, pair.Value);

                }
            }

        }

        /// <summary>
        /// A response replaces the table instead of merging with it: cookies stored earlier but not
        /// repeated in this response are lost.
        /// </summary>
        public virtual void getCookies(Context aContext, object aResponse)
        {
            if (aResponse != null && aResponse is HttpWebResponse)
            {
                HttpWebResponse httpwebResponse = (HttpWebResponse)aResponse;
                // Clearing happens before the null check, so a response whose Cookies is null or
                // empty leaves the table empty.
                _cookies.Clear();
                if (httpwebResponse.Cookies != null)
                {
                    foreach (Cookie c in httpwebResponse.Cookies)
                    {
                        // If one response holds two cookies with the same name, the later one in
                        // the collection is the one kept.
                        if (_cookies.ContainsKey(c.Name))
                        {
                            _cookies[c.Name] = c;
                        }
                        else
                        {
                            _cookies.Add(c.Name, c);
                        }
                    }
                }
                else if (httpwebResponse.Cookies == null && BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP_SRV", TAG + "getCookies() response.Cookies = null");
                }
            }
            else if (aResponse == null && BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + "getCookies() aResponse = null");
            }
        }

        /// <summary>
        /// Holds the cookies as one list object that can be written and read in a single call. The
        /// constructor creates the list so Add works at once.
        /// </summary>
        [DataContract]
        public class CustomList
        {
            [DataMember]
            public List<SerializableCookie> CookieList;

            public List<SerializableCookie> getCookieList()
            {
                return CookieList;
            }

            public void Add(SerializableCookie ck)
            {
                CookieList.Add(ck);
            }

            public CustomList()
            {
                CookieList = new List<SerializableCookie>();
            }
        }

        /// <summary>
        /// Wraps one Cookie as a data member. The parameterless constructor leaves mCookie null.
        /// </summary>
        [DataContract]
        public class SerializableCookie
        {
            private const long serialVersionUID = 1559103655681236818L;

            [DataMember]
            public Cookie mCookie;

            public virtual Cookie Cookie
            {
                get
                {
                    return mCookie;
                }
            }

            public SerializableCookie(Cookie a_Cookie)
            {
                mCookie = a_Cookie;
            }
            public SerializableCookie()
            {

            }
        }

        /// <summary>
        /// A null context makes this only log. Otherwise every entry is saved, including session
        /// cookies and ones already expired, and the file is rewritten from scratch.
        /// </summary>
        public virtual void serializeCookies(Context aContext)
        {

            var storeFile = IsolatedStorageFile.GetUserStoreForApplication();
            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", TAG + "serializeCookies");
            }
            if (aContext != null)
            {
                CustomList customcookiesList = new CustomList();

                foreach (KeyValuePair<string, Cookie> pair in _cookies)
                {
                    if (BAppConfig.DEBUG)
                    {
                        Log.d("PHONEBACKUP_SRV", TAG + "serializing cookie: " + pair.Value.Name);
                    }
                    SerializableCookie ck = new SerializableCookie(pair.Value);
                    customcookiesList.Add(ck);
                }

                // Declared outside the try so the finally block can close the writer when
                // serialization throws after the writer was created. If OpenFile itself throws,
                // writer stays null and there is nothing to close.
                BinaryWriter writer = null;
                try
                {
                    var fileStream = storeFile.OpenFile(FILENAME_COOKIE_STORE, FileMode.Create);
                    fileStream.SetLength(0);
                    writer = new BinaryWriter(fileStream);
                    SupportClass.Serialize(writer, customcookiesList, typeof(CustomList));
                    writer.Close();
                }
                catch (Exception ex)
                {
                    // Failures are only logged, not rethrown, so callers cannot tell whether the
                    // cookies were saved.
                    Log.e("PHONEBACKUP_SRV", TAG + "serializeCookies()");
                }
                finally
                {
                    if (writer != null)
                    {
                        try
                        {
                            writer.Close();
                        }

                        catch (System.IO.IOException e)
                        {
                            Log.e("PHONEBACKUP_SRV", TAG + "serializeCookies()");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs a non-null context. Stored cookies are merged into the current table rather than
        /// replacing it, and a missing file leaves the table as it is.
        /// </summary>
        public virtual void deserializeCookies(Context aContext)
        {
            var storeFile = IsolatedStorageFile.GetUserStoreForApplication();
            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", TAG + "deserializeCookies");
            }
            if (aContext != null)
            {
                BinaryReader reader = null;
                try
                {
                    if (storeFile.FileExists(FILENAME_COOKIE_STORE))
                    {
                        var fileStream = storeFile.OpenFile(FILENAME_COOKIE_STORE,FileMode.Open);
                        reader = new BinaryReader(fileStream);
                        // The cast makes a wrong object type from the store fail with an
                        // exception, which the general catch below logs.
                        CustomList deserializelist = (CustomList)SupportClass.Deserialize(reader, typeof(CustomList));
                        reader.Close();

                        if (deserializelist != null)
                        {
                            foreach (SerializableCookie cn in deserializelist.CookieList)
                            {
                                Cookie ck = cn.Cookie;
                                // A cookie with no expiry keeps the default DateTime.MinValue and
                                // is kept as a session cookie.
                                if (ck.Expires != DateTime.MinValue)
                                {
                                    DateTime dt = ck.Expires;
                                   // Expiry is compared with local now, for example a cookie that
                                   // expired an hour ago is skipped and one expiring tomorrow is
                                   // loaded.
                                   if (dt.Ticks < DateTime.Now.Ticks)
                                    {
                                        // Do not add expired cookie into list.
                                        if (BAppConfig.DEBUG)
                                        {
                                            Log.d("PHONEBACKUP_SRV", TAG + "cookie " + ck.Name + " expired");
                                        }
                                        continue;
                                    }
                                }
                                if (BAppConfig.DEBUG)
                                {
                                    Log.d("PHONEBACKUP_SRV", TAG + "deserializing cookie: " + ck);
                                }


                                // A stored cookie overwrites a same-named cookie already in
                                // memory, such as one from an earlier response.
                                if (_cookies.ContainsKey(ck.Name))
                                {
                                    _cookies[ck.Name] = ck;
                                }
                                else
                                {
                                    _cookies.Add(ck.Name, ck);
                                }
                            }
                        }
                    }
                }
                catch (FileNotFoundException e)
                {
                    // The FileExists check normally avoids this; it covers the file disappearing
                    // between that check and the open.
                    if (BAppConfig.DEBUG)
                    {
                        Log.d("PHONEBACKUP_SRV",
                                TAG + "deserialize - file cookiestore not found");
                    }
                }
                catch (Exception e)
                {
                    Log.e("PHONEBACKUP_SRV", TAG + "deserializeCookies()");
                }
                finally
                {
                    // Closes the reader when Deserialize threw before the explicit Close was
                    // reached. Calling Close on an already closed reader causes no error.
                    if (reader != null)
                    {
                        try
                        {
                            reader.Close();
                        }

                        catch (System.IO.IOException e)
                        {
                            Log.e("PHONEBACKUP_SRV", TAG + "deserializeCookies()");
                        }
                    }
                }
            }
        }
    }
}
