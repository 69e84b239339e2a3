/*
 * Callback type through which PageLogger hands subscribers the whole buffered log text.
 */
namespace Logger.Log
{
    public delegate void MsgHandler(string s);
}
