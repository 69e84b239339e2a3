/*
 * Drives media playback for the client through a single shared PlaybackImpl, which controls a host
 * control (TordaBexType) holding either a native-extended MediaElement or a RemoteMediaElement for
 * RTSP. The MediaImpl constructor records the current network type and subscribes to two
 * network-change events. Each change posts a network event through WinmoEvent, and an address
 * change also refreshes the player's active-interface option. PlaybackImpl sorts the URL, or the
 * first playlist item, into a FormatType, and createPlayer swaps the matching child element into
 * the host's LayoutRoot. start, pause, stop and close then take either the RTSP path or the
 * MediaElement path. Callers must call setUrl or setPlaylist before start, because start does
 * nothing until a host exists.
 */
using System;
using Microsoft.Phone.Net.NetworkInformation;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.IsolatedStorage;
using System.Threading;
using Coding4Fun.Phone.Controls;
using winphone_csi_lib.com.prirovel.lib.mobidrm;
using com.prirovel.client.sys.evnt;
using com.prirovel.client.luaj;
using dorledex;
using Microsoft.Phone.Info;
using MediaElement = System.Windows.Controls.MediaElement;
using Coding4Fun.Phone.Controls.Data;
using Microsoft.MobilePartner.Controls;
using Newtonsoft.Json;
using System.Diagnostics;


namespace com.prirovel.client.sys.media
{
    /// <summary>
    /// Each instance keeps only the last WinmoEvent it fetched. Playback state lives in the static
    /// playbackImpl, so constructing another MediaImpl replaces the shared PlaybackImpl and adds a
    /// second pair of network handlers.
    /// </summary>
    public class MediaImpl : Media
    {

        /// <summary>
        /// This shared instance is passed as the sender in every onError, onStopped, onPaused and
        /// onURLChanged notification, rather than whichever instance raised it.
        /// </summary>
        internal static PlaybackImpl playbackImpl;

        public static NetworkInterfaceSubType curentNetworkSubType;
        /// <summary>
        /// setActiveInterface reads this to pick the interface name sent to the native player. It
        /// is refreshed in the constructor and on every address change.
        /// </summary>
        public static NetworkInterfaceType currentNetworkType;



        /// <summary>
        /// Holds the WinmoEvent fetched on each network change, which is then used to post the
        /// network event.
        /// </summary>
        WinmoEvent we;

        // for standardize format type detection from URL
        public enum FormatType
        {
            /// <summary>
            /// Chosen when the scheme-checked URL contains "fmp4" anywhere. With M2GO, this selects
            /// the native open path in otherStart.
            /// </summary>
            FRAGMENTED,
            NONFRAGMENTED,
            M2GO,
            RTSP,
            UNKNOWN,
            /// <summary>
            /// GetFormatType never returns this value.
            /// </summary>
            LAST
        };

        // Media implementation

        public MediaImpl()
        {
            // Failure to register the native RTSP library is swallowed, so the rest of the
            // constructor still runs.
            try {
                RemoteMediaElement.SetNativeDllName("Prirovel.RtspClientCom.dll");
            }catch(Exception)
            {
                
            }
            currentNetworkType = NetworkInterface.NetworkInterfaceType;
            // Address changes refresh the interface type and the player's active-interface option,
            // in OnNetworkChange.
            System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged +=  new System.Net.NetworkInformation.NetworkAddressChangedEventHandler(OnNetworkChange);
            // Created after the address handler is attached, so OnNetworkChange must tolerate a
            // null playbackImpl.
            playbackImpl = new PlaybackImpl();
            // Availability changes only post a network event. They do not refresh
            // currentNetworkType or the player's interface option.
            Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.NetworkAvailabilityChanged += new EventHandler<NetworkNotificationEventArgs>(OnNetworkChangeDetected);

        }
        
        /// <summary>
        /// Returns the static shared instance, not one owned by this MediaImpl.
        /// </summary>
        public Playback getPlaybackImpl()
        {
            return playbackImpl;
        }

        private void OnNetworkChange(System.Object sender,
           System.EventArgs e)
        {
			// The new type must be stored before setActiveInterface runs, because that method
			// builds its option from this field.
			currentNetworkType = NetworkInterface.NetworkInterfaceType;
            if (playbackImpl != null)
            {
                playbackImpl.setActiveInterface();
            }
			
            this.we = WinmoEvent.getWinmoEvnet();
            // The network event is posted after the player has been updated, so listeners see the
            // new interface already applied.
            we.postNetworkEvent();
        }

        private void OnNetworkChangeDetected(object sender, NetworkNotificationEventArgs e)
        {


            // The subtype and notification type are read from the event arguments, but only the
            // network event below is posted.
            NetworkInterfaceSubType subType = e.NetworkInterface.InterfaceSubtype;
            NetworkNotificationType notype = e.NotificationType;

            this.we = WinmoEvent.getWinmoEvnet();
            we.postNetworkEvent();
        }      

        // Playback implementation
        public class PlaybackImpl : Playback
        {
            private static bool firstRun = true;

