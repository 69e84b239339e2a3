/*
 * Logging sink for text and exceptions; resetlog returns an array of strings.
 */
namespace com.prirovel.client.sys
{
    public interface Log
    {
        void log(string msg);
        void log(string location, System.Exception t);
        string[] resetlog();
    }
}
