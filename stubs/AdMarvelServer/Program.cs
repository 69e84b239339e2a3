// Replaces the AdMarvel ad network: `dotnet run --project stubs/AdMarvelServer -- <ads.xml> [port]` serves the
// data file on 127.0.0.1 until stopped (Ctrl+C); point the phone at it with HTTP_PROXY=<the printed address>.
using System;
using System.IO;
using System.Threading;

namespace AdMarvelServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AdMarvelServer <ads.xml> [port]");
                return 2;
            }
            using (AdServer server = new AdServer(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("Ad network on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
