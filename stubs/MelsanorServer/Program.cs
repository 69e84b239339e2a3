// Replaces the cloud sync service: `dotnet run --project stubs/MelsanorServer -- <data.json> [port]` serves
// and keeps the data file on 127.0.0.1 until stopped (Ctrl+C); point the phone at it with
// EVVOLOR_SERVICE_URL=<the printed address>.
using System;
using System.Threading;

namespace MelsanorServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: MelsanorServer <data.json> [port]");
                return 2;
            }
            using (SyncServer server = new SyncServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("sync service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
