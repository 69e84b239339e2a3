/*
 * Runs a queue of HTTP requests over a single Connection, writing them in order and feeding
 * incoming data to the oldest written request. Requests holds queued requests front to back, and
 * SendIndex counts how many at the front have been fully written and await a response. The public
 * methods and the Connection callbacks (_OnStateChange, _OnOutput, _OnInput) all take the same
 * Lock, which is also passed to the Connection constructor. In Pipelined mode, later requests to
 * the same host and proxy are written before earlier responses arrive. In Basic mode, the
 * connection is terminated after each completed response.
 */
using ElvaZo;
using System;
using System.Collections.Generic;

namespace MKNet.HTTP
{
	/// <summary>
	/// A specialized client for communicating via the Hypertext Transfer Protocol.
	/// </summary>
	public class Client 
	{
        public const int Infinite = -1;

        private object Lock;
        private List<Request> Requests;
        /// <summary>
        /// Number of requests at the front of Requests whose output is complete, so
        /// Requests[SendIndex] is the next one to write; for example, with three queued and two
        /// written it is 2.
        /// </summary>
        private int SendIndex;
        private Connection Connection;

        public ClientMode Mode { get; set; }
        /// <summary>
        /// Copied from Mode only here and when _TryInitiateFirst opens a new connection, so a
        /// change to Mode takes effect on the next connect.
        /// </summary>
        public ClientMode CurrentMode { get; internal set; }
        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }

        /// <summary>
        /// A set of default headers which will be applied to all outgoing requests.
        /// </summary>
        public Dictionary<string, string> Headers { get; protected set; }
        public int Timeout
        {
            get
            {
                return Connection.Timeout;
            }
            set
            {
                Connection.Timeout = value;
            }
        }

        public Client ()
        {
            Mode = ClientMode.Pipelined;
            CurrentMode = Mode;

            ProxyHost = null;
            ProxyPort = 0;

            // Header names compare without regard to case, so "Content-Type" and "content-type"
            // are the same key.
            Headers = new Dictionary<string, string>(
                StringComparer.OrdinalIgnoreCase);

            Lock = new object();
            Requests = new List<Request>();
            SendIndex = 0;

            Connection = new Connection(
                _OnStateChange, _OnOutput, _OnInput, Lock);
        }

        ~Client ()
        {
            // Pending requests are finalized with MK_E_CNCL when the client is collected.
            Reset();
        }

        /// <summary>
        /// Queues a request object associated with this client,
        /// returning immediately and processing the request in the background.
        /// </summary>
        public void QueueRequest (Request aReq)
        {
            // A null request, or one whose _TryActivate returns false, is dropped without being
            // queued.
            if(null != aReq && aReq._TryActivate(this))
                lock(Lock)
                {
                    Requests.Add(aReq);

                    // Starts work only if an unwritten request is at SendIndex and may go now;
                    // otherwise it waits in the queue for a later callback.
                    _TryInitiateNext();
                }
        }

        /// <summary>
        /// Aborts all pending requests, resetting the client.
        /// </summary>
        public void Reset ()
        {
            lock(Lock)
            {
                // The connection is terminated with the cancel result, which _OnStateChange
                // ignores, so this does not trigger _Restart.
                Connection.Terminate(MKResult.MK_E_CNCL);

                while(0 < Requests.Count)
                {
                    Request req = Requests[0];

                    Requests.RemoveAt(0);

                    // Each request is removed from the list before its _Finalize runs, in queue
                    // order.
                    req._Finalize(this, MKResult.MK_E_CNCL);
                }

                SendIndex = 0;
            }
        }

        private void _TryInitiateFirst ()
        {
            var req = Requests[0];

            if(RequestState.Pending == req.State)
            {
                // The open connection is reused when host, port and proxy match; otherwise a new
                // connection is opened.
                if(Connection.IsCurrentHost(
                    req.Host, req.Port,
                    ProxyHost, ProxyPort))
                {
                    Connection.InitiateSend();
                }
                else
                {
                    CurrentMode = Mode;

                    Connection.InitiateConnect(
                        req.Host, req.Port,
                        ProxyHost, ProxyPort);
                }
            }
        }

