// Replaces the radio service: `dotnet run --project stubs/RadioServer -- <radio.xml> [port]` (default 5580, where the app looks) serves the data file on
// 127.0.0.1 until stopped (Ctrl+C), printing the SMS it would send and the reports it receives.
using System;
using System.IO;
using System.Threading;

namespace RadioServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: RadioServer <radio.xml> [port]");
                return 2;
            }
            using (RadioService server = new RadioService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 5580))
            {
                server.Log += line => Console.WriteLine(line);
                Console.WriteLine("radio service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
