// Replaces the navigation service's ETA action: `dotnet run --project stubs/EtaServer -- [port]` (default 5751)
// answers on 127.0.0.1 until stopped (Ctrl+C) and prints each ETA it gives.
using System;
using System.Threading;

namespace EtaServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (EtaService server = new EtaService(args.Length > 0 ? int.Parse(args[0]) : 5751))
            {
                server.Answered += line => Console.WriteLine(line);
                Console.WriteLine("ETA service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
