/*
 * Public entry point for analytics: a lazily created singleton whose methods each hand their
 * arguments straight to GoogleAnalytic.Instance, so callers never reach the tracker directly.
 */
using System;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;

namespace RenraVel
{
    public sealed class RenraVelEngine
    {
        /// <summary>
        /// Instance checks this once without the lock and again inside it, so at most one engine is
        /// created even when threads race.
        /// </summary>
        private static volatile RenraVelEngine instance;
        private static object syncRoot = new Object();

        private RenraVelEngine() { }
        public static RenraVelEngine Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new RenraVelEngine();
                    }
                }
                return instance;
            }
        }
        public void InitalizeAnalyticsEngine(Windows.ApplicationModel.Activation.LaunchActivatedEventArgs args)
        {
            GoogleAnalytic.Instance.InitalizeGA(args);
        }

        /// <summary>
        /// value is optional; leaving it out sends 0 as the event value.
        /// </summary>
        public void Track(string category, string name, string eventName, int? value = null)
        {
            GoogleAnalytic.Instance.GATrack(category, eventName, name, value);
        }

        public void TrackPageView(string pageName)
        {
            GoogleAnalytic.Instance.GATrackPageView(pageName);
        }

    }

}
