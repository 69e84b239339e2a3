// Stands in for the phone's silent-installer runtime RPCManager: the pipe on which the onboarding
// client asks the agent to begin the delayed install. No such client runs here, so the pipe cannot be
// opened and Start answers false.
using System;

namespace Nokia.SilentInstaller.Runtime
{
    public sealed class RPCManager
    {
        private static RPCManager instance;
        private bool started;

        public static RPCManager GetInstance()
        {
            return instance ?? (instance = new RPCManager());
        }

        public event EventHandler<object> BeginInstallRequestsReceived;

        public bool Start()
        {
            return started;
        }

        public bool Stop()
        {
            bool wasStarted = started;
            started = false;
            return wasStarted;
        }
    }
}
