/*
 * Turns app events into request URLs and queues them on a MessageQueue for delivery. Each URL is a
 * prefix holding the API key, then the message type, the sender id, a seconds timestamp and any
 * key=value parameters. Start prepares storage and the sender id on first run and queues an
 * install message. It then starts the queue and a heartbeat that queues a pgr message at once and
 * every 30 seconds after that; Stop halts the heartbeat and saves the queue.
 * SendDeviceInformation, CustomEvent and RevenueTracking each fill a parameter dictionary and pass
 * it to SendMessage, which picks the test or live prefix from enableTest.
 */
using System;

using System.Collections.Generic;

using Microsoft.Phone.Info;

using System.Threading;

namespace EvmeVia
{
    class Session : IDisposable
    {
        string _apiKey;
        string _senderId;
        /// <summary>
        /// Decides, for every message SendMessage builds, whether the test prefix is used.
        /// </summary>
        bool _enableTest;
        /// <summary>
        /// Makes a second Start before Stop, or a Stop while stopped, return at once.
        /// </summary>
        bool _isStarted;
        string _urlPrefix;
        string _testUrlPrefix;
        Timer _heartBeatTimer;
        MessageQueue _messageQueue;

        public Session(string apiKey, bool enableTest, string senderId)
        {
            _apiKey = apiKey;
            _senderId = senderId;
            _enableTest = enableTest;
            _isStarted = false;
            BuildUrlPrefix();
            BuildTestUrlPrefix();
            _heartBeatTimer = new Timer(HeartBeatTimer_Tick);
            _messageQueue = new MessageQueue();
        }

        public void Start()
        {
            if (_isStarted)
            {
                return;
            }

            if (Utils.IsFirstRun())
            {
                Utils.CreateStorageFileFolder();

                //if sender id is not defined by user, get it from isolated storage or create one
                if (_senderId == null || _senderId == String.Empty)
                {
                    _senderId = Utils.GetSenderId();
                }

                ApplicationInstalled();
            }
            
            // Covers later runs, where the first-run block is skipped but the constructor got no
            // sender id.
            if (_senderId == null || _senderId == String.Empty)
            {
                _senderId = Utils.GetSenderId();
            }

            // _isStarted is set only if the queue exists, so without a queue Start does nothing
            // further.
            if (_messageQueue != null)
            {
                _messageQueue.Start();

                StartHeartBeatTimer();

                _isStarted = true;
            }
        }

        public void Stop()
        {
            if (!_isStarted)
            {
                return;
            }

            StopHeartBeatTimer();

            _isStarted = false;

            if (_messageQueue != null)
            {
                _messageQueue.Stop();
            }
        }

        public void ApplicationInstalled()
        {
            SendMessage("apa");
        }

        public void SendDeviceInformation(string appVersion, string platform)
        {
            Dictionary<string, string> m_params = new Dictionary<string, string>();

            m_params.Add("v_maj", appVersion);
            m_params.Add("d", platform);
            m_params.Add("os", Environment.OSVersion.Version.ToString());
            m_params.Add("m", DeviceStatus.DeviceManufacturer);

            SendMessage("cpu", m_params);
        }

        /// <summary>
        /// Null or empty strings are left out, but level is always sent. For example,
        /// ("Map_Clicked", "Maps", null, "", 2) gives n=Map_Clicked, st1=Maps and l=2.
        /// </summary>
        public void CustomEvent(string eventName, string st1, string st2, string st3, int level)
        {
            Dictionary<string, string> m_params = new Dictionary<string, string>();

            if (eventName != null && eventName != String.Empty)
            {
                m_params.Add("n", eventName);
            }

            if (st1 != null && st1 != String.Empty)
            {
                m_params.Add("st1", st1);
            }

            if (st2 != null && st2 != String.Empty)
            {
                m_params.Add("st2", st2);
            }

            if (st3 != null && st3 != String.Empty)
            {
                m_params.Add("st3", st3);
            }

            m_params.Add("l", level.ToString());

            SendMessage("evt", m_params);
        }

