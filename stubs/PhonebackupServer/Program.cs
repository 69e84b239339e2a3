// Replaces the phone backup's servers: `dotnet run --project stubs/PhonebackupServer -- <data.json> [port]`
// serves the SOAP subscription service (<address>soap) and the sync server (<address>sync) on 127.0.0.1
// until stopped (Ctrl+C), keeping its changes in the data file.
using System;
using System.Threading;

namespace PhonebackupServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PhonebackupServer <data.json> [port]");
                return 2;
            }
            using (BackupServer server = new BackupServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("Subscription service on " + server.Address + "soap, sync server on " + server.Address + "sync (Ctrl+C stops them)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
