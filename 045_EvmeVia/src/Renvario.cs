/*
 * Exposes a static front that forwards analytics calls to one Session kept in a lazily created
 * singleton. StartSession must come first: it sets logging, builds a Session, stores it and starts
 * it. Every other call reads the stored session and does nothing when none is set; GetSenderId
 * returns null in that case. StopSession stops and clears the session, so later calls are ignored
 * until the next start.
 */
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.UserData;
using System.Linq;

namespace EvmeVia
{
    public sealed class Renvario
    {
        /// <summary>
        /// Created on the first GetInstance call and never reset here.
        /// </summary>
        private static Renvario _instance;
        /// <summary>
        /// Null until StartSession runs and again after StopSession, which is why every forwarding
        /// method checks it first.
        /// </summary>
        private Session _session;

        private Renvario()
        {
            _session = null;
        }

        private static Renvario GetInstance()
        {
            if (_instance == null)
            {
                _instance = new Renvario();
            }

            return _instance;
        }

        /// <param name="apiKey">Renvario API Key from you Renvario account</param>
        /// <param name="enableTest">Set as true if using test servers.</param>
        /// <param name="enableLog">Set as true to have Renvario logging messages</param>
        public static void StartSession(string apiKey, bool enableTest = false, bool enableLog = false, string senderId = null)
        {
            RenvarioLog.Enablelog(enableLog);

            Session session = new Session(apiKey, enableTest, senderId);

            if (session != null)
            {
                // Replaces any earlier session without calling Stop on it.
                GetInstance()._session = session;
                session.Start();
            }
        }

        public static void StopSession()
        {
            Session session = GetInstance()._session;
            if (session != null)
            {
                session.Stop();
            }
            // Cleared even when no session existed, so calling StopSession twice is harmless.
            GetInstance()._session = null;
        }

        public static void SendDeviceInformation(string appVersion, string platform)
        {
            Session session = GetInstance()._session;
            if (session != null)
            {
                session.SendDeviceInformation(appVersion, platform);
            }
        }

        public static void CustomEvent(string eventName, string st1, string st2, string st3, int level = 1)
        {
            Session session = GetInstance()._session;

            if (session != null)
            {
                session.CustomEvent(eventName, st1, st2, st3, level);
            }
        }

        public static void CustomEvent(string eventName, string st1, int level = 1)
        {
            // For example, CustomEvent("x", "a") forwards ("x", "a", null, null, 1).
            CustomEvent(eventName, st1, null, null, level);
        }

        public static void RevenueTracking(string value, string transactionType = null)
        {
            Session session = GetInstance()._session;
            if (session != null)
            {
                session.RevenueTracking(value, transactionType);
            }
        }

        public static string GetSenderId()
        {
            Session session = GetInstance()._session;
            if (session == null)
            {
                // Before StartSession or after StopSession, callers get null instead of an
                // exception.
                return null;
            }
            return session.GetSenderId();
        }
    }
}
