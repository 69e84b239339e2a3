using System;
using System.Diagnostics;

namespace FenmeZa
{
    /// <summary>
    /// What the client shares: the service's address (the setting FENMEZA_SERVER_URL, else the service's own) and its
    /// log, written to the debug output.
    /// </summary>
    public static class KeeperGlobal
    {
        public static string ServerUrl
        {
            get { return Environment.GetEnvironmentVariable("FENMEZA_SERVER_URL") ?? "https://server.example/v2/"; }
        }

        public static void KeeperLog(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
