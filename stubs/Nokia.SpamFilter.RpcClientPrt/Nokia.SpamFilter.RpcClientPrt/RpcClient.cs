// Stands in for the native Nokia.SpamFilter.RpcClientPrt.RpcClient: the client of the phone's spam-filter service.
// The service here is of interface version 1.5 (the extended version call answers it too).
namespace Nokia.SpamFilter.RpcClientPrt
{
    public sealed class VersionInfo
    {
        public int Major;
        public int Minor;
    }

    public sealed class RpcClient
    {
        private static readonly RpcClient instance = new RpcClient();

        public static RpcClient Instance()
        {
            return instance;
        }

        public bool Connected { get; private set; }

        public bool Connect()
        {
            Connected = true;
            return true;
        }

        public VersionInfo GetRpcInterfaceVersionEx()
        {
            return new VersionInfo { Major = 1, Minor = 5 };
        }

        public VersionInfo GetRpcInterfaceVersion()
        {
            return new VersionInfo { Major = 1, Minor = 5 };
        }
    }
}
