using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Concurrency;
using System.Text;
using System.Threading;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Logging.Default;
using velneNex.Umbrella.Phone.Utilities;
using velneNex.Umbrella.Services.Contract.Persistence;
using Xunit;

namespace Tests.UmbrellaUtilities
{
    public class LoggerTests
    {
        [Fact]
        public void FileLogger_WritesTheWarningsOnceEnabled_AndTheUdpLoggerSendsThemToItsHost()
        {
            IIsolatedStorageService store = new IsolatedStorageService();
            using (var loop = new EventLoopScheduler())
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 55852)))
            {
                var loggers = new DefaultLoggerRepository();
                var file = new FileLogger(loop, store);
                var udp = new UdpLogger(Scheduler.Immediate, Scheduler.Immediate, store);
                loggers.Register(file);
                loggers.Register(udp);
                udp.RemoteHost = "127.0.0.1";
                udp.IsEnabled = true;
                file.IsEnabled = true;
                Thread.Sleep(300);

                this.Log().Debug("not written");
                this.Log().Warn("disk almost full", new IOException("12 MB left"));

                listener.Client.ReceiveTimeout = 5000;
                var from = new IPEndPoint(IPAddress.Any, 0);
                var datagram = Encoding.UTF8.GetString(listener.Receive(ref from));
                Assert.Contains("/WARN][LoggerTests]disk almost full", datagram);
                Assert.Contains("12 MB left", datagram);

                Thread.Sleep(600);
                file.IsEnabled = false;
                udp.IsEnabled = false;
                string log = string.Join("\n", store.GetFileNames("Logs/*").Select(name => Read(store, "Logs/" + name)));
                Assert.Contains("disk almost full", log);
                Assert.DoesNotContain("not written", log);
            }
        }

        [Fact]
        public void UdpLogger_KeepsTheLevelChosenWhileEnabled_AndStartsWithItAgain()
        {
            IIsolatedStorageService store = new IsolatedStorageService();
            var udp = new UdpLogger(Scheduler.Immediate, Scheduler.Immediate, store);
            udp.RemoteHost = "127.0.0.1";
            udp.IsEnabled = true;
            try
            {
                udp.LogLevel = LogLevel.Info;

                Assert.True(udp.IsEnabled);
                Assert.Equal(LogLevel.Info, udp.LogLevel);
                Assert.Equal(LogLevel.Info, new UdpLogger(Scheduler.Immediate, Scheduler.Immediate, store).LogLevel);
            }
            finally
            {
                udp.IsEnabled = false;
                udp.LogLevel = LogLevel.Warn;
            }
        }

        [Fact]
        public void AnEntryIsWrittenWhenItReachesTheMostVerboseLoggersLevel_AndEveryLoggerGetsIt()
        {
            var loggers = new DefaultLoggerRepository();
            var errors = new Counter { LogLevel = LogLevel.Error };
            var warnings = new Counter { LogLevel = LogLevel.Warn };
            loggers.Register(errors);
            loggers.Register(warnings);

            Assert.False(this.Log().IsDebugEnabled);
            this.Log().InfoFormat("{0} videos", 3);
            this.Log().WarnFormat("{0} videos left", 1);
            warnings.LogLevel = LogLevel.Info;
            LogManager.RefreshLogLevel();
            this.Log().InfoFormat("{0} videos", 2);

            Assert.Equal(new[] { "1 videos left", "2 videos" }, errors.Messages);
            Assert.Equal(errors.Messages, warnings.Messages);
        }

        private sealed class Counter : ILogger
        {
            public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();
            public string Name { get { return "Counter"; } }
            public LogLevel LogLevel { get; set; }
            public void Log(LoggingEvent loggingEvent) { Messages.Add(loggingEvent.Message); }
        }

        private static string Read(IIsolatedStorageService store, string path)
        {
            using (var reader = new StreamReader(store.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
