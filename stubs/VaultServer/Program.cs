// Replaces the vault service: `dotnet run --project stubs/VaultServer -- <vault.json> [port]` (port 5750 by default)
// serves the accounts on 127.0.0.1 until stopped (Ctrl+C); FENMEZA_SERVER_URL=<the printed address> points 044 at it.
using System;
using System.IO;
using System.Threading;

namespace VaultServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: VaultServer <vault.json> [port]");
                return 2;
            }
            using (Vault server = new Vault(File.ReadAllText(args[0]), args.Length > 1 ? int.Parse(args[1]) : 5750))
            {
                Console.WriteLine("vault service on " + server.Address + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
