/*
 * Handle to scheduled work; cancel reports its result as a bool.
 */
namespace com.prirovel.client.sys
{
    public interface Task
    {
        bool cancel();
    }
}
