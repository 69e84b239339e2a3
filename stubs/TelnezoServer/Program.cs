// Replaces the short-video service: `dotnet run --project stubs/TelnezoServer -- <data.json> [port]` serves the data
// file on 127.0.0.1 until stopped (Ctrl+C); the client reaches it by the setting TELNEZO_API_URL (the printed address).
using System;
using System.IO;
using System.Threading;

namespace TelnezoServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: TelnezoServer <data.json> [port]");
                return 2;
            }
            using (VideoService server = new VideoService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("Video service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
