/*
 * Keeps one timeout timer per asset id and turns a timer's tick into a callback that carries that
 * asset id. AddLocatingTOInfo removes every existing entry for the asset before it stores the new
 * one. Removing an entry unhooks TimerExpire from the timer's Tick and stops the timer.
 * TimerExpire has to be attached to Tick by the caller; it maps the ticking timer back to its
 * entry and passes the entry's asset id to timerExpireDelegate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace LLDataManager
{
    public sealed class AssetLocatingTOHelper
    {
        /// <summary>
        /// Called with the asset id whose timer ticked; while this is null, ticks are ignored.
        /// </summary>
        public TimerExpireNotifer timerExpireDelegate;

        private List<TLocatingTOInfo> locatingTOInfo;

        public AssetLocatingTOHelper()
        {
            locatingTOInfo = new List<TLocatingTOInfo>();
        }

        public List<TLocatingTOInfo> LocatingTOInfo
        {
            get { return locatingTOInfo; }
            set { locatingTOInfo = value; }
        }

        /// <summary>
        /// Repeats removal until it returns false, which stops and unhooks the timer of each older
        /// entry for this asset, then stores the new timer. This method neither starts the timer
        /// nor attaches a Tick handler.
        /// </summary>
        public void AddLocatingTOInfo(DispatcherTimer timer, long assetId)
        {
            while (RemoveTOInforForAssetId(assetId)) ;

            TLocatingTOInfo info = new TLocatingTOInfo();
            info.assetId = assetId;
            info.timer = timer;

            locatingTOInfo.Add(info);
        }

        public TLocatingTOInfo GetLocatingTOInfoByAssetId(long assetID)
        {
            foreach (TLocatingTOInfo info in locatingTOInfo)
            {
                if (info != null && info.assetId == assetID)
                {
                    return info;
                }
            }
            return null;
        }

        public TLocatingTOInfo GetLocatingTOInfoByTimer(DispatcherTimer timer)
        {
            foreach (TLocatingTOInfo info in locatingTOInfo)
            {
                if (info != null && info.timer == timer)
                {
                    return info;
                }
            }
            return null;
        }

        public bool RemoveTOInforForAssetId(long assetID)
        {
            TLocatingTOInfo info = this.GetLocatingTOInfoByAssetId(assetID);
            if (info != null)
            {
                // Detaching the handler means this timer no longer reaches TimerExpire, even if
                // the caller keeps using it.
                info.timer.Tick -= this.TimerExpire;
                info.timer.Stop();
                info.timer = null;
                locatingTOInfo.Remove(info);
                info = null;
                return true;
            }
            return false;
        }

        public void TimerExpire(Object sender, Object args)
        {
            // sender must be a DispatcherTimer; any other type makes this cast throw
            // InvalidCastException.
            DispatcherTimer timer = (DispatcherTimer)sender;
            TLocatingTOInfo info = this.GetLocatingTOInfoByTimer(timer);
            if (info != null)
            {
                if (timerExpireDelegate != null)
                {
                    timerExpireDelegate(info.assetId);
                }
            }
        }

        public void ClearInstance()
        {
            this.timerExpireDelegate = null;
        }
    }
}
