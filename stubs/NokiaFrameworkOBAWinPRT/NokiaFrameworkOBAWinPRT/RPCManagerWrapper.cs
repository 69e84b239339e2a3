// Stands in for the accessory framework's RPCManagerWrapper: the channel on which the Bluetooth stack reports the
// accessories' status changes. Once started and given a callback, it reports each event of the accessories' file
// (see Accessories), a fifth of a second apart, then each event added to the file while it runs.
using System;
using System.IO;
using System.Threading;

namespace NokiaFrameworkOBAWinPRT
{
    public sealed class RPCManagerWrapper
    {
        private readonly object sync = new object();
        private IRpcInterfaceCallback callback;
        private Thread reporter;
        private bool running;

        public void StartRPC()
        {
            running = true;
        }

        public void StopRPC()
        {
            running = false;
        }

        public void SetRpcInterfaceCallback(IRpcInterfaceCallback rpcCallback)
        {
            lock (sync)
            {
                callback = rpcCallback;
                if (callback == null || reporter != null) return;
                reporter = new Thread(Report) { IsBackground = true, Name = "accessory events" };
                reporter.Start();
            }
        }

        private void Report()
        {
            int reported = 0;
            while (running)
            {
                var events = Accessories.Events();
                for (; reported < events.Count && running; reported++)
                {
                    IRpcInterfaceCallback target;
                    lock (sync) target = callback;
                    if (target == null) return;
                    Accessories.Device d = events[reported];
                    target.DeviceStatusChanged("(" + d.Address + ")", d.Name, d.ClassOfDevice, d.Status);
                    Thread.Sleep(200);
                }
                Thread.Sleep(200);
            }
        }
    }
}