        private bool _CanPipeline (Request aReq)
        {
            // A later request may go ahead of earlier responses only in pipelined mode, only while
            // still pending, and only to the same endpoint.
            if(ClientMode.Pipelined == CurrentMode &&
                (RequestState.Pending == aReq.State &&
                Connection.IsCurrentHost(
                    aReq.Host, aReq.Port,
                    ProxyHost, ProxyPort)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void _TryInitiatePipelined ()
        {
            var req = Requests[SendIndex];

            if(_CanPipeline(req))
            {
                Connection.InitiateSend();
            }
        }

        private void _TryInitiateNext ()
        {
            if(SendIndex < Requests.Count)
            {
                if(0 != SendIndex)
                {
                    _TryInitiatePipelined();
                }
                else
                {
                    _TryInitiateFirst();
                }
            }
        }

        private void _Restart (
            int aRes)
        {
            if(0 != Requests.Count)
            {
                int idx = 0;

                // The do-while runs at least once, so Requests[0] is offered to _TryFinalize even
                // when SendIndex is 0. Example: with SendIndex 2, if req0 finalizes it is removed
                // (SendIndex 1); if the next one restarts, idx becomes 1 and the loop ends.
                do
                {
                    var req = Requests[idx];

                    if(!req._TryFinalize(this, aRes))
                    {
                        req._Restart(this, aRes);

                        ++idx;
                    }
                    else
                    {
                        Requests.RemoveAt(idx);

                        --SendIndex;

                        req._Finalize(this, aRes);
                    }
                }
                while(idx < SendIndex);
            }

            // Every request left in the queue is written again from the head.
            SendIndex = 0;

            if(0 != Requests.Count)
                _TryInitiateNext();
        }

        private void _OnStateChange (
            Connection aConn)
        {
            // Only an idle connection with a result other than cancel restarts the queue.
            if(ConnectionState.Idle == aConn.State &&
                MKResult.MK_E_CNCL != aConn.Result)
            {
                lock(Lock)
                {
                    _Restart(aConn.Result);
                }
            }
        }

        private void _OnOutput (
            Connection aConn,
            RBuf aOBuf)
        {
            lock(Lock)
            {
                // Writes eligible requests one after another into the same output buffer. The
                // final break stops at the first request that is unfinished or may not go yet.
                while(SendIndex < Requests.Count)
                {
                    var req = Requests[SendIndex];

                    switch(req.State)
                    {
                        case(RequestState.Sending):
                        {
                            if(Action.Stop == req._OnOutput(this, aOBuf))
                            {
                                ++SendIndex;
                                // After each request's output completes, SendIndex advances and
                                // the connection is told a response is expected.
                                aConn.ExpectReceive();
                                continue;
                            }
                        }
                        break;

                        case(RequestState.Pending):
                        {
                            if(0 == SendIndex ||
                                _CanPipeline(req))
                            {
                                // A pending request that may go falls into the Sending branch, so
                                // its first output is written in this same pass.
                                goto case(RequestState.Sending);
                            }
                        }
                        break;
                    }

                    break;
                }
            }
        }

        private void _OnInput (
            Connection aConn,
            RBuf aIBuf)
        {
            lock(Lock)
            {
                if(0 == Requests.Count)
                {
                    Connection.Terminate(MKResult.MK_E_CNCL);
                    return;
                }

                if(0 == SendIndex)
                {
                    // Input arriving before any request has been written ends the connection with
                    // this result.
                    Connection.Terminate(-2113929216);
                    return;
                }

                // A single input buffer may hold several responses, so the loop keeps feeding
                // Requests[0] while written requests remain.
                do
                {
                    var req = Requests[0];
                    Action act;

                    if(Action.Continue == (act = req._OnInput(this, aIBuf)))
                    {
                        Connection.ExpectReceive();
                        break;
                    }
                    else if(Action.Cancel == act)
                    {
                        break;
                    }
                    else
                    {
                        // The slot is cleared before _Finalize runs, and the entry is then
                        // removed.
                        Requests[0] = null;

                        req._Finalize(this, MKResult.MK_S_OK);

                        Requests.RemoveAt(0);

                        --SendIndex;

                        // Basic mode allows one response per connection.
                        if(ClientMode.Basic == CurrentMode)
                        {
                            Connection.Terminate(MKResult.MK_E_END);
                            break;
                        }
                        else if(0 == aIBuf.Readable())
                        {
                            _TryInitiateNext();
                            break;
                        }
                    }
                }
                while(0 < SendIndex);
            }
        }
    }
}
