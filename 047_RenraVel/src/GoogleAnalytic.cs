/*
 * Lazily creates one shared instance and passes events and page views on to the GoogleAnalytics
 * EasyTracker's tracker, turning a missing event value into 0 before sending.
 */
using GoogleAnalytics;
using System;
using Windows.ApplicationModel.Activation;

namespace RenraVel
{
    public sealed class GoogleAnalytic
    {
        /// <summary>
        /// Volatile so that a thread doing the unlocked null check in Instance only sees the object
        /// once it is fully constructed.
        /// </summary>
        private static volatile GoogleAnalytic instance;
        private static object syncRoot = new Object();

        private GoogleAnalytic() { }
        internal static GoogleAnalytic Instance
        {
            get
            {
                // Same double-checked pattern as RenraVelEngine; the lock only runs while the
                // instance is still null.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new GoogleAnalytic();
                    }
                }
                return instance;
            }
        }
        public void InitalizeGA(Windows.ApplicationModel.Activation.LaunchActivatedEventArgs args)
        {
        }
        public void GATrack(string category, string name, string eventName, int? value)
        {
            // A null value is sent as 0, so a call with null and a call with 0 produce the same
            // event value.
            int eventValue = value != null ? (int)value : 0;
            EasyTracker.GetTracker().SendEvent(category, name, eventName, eventValue);
        }
        public void GATrackPageView(string pageName)
        {
            EasyTracker.GetTracker();
            EasyTracker.GetTracker().SendView(pageName);
        }
    }

}