            /// <summary>
            /// The volume is kept on a 0.0–1.0 scale so that createPlayer can give a newly added
            /// element the last volume set, even if no element existed when Volume was assigned.
            /// </summary>
            double volume = 1.0;
            /// <summary>
            /// Set by setUrl and setPlaylist. It decides which child element createPlayer installs,
            /// whether otherStart uses the native open path, and whether setActiveInterface sends
            /// anything.
            /// </summary>
            internal FormatType formatType = FormatType.NONFRAGMENTED;
            /// <summary>
            /// While true, the onError, onStopped and onPaused notifications are suppressed. It
            /// starts as true, so nothing is reported until a caller clears it.
            /// </summary>
            public bool closed = true;
            /// <summary>
            /// setLicense compares against this string and skips the whole DRM setup when the same
            /// license is passed again.
            /// </summary>
            private string licenseInEffect = "";
            /// <summary>
            /// Copied into the host inside createPlayer. A callback set with setCallback after
            /// createPlayer reaches the host only on the next createPlayer call.
            /// </summary>
            internal SysClosureCallback notifications = null;
            /// <summary>
            /// Stays null until the first createPlayer call with a TordaBexType. start, stop and
            /// pause do nothing while it is null.
            /// </summary>
            private TordaBexType tordaBex;
            
            /// <summary>
            /// When true, otherStart skips the resume branch and re-initialises the native source
            /// even if the same URL is paused. otherStart clears it as soon as it acts on it.
            /// </summary>
            public bool reset = false;
            /// <summary>
            /// setUrl and setPlaylist each clear the other's source, so at most one of playlist and
            /// url is set by them. The ItemStart event later sets url while a playlist stays in
            /// place.
            /// </summary>
            private PlaylistItem[] playlist = null;

            private Uri url;
            private string license;
            private string[][] policy;
            private string json_policy;

            /// <summary>
            /// Set when createPlayer switches to the RTSP element. The next native open in
            /// otherStart then applies the license again before opening.
            /// </summary>
            private bool resetLicense = false;
            /// <summary>
            /// Static, so the subscribers are shared by every PlaybackImpl. It fires on each native
            /// FragStart event with the text built by GetCurrentVariant.
            /// </summary>
            public static  event CurrentVariantDelegate CurrentVariantEvent;
         

            /// <summary>
            /// Reset to false by setUrl. Duration reports a real length for the MediaElement only
            /// while this is true.
            /// </summary>
            public bool opened = false;
           
            private Fmp4Position fmp4pos;
            /// <summary>
            /// Asks the native player for the total time, the item time and the current item URL.
            /// If there is no element or the call fails, it returns the last stored values with
            /// itemtime set to -1 to mark them invalid.
            /// </summary>
            public Fmp4Position Fmp4Time
            {
                get 
                { 
                   
                    if (this.tordaBex != null && this.tordaBex.mediaElement != null && ElvaZo.MKResult.MK_OK(TordaBex.MediaElementExt.GetPosition(this.tordaBex.mediaElement, ref this.fmp4pos.totaltime, ref this.fmp4pos.itemtime, ref this.fmp4pos.url)))
                    {
                        return this.fmp4pos;
                    }
                    else
                    {
                        fmp4pos.itemtime = -1;
                        return this.fmp4pos;
                    }
                }
            }

           public delegate void CurrentVariantDelegate(string variant);
  
            public PlaybackImpl()
            {
                // Sends the native player's log output at level 1 to LogFunc for as long as the
                // process runs.
                ElvaZo.Log.MK_Log_ToFunc(this.LogFunc, null, 1);

            }

            // playback interface

            public void createPlayer(UIElement element)
            {


                // Only TordaBexType is supported. A plain MediaElement throws, and any
                // other UIElement is silently ignored.
                if (element is TordaBexType) 
                {
                    TordaBexType mediaElementT = (TordaBexType)element;
                    // Gives the host a back-reference to this playback object.
                    mediaElementT.playback = this;

                    // Clears the host's last-closed and last-failed markers and its ended flag, so
                    // stale results from earlier media are not reported for the new source.
                    mediaElementT.lastClosed = "";
                    mediaElementT.lastFailed = "";
                    mediaElementT.mediaEnded = false;

                    // When moving to a different host, the old host's children are removed and
                    // released first, so only one host holds media elements at a time.
                    if (this.tordaBex != null && mediaElementT != this.tordaBex)
                    {
                        if (this.tordaBex.mediaElement != null)
                        {
                            this.tordaBex.LayoutRoot.Children.Remove(this.tordaBex.mediaElement);
                            this.tordaBex.RemoveMediaElement();
                        }
                        if (this.tordaBex.remoteMediaElement != null)
                        {
                            this.tordaBex.LayoutRoot.Children.Remove(this.tordaBex.remoteMediaElement);
                            this.tordaBex.RemoveRemoteMediaElement();
                        }
                    }

                    this.tordaBex = mediaElementT; 
                    // The host receives the callback that is current now. Later setCallback calls
                    // do not reach it until createPlayer runs again.
                    this.tordaBex.notifications = this.notifications;

                    // setUrl and setPlaylist never call createPlayer for RTSP. This branch is
                    // reached when formatType is already RTSP and createPlayer is called from
                    // elsewhere, for example by setLicense.
                    if (formatType == FormatType.RTSP)
                    {
                        resetLicense = true;
                        if (this.tordaBex.mediaElement != null)
                        {
                            this.tordaBex.LayoutRoot.Children.Remove(this.tordaBex.mediaElement);
                            this.tordaBex.RemoveMediaElement();
                        }
                        if (this.tordaBex.remoteMediaElement == null)
                        {
                            this.tordaBex.AddRemoteMediaElement();
                            // The new element is sized to LayoutRoot's actual size at this moment
                            // and takes the stored volume.
                            this.tordaBex.remoteMediaElement.Width = this.tordaBex.LayoutRoot.ActualWidth;
                            this.tordaBex.remoteMediaElement.Height = this.tordaBex.LayoutRoot.ActualHeight;
                            this.tordaBex.LayoutRoot.Children.Add(this.tordaBex.remoteMediaElement);
                            this.tordaBex.remoteMediaElement.Volume = volume;
                        }

                    }
                    else
                    {
                        // The existing MediaElement is reused rather than recreated, so its Tag
                        // survives and otherStart can resume the same source from a pause.
                        if (this.tordaBex.remoteMediaElement != null)
                        {
                            this.tordaBex.LayoutRoot.Children.Remove(this.tordaBex.remoteMediaElement);
                            this.tordaBex.RemoveRemoteMediaElement();
                        }
                        if (this.tordaBex.mediaElement == null)
                        {
                            this.tordaBex.AddMediaElement();
                            this.tordaBex.mediaElement.Width = this.tordaBex.LayoutRoot.ActualWidth;
                            this.tordaBex.mediaElement.Height = this.tordaBex.LayoutRoot.ActualHeight;
                            this.tordaBex.LayoutRoot.Children.Add(this.tordaBex.mediaElement);
                            this.tordaBex.mediaElement.Volume = volume;
                        }
                    }

                    // Registers this host with MediaPolicyManager so that the Do_SetPolicies call
                    // in otherStart applies to it.
                    winphone_csi_lib.com.prirovel.client.sys.media.MediaPolicyManager.SetMediaElement(tordaBex);

                }
                else if (element is MediaElement)
                {
                    // A plain MediaElement is rejected with an exception. Any other UIElement
                    // falls through and leaves the current host unchanged.
                    throw new NotImplementedException("MediaElement");
                }


            }

