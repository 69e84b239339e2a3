using System;
using System.Collections.Generic;
using Logger.Log;
using Xunit;

namespace Tests.LoggerLog
{
    public class LoggerTests
    {
        private class ListSink : ILogger
        {
            public readonly List<string> Lines = new List<string>();

            public override void WriteLog(string message)
            {
                this.Lines.Add(message);
            }
        }

        [Fact]
        public void Log_ReachesRegisteredSink_UntilUnregistered()
        {
            ListSink sink = new ListSink();
            sink.Register();
            Logger.Log.Logger.Log("radio started");
            sink.Unregister();
            Logger.Log.Logger.Log("after unregister");

            string line = Assert.Single(sink.Lines);
            Assert.StartsWith("[", line);
            Assert.EndsWith("]\tradio started", line);
        }

        [Fact]
        public void Log_NullMessage_IsBroadcastAsEmptyLog()
        {
            ListSink sink = new ListSink();
            sink.Register();
            Logger.Log.Logger.Log(null);
            sink.Unregister();

            Assert.EndsWith("\tEmpty Log\n", Assert.Single(sink.Lines));
        }

        [Fact]
        public void LogException_SendsMessageStackAndInnerBetweenPairedTags()
        {
            Exception outer;
            try
            {
                throw new InvalidOperationException("outer", new ArgumentException("inner"));
            }
            catch (Exception e)
            {
                outer = e;
            }
            ListSink sink = new ListSink();
            sink.Register();
            Logger.Log.Logger.LogException(outer);
            sink.Unregister();

            List<string> texts = sink.Lines.ConvertAll(l => l.Substring(l.IndexOf('\t') + 1));
            Assert.Equal(new[]
            {
                "Exception:outer",
                "StackTrace:" + outer.StackTrace,
                "<InnerException>" + outer.GetHashCode(),
                "Exception:inner",
                "</InnerException>" + outer.GetHashCode()
            }, texts);
        }

        [Fact]
        public void PageLogger_NotifiesWholeBufferNewestFirst()
        {
            string seen = null;
            MsgHandler handler = s => seen = s;
            PageLogger.msgNotifier += handler;
            PageLogger page = new PageLogger();
            Logger.Log.Logger.Log("first");
            Logger.Log.Logger.Log("second");
            page.Unregister();
            PageLogger.msgNotifier -= handler;

            Assert.True(seen.IndexOf("\tsecond\n") < seen.IndexOf("\tfirst\n"));
            Assert.Equal(PageLogger.Logs, seen);
        }
    }
}
