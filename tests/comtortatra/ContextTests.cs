using System.Collections.Generic;
using System.Net;
using com.tortatra.basis;
using com.tortatra.http;
using com.tortatra.service;
using Xunit;

namespace Tests.comtortatra
{
    public class ContextTests
    {
        private sealed class Receiver : IIntentReceiver, IIntentResponder
        {
            public readonly List<string> Received = new List<string>();
            private readonly int code;

            public Receiver(int code = 0) { this.code = code; }

            public void onReceiveIntent(Intent a_Intent) { Received.Add(a_Intent.getAction()); }

            public int onRespondIntent(Intent a_InIntent, Intent a_OutIntent)
            {
                a_OutIntent.putExtra("by", code);
                return code;
            }
        }

        [Fact]
        public void Broadcast_ReachesEveryReceiverOfItsAction_UntilUnregistered()
        {
            Context context = new Context();
            Receiver byFilter = new Receiver(), byName = new Receiver();
            IntentFilter filter = new IntentFilter("a");
            filter.AddAction("b");
            context.registerIntentReceiver(byFilter, filter);
            context.registerIntentReceiver(byName, "a");

            Assert.True(context.sendBroadcast(new Intent("a")));
            Assert.True(context.sendBroadcast(new Intent("b")));
            Assert.False(context.sendBroadcast(new Intent("c")));
            context.unregisterIntentReceiver(byFilter);
            context.sendBroadcast(new Intent("a"));

            Assert.Equal(new[] { "a", "b" }, byFilter.Received);
            Assert.Equal(new[] { "a", "a" }, byName.Received);
        }

        private sealed class OneShotReceiver : IIntentReceiver
        {
            private readonly Context context;
            public int Calls;

            public OneShotReceiver(Context context) { this.context = context; }

            public void onReceiveIntent(Intent a_Intent)
            {
                Calls++;
                context.unregisterIntentReceiver(this);
            }
        }

        [Fact]
        public void Broadcast_ReachesTheOthers_WhenAReceiverUnregistersItself()
        {
            Context context = new Context();
            OneShotReceiver once = new OneShotReceiver(context);
            Receiver after = new Receiver();
            context.registerIntentReceiver(once, "a");
            context.registerIntentReceiver(after, "a");

            Assert.True(context.sendBroadcast(new Intent("a")));
            context.sendBroadcast(new Intent("a"));

            Assert.Equal(1, once.Calls);
            Assert.Equal(new[] { "a", "a" }, after.Received);
        }

        [Fact]
        public void SessionCookie_IsKeptAcrossARestart()
        {
            Context context = new Context();
            BCookiesManager before = new BCookiesManager();
            before.addCookie(context, "http://127.0.0.1/sync", "session", "abc");
            before.serializeCookies(context);

            BCookiesManager after = new BCookiesManager();
            after.deserializeCookies(context);
            HttpWebRequest request = WebRequest.CreateHttp("http://127.0.0.1/sync");
            request.CookieContainer = new CookieContainer();
            after.setCookies(context, request);

            Assert.Equal("abc", request.CookieContainer.GetCookies(request.RequestUri)["session"]?.Value);
        }

        [Fact]
        public void Request_IsAnsweredByTheFirstResponderOnly()
        {
            Context context = new Context();
            context.registerIntentResponder(new Receiver(7), "get");
            context.registerIntentResponder(new Receiver(9), "get");
            Intent answer = new Intent("get");

            Assert.Equal(7, context.SendAndReceiveBroadcast(new Intent("get"), answer));
            Assert.Equal(7, answer.getIntExtra("by", 0));
            Assert.Equal(-1, context.SendAndReceiveBroadcast(new Intent("other"), new Intent("other")));
        }

        [Fact]
        public void ServiceParameter_MissingFromTheConfiguration_GivesTheCallersDefault()
        {
            ServiceParserConfig.TServiceParameters parameters = new ServiceParserConfig.TServiceParameters();

            Assert.Equal(5, parameters.getInt("absent", 5));
            Assert.Equal(5L, parameters.getLong("absent", 5L));
        }
    }
}
