// Replaces the locker service: `dotnet run --project stubs/LockerServer -- <data.json> [port]` serves the
// data file on 127.0.0.1 until stopped (Ctrl+C), writing what changes back to it and printing each
// request; point the locker at it with LOCKER_SERVER=<the printed address>.
using System;
using System.IO;
using System.Threading;

namespace LockerServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: LockerServer <data.json> [port]");
                return 2;
            }
            using (LockerService server = new LockerService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0, args[0]))
            {
                server.Requested += line => Console.WriteLine(line);
                Console.WriteLine("Locker service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