            public void setUrl(UIElement e, string url)
            {
                this.playlist = null;
                int index = url.IndexOf("?");
                if (index > 0)
                {
                    url = url.Substring(0, index);
                }
                // new Uri throws on a malformed or relative address before formatType and opened
                // are updated.
                this.url = new Uri(url);
                formatType = GetFormatType(url);
                opened = false;

                // Unsupported types are reported through onError with code -1, but only when a
                // callback exists and closed is false. No player is created, so the previous host
                // keeps its elements.
                if (formatType == FormatType.RTSP || formatType == FormatType.UNKNOWN)
                {
                    if (notifications != null && !closed)
                        notifications.onError(playbackImpl, "Protocol not supported!", -1);
                }
                else
                {
                    createPlayer(e);
                }

                
            }

            public void setPlaylist(UIElement e, PlaylistItem[] playlist)
            {

                this.url = null;
                this.playlist = playlist;
                
                // Only the first item decides the format of the whole list. An empty array throws
                // here. An item without a "URL" key yields "" and so UNKNOWN, which, unlike in
                // setUrl, still goes on to createPlayer.
                formatType = GetFormatType(findURL(playlist[0]));
                if (formatType == FormatType.RTSP)
                {
                    if (notifications != null && !closed)
                        notifications.onError(playbackImpl, "RTSP not supported!", -1);
                }
                else
                {
                    createPlayer(e);
                }

            }

            /// <summary>
            /// With a live MediaElement, the new items are handed straight to the native player as
            /// a JSON array, with the append flag set to true. Otherwise they are merged into the
            /// pending playlist that otherStart will open.
            /// </summary>
            public void queuePlaylist(UIElement e, PlaylistItem[] playlist)
            {
                

                if (tordaBex != null && tordaBex.mediaElement != null)
                {
                    TordaBex.MediaElementExt.OpenPlaylist(this.tordaBex.mediaElement, playlistToString(playlist), true);
                }
                else
                {
                    if (this.playlist == null)
                    {
                        // With no pending playlist, the first queued batch behaves exactly like
                        // setPlaylist, including the format check.
                        setPlaylist(e, playlist);
                    }
                    else
                    {
                        // The old items come first and the new ones follow. For example, 2 pending
                        // items plus 3 queued items give 5, with the queued items at indices 2 to
                        // 4.
                        PlaylistItem[] newlist = new PlaylistItem[this.playlist.Length + playlist.Length];
                        for (int i = 0; i < this.playlist.Length; i++)
                        {
                            newlist[i] = this.playlist[i];
                        }
                        for (int i = 0; i < playlist.Length; i++)
                        {
                            newlist[i + this.playlist.Length] = playlist[i];
                        }
                        this.playlist = newlist;
                    }
                }
               
            }

            /// <summary>
            /// Does a linear search of the item's pairs for the exact key "URL" and casts its value
            /// to string. It returns "" when the key is absent, which GetFormatType treats as
            /// UNKNOWN.
            /// </summary>
            private string findURL(PlaylistItem item)
            {
                foreach (KeyValuePair<string, object> pair in item.items)
                {
                    if (pair.Key == "URL")
                    {
                        return (string)pair.Value;
                    }
                }

                return "";
            }

