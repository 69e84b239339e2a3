// Replaces the video service: `dotnet run --project stubs/ValrariaServer -- <data.json> [port]` serves the data
// file on 127.0.0.1 until stopped (Ctrl+C); the setting VALRARIA_SERVER=<the printed address> points the app at it.
using System;
using System.IO;
using System.Threading;

namespace ValrariaServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ValrariaServer <data.json> [port]");
                return 2;
            }
            using (ValrariaService server = new ValrariaService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("Video service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
