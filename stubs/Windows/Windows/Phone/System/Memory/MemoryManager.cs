// Stand-in for the phone's Windows.Phone.System.Memory.MemoryManager (Windows Runtime): this process's memory.
namespace Windows.Phone.System.Memory
{
    public static class MemoryManager
    {
        public static ulong ProcessCommittedBytes
        {
            get { return (ulong)global::System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64; }
        }
    }
}
