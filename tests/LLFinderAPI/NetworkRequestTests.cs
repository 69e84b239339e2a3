using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LLFinderAPI;
using Xunit;

namespace Tests.LLFinderAPI
{
    public class NetworkRequestTests
    {
        [DataContract]
        public class Member
        {
            [DataMember(Name = "name")]
            public string Name { get; set; }
        }

        /// <summary>The test's own service on 127.0.0.1: answers each request with the next (status, body) and keeps what was posted.</summary>
        private sealed class Service : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public readonly Queue<Tuple<int, string>> Answers = new Queue<Tuple<int, string>>();
            public readonly List<string> Requests = new List<string>();
            public readonly string Url;

            public Service()
            {
                int port;
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/api";
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Task.Run(Serve);
                NetworkManager.Instance.ClearInstance();
                NetworkManager.Instance.ApiUrl = Url;
            }

            private async Task Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        lock (Requests) Requests.Add(context.Request.Url.PathAndQuery + " " + reader.ReadToEnd());
                    Tuple<int, string> answer;
                    lock (Answers) answer = Answers.Dequeue();
                    byte[] body = Encoding.UTF8.GetBytes(answer.Item2);
                    context.Response.StatusCode = answer.Item1;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Stop();
                NetworkManager.Instance.ClearInstance();
            }
        }

        [Fact]
        public void PostedRequestGetsTheServiceAnswerAsTheRequestedType()
        {
            using (Service service = new Service())
            {
                service.Answers.Enqueue(Tuple.Create(200, "{\"name\":\"Anna\"}"));
                NetworkRequest request = new NetworkRequest("family", "getMember", "{\"id\":5}", typeof(Member));
                object answer = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                request.networkReqSuccessWithObjectCallback = (r, o) => answer = o;
                request.networkReqFailedCallback = (r, e) => answer = e;
                request.networkReqCompleteCallback = r => done.Set();
                NetworkManager.Instance.AddNetworkRequest(request);

                Assert.True(done.Wait(10000));
                Assert.Equal("Anna", Assert.IsType<Member>(answer).Name);
                Assert.Equal("/api?method=getMember&service=family&v=1 {\"id\":5}", service.Requests[0]);
            }
        }

        [Fact]
        public void AnInvalidTokenAnswerAsksForReLogin_AndThePendingRequestRunsAgainAfterIt()
        {
            using (Service service = new Service())
            {
                NetworkManager.Instance.ReLoginExceptList.Add("AuthorizationException$InvalidToken");
                ManualResetEventSlim relogin = new ManualResetEventSlim(), done = new ManualResetEventSlim();
                NetworkManager.Instance.inActivityTimeoutDelegate = () => relogin.Set();
                service.Answers.Enqueue(Tuple.Create(401, "{\"class\" : \"com.finder.api.exception.AuthorizationException$InvalidToken\", \"message\" : \"expired\"}"));
                service.Answers.Enqueue(Tuple.Create(200, "ok"));
                NetworkRequest request = new NetworkRequest("family", "locate", "{\"sessionId\":[1,2],\"id\":5}", null);
                string result = null;
                request.networkReqSuccessWithStringCallback = (r, s) => result = s;
                request.networkReqFailedCallback = (r, e) => result = e.Message;
                request.networkReqCompleteCallback = r => done.Set();
                NetworkManager.Instance.AddNetworkRequest(request);

                Assert.True(relogin.Wait(10000));
                // The answer's thread asks for the login and then checks ReloginRequest; a user's
                // login comes long after that check, so the test lets the thread get past it.
                Thread.Sleep(500);
                Assert.False(done.IsSet);
                NetworkManager.Instance.ChangeAllRequest(new byte[] { 7, 30 });
                NetworkManager.Instance.ExecutePendingRequests();
                Assert.True(done.Wait(10000));
                Assert.Equal("ok", result);
                Assert.EndsWith(" {\"sessionId\":[7,30],\"id\":5}", service.Requests[1]);
            }
        }

        [Fact]
        public void AServiceErrorIsReportedWithItsClassAndMessage()
        {
            using (Service service = new Service())
            {
                service.Answers.Enqueue(Tuple.Create(500, "{\"class\" : \"com.finder.api.exception.ValidationException$BadPhone\", \"message\" : \"x\"}"));
                NetworkRequest request = new NetworkRequest("family", "addMember", "{}", typeof(Member));
                Exception error = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                request.networkReqSuccessWithObjectCallback = (r, o) => { };
                request.networkReqFailedCallback = (r, e) => error = e;
                request.networkReqCompleteCallback = r => done.Set();
                NetworkManager.Instance.AddNetworkRequest(request);

                Assert.True(done.Wait(10000));
                ErrorException failure = Assert.IsType<ErrorException>(error);
                Assert.Equal("ValidationException$BadPhone", failure.clazz);
                Assert.Equal("The service has responded with an unexpected ValidationException: BadPhone: ValidationException$BadPhone.", failure.FormatForDisplay());
                Assert.Equal("The service has responded with an unexpected AuthorizationException.", new ErrorException("") { clazz = "api.AuthorizationException" }.FormatForDisplay());
            }
        }

        [Fact]
        public void AnEmptyAnswerToAnAddressRequestWithAType_IsReportedAsAFailure()
        {
            using (Service service = new Service())
            {
                service.Answers.Enqueue(Tuple.Create(200, ""));
                NetworkRequest request = new NetworkRequest("family", "getMember", null, typeof(Member));
                object answer = "none";
                ManualResetEventSlim done = new ManualResetEventSlim();
                request.networkReqSuccessWithObjectCallback = (r, o) => answer = o;
                request.networkReqFailedCallback = (r, e) => answer = e;
                request.networkReqCompleteCallback = r => done.Set();
                request.MakeWebRequestWithURL();

                Assert.True(done.Wait(10000));
                Assert.Single(service.Requests);
                Assert.IsAssignableFrom<Exception>(answer);
            }
        }

        [Fact]
        public void BackgroundTimerTicksUntilStopped()
        {
            BackgroundTimer timer = new BackgroundTimer { Interval = TimeSpan.FromMilliseconds(5) };
            int ticks = 0;
            ManualResetEventSlim ticked = new ManualResetEventSlim();
            timer.Tick += (s, e) => { Interlocked.Increment(ref ticks); ticked.Set(); };
            timer.Start();
            Assert.True(ticked.Wait(5000));
            timer.Stop();
            int stopped = ticks;
            Thread.Sleep(50);
            Assert.Equal(stopped, ticks);
            Assert.False(timer.IsEnabled);
        }

        [Fact]
        public void BackgroundTimerStopsFromItsOwnTick()
        {
            BackgroundTimer timer = new BackgroundTimer { Interval = TimeSpan.FromMilliseconds(5) };
            ManualResetEventSlim handled = new ManualResetEventSlim();
            // As the request's time-out handler does: the tick turns the timer off.
            timer.Tick += (s, e) => { timer.IsEnabled = false; handled.Set(); };
            timer.Start();
            Assert.True(handled.Wait(5000));
            Assert.False(timer.IsEnabled);
        }
    }
}
