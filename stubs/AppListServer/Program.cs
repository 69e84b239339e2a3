// Replaces the app-list service: `dotnet run --project stubs/AppListServer -- <data.json> [port]` serves the
// data file on 127.0.0.1 until stopped (Ctrl+C); the API's base URL is the printed address plus APIv3/.
using System;
using System.IO;
using System.Threading;

namespace AppListServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AppListServer <data.json> [port]");
                return 2;
            }
            using (AppListService server = new AppListService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("App-list service on " + server.Address + "APIv3/ (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
