// Replaces the carrier's account service: `dotnet run --project stubs/AccountServer -- <account.json> [port] [proxy port]`
// (default 5710 and 5711) serves the data file on 127.0.0.1 until stopped (Ctrl+C); the app's tier switch points it there,
// and the phone's HTTP proxy setting (HTTP_PROXY=http://127.0.0.1:<proxy port>, NO_PROXY=127.0.0.1) at its proxy port.
using System;
using System.IO;
using System.Threading;

namespace AccountServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AccountServer <account.json> [port] [proxy port]");
                return 2;
            }
            using (AccountService server = new AccountService(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 5710, args.Length > 2 ? int.Parse(args[2]) : 5711))
            {
                Console.WriteLine("Account service on " + server.Address + ", as the phone's HTTP proxy on " + server.ProxyAddress + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