            private string playlistToString(PlaylistItem[] playlist)
            {
                string res = "[";

                for (int i = 0; i < playlist.Length; i++)
                {
                    PlaylistItem item = playlist[i];

                    string tmp = "{";

                    int itemsCount = 0;
                    foreach (KeyValuePair<string, object> pair in item.items)
                    {
                        if (pair.Value is string)
                        {
                            tmp += string.Format("\"{0}\": \"{1}\"", pair.Key, pair.Value);
                        }
                        else if (pair.Value is int)
                        {
                            tmp += string.Format("\"{0}\": {1}", pair.Key, pair.Value);
                        }
                        itemsCount++;
                        // Every pair is counted, so the comma goes after every pair except the
                        // last one in the item's dictionary.
                        if (itemsCount < item.items.Count)
                        {
                            tmp += ", ";
                        }
                    }

                    tmp += "}";

                    // The last item closes the array, and every other item is followed by ", ".
                    if (i == (playlist.Length - 1))
                    {
                        res += (tmp + "]");
                    }
                    else
                    {
                        res += (tmp + ", ");
                    }

                }

                return res;
            }
			

            /// <summary>
            /// Seconds since the Unix epoch, supplied through setServerTime. A value of 0 or less
            /// means actualSetLicense uses the device clock instead.
            /// </summary>
            int serverTime = 0;

            public void setServerTime(int time)
            {
                this.serverTime = time;
            }

            /// <summary>
            /// Returns true when the license is unchanged or applied successfully, and false when
            /// the native DRM setup fails. Before applying, it makes sure a player exists and
            /// initialises the native source.
            /// </summary>
            public bool setLicense(UIElement e, string license)
            {
                if (license != licenseInEffect)
                {
                    this.license = license;
                    createPlayer(e);
                    TordaBex.MediaElementExt.InitSource(this.tordaBex.mediaElement);

					try
					{
						licenseInEffect = license;
                        actualSetLicense();
					}
					catch (DRMErrorException)
					{
                        return false;
					}

                }
                return true;
            }

            /// <summary>
            /// Makes three native calls in a fixed order: key file path, Base64 device ID, then the
            /// license with the current time. It stops at the first non-zero result, reports that
            /// result code through onError when a callback exists, and throws DRMErrorException.
            /// </summary>
            public void actualSetLicense()
            {
                // SetOptions takes one JSON object keyed by the option name. Here the key file
                // path from ElranexDrmBinding is inserted as the "Path" value.
                string mediaOption = "{\"MK_Player_ElranexDRM_SetKeyF\": {\"Path\": \"" + ElranexDrmBinding.KEY_FILE + "\"}}";
                int res = TordaBex.MediaElementExt.SetOptions(this.tordaBex.mediaElement, mediaOption);
                System.Diagnostics.Debug.WriteLine("MK_Player_ElranexDRM_SetKeyF: {0}", new object[1]{res});

                if (res != 0)
                {
                    // failed

                    if (notifications != null)
                        notifications.onError(playbackImpl, "DRM: SetKeyFailed", res);

                    throw new DRMErrorException();
                }

                UTF8Encoding encoding = new UTF8Encoding();
                // Base64 encode device id
                string did = ElranexDrmBinding.getDid();

                byte[] bytes = encoding.GetBytes(did);

                // The device ID's UTF-8 bytes are Base64 encoded. For example, "abc" becomes
                // "YWJj".
                string did64 = Convert.ToBase64String(bytes);

                mediaOption = "{\"MK_Player_ElranexDRM_SetDeviceIDs\": {\"DID\": \"" + did64 + "\"}}";
                res = TordaBex.MediaElementExt.SetOptions(this.tordaBex.mediaElement, mediaOption);
                System.Diagnostics.Debug.WriteLine("MK_Player_ElranexDRM_SetDeviceIDs: {0}", new object[1] { res });
                if (res != 0)
                {
                    // failed
                    if (notifications != null)
                        notifications.onError(playbackImpl, "DRM: SetDeviceIDs Failed", res);

                    throw new DRMErrorException();
                }

                // Counts whole seconds since 1970-01-01 UTC, truncated to int. A positive
                // serverTime replaces the device clock.
                TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
                int secondsSinceEpoch = (int)t.TotalSeconds;
                if (serverTime > 0) 
                {
                    secondsSinceEpoch = this.serverTime;
                }

                string timeStr = "" + secondsSinceEpoch;
                // For example, license "L" with serverTime 1000 produces { "License": "L", "Now":
                // 1000 }.
                string licenseStr = "{ \"License\": \"" + this.license + "\", \"Now\": " + timeStr + "}";
                // Unlike SetOptions above, SetOption takes the option name and its JSON value as
                // separate arguments.
                res = TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_ElranexDRM_SetLicense", licenseStr);

                System.Diagnostics.Debug.WriteLine("MK_Player_ElranexDRM_SetLicense: {0}", new object[1] { res });

                if (res != 0)
                {
                    // failed
                    if (notifications != null) 
                        notifications.onError(playbackImpl, "DRM: SetLicense Failed", res);

                    throw new DRMErrorException();
                }
            }

            public void setPolicy(string[][] policy)
            {
                this.policy = policy;
            }

            public void setPolicy(string _json_policy)
            {
                this.json_policy = _json_policy;
            }

            public void setPolicy(org.luaj.vm.LValue luavals)
            {
               
            }

            public void setCallback(SysClosureCallback callback)
            {
                this.notifications = callback;
            }


