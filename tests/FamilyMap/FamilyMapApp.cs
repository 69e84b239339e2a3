using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using LLDataManager;
using LLFinderAPI;
using LocatorServer;
using PhoneHost;
using Xunit;

namespace Tests.FamilyMap
{
    /// <summary>
    /// The family locator app (031) on the host, against one replacement service for the test run: the app reads the
    /// service's address once (FAMILYMAP_LOCATE_URL), so every test has its own account in the service's data.
    /// </summary>
    internal static class FamilyMapApp
    {
        internal static readonly StringWriter Messages = new StringWriter();
        internal static readonly LocatorService Server = StartServer();

        private static LocatorService StartServer()
        {
            string minuteAgo = DateTimeOffset.Now.AddMinutes(-1).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz", CultureInfo.InvariantCulture);
            string home = "\"name\": \"Home\", \"latitude\": 37834660, \"longitude\": -122291940, \"address\": { \"streetaddr\": \"5959 Shellmound St\", \"city\": \"Emeryville\", \"state\": \"CA\", \"zipcode\": \"94608\" }";
            string data = @"{ ""locateSeconds"": 1,
                ""carrierAccounts"": [ [ ""4255550100"", ""4255550101"", ""4255550102"" ], [ ""4255550500"", ""4255550501"", ""4255550502"" ], [ ""2065550140"", ""2065550141"" ] ],
                ""accounts"": [
                  { ""id"": 1, ""phone"": ""4255550100"", ""password"": ""anna123"", ""email"": ""anna@contoso.example"", ""timezone"": ""US/Pacific"", ""zipcode"": ""94608"",
                    ""members"": [ { ""id"": 11, ""name"": ""Ben"", ""phone"": ""4255550101"" }, { ""id"": 12, ""name"": ""Cara"", ""phone"": ""4255550102"" } ],
                    ""places"": [ { ""id"": 21, " + home + @" } ],
                    ""history"": [ { ""assetId"": 11, ""dateRecorded"": """ + minuteAgo + @""", ""latitude"": 37834700, ""longitude"": -122291900, ""radius"": 30 } ] },
                  { ""id"": 2, ""phone"": ""4255550200"", ""password"": ""secret1"", ""email"": ""b@contoso.example"", ""timezone"": ""US/Eastern"" },
                  { ""id"": 3, ""phone"": ""4255550300"", ""password"": ""secret1"", ""places"": [ { ""id"": 31, " + home + @" } ] },
                  { ""id"": 4, ""phone"": ""4255550400"", ""password"": ""secret1"", ""email"": ""d@contoso.example"",
                    ""members"": [ { ""id"": 41, ""name"": ""Finn"", ""phone"": ""4255550401"" } ], ""places"": [ { ""id"": 42, " + home + @" } ] },
                  { ""id"": 5, ""phone"": ""4255550500"", ""password"": ""secret1"", ""timezone"": ""US/Pacific"", ""members"": [ { ""id"": 51, ""name"": ""Gus"", ""phone"": ""4255550501"" } ] },
                  { ""id"": 6, ""phone"": ""4255550600"", ""password"": ""secret1"" } ],
                ""positions"": { ""4255550101"": { ""latitude"": 37871600, ""longitude"": -122272700, ""radius"": 50 } },
                ""addresses"": [
                  { ""streetaddr"": ""5959 Shellmound St"", ""city"": ""Emeryville"", ""state"": ""CA"", ""zipcode"": ""94608"", ""latitude"": 37834660, ""longitude"": -122291940 },
                  { ""streetaddr"": ""2200 Shattuck Ave"", ""city"": ""Berkeley"", ""state"": ""CA"", ""zipcode"": ""94704"", ""latitude"": 37871600, ""longitude"": -122272700 },
                  { ""streetaddr"": ""1 Broadway"", ""city"": ""Oakland"", ""state"": ""CA"", ""zipcode"": ""94607"", ""latitude"": 37796400, ""longitude"": -122276100 } ] }";
            LocatorService server = new LocatorService(data) { Messages = Messages };
            Environment.SetEnvironmentVariable("FAMILYMAP_LOCATE_URL", server.Address + "finderApiPaths.json");
            return server;
        }

        /// <summary>The app started afresh: the managers forgotten, as signing out does.</summary>
        internal static Host Start()
        {
            Assert.NotNull(Server);
            AssetsManager.Instance.ClearInstance();
            AssetsLocatingManager.Instance.ClearInstance();
            AccountManager.Instance.ClearInstance();
            EventManager.Instance.ClearInstance();
            GeocodeManager.Instance.ClearInstance();
            HistoryManager.Instance.ClearInstance();
            LandmarkManager.Instance.ClearInstance();
            SchedulerManager.Instance.ClearInstance();
            NetworkManager.Instance.ClearInstance();
            // The members located within the hour are shown again at the next start: none are.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (string file in store.GetFileNames("*" + StorageStringKeys.Located_txt))
                    store.DeleteFile(file);
            Host host = new Host();
            host.Start("FamilyMap");
            return host;
        }

        internal static Host SignIn(string phone, string password)
        {
            Host host = Start();
            host.Execute("text txt_phone_number " + phone);
            host.Execute("text txt_password " + password);
            host.Execute("tap btn_signin");
            Until(host, "logout (TextBlock)");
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
