using System;
using System.Threading.Tasks;
using Ixnotia.Locker;
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.WP8.Common;
using LockerServer;

namespace Tests.IxnotiaLockerApi
{
    /// <summary>The locker as the app sets it up, against a LockerService of the test's own.</summary>
    internal static class Locker
    {
        public const string Token = "anna-token";

        /// <summary>An account "anna" (or user) with a folder (1) holding notes.txt (2), and the given properties.</summary>
        public static string Data(string user = "anna", long quota = 1048576, string minimumVersion = "1300")
        {
            return "{\"properties\":{\"winphone_ClientIntegerVersionMinimum\":\"" + minimumVersion + "\"},\"accounts\":[{\"user\":\"" + user
                + "\",\"token\":\"" + Token + "\",\"quota\":" + quota
                + ",\"subscription\":{\"offerId\":\"free1\",\"offerName\":\"Free 1 MB\",\"quota\":1048576,\"price\":0,\"status\":\"Active\",\"changePlan\":\"Upgradable\"},"
                + "\"folders\":[{\"id\":1,\"name\":\"Documents\",\"description\":\"Papers\"}],"
                + "\"files\":[{\"id\":2,\"folder\":1,\"name\":\"notes.txt\",\"mimeType\":\"text/plain\",\"content\":\"SGVsbG8=\"}]}]}";
        }

        /// <summary>The settings registered and a new default session on the server, not signed in.</summary>
        public static ISession Session(LockerService server)
        {
            Environment.SetEnvironmentVariable("LOCKER_SERVER", server.Address.AbsoluteUri);
            var settings = new Settings();
            ServiceLocator.Register<ILockerSettings>(settings);
            ServiceLocator.Register<IWp8LockerSettings>(settings);
            var session = new WP8ApiSession();
            Operation.DefaultSession = session;
            return session;
        }

        public static async Task<ISession> SignIn(LockerService server, string user = "anna")
        {
            var session = Session(server);
            await session.Authenticate(Token, true, ServiceLocator.Get<ILockerSettings>().AppCookieFileName);
            await ServiceLocator.Get<ILockerSettings>().SignIn(Token, user);
            return session;
        }

        public static async Task<T> Done<T>(T operation) where T : Operation
        {
            await operation.Execute(false);
            if (operation.Succeeded != true)
                throw new Exception(operation.GetType().Name + " failed: " + operation.Error);
            return operation;
        }
    }
}