            private static void _ReRunFileLogging(string log)
            {
                IsolatedStorageSettings isoStore = IsolatedStorageSettings.ApplicationSettings;

                if (!isoStore.Contains("media_logging"))
                {
                    isoStore["media_logging"] = new List<string>();
                }

                if (firstRun)
                {
                    List<string> loggingMediaList = (List<string>)isoStore["media_logging"];
                    foreach (object item in loggingMediaList)
                    {

                    }
                    loggingMediaList.Clear();
          
                    firstRun = false;
                }

                List<string> loggingMediaList2 = (List<string>)isoStore["media_logging"];
                loggingMediaList2.Add(log);
            }

            /**
             * Callback for debug messages from the native player.
             */
            private void LogFunc(Object aObj, uint aLev, String aMsg)
            {
            }


            /// <summary>
            /// When a host holds both elements, the RTSP element takes precedence. With no host, or
            /// a host with neither element, the call does nothing.
            /// </summary>
            public void start()
            {

                if (this.tordaBex != null && this.tordaBex.remoteMediaElement != null)
                {
                    rtspStart();
                }
                else if (this.tordaBex != null && this.tordaBex.mediaElement != null)
                {
                    otherStart();
                }
            }

            /// <summary>
            /// Resumes if paused. In any other state, it assigns url as the Source again and then
            /// plays, which restarts from the start.
            /// </summary>
            public void rtspStart()
            {
                if (this.tordaBex.remoteMediaElement.CurrentState == RemoteMediaElementState.Paused)
                {
                    tordaBex.remoteMediaElement.Play();
                }
                else
                {
                    tordaBex.remoteMediaElement.Source = this.url;
                    tordaBex.remoteMediaElement.Play();
                }
            }

            /// <summary>
            /// Reports the position in milliseconds, truncated to int, and prefers the
            /// MediaElement. For example, 90.5 seconds gives 90500. With no host or element it
            /// returns 0.
            /// </summary>
            public int MediaTime
            {
                get
                {
                    if (this.tordaBex != null)
                    {
                        if (this.tordaBex.mediaElement != null)
                        {
                            return (int)this.tordaBex.mediaElement.Position.TotalMilliseconds;
                        }
                        else if (this.tordaBex.remoteMediaElement != null)
                        {
                            return (int)tordaBex.remoteMediaElement.Position.TotalMilliseconds;
                        }
                    }
                    return 0;
                }

                set
                {
                    if (this.tordaBex != null)
                    {
                        // Seeking happens only when the active element reports CanSeek. Otherwise
                        // the assignment is ignored. The native seek takes the value as an
                        // unsigned millisecond count.
                        if (this.tordaBex.mediaElement != null && this.tordaBex.mediaElement.CanSeek)
                        {
                            TordaBex.MediaElementExt.Seek(this.tordaBex.mediaElement, (uint)value);
                        }
                        else if (this.tordaBex.remoteMediaElement != null && this.tordaBex.remoteMediaElement.CanSeek)
                        {

                            tordaBex.remoteMediaElement.Position = TimeSpan.FromMilliseconds(value);
                        }
                    }
                }
            }

            /// <summary>
            /// Uses a 0–100 scale over the element's 0.0–1.0 volume. The getter truncates, so 0.755
            /// reads as 75.
            /// </summary>
            public int Volume
            {
                get
                {
                    if (this.tordaBex != null && this.tordaBex.mediaElement != null)
                    {
                        return (int)(this.tordaBex.mediaElement.Volume * 100.0);
                    }
                    else if (this.tordaBex != null && this.tordaBex.remoteMediaElement != null)
                    {
                        return (int)(this.tordaBex.remoteMediaElement.Volume * 100.0);
                    }
                    return 0;
                }

                set
                {
                    // The stored volume is updated even with no element, so a later createPlayer
                    // applies it. For example, 75 is stored as 0.75.
                    volume = value / 100.0;
                    if (this.tordaBex != null && this.tordaBex.mediaElement != null)
                    {
                        this.tordaBex.mediaElement.Volume = volume;
                    }
                    else if (this.tordaBex != null && this.tordaBex.remoteMediaElement != null)
                    {

                        tordaBex.remoteMediaElement.Volume = volume;
                    }
                }
            }

            /// <summary>
            /// Returns the length in milliseconds, or -1 when it is unknown. If the MediaElement
            /// has a timespan but opened is false, it returns -1 without checking the remote
            /// element. The setter ignores assigned values.
            /// </summary>
            public int Duration
            {
                get
                {


                    if (this.tordaBex != null && this.tordaBex.mediaElement != null)
                    {
                        if (this.tordaBex.mediaElement.NaturalDuration.HasTimeSpan)
                        {
                            if (tordaBex.mediaElement.NaturalDuration == System.Windows.Duration.Automatic)
                            {
                                return -1;
                            }
                            else if (tordaBex.mediaElement.NaturalDuration == System.Windows.Duration.Forever)
                            {
                                return 0;
                            }
                            else
                            {
                                if (tordaBex.mediaElement.NaturalDuration.HasTimeSpan && opened)
                                {
                                    return (int)this.tordaBex.mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds;
                                }
                                return -1;
                            }
                        }
                    }
                    // Reached when there is no MediaElement or its duration has no timespan. The
                    // remote element reports its length whenever it has one.
                    if (this.tordaBex != null && this.tordaBex.remoteMediaElement != null)
                    {
                        if (this.tordaBex.remoteMediaElement.NaturalDuration.HasTimeSpan)
                        {

                            return (int)this.tordaBex.remoteMediaElement.NaturalDuration.TimeSpan.TotalMilliseconds;
                        }
                    }
                    return -1;
                }
                set
                {
                }
            }

