// Replaces the family locator service: `dotnet run --project stubs/LocatorServer -- <data.json> [port]` serves the data
// file on 127.0.0.1 until stopped (Ctrl+C); FAMILYMAP_LOCATE_URL=<printed address>finderApiPaths.json points the app at it.
using System;
using System.IO;
using System.Threading;

namespace LocatorServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: LocatorServer <data.json> [port]");
                return 2;
            }
            using (LocatorService server = new LocatorService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("Locator service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
