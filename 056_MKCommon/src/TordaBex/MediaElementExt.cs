/*
 * Extends MediaElement with calls that route to one shared ElranexSrc and MK_Player held in static
 * fields. InitSource creates the source. Open and OpenPlaylist store their target in it and attach
 * it with SetSource, after which the element drives opening, sampling and seeking through the
 * source. The remaining methods pass straight through to the source, and GetDecStat supplies frame
 * rates read from the element on its UI thread.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using ElvaZo;
using MediaKit;
using MKCommon;
using System.Threading;
using MideLia;
using static MKCommon.Event;

namespace TordaBex
{
    /// <summary>
    /// One shared source and player for the whole application; InitSource must run before any other
    /// call here, or mElranexSrc is null.
    /// </summary>
    public static class MediaElementExt
    {
        private static ElranexSrc mElranexSrc;
        private static MK_Player mPlayer = null;
        private static MediaElement mMediaElement = null;
        /// <summary>
        /// The player is created once and kept across calls, but each call builds a new source
        /// bound to it, and the element is remembered for GetDecStat.
        /// </summary>
        public static void InitSource(this MediaElement aElement)
        {
            mMediaElement = aElement;
            if (null == mPlayer){
                mPlayer=new MK_Player();
            }

            mElranexSrc =  new ElranexSrc(null,mPlayer,GetDecStat);
            bool multiRes = Microsoft.Phone.Info.MediaCapabilities.IsMultiResolutionVideoSupported;
            Log.MK_LOGDBG("MultiResolutionVideo supported: {0}", multiRes ? "TRUE" : "FALSE");
        }
        /// <summary>
        /// SetSource makes the element start the open sequence in the source; an exception from it
        /// is returned as MK_E_FAIL.
        /// </summary>
        public static int Open(this MediaElement aElement, string aUrl)
        {
            int result = MKResult.MK_S_OK;
            if (MKResult.MK_FAIL(result = mElranexSrc.Open(aUrl)))
            {
                return result;
            }

            try
            {
                aElement.SetSource(mElranexSrc);                
            }
            catch (Exception e)
            {
                Log.MK_LOGERR("{0} Open Error - Exception caught!", e);
                return MKResult.MK_E_FAIL;
            }

            return result;
        }
        /// <summary>
        /// Stopping the source before the element marks it as closing, so a late Open event does
        /// not report the media as opened.
        /// </summary>
        public static void StopMedia(this MediaElement aElement)
        {
            if (null != mElranexSrc)
            {
                mElranexSrc.Stop();
            }
            aElement.Stop();
        }

        public static int OpenPlaylist(this MediaElement aElement, string aPlaylist, bool aAdd)
        {
            int result = MKResult.MK_S_OK;
            if (MKResult.MK_FAIL(result = mElranexSrc.OpenPlaylist(aPlaylist, aAdd)))
            {
                return result;
            }

            try
            {
                aElement.SetSource(mElranexSrc);
            }
            catch (Exception e)
            {
                Log.MK_LOGERR("{0} OpenPlaylist Error - Exception caught!", e);
                return MKResult.MK_E_FAIL;
            }

            return result;
        }
        public static int QueueItem(this MediaElement aElement,  string aUrl, MK_AssetType aType, UInt32 aStart, UInt32 aEnd, UInt32 aDur, bool aAdd)
        {
            return mElranexSrc.QueueItem(aUrl, aType, aStart, aEnd, aDur, aAdd);
        }
        public static int SetOption(this MediaElement aElement, string aKey, string aVal)
        {
            return mElranexSrc.SetOption(aKey, aVal);
        }
        public static string GetOption(this MediaElement aElement, string aKey)
        {
            return mElranexSrc.GetOption(aKey);
        }
        public static int SetOptions(this MediaElement aElement, string aOpts)
        {
            return mElranexSrc.SetOptions(aOpts);
        }
        public static string GetOptions(this MediaElement aElement)
        {
            return mElranexSrc.GetOptions();
        }
        public static int GetInfo(this MediaElement aElement, string aKey, ref string aVal)
        {
            return mElranexSrc.GetInfo(aKey, ref aVal);
        }
        public static int GetPosition(this MediaElement aElement, ref Int64 aTime, ref Int64 aItemTime, ref string aFile)
        {
            return mElranexSrc.GetPosition(ref aTime, ref aItemTime, ref aFile);
        }
        public static void SetEventFuncJ(this MediaElement aElement, MK_EventFunc aFunc)
        {
            mElranexSrc.SetEventFuncJ(aFunc);
        }

        /// <summary>
        /// Stores the target in milliseconds before setting Position, so SeekAsync can replace a
        /// zero seek time with it. Does nothing before InitSource.
        /// </summary>
        public static void Seek(this MediaElement aElement, UInt32 aMSec)
        {
            if (null != mElranexSrc)
            {            
                mElranexSrc.SetPosition(aMSec);
                TimeSpan tspan = new TimeSpan(0, 0, 0, 0, (int)aMSec);
                aElement.Position = tspan;
            }
        }
        
        // retrieve a human readable error description for aRes and write the error name in aName
        public static string GetResultDesc(this MediaElement aElement, int aRes, ref string aName)
        {
            return mElranexSrc.GetMKPlayerResultDesc(aRes, ref aName);
        }
        
        /////////////////////////////////
        //
        //  These functions are private
        //
        /////////////////////////////////
        private static void GetDecStat(out double aDFPS, out double aRFPS)
        {
            // Reads both rates on the element's dispatcher and waits up to 500 ms for them.
            // Whatever was read by then is returned, and zeros are returned when no element is
            // set.
            ManualResetEvent waitEvent = new ManualResetEvent(false);
            double lDFPS = 0;
            double lRFPS = 0;
            if (mMediaElement != null)
            {
                mMediaElement.Dispatcher.BeginInvoke(() =>
                {
                    lRFPS = mMediaElement.RenderedFramesPerSecond;
                    lDFPS = mMediaElement.DroppedFramesPerSecond;
                    waitEvent.Set();
                });
                waitEvent.WaitOne(500);
            }
            aDFPS = lDFPS;
            aRFPS = lRFPS;
        }
 
    }


}