            /// <summary>
            /// Deserialises the FragStart JSON and joins its fields with two-space separators. For
            /// the sample below, the result is "0  174792 Bps (19)  175708/175708  0".
            /// </summary>
            private string GetCurrentVariant(string json)
            {
                string result = null;
                
                TrackEventFunc_FragStart_aArg arg = (TrackEventFunc_FragStart_aArg)JsonConvert.DeserializeObject(json, typeof(TrackEventFunc_FragStart_aArg));


                result = arg.Number + "  " + arg.Var.Cur + "  " + arg.Rate.Rate + "/" + arg.Rate.Mean + "  " + arg.Rate.Bytes;
                
                // {"Number":"0","Var":{"Cur":"174792 Bps (19)"},"Rate":{"Rate":"175708", "Mean":"175708", "Bytes":"0"}}


                return result;
            }

            /// <summary>
            /// otherStart registers this as the native event handler. Most events are only written
            /// to the debug output. FragStart raises CurrentVariantEvent, and ItemStart updates url
            /// and reports it through onURLChanged.
            /// </summary>
            public void TrackEventFunc(Object aObj, MKCommon.MK_Event aEvt, Object aArg)
            {

                if (aEvt == MKCommon.MK_Event.MP_Event_ItemChange)
                {
                    Debug.WriteLine("MK_Event_Player_ItemChange: {0}", aArg);
                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_Close)
                {
                    Debug.WriteLine("MK_Event_Close: {0}", aArg);
                } 

                else if (aEvt == MKCommon.MK_Event.MK_Event_Connected)
                {
                    Debug.WriteLine("MK_Event_Connected: {0}", aArg);
    
                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_FragStart)
                {
                    // The event argument's string form is the JSON payload that GetCurrentVariant
                    // parses.
                    string str = GetCurrentVariant(aArg.ToString());

                    if (str != null)
                    {
                        if (CurrentVariantEvent != null)
                            CurrentVariantEvent(str);
                    }


                    Debug.WriteLine("MK_Event_FragStart: {0}", aArg);
                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_FragEnd)
                {
                    Debug.WriteLine("MK_Event_FragEnd: {0}", aArg);

                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_ItemStart)
                {

                    var str = aArg.ToString();
                    TrackEventFunc_ItemStart_aArg arg = (TrackEventFunc_ItemStart_aArg)JsonConvert.DeserializeObject(str, typeof(TrackEventFunc_ItemStart_aArg));
                  
                    // url is replaced with the URL of the item that just started, so later Tag
                    // comparisons and RTSP starts use it even while a playlist is set.
                    url = new Uri(arg.URL);
                    if (this.notifications != null)
                    {
                        this.notifications.onURLChanged(playbackImpl, url);
                    } 
                    Debug.WriteLine("MK_Event_ItemStart: {0}  parameters={1}", aArg, str);

                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_ItemEnd)
                {
                    Debug.WriteLine("MK_Event_ItemEnd: {0}", aArg);

                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_Shutdown)
                {
                    Debug.WriteLine("MK_Event_Shutdown: {0}", aArg);
                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_Started)
                {
                    Debug.WriteLine("MK_Event_Started: {0}", aArg);

                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_Opening)
                {
                    Debug.WriteLine("MK_Event_Opening: {0}", aArg);
                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_Closed)
                {
                    Debug.WriteLine("MK_Event_Closed: {0}", aArg);
                }

                else if (aEvt == MKCommon.MK_Event.MK_Event_Completed)
                {
                    Debug.WriteLine("MK_Event_Completed: {0}", aArg);
                }
            }




