// 024: the memory counter turned on for an app, as the video app (119) does under a debugger: the app is started in the
// phone's host, the counter is turned on, and what the host shows of its popup is printed (the figures in KB).
using System;
using PhoneHost;

namespace LibrariesExample
{
    internal static class MemoryCounter
    {
        public static int Run(string[] args)
        {
            Host host = new Host();
            string started = host.Start(args[0], args.Length > 1 ? args[1] : null);
            if (host.Part == null)
            {
                Console.Write(started);
                return 1;
            }
            ixvono.Counter.EnableMemoryCounter = true;
            string shown = host.Execute("show");
            Console.Write(shown.Substring(shown.IndexOf("popup: ixvono.CounterDisplay")));
            ixvono.Counter.EnableMemoryCounter = false;
            return 0;
        }
    }
}
