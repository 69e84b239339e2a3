/*
 * Keeps outgoing request URLs in a FIFO queue capped at 500 and sends them one at a time through a
 * single HttpClient. The head is always the message being sent. It is removed after a success or
 * after a send that could not start, and kept for a retry after a failure. Start loads saved
 * messages and attaches the client's three events; Stop saves what remains and detaches them. When
 * the network is missing or a send fails, a one-shot 10-second timer calls ProcessQueue again.
 * EnQueue, ProcessQueue and the handlers share _syncRoot because they run on the caller's, the
 * timer's and the response's threads.
 */
using System;

using System.Collections.Generic;

using System.Threading;

namespace EvmeVia
{
    class MessageQueue : IDisposable
    {
        /// <summary>
        /// EnQueue checks this cap, and messages loaded from storage count toward it. With 500
        /// waiting, the 501st is logged and dropped.
        /// </summary>
        const int _maxQueueSize = 500;
        Timer _retryTimer;
        Queue<string> _msgQueue;
        /// <summary>
        /// Set when ProcessQueue finds messages, and cleared only when a success empties the queue
        /// or Stop runs. Failures and network retries leave it true, so EnQueue does not start a
        /// second send.
        /// </summary>
        bool _isRunning;
        HttpClient _httpClient;
        readonly object _syncRoot = new object();

        public MessageQueue()
        {
            _retryTimer = new Timer(OnTimer);
            _msgQueue = new Queue<string>();
            _httpClient = new HttpClient();
            _isRunning = false;
        }

        public void Start()
        {
            _msgQueue = Utils.GetMessagesFromStorageFile();

            _httpClient.HttpRequestSuccess += OnHttpRequestSuccess;

            _httpClient.HttpRequestFailed += OnHttpRequestFailed;

            _httpClient.AbortHttpRequest += OnAbortHttpRequest;

            ProcessQueue();
        }

        public void Stop()
        {
            StopTimer();

            if (_msgQueue != null && _msgQueue.Count > 0)
            {
                // The head is kept when saving, so the message in flight or waiting for a retry is
                // written to storage too.
                Utils.SaveMessagesToStorageFile(_msgQueue);
            }

            if (_isRunning)
            {
                // Clearing the flag lets a later EnQueue start processing again.
                _isRunning = !_isRunning;
            }

            // Every handler is detached, so calling Start again attaches each one only once.
            _httpClient.HttpRequestSuccess -= OnHttpRequestSuccess;

            _httpClient.HttpRequestFailed -= OnHttpRequestFailed;

            _httpClient.AbortHttpRequest -= OnAbortHttpRequest;
        }

        public void EnQueue(string message)
        {
            lock (_syncRoot)
            {
                if (_msgQueue != null && _msgQueue.Count < _maxQueueSize)
                {
                    _msgQueue.Enqueue(message);

                    // If a send or retry is pending, the new message just waits. The success
                    // handler reaches it after the messages ahead of it are removed.
                    if (!_isRunning)
                    {
                        ProcessQueue();
                    }
                }
                else
                {
                    RenvarioLog.Console("Unable to send message - queue size is full");
                }
            }
        }

        void SetupTimer(int time)
        {
            _retryTimer.Change(time, -1);
        }

        void StopTimer()
        {
            _retryTimer.Change(-1, -1);
        }

        void OnTimer(object state)
        {
            ProcessQueue();
        }

        /// <summary>
        /// Sends the head without removing it, so a failure can retry the same message. C# lock is
        /// reentrant, so calls from EnQueue or from handlers that already hold _syncRoot do not
        /// block.
        /// </summary>
        void ProcessQueue()
        {
            lock (_syncRoot)
            {
                if (_httpClient != null && _msgQueue != null && _msgQueue.Count > 0)
                {
                    _isRunning = true;

                    // Without a network the flag stays true, so EnQueue only adds messages, and
                    // the timer tries again after 10000 ms.
                    if (!Utils.IsNetworkAvailable())
                    {
                        RenvarioLog.Console("No network connection, retry in 10 seconds....");

                        SetupTimer(10000);

                        return;
                    }

                    _httpClient.SendHttpRequest(_msgQueue.Peek());
                }
            }
        }

        void OnHttpRequestSuccess(object sender, EventArgs e)
        {
            lock (_syncRoot)
            {
                if (_msgQueue != null && _msgQueue.Count > 0)
                {
                    // The head is removed only now that the server answered 200, and the next head
                    // is sent at once.
                    string message = _msgQueue.Dequeue();

                    RenvarioLog.Console("Send message success:" + message);

                    if (_msgQueue.Count > 0)
                    {
                        ProcessQueue();
                    }
                    else
                    {
                        _isRunning = false;
                    }
                }
            }
        }

        void OnHttpRequestFailed(object sender, EventArgs e)
        {
            lock (_syncRoot)
            {
                if (_msgQueue != null && _msgQueue.Count > 0)
                {
                    string message = _msgQueue.Peek();

                    RenvarioLog.Console("Send message failed:" + message + ", retry in 10 sec");

                    // The head stays in place, so the retry resends the same message however many
                    // times it fails.
                    SetupTimer(10000);
                }
            }
        }

        void OnAbortHttpRequest(object sender, EventArgs e)
        {
            lock (_syncRoot)
            {
                if (_msgQueue != null && _msgQueue.Count > 0)
                {
                    // A send that could not even be created or started drops the head instead of
                    // retrying it, then moves on to the next message.
                    string message = _msgQueue.Dequeue();

                    RenvarioLog.Console("Send message failed:" + message);

                    ProcessQueue();
                }
            }
        }

        /// <summary>
        /// Does not call Stop, so unsent messages are saved only if Stop ran first.
        /// </summary>
        public void Dispose()
        {
            if (_retryTimer != null)
            {
                _retryTimer.Dispose();
            }

            if (_httpClient != null)
            {
                _httpClient.Dispose();
            }
        }
    }
}
