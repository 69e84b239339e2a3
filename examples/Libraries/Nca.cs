// 060: follows the local agent's status and the device's notifications (the agent on localhost:9000) for a few seconds.
using System;
using System.Threading;
using libnca;

namespace LibrariesExample
{
    internal static class Nca
    {
        public static int Run(string[] args)
        {
            var server = new NCAServer(args[0], args[1]);
            var status = new StatusReader();
            status.statusStateChanged += (o, e) => Console.WriteLine("Status: " + e.Code + (status.isError() ? " (error)" : string.Empty));
            var notifications = new NotificationReader(args[0], args[2], false);
            notifications.notificationEvent += (o, e) => Console.WriteLine("Notification: " + e.Content);
            notifications.StateChanged += (o, e) => Console.WriteLine(e.Connected ? "Notifications connected" : "Notifications closed");
            status.start(server);
            notifications.start(server);
            Thread.Sleep(3000);
            notifications.stop();
            return 0;
        }
    }
}
