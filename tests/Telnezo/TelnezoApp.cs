using System;
using System.Threading;
using PhoneHost;
using Telnezo.Api.Cache;
using Telnezo.Common.Controllers;
using TelnezoServer;
using Xunit;

namespace Tests.Telnezo
{
    /// <summary>
    /// The short-video app (127) on the host, against one replacement video service for the test run (the client reads
    /// TELNEZO_API_URL once). Users: anna follows ben (eve edits and uploads); ben's Amsterdam movie c1 (commented and liked by carla), carla's
    /// Paris movie c2. A test that changes what another reads uses a user of its own.
    /// </summary>
    internal static class TelnezoApp
    {
        internal static readonly VideoService Server = StartServer();

        private static VideoService StartServer()
        {
            string data = @"{ ""partSize"": 4,
                ""users"": [ { ""id"": ""u1"", ""username"": ""anna"", ""passwordHash"": """ + global::Telnezo.Api.MD5.GetHashString("anna2026") + @""", ""email"": ""anna@example.net"" },
                             { ""id"": ""u2"", ""username"": ""ben"", ""passwordHash"": """ + global::Telnezo.Api.MD5.GetHashString("ben2026") + @""", ""email"": ""ben@example.net"", ""displayName"": ""Ben"" },
                             { ""id"": ""u3"", ""username"": ""carla"", ""passwordHash"": """ + global::Telnezo.Api.MD5.GetHashString("carla2026") + @""", ""email"": ""carla@example.net"", ""displayName"": ""Carla"" },
                             { ""id"": ""u4"", ""username"": ""eve"", ""passwordHash"": """ + global::Telnezo.Api.MD5.GetHashString("eve2026") + @""", ""email"": ""eve@example.net"" } ],
                ""follows"": [ { ""follower"": ""u1"", ""followee"": ""u2"" } ],
                ""cuts"": [ { ""id"": ""c1"", ""owner"": ""u2"", ""lat"": 52.37, ""lng"": 4.89, ""locationName"": ""Amsterdam"", ""timestamp"": ""2024-05-01T10:00:00"", ""views"": 12,
                              ""likes"": [ ""u3"" ], ""comments"": [ { ""author"": ""u3"", ""message"": ""Great canal shot"", ""timestamp"": ""2024-05-01T11:00:00"" } ], ""tags"": [ ""canal"" ],
                              ""sources"": [ { ""id"": ""s1"", ""owner"": ""u2"", ""offset"": 0.0, ""duration"": 12.0, ""x"": 0, ""y"": 0 }, { ""id"": ""s2"", ""owner"": ""u3"", ""offset"": 2.0, ""duration"": 10.0, ""x"": 1, ""y"": 0 } ] },
                            { ""id"": ""c2"", ""owner"": ""u3"", ""lat"": 48.86, ""lng"": 2.35, ""locationName"": ""Paris"", ""timestamp"": ""2024-05-02T09:30:00"", ""views"": 30, ""likes"": [], ""tags"": [ ""street"" ] } ] }";
            VideoService server = new VideoService(data);
            Environment.SetEnvironmentVariable("TELNEZO_API_URL", server.Address.ToString());
            return server;
        }

        /// <summary>The app started afresh from its splash screen, signed out; returns on its first screen.</summary>
        internal static Host Start()
        {
            Assert.NotNull(Server);
            CredentialsProvider.Instance.StoreProtectedCredentials(null, null);
            TelnezoClientFactory.Reset();
            Host host = new Host();
            host.Start("Telnezo", "/Pages/ExtendedSplashScreen.xaml");
            Until(host, "page: Telnezo.Pages.InitPage");
            return host;
        }

        internal static Host LogIn(string user, string password)
        {
            Host host = Start();
            host.Execute("tap loginButton");
            host.Execute("text usernameTextField " + user);
            host.Execute("text passwordTextField " + password);
            Until(host, "page: Telnezo.Pages.MainHubPage", "appbar log in");
            return host;
        }

        /// <summary>Runs the command, then shows the screen until it has the text (the service answers meanwhile); returns all that was printed.</summary>
        internal static string Until(Host host, string text, string command = "show")
        {
            string output = host.Execute(command);
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !output.Contains(text) && DateTime.UtcNow < end; Thread.Sleep(50))
                output += host.Execute("show");
            Assert.Contains(text, output);
            return output;
        }
    }
}