            /// <summary>
            /// Takes one of three paths: resume a paused source, run the full native setup for
            /// reset, FRAGMENTED or M2GO, or assign a plain Source for other types.
            /// </summary>
            public void otherStart()
            {
                // When called off the UI thread, start is posted to the dispatcher, which then
                // runs this check again on the UI thread.
                if (this.tordaBex.mediaElement.CheckAccess())
                {
                    if (this.tordaBex.mediaElement != null)
                    {
                        // Resumes only when no reset is pending, the element is Paused, and its
                        // Tag matches the current source. That means url for a single source, or
                        // the same playlist array (array Equals compares references).
                        if (!reset &&
                            this.tordaBex.mediaElement.CurrentState == System.Windows.Media.MediaElementState.Paused
                                    && this.tordaBex.mediaElement.Tag != null
                            && ((playlist == null && this.tordaBex.mediaElement.Tag.Equals(this.url))
                            || ((playlist != null && this.tordaBex.mediaElement.Tag.Equals(playlist)))))
                        {

                            this.tordaBex.mediaElement.Play();
                        }
                        else if (reset || formatType == FormatType.FRAGMENTED || formatType == FormatType.M2GO)
                        {

                            // reset is cleared before the native setup, so a failure below does
                            // not force another re-initialisation.
                            reset = false;

                            TordaBex.MediaElementExt.InitSource(this.tordaBex.mediaElement);

                            // The event handler is attached after InitSource and before any option
                            // or open call, so events from the open are delivered.
                            TordaBex.MediaElementExt.SetEventFuncJ(this.tordaBex.mediaElement, TrackEventFunc);

                            // Native tuning options are sent by name as JSON strings, and all of
                            // them must come before the open call further down.
                            TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_Media_SetBufferLimits", "{\"Min\": 3000, \"Low\": 30000, \"Max\": 45000}");

                            TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_HTTP_SetUsePipelining", "{\"Enable\": true ,\"Value\": 10 }");
                            TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_Net_SetTimeout", "{\"Timeout\": 10000}");
                            TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_HTTP_SetBALimits", "{\"Lower\": 110 ,\"Upper\": 120}");
                            TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_Video_SetUseDecStat", "{\"Enable\": false }");

                            TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_Media_SetBufferLimits", "{\"Min\": 3000 ,\"Ths\": 12000}");


                            // Format switching is allowed only when the device reports support for
                            // multi-resolution video.
                            if (MediaCapabilities.IsMultiResolutionVideoSupported)
                            {
                                TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_Video_SetAllowFmtSwitch", "{\"Enable\": true}");
                            }
                            else
                            {
                                TordaBex.MediaElementExt.SetOption(this.tordaBex.mediaElement, "MK_Player_Video_SetAllowFmtSwitch", "{\"Enable\": false}");
                            }

                            // Policies and the active network interface are applied after the
                            // tuning options and before the license and open.
                            winphone_csi_lib.com.prirovel.client.sys.media.MediaPolicyManager.Do_SetPolicies();
                            setActiveInterface();

                            try
                            {

                                // Re-applies the license once after a switch to the RTSP element,
                                // then clears the flag.
                                if (this.resetLicense)
                                {
                                    actualSetLicense();
                                    this.resetLicense = false;
                                }
                                if (this.playlist != null)
                                {
                                    string js;
                                    js = this.playlistToString(this.playlist);
                                    // The playlist is opened with the append flag set to false.
                                    // Tag records the array opened, so the next start can resume
                                    // the same list.
                                    TordaBex.MediaElementExt.OpenPlaylist(this.tordaBex.mediaElement, js, false);
                                    this.tordaBex.mediaElement.Tag = this.playlist;
                                }
                                else
                                {
                                    TordaBex.MediaElementExt.Open(this.tordaBex.mediaElement, url.AbsoluteUri);
                                    // Tag records the Uri opened, so a later start with the same
                                    // url and a Paused state resumes instead of reopening.
                                    this.tordaBex.mediaElement.Tag = url;
                                }

                            }
                            catch (DRMErrorException)
                            {
                            }
                        }
                        else if (this.tordaBex.mediaElement.Tag == null || !this.tordaBex.mediaElement.Tag.Equals(this.url))
                        {

                            // NONFRAGMENTED sources are assigned directly. When Tag already equals
                            // url and the element is not paused, start does nothing on this path.
                            this.tordaBex.mediaElement.Source = this.url;
                            this.tordaBex.mediaElement.Tag = this.url;
                        }


                    }
                }
                else
                {
                    // Re-posts the whole start call, so the RTSP or MediaElement choice is made
                    // again on the UI thread.
                    Deployment.Current.Dispatcher.BeginInvoke(delegate() { start(); });
                }

            }


            /// <summary>
            /// Acts only for FRAGMENTED and M2GO. For Wi-Fi it sends {"MK_Player_Net_SetActiveIFs":
            /// {"WIFI": {"Name": "WIFI"}}}. For connections other than Wi-Fi or Ethernet, the name
            /// from SimpleDevice.getNetLevelName is used as both key and Name.
            /// </summary>
            internal void setActiveInterface()
            {
                if (formatType == FormatType.FRAGMENTED || formatType == FormatType.M2GO)
                {

                    string name = "";
                    if (MediaImpl.currentNetworkType == NetworkInterfaceType.Wireless80211)
                    {
                        name = "\"WIFI\": {\"Name\": \"WIFI\"}";
                    }
                    else if (MediaImpl.currentNetworkType == NetworkInterfaceType.Ethernet)
                    {
                        name = "\"ETHERNET\": {\"Name\": \"ETHERNET\"}";
                    }
                    else
                    {
                        string level = com.prirovel.client.sys.device.SimpleDevice.getNetLevelName();
                        name = "\"" + level + "\": {\"Name\": \"" + level + "\"}";
                    }
                    string option = "{\"MK_Player_Net_SetActiveIFs\": {" + name + "}}";

                    // The option is sent only if a MediaElement exists. Otherwise the update is
                    // dropped, and otherStart applies it on the next native open.
                    if (this.tordaBex != null && this.tordaBex.mediaElement != null)
                    {

                        TordaBex.MediaElementExt.SetOptions(this.tordaBex.mediaElement, option);
                    }

                }
            }

            /// <summary>
            /// Uses the same dispatch as start: the RTSP element first, then the MediaElement, and
            /// nothing without a host.
            /// </summary>
            public void stop()
            {
                
                if (this.tordaBex != null && this.tordaBex.remoteMediaElement != null)
                {
                    rtspStop();
                }
                else if (this.tordaBex != null && this.tordaBex.mediaElement != null)
                {
                    otherStop();
                }
            }

