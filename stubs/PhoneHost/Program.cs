// Stands in for the phone's shell: `PhoneHost <part folder | assembly path | assembly name> [start-uri]`
// starts the part's app, then reads one command a line from standard input (see Host).
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PhoneHost <part folder | assembly path> [start-uri]");
                return 2;
            }
            Host host = new Host();
            Console.Write(host.Start(args[0], args.Length > 1 ? args[1] : null));
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null)
            {
                Console.Write(host.Execute(line));
            }
            // The phone ends the app's process when the user leaves it, whatever threads the app still runs.
            Environment.Exit(0);
            return 0;
        }
    }
}
