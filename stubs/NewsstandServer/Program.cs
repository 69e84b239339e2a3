// Replaces the newsstand service: `dotnet run --project stubs/NewsstandServer -- <newsstand.xml> [port]` serves the
// data file on 127.0.0.1 until stopped (Ctrl+C); point the reader at it with NEWSSTAND_SERVICE_URL=<the printed address>.
using System;
using System.IO;
using System.Threading;

namespace NewsstandServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: NewsstandServer <newsstand.xml> [port]");
                return 2;
            }
            using (NewsstandService server = new NewsstandService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("newsstand service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