            /// <summary>
            /// Uses the same dispatch as start and stop.
            /// </summary>
            public void pause()
            {
                
                if (this.tordaBex != null && this.tordaBex.remoteMediaElement != null)
                {
                    rtspPause();
                }
                else if (this.tordaBex != null && this.tordaBex.mediaElement != null)
                {
                    otherPause();
                }
            }

            /// <summary>
            /// Stops the remote element and then reports onStopped, but only when closed is false
            /// and a callback exists.
            /// </summary>
            public void rtspStop()
            {
                tordaBex.remoteMediaElement.Stop();
                if (!this.closed && this.notifications != null)
                    this.notifications.onStopped(playbackImpl);
            }

            public void rtspPause()
            {

                tordaBex.remoteMediaElement.Pause();
                if (!this.closed && this.notifications != null)
                    this.notifications.onPaused(playbackImpl);
            }

            /// <summary>
            /// Stops through the native extension rather than MediaElement.Stop. Off the UI thread,
            /// stop is re-posted to the dispatcher.
            /// </summary>
            public void otherStop()
            {
                if (this.tordaBex.mediaElement.CheckAccess())
                {
                    if (this.tordaBex.mediaElement != null)
                    {
                        TordaBex.MediaElementExt.StopMedia(this.tordaBex.mediaElement);
                        if (!this.closed && this.notifications != null)
                            this.notifications.onStopped(playbackImpl);

                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(delegate() { stop(); });
                }
            }

            /// <summary>
            /// When the element cannot pause, it stops instead and reports onStopped rather than
            /// onPaused.
            /// </summary>
            public void otherPause()
            {
                if (this.tordaBex.mediaElement.CheckAccess())
                {
                    if (this.tordaBex.mediaElement != null)
                    {
                        if (this.tordaBex.mediaElement.CanPause)
                        {
                            this.tordaBex.mediaElement.Pause();
                            if (!this.closed && this.notifications != null)
                                this.notifications.onPaused(playbackImpl);
                        }
                        else
                        {
                            this.tordaBex.mediaElement.Stop();
                            if (!this.closed && this.notifications != null)
                                this.notifications.onStopped(playbackImpl);
                        }
                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(delegate() { pause(); });
                }
            }

            /// <summary>
            /// Chooses the RTSP path whenever a remote element exists. Both paths stop playback and
            /// report onStopped, not a separate close event.
            /// </summary>
            public void close()
            {
                if (this.tordaBex.remoteMediaElement != null)
                {
                    rtspClose();
                }
                else
                {
                    otherClose();
                }
            }

            /// <summary>
            /// Behaves the same as rtspStop.
            /// </summary>
            public void rtspClose()
            {
                tordaBex.remoteMediaElement.Stop();
                if (!this.closed && this.notifications != null)
                    this.notifications.onStopped(playbackImpl);
            }

            /// <summary>
            /// Unlike otherStop, this calls MediaElement.Stop directly instead of the native
            /// StopMedia.
            /// </summary>
            public void otherClose()
            {
                if (this.tordaBex.mediaElement.CheckAccess())
                {
                    if (this.tordaBex.mediaElement != null)
                    {
						this.tordaBex.mediaElement.Stop();
                        if (!this.closed && this.notifications != null)
                            this.notifications.onStopped(playbackImpl);
                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(delegate() { close(); });
                }
            }

            private FormatType GetFormatType(string url)
            {
                if (!url.StartsWith("rtsp://")
                    && !url.StartsWith("http://")
                    && !url.StartsWith("file://"))
                {
                    return FormatType.UNKNOWN;
                }

                FormatType result;

                if (url.StartsWith("rtsp"))
                {
                    result = FormatType.RTSP;
                }
                else if (url.IndexOf("fmp4") >= 0)
                {
                    result = FormatType.FRAGMENTED;
                }
                else if (url.IndexOf("mpm") >= 0 || url.StartsWith("file://"))
                {
                    result = FormatType.M2GO;
                }
                else
                {
                    result = FormatType.NONFRAGMENTED;
                }

                return result;
            }
            
        }

    }
    
        /// <summary>
        /// The JSON payload of the native ItemStart event. otherStart's handler reads URL from it.
        /// </summary>
        public class TrackEventFunc_ItemStart_aArg
        {
            public string Name { get; set; }
            public string URL { get; set; }

            /// <summary>
            /// Maps the hyphenated JSON key, which is not a valid C# identifier, onto NumFrags.
            /// </summary>
            [JsonProperty(PropertyName = "Num-Frags")]
            public int NumFrags { get; set; }
        }
        /// <summary>
        /// The JSON payload of the native FragStart event. All values are strings, matching the
        /// quoted numbers in the sample payload.
        /// </summary>
        public class TrackEventFunc_FragStart_aArg
        {
            public _Var Var { get; set; }
            public _Rate Rate { get; set; }
            public string Number { get; set; }

            /// <summary>
            /// Holds the current variant description under the key "Cur".
            /// </summary>
            public class _Var
            {
                public string Cur { get; set; }
            }

            /// <summary>
            /// Holds the rate, mean and byte count that GetCurrentVariant formats as "Rate/Mean
            /// Bytes".
            /// </summary>
            public class _Rate
            {
                public string Rate { get; set; }
                public string Mean { get; set; }
                public string Bytes { get; set; }
            }
        }
}
