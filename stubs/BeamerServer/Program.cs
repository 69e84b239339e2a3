// Replaces the screen-sharing server: `dotnet run --project stubs/BeamerServer -- <data.json> [port]` serves on 127.0.0.1
// until stopped (Ctrl+C); BEAMER_SERVER_URL=<printed address> points the app (065) at it.
using System;
using System.IO;
using System.Threading;

namespace BeamerServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: BeamerServer <data.json> [port]");
                return 2;
            }
            using (BeamerService server = new BeamerService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("Beamer server on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
