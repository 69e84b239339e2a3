/*
 * Work queue. Callbacks run with the given arguments, either queued, scheduled with delays and
 * repeats, or at exit after a thread. Every form returns a Task that can be cancelled.
 */
namespace com.prirovel.client.sys
{
    public interface Schedule
    {
        Task queue(Callback callback, params object[] args);
        Task queue(int priority, Callback callback, object[] args);
        Task schedule(Callback callback, object[] args, int initialDelay, int repeatDelay, int repeatCount);
        Task atExit(Callback callback, System.Threading.Thread waitFor, object[] args);
        void shutdown();
        int apptime();
        long basetime();
    }

    public struct Schedule_Fields
    {
        /// <summary>
        /// Priority values 1 to 5, passed to the queue overload that takes an int.
        /// </summary>
        public const int PRIORITY_SYSTEM = 1;
        public const int PRIORITY_INPUT = 2;
        public const int PRIORITY_LUA = 3;
        public const int PRIORITY_MEDIA = 4;
        public const int PRIORITY_NETWORK = 5;
    }
}