        public void RevenueTracking(string value, string transactionType)
        {
            Dictionary<string, string> m_params = new Dictionary<string, string>();

            // Added even when null or empty; BuildMessageUrl turns null into an empty value,
            // giving v=.
            m_params.Add("v", value);

            if (transactionType != null && transactionType != String.Empty)
            {
                m_params.Add("tu", transactionType);
            }

            SendMessage("mtu", m_params);
        }

        /// <summary>
        /// The prefix ends with the API key and a slash, so BuildMessageUrl appends the type
        /// directly.
        /// </summary>
        void BuildUrlPrefix()
        {
            _urlPrefix = "http://api.geo.renvario.net/api/v1/";
            _urlPrefix += _apiKey;
            _urlPrefix += "/";
        }

        void BuildTestUrlPrefix()
        {
            _testUrlPrefix = "http://test-server.renvario.com/api/v1/";
            _testUrlPrefix += _apiKey;
            _testUrlPrefix += "/";
        }

        /// <summary>
        /// With type evt, sender abc, timestamp 1400000000 and n set to My Event, the result is the
        /// prefix plus evt/?s=abc&amp;ts=1400000000&amp;n=My%20Event. Extra parameters follow the
        /// dictionary's enumeration order.
        /// </summary>
        string BuildMessageUrl(string type, Dictionary<string, string> eventParams, bool isTestServer = false)
        {
            string url = isTestServer ? _testUrlPrefix : _urlPrefix;

            // Parameter values are URL encoded, so a value containing "&" or "=" keeps the
            // query string intact.
            url += type + "/?s=" + _senderId + "&ts=" + Timestamp();

            if (eventParams !=null)
            {
                foreach (KeyValuePair<string, string> kvp in eventParams)
                {
                    url += "&";
                    url += kvp.Key;
                    url += "=";
                    url += Uri.EscapeDataString(kvp.Value ?? String.Empty);
                }
            }

            return url;
        }

        /// <summary>
        /// Whole seconds since the Unix epoch. Dividing ticks by TicksPerSecond truncates, so 1.9 s
        /// gives 1.
        /// </summary>
        string Timestamp()
        {
            Int64 retval = 0;
            var st = new DateTime(1970, 1, 1);
            // Converting Now to UTC keeps the count independent of the device's time zone.
            TimeSpan t = (DateTime.Now.ToUniversalTime() - st);
            retval = t.Ticks / TimeSpan.TicksPerSecond;
            return retval.ToString();
        }

        void StartHeartBeatTimer()
        {
            if (_heartBeatTimer != null)
            {
                // A due time of 0 queues a pgr message right away, then one every 30000 ms.
                _heartBeatTimer.Change(0, 30000);
            }
        }

        void StopHeartBeatTimer()
        {
            if (_heartBeatTimer != null)
            {
                // -1 for both values disarms the heartbeat but keeps the timer for a later Start.
                _heartBeatTimer.Change(-1, -1);
            }
        }

        void HeartBeatTimer_Tick(object state)
        {
            PageRequest();
        }

        void PageRequest()
        {
            SendMessage("pgr");
        }

        /// <summary>
        /// The URL is built at call time, so ts records when the message was queued, not when it is
        /// sent.
        /// </summary>
        void SendMessage(string type, Dictionary<string, string> eventParams = null)
        {
            string message = BuildMessageUrl(type, eventParams, _enableTest);

            if (_messageQueue != null)
            {
                _messageQueue.EnQueue(message);
            }
        }

        public string GetSenderId()
        {
            return _senderId;
        }

        /// <summary>
        /// Neither this nor MessageQueue.Dispose saves anything, so call Stop first to keep unsent
        /// messages.
        /// </summary>
        public void Dispose()
        {
            if (_heartBeatTimer != null)
            {
                _heartBeatTimer.Dispose();
            }

            if (_messageQueue != null)
            {
                _messageQueue.Dispose();
            }
        }
    }
}
