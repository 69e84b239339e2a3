// Replaces the business directory and geocoding services: `dotnet run --project stubs/SelreNoServer -- <selreno.json> [port]`
// (port 5755 by default) serves on 127.0.0.1 until stopped (Ctrl+C); SELRENO_SERVER=127.0.0.1:<port> points 134 at it.
using System;
using System.IO;
using System.Threading;

namespace SelreNoServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SelreNoServer <selreno.json> [port]");
                return 2;
            }
            using (DirectoryServer server = new DirectoryServer(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 5755))
            {
                server.Logged += line => Console.WriteLine(line);
                Console.WriteLine("directory and geocoding service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
