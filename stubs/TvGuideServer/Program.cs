// Replaces the TV guide service: `dotnet run --project stubs/TvGuideServer -- <data.json> [port]` serves
// the data file on 127.0.0.1 until stopped (Ctrl+C); point the phone at it with HTTP_PROXY=<the printed address>.
using System;
using System.IO;
using System.Threading;

namespace TvGuideServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: TvGuideServer <data.json> [port]");
                return 2;
            }
            using (GuideServer server = new GuideServer(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("TV guide service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
